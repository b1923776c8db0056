/*
 * Attaches extra behaviour to a WinForms DataGridView by holding helper objects (DgvComputeRow,
 * CellDropCopy, FuncContextMenu, UI, DataGridViewColumnSelector) and handing each the bound grid,
 * or null, as its feature flags say. Property setters act at once only after initialisation has
 * finished. Between BeginInit and EndInit they just store values, and EndInit then wires the grid
 * and, outside design mode, hooks mouse and data-source events, the context menu and the summary
 * grid. A right-click on a column header builds, once, a semi-transparent drop-down bar whose
 * buttons call into FuncContextMenu for sort, filter and cell format, while two timers fade it in
 * and close it. On each data-source change, the ListCSI formulas become DataColumn expressions on
 * the resolved DataTable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace DataGridViewHelper
{
    /// <summary>
    /// Implements ISupportInitialize so designer code can set the grid and the flags in any order
    /// between BeginInit and EndInit, before anything is wired.
    /// </summary>
    public class DataGridViewExHelper : Component, ISupportInitialize
    {
        /// <summary>
        /// Each helper receives DesignMode as it reads now. No Site is assigned yet in this
        /// constructor, so Component.DesignMode returns false.
        /// </summary>
        public DataGridViewExHelper()
            : base()
        {
            InitializeComponent();
            _dgvComputeRow = new DgvComputeRow(this.DesignMode);
            _dgvCellDropCopy = new CellDropCopy(this.DesignMode);
            _dgvFuncContextMenu = new FuncContextMenu(this.DesignMode);
        }
        /// <summary>
        /// container.Add runs first, so the component is sited in the container and is disposed
        /// with it before the helpers are built.
        /// </summary>
        public DataGridViewExHelper(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            InitializeComponent();
            _dgvComputeRow = new DgvComputeRow(this.DesignMode);
            _dgvCellDropCopy = new CellDropCopy(this.DesignMode);
            _dgvFuncContextMenu = new FuncContextMenu(this.DesignMode);
        }
        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Once the header bar is first built, components also holds the drop-down and both
            // timers, so they are disposed here with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
        #region Attribute
        /// <summary>
        /// Hidden from the property grid. Unlike DgvFuncContextMenu and DgvComputeRow, this setter
        /// replaces the helper instance rather than copying values into it.
        /// </summary>
        [Browsable(false)]
        [Category("功能")]
        [DisplayName("拖拽复制")]
        [TypeConverter(typeof(CellDropCopyConverter))]
        public CellDropCopy DgvCellDropCopy
        {
            get { return this._dgvCellDropCopy; }
            set
            {
                _dgvCellDropCopy = value;
            }
        }
        #region field
        private CellDropCopy _dgvCellDropCopy;
        private FuncContextMenu _dgvFuncContextMenu;
        private DgvComputeRow _dgvComputeRow;
        /// <summary>
        /// Holds DataPropertyName values, not column Names. It is null when show/hide is off or no
        /// grid is bound.
        /// </summary>
        private string[] _canSelectColumns;
        #endregion
        #region Component
        private IContainer components = null;
        #endregion
        [Category("上下文菜单及其他")]
        [TypeConverter(typeof(FuncContextMenuConverter))]
        [DisplayName("功能")]
        public FuncContextMenu DgvFuncContextMenu
        {
            get { return this._dgvFuncContextMenu; }
            // Copies the six flags into the existing instance, so the object that the grid was
            // handed stays the one in use. It is also the only place where the frozen-change
            // handler is subscribed, and only outside design mode.
            set
            {
                _dgvFuncContextMenu.AllowCellFormat = value.AllowCellFormat;
                _dgvFuncContextMenu.AllowMulColumnSort = value.AllowMulColumnSort;
                _dgvFuncContextMenu.AllowColumnFilter = value.AllowColumnFilter;
                _dgvFuncContextMenu.AllowShowDelete = value.AllowShowDelete;
                _dgvFuncContextMenu.AllowShowPaste = value.AllowShowPaste;
                _dgvFuncContextMenu.ReturnToTab = value.ReturnToTab;
                if (!this.DesignMode) _dgvFuncContextMenu.OnFrozenChanged += new FuncContextMenu.OnFrozenChangedHandle(_dgvFuncContextMenu_OnFrozenChanged);
            }
        }

        [DisplayName("汇总行详细")]
        [Category("汇总行")]
        [TypeConverter(typeof(DgvComputeRowConverter))]
        public DgvComputeRow DgvComputeRow
        {
            get { return _dgvComputeRow; }
            // Copies only ComputeCols and ComputerRowName into the existing helper. The reference
            // passed in is not kept.
            set
            {
                _dgvComputeRow.ComputeCols = value.ComputeCols;
                _dgvComputeRow.ComputerRowName = value.ComputerRowName;
            }
        }
        private UI _dgvUI = new UI();
        /// <summary>
        /// DataGridView UI repainting, e.g. row numbers and row states.
        /// </summary>
        [Description("DataGridView相关界面重绘 包括行号 行状态")]
        [TypeConverter(typeof(UI.UIConverter))]
        [DisplayName("界面详细")]
        [Category("表格界面相关")]
        public UI DgvUI
        {
            get { return _dgvUI; }
            set
            {
                _dgvUI = value;
            }
        }
        /// <summary>
        /// The formulas are read only in _dataGridView_DataSourceChanged, so an edit here takes
        /// effect at the next data-source change.
        /// </summary>
        List<ComputeSetInfo> _listCsi = new List<ComputeSetInfo>();
        [DisplayName("表格行公式")]
        [Category("功能")]
        [Description("设置表格数据源行公式，公式支持表格数据源列之间的计算，公式格式应符合DataTable的Expression")]
        [Editor(typeof(ComputeSettingEditor), typeof(UITypeEditor))]
        public List<ComputeSetInfo> ListCSI
        {
            get { return _listCsi; }
            set { _listCsi = value; }
        }
        private bool _allowShowHideColumn = false;
        /// <summary>
        /// The selector is handed the grid and CanSelectColumns only in EndInit and in the
        /// DataGridView setter. The AllowShowHideColumn setter leaves it alone.
        /// </summary>
        private DataGridViewColumnSelector dgcs = new DataGridViewColumnSelector();
        [Description("指示是否允许用户选择隐藏或显示表格中的列")]
        [DefaultValue(false)]
        [DisplayName("允许调整可见列")]
        [Category("功能")]
        public bool AllowShowHideColumn
        {
            get { return _allowShowHideColumn; }
            set
            {
                _allowShowHideColumn = value;
                // Outside design mode only the flag changes. In design mode the list is rebuilt at
                // once so the property grid shows it.
                if (this.DesignMode)
                {
                    if (_allowShowHideColumn)
                    {
                        if (_dataGridView != null)
                        {
                            List<String> varNames = new List<string>();
                            foreach (DataGridViewColumn column in _dataGridView.Columns)
                            {
                                // Unbound columns, which have an empty DataPropertyName, and
                                // hidden columns are left out. For example, a visible column bound
                                // to Id, a hidden one bound to Memo and an unbound button column
                                // give { "Id" }.
                                if (column.DataPropertyName != "" && column.Visible)
                                    varNames.Add(column.DataPropertyName);
                            }
                            _canSelectColumns = varNames.ToArray();
                        }
                        else
                            _canSelectColumns = null;
                    }
                    else
                        _canSelectColumns = null;
                }
            }
        }
        [Description("指示用户可以选择隐藏或显示的表格中的列")]
        [Category("功能")]
        [DisplayName("允许调整可见性的列")]
        public String[] CanSelectColumns
        {
            // Can be set directly, but turning on AllowShowHideColumn in design mode, or assigning
            // DataGridView while it is on, overwrites it.
            get { return _canSelectColumns; }
            set { _canSelectColumns = value; }
        }
        /// <summary>
        /// 拖拽
        /// </summary>
        private bool _allowDropCopy = false;
        [DisplayName("是否允许拖拽复制")]
        [DefaultValue(false)]
        [Category("单元格拖拽复制")]
        public bool AllowDropCopy
        {
            get { return _allowDropCopy; }
            set
            {
                _allowDropCopy = value;
                // The flag reaches the helper even before EndInit. Attaching or detaching the grid
                // waits until initialisation has finished.
                _dgvCellDropCopy.AllowDropCopy = value;
                if (_isInitFinished)
                {
                    if (_allowDropCopy)
                    {
                        // Any exception from the attach step is caught and ignored, so it does not
                        // escape the setter.
                        try
                        {
                            _dgvCellDropCopy.AllowDropCopy = _allowDropCopy;
                            _dgvCellDropCopy.DataGridView = _dataGridView;
                        }
                        catch (Exception) { }
                    }
                    else
                    {
                        _dgvCellDropCopy.DataGridView = null;
                    }
                }
            }
        }
        #region field
        DataGridView _dataGridView = null;
        /// <summary>
        /// These are WinForms timers, so their Tick handlers run on the UI thread. _timerShow fades
        /// the header bar in and _timeClose closes it.
        /// </summary>
        Timer _timerShow = new Timer();
        Timer _timeClose = new Timer();
        #endregion
        [Category("单元格拖拽复制")]
        [DisplayName("关系列")]
        public List<ColRelation> ColRelation
        {
            get
            {
                // Attaches the drop-copy helper to the current grid the first time the relations
                // are read, if drop copy is on and the helper still holds another grid or none.
                if (_dgvCellDropCopy.DataGridView != _dataGridView && _allowDropCopy)
                {
                    _dgvCellDropCopy.DataGridView = _dataGridView;
                }
                return _dgvCellDropCopy.ColRelation;
            }
            set
            {
                _dgvCellDropCopy.ColRelation = value;
            }
        }
        /// <summary>
        /// Context menu binding defaults to on and the summary row defaults to off, matching the
        /// DefaultValue attributes of their properties.
        /// </summary>
        bool _allowBindingContextMenu = true;
        bool _isAddComputeRow = false;
        DataGridView _dataGridViewComputer = null;
        [DisplayName("绑定的DataGridView控件")]
        [Category("控件")]
        public DataGridView DataGridView
        {
            get { return _dataGridView; }
            set
            {
                // The previous grid's popup handlers are removed before the new grid is wired.
                if (_isInitFinished && _dataGridView != null && !this.DesignMode)
                {
                    _dataGridView.MouseMove -= new MouseEventHandler(_dataGridView_MouseMove);
                    _dataGridView.MouseUp -= new MouseEventHandler(_dataGridView_MouseUp);
                }
                // Before EndInit the new grid is only stored. EndInit does the wiring once.
                _dataGridView = value;
                if (_isInitFinished)
                {
                    if (_allowDropCopy)
                    {
                        _dgvCellDropCopy.AllowDropCopy = _allowDropCopy;
                        _dgvCellDropCopy.DataGridView = value;
                    }
                    // The column list is rebuilt from the new grid with the same rule as in
                    // AllowShowHideColumn, and it is cleared when the feature is off.
                    if (_allowShowHideColumn)
                    {
                        if (_dataGridView != null)
                        {
                            List<String> varNames = new List<string>();
                            foreach (DataGridViewColumn column in _dataGridView.Columns)
                            {
                                if (column.DataPropertyName != "" && column.Visible)
                                    varNames.Add(column.DataPropertyName);
                            }
                            _canSelectColumns = varNames.ToArray();
                        }
                        else
                        {
                            _canSelectColumns = null;
                        }
                        // The column selector follows the new grid and its list, as in EndInit.
                        dgcs.DataGridView = _dataGridView;
                        dgcs.CanSelectColumns = _canSelectColumns;
                    }
                    else
                        _canSelectColumns = null;
                    #region [UM]

                    // In design mode the mouse hooks, the menu and the summary helper are never
                    // given the grid.
                    if (this.DesignMode) return;
                    if (_dataGridView != null)
                    {
                        _dataGridView.MouseMove += new MouseEventHandler(_dataGridView_MouseMove);
                        _dataGridView.MouseUp += new MouseEventHandler(_dataGridView_MouseUp);
                    }
                    this._dgvUI.DataGridView = value;
                    try
                    {
                        this._dgvFuncContextMenu.DataGridView = value;
                    }
                    catch (Exception) { }
                    // The grid goes to the summary helper when the summary row is on. When the
                    // grid is cleared, the helper gets null and so detaches.
                    if (_isAddComputeRow || _dataGridView == null)
                    {
                        _dgvComputeRow.DataGridViewDetail = value;
                    }
                    #endregion
                }
            }
        }


        /// <summary>
        /// Handles only right-clicks. A click on a column header shows the tool bar above that
        /// header. A right-click anywhere else starts the one-second close timer if the bar is
        /// showing.
        /// </summary>
        void _dataGridView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Nothing happens when the context menu is off or when none of sort, filter and
                // cell format is enabled. The delete and paste flags play no part here.
                if (!AllowBindingContextMenu || (!_dgvFuncContextMenu.AllowColumnFilter && !_dgvFuncContextMenu.AllowMulColumnSort && !_dgvFuncContextMenu.AllowCellFormat))
                {

                }
                else
                {
                    DataGridView.HitTestInfo hti = _dataGridView.HitTest(e.X, e.Y);

                    // RowIndex -1 with a column index of 0 or more is a column header cell. The
                    // top-left header cell and row headers fall to the else branch.
                    if (hti != null && hti.RowIndex == -1 && hti.ColumnIndex > -1)
                    {
                        // The bar is built once and then reused. Its items are chosen by the
                        // feature flags at that first build, so later flag changes do not add or
                        // remove buttons.
                        if (_tsddBar == null)
                        {
                            _tsddBar = new ToolStripDropDown();
                            _tsddBar.Padding = Padding.Empty;
                            _tsddBar.DropShadowEnabled = false;

                            // MouseLeave on the grid is hooked here, together with the bar, so it
                            // is subscribed only once.
                            _dataGridView.MouseLeave += new EventHandler(_dataGridView_MouseLeave);

                            _tsddBar.MouseEnter += new EventHandler(_tsddBar_MouseEnter);
                            _tsddBar.MouseLeave += new EventHandler(_tsddBar_MouseLeave);
                            _tsddBar.Opacity = 0.62;
                            // One row of buttons. Mono's drop-down fails in the stack-with-overflow
                            // layouts, so a left-to-right flow lays the row out.
                            _tsddBar.LayoutStyle = ToolStripLayoutStyle.Flow;
                            ((FlowLayoutSettings)_tsddBar.LayoutSettings).FlowDirection = FlowDirection.LeftToRight;
                            _tsbSort = new ToolStripButton("排序", talraLin.Properties.Resources.down, TsbClickCommand);
                            _tsbSort.ToolTipText = "排序";
                            _tsbSort.DisplayStyle = ToolStripItemDisplayStyle.Image;
                            _tsbCancelSort = new ToolStripButton("取消排序", talraLin.Properties.Resources.Canceldown, TsbClickCommand);
                            _tsbCancelSort.ToolTipText = "取消排序";
                            _tsbCancelSort.DisplayStyle = ToolStripItemDisplayStyle.Image;
                            _tsbCancelAllSort = new ToolStripButton("取消所有排序", talraLin.Properties.Resources.CancelAlldown, TsbClickCommand);
                            _tsbCancelAllSort.ToolTipText = "取消所有排序";
                            _tsbCancelAllSort.DisplayStyle = ToolStripItemDisplayStyle.Image;
                            _tsbFilter = new ToolStripButton("过滤", talraLin.Properties.Resources.Filter, TsbClickCommand);
                            _tsbFilter.ToolTipText = "过滤";
                            _tsbFilter.DisplayStyle = ToolStripItemDisplayStyle.Image;
                            _tsbCancelAllFilter = new ToolStripButton("取消所有过滤", talraLin.Properties.Resources.RemoveAllFilter, TsbClickCommand);
                            _tsbCancelAllFilter.ToolTipText = "取消所有过滤";
                            _tsbCancelAllFilter.DisplayStyle = ToolStripItemDisplayStyle.Image;
                            _tsbCellFormat = new ToolStripButton("定义单元格格式", talraLin.Properties.Resources.configure, TsbClickCommand);
                            _tsbCellFormat.ToolTipText = "定义单元格格式";
                            _tsbCellFormat.DisplayStyle = ToolStripItemDisplayStyle.Image;
                            // Sort adds three buttons, filter adds two and cell format adds one.
                            // With all three features on, the bar holds six buttons.
                            if (_dgvFuncContextMenu.AllowMulColumnSort)
                            {
                                _tsddBar.Items.Add(_tsbSort);
                                _tsddBar.Items.Add(_tsbCancelSort);
                                _tsddBar.Items.Add(_tsbCancelAllSort);
                            }
                            if (_dgvFuncContextMenu.AllowColumnFilter)
                            {
                                _tsddBar.Items.Add(_tsbFilter);
                                _tsddBar.Items.Add(_tsbCancelAllFilter);
                            }
                            if (_dgvFuncContextMenu.AllowCellFormat)
                            {
                                _tsddBar.Items.Add(_tsbCellFormat);
                            }
                            // This replaces the 0.62 set above, so the bar first appears at 0.9.
                            _tsddBar.Opacity = 0.9;
                            components.Add(_tsddBar);
                            components.Add(_timeClose);
                            components.Add(_timerShow);
                            // The Tick handlers are attached once, together with the bar.
                            _timerShow.Tick += new EventHandler(timerShow_Tick);
                            _timeClose.Tick += new EventHandler(timerAutoClose_Tick);
                        }


                        // Sort state 1 shows the up image. State 2 shows the down image. Both
                        // states show the cancel-one-sort button, and any other value hides it.
                        switch (_dgvFuncContextMenu.GetColumnSortState(hti.ColumnIndex))
                        {
                            case (1):
                                _tsbSort.Image = talraLin.Properties.Resources.up;
                                _tsbCancelSort.Visible = true;
                                break;
                            case (2):
                                _tsbSort.Image = talraLin.Properties.Resources.down;
                                _tsbCancelSort.Visible = true;
                                break;
                            default:
                                _tsbSort.Image = talraLin.Properties.Resources.down;
                                _tsbCancelSort.Visible = false;
                                break;
                        }

                        // Cell format is offered only for the listed numeric types and DateTime.
                        // Other types, including byte or a null ValueType, hide the button.
                        Type type = _dataGridView.Columns[hti.ColumnIndex].ValueType;
                        if (type == typeof(decimal)
                            || type == typeof(double)
                            || type == typeof(short)
                            || type == typeof(int)
                            || type == typeof(ulong)
                            || type == typeof(float)
                            || type == typeof(ushort)
                            || type == typeof(uint)
                            || type == typeof(long)
                            || type == typeof(DateTime))
                        {
                            _tsbCellFormat.Visible = true;
                        }
                        else
                        {
                            _tsbCellFormat.Visible = false;
                        }
                        // Every button carries this hit-test result in its Tag, so TsbClickCommand
                        // knows which column the bar was opened for.
                        foreach (ToolStripItem subItem in _tsddBar.Items)
                        {
                            subItem.Tag = hti;
                        }

                        // ColumnX and RowY are the left and top of the header cell, so AboveRight
                        // opens the bar just above that header, in grid coordinates.
                        Point p = new Point(hti.ColumnX, hti.RowY);
                        _tsddBar.Show(_dataGridView, p, ToolStripDropDownDirection.AboveRight);
                        // A pending close from a previous leave is cancelled before the fade-in
                        // timer starts.
                        _timeClose.Enabled = false;
                        _timerShow.Enabled = true;
                    }
                    else
                    {

                        if (_tsddBar != null && !_tsddBar.IsDisposed && _tsddBar.Visible)
                        {
                            _timeClose.Interval = 1000;
                            _timeClose.Enabled = true;
                            Debug.Print("mouse move close _tsddBar");
                        }
                    }
                }
            }
        }

        void _dataGridView_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Leaving the bar closes it after one second unless the pointer comes back first, because
        /// MouseEnter disables the close timer.
        /// </summary>
        void _tsddBar_MouseLeave(object sender, EventArgs e)
        {
            _timeClose.Interval = 1000;
            _timeClose.Enabled = true;
        }

        void _tsddBar_MouseEnter(object sender, EventArgs e)
        {
            _timeClose.Enabled = false;
        }


        void _tsddBar_MouseDown(object sender, MouseEventArgs e)
        {
        }


        /// <summary>
        /// Fades the bar in while it is visible, and stops itself when the grid is gone or the
        /// opacity passes 0.8.
        /// </summary>
        void timerShow_Tick(object sender, EventArgs e)
        {
            if (_dataGridView.IsDisposed)
            {
                (sender as Timer).Enabled = false;
                return;
            }
            else if (_tsddBar.Visible)
            {

                // The first tick comes after the default 100 ms and later ticks come every 200 ms.
                // From 0.62 the steps would be 0.72, then 0.82, then stop. At the usual 0.9, the
                // first tick stops the timer.
                if (_tsddBar.Opacity > 0.8)
                {
                    (sender as Timer).Enabled = false;
                }
                else
                {

                    (sender as Timer).Interval = 200;
                    _tsddBar.Opacity += 0.1;
                }
            }
            else
            {

            }
        }

        /// <summary>
        /// Leaving the grid allows 1.5 s, which is longer than the 1 s after leaving the bar, so
        /// the pointer can move from the grid onto the bar, where MouseEnter cancels the close.
        /// </summary>
        void _dataGridView_MouseLeave(object sender, EventArgs e)
        {
            if (_tsddBar.Visible)
            {
                _timeClose.Interval = 1500;
                _timeClose.Enabled = true;
            }
        }

        /// <summary>
        /// Closes the bar if it still exists and stops this timer.
        /// </summary>
        void timerAutoClose_Tick(object sender, EventArgs e)
        {
            if (!_tsddBar.IsDisposed) _tsddBar.Close();
            (sender as Timer).Enabled = false;
            (sender as Timer).Dispose();
        }
        /// <summary>
        /// The bar and its buttons are created lazily on the first header right-click. They are
        /// null until then.
        /// </summary>
        ToolStripDropDown _tsddBar;
        ToolStripButton _tsbSort;
        ToolStripButton _tsbCancelSort;
        ToolStripButton _tsbCancelAllSort;
        ToolStripButton _tsbFilter;
        ToolStripButton _tsbCancelAllFilter;
        ToolStripButton _tsbCellFormat;
        /// <summary>
        /// Shared Click handler for all six buttons. It dispatches on the sender and then refreshes
        /// the sort button for the column.
        /// </summary>
        private void TsbClickCommand(object sender, EventArgs e)
        {
            // With a bound source, an uncommitted new row is discarded through the currency
            // manager before any sort, filter or format action runs.
            if (_dataGridView.DataSource != null && _dataGridView.BindingContext != null)
            {
                if (_dataGridView.CurrentRow != null && _dataGridView.CurrentRow.IsNewRow)
                    _dataGridView.BindingContext[_dataGridView.DataSource].CancelCurrentEdit();
            }
            // The column comes from the hit-test stored in the Tag when the bar was shown.
            DataGridView.HitTestInfo hti = (sender as ToolStripButton).Tag as DataGridView.HitTestInfo;
            if (hti == null) return;
            // Only cancelling one column's sort closes the bar. The other actions leave it open so
            // the user can click again.
            if (sender == _tsbSort)
            {
                this._dgvFuncContextMenu.SortColumn(hti.ColumnIndex);
                _dataGridView.InvalidateColumn(hti.ColumnIndex);
            }
            else if (sender == _tsbCancelSort)
            {
                this._dgvFuncContextMenu.CancelOneColumnSort(_dataGridView.Columns[hti.ColumnIndex].Name);
                _dataGridView.Invalidate();
                _tsddBar.Close();
            }
            else if (sender == _tsbCancelAllSort)
            {
                this._dgvFuncContextMenu.CancelAllColumnSort();
            }
            else if (sender == _tsbFilter)
            {
                _dgvFuncContextMenu.ShowFilter(hti.ColumnIndex);
            }
            else if (sender == _tsbCancelAllFilter)
            {
                _dgvFuncContextMenu.CancelAllFilter();
            }
            else if (sender == _tsbCellFormat)
            {
                int i = hti.ColumnIndex;
                if (i == -1) return;
                // Loads the System.Design assembly, then finds and creates FormatStringDialog by
                // reflection. The dialog edits the column's DefaultCellStyle object directly.
                Assembly a = Assembly.LoadWithPartialName("System.Design");

                Type t = a.GetType("System.Windows.Forms.Design.FormatStringDialog", false);
                object o = Activator.CreateInstance(t, new object[] { null });
                t.GetProperty("DataGridViewCellStyle").SetValue(o, this._dataGridView.Columns[i].DefaultCellStyle, null);
                t.InvokeMember("ShowDialog",
                               BindingFlags.InvokeMethod,
                               null,
                               o,
                               null);

                // This runs after the dialog closes, whatever the user chose, because the
                // ShowDialog result is not read.
                _dgvUI.SaveColunmSettingInfo();
            }
            // Same mapping as in _dataGridView_MouseUp, so the sort image and the cancel button
            // reflect the state after the action.
            switch (_dgvFuncContextMenu.GetColumnSortState(hti.ColumnIndex))
            {
                case (1):
                    _tsbSort.Image = talraLin.Properties.Resources.up;
                    _tsbCancelSort.Visible = true;
                    break;
                case (2):
                    _tsbSort.Image = talraLin.Properties.Resources.down;
                    _tsbCancelSort.Visible = true;
                    break;
                default:
                    _tsbSort.Image = talraLin.Properties.Resources.down;
                    _tsbCancelSort.Visible = false;
                    break;
            }
        }
        [DisplayName("是否提供上下文菜单")]
        [Category("上下文菜单及其他")]
        [DefaultValue(true)]
        public bool AllowBindingContextMenu
        {
            get { return _allowBindingContextMenu; }
            set
            {
                _allowBindingContextMenu = value;
                if (_isInitFinished)
                {
                    if (_allowBindingContextMenu)
                    {
                        // Gives the menu the grid only when it has none, so a grid it already
                        // holds is not replaced.
                        if (_dgvFuncContextMenu.DataGridView == null) _dgvFuncContextMenu.DataGridView = _dataGridView;

                    }
                    else
                    {
                        _dgvFuncContextMenu.DataGridView = null;
                    }
                }
            }
        }
        #region 汇总行
        /// <summary>
        /// After EndInit, switching this on hands the current grid to the summary helper as the
        /// detail grid, and switching it off gives that helper null.
        /// </summary>
        [Category("汇总行")]
        [DefaultValue(false)]
        [DisplayName("是否添加汇总行")]
        public bool IsAddComputeRow
        {
            get { return _isAddComputeRow; }
            set
            {
                _isAddComputeRow = value;
                if (_isInitFinished)
                {
                    if (_isAddComputeRow)
                    {
                        _dgvComputeRow.DataGridViewDetail = _dataGridView;
                    }
                    else
                    {
                        _dgvComputeRow.DataGridViewDetail = null;
                    }
                }
            }

        }
        [Category("汇总行")]
        [DisplayName("计算行表格")]
        public DataGridView DataGridViewComputer
        {
            get
            {
                return _dataGridViewComputer;
            }
            set
            {
                _dataGridViewComputer = value;
                // With the summary row on, the grid becomes the helper's compute grid. EndInit
                // repeats this step after initialisation.
                if (_isInitFinished)
                {
                    if (_isAddComputeRow)
                    {
                        _dgvComputeRow.DataGridViewCompute = _dataGridViewComputer;
                    }
                    else
                    {
                        _dgvComputeRow.DataGridViewDetail = null;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Mirrors frozen columns onto the summary grid, reading only Col.X. An X of -1 unfreezes
        /// every column. Otherwise columns 0 through X are frozen, so X = 2 freezes columns 0, 1
        /// and 2, and columns after X keep their Frozen value.
        /// </summary>
        void _dgvFuncContextMenu_OnFrozenChanged(object sender, Point Col)
        {
            if (_isAddComputeRow && _dataGridViewComputer != null)
            {
                if (Col.X == -1)
                {
                    foreach (DataGridViewColumn col in _dataGridViewComputer.Columns)
                    {
                        col.Frozen = false;
                    }
                }
                else
                {
                    for (int i = 0; i < _dataGridViewComputer.Columns.Count; i++)
                    {
                        if (i > Col.X)
                            break;

                        _dataGridViewComputer.Columns[i].Frozen = true;
                    }
                }
            }

        }
        #endregion
        #region ISupportInitialize
        /// <summary>
        /// Starts true, so setters act immediately when the component is used without BeginInit and
        /// EndInit.
        /// </summary>
        bool _isInitFinished = true;
        public void BeginInit()
        {
            _isInitFinished = false;
        }

        /// <summary>
        /// Wires everything that the setters deferred. Drop copy and the column selector come
        /// first, then the design-mode cut-off, then events, the helpers and the summary grid.
        /// </summary>
        public void EndInit()
        {
            _isInitFinished = true;
            if (_isInitFinished)
            {
                if (_allowDropCopy)
                {
                    try
                    {

                        _dgvCellDropCopy.AllowDropCopy = _allowDropCopy;
                        _dgvCellDropCopy.DataGridView = _dataGridView;
                    }
                    catch (Exception ex) { }
                }
                else
                {
                    _dgvCellDropCopy.DataGridView = null;
                }
                if (_allowShowHideColumn)
                {
                    dgcs.DataGridView = _dataGridView;
                    dgcs.CanSelectColumns = _canSelectColumns;
                }
                else
                    dgcs.DataGridView = null;
                if (_allowDropCopy)
                {
                    _dgvCellDropCopy.DataGridView = _dataGridView;
                }
                #region 功能绑定
                // The design-mode return also skips the summary-grid step at the end of this
                // method.
                if (this.DesignMode) return;
                if (_dataGridView != null)
                {
                    _dataGridView.MouseMove += new MouseEventHandler(_dataGridView_MouseMove);
                    _dataGridView.MouseUp += new MouseEventHandler(_dataGridView_MouseUp);
                    // DataSourceChanged is subscribed here, so the ListCSI formulas are applied
                    // whenever the bound grid's source changes after initialisation.
                    _dataGridView.DataSourceChanged += new EventHandler(_dataGridView_DataSourceChanged);
                }
                // SaveFormat is set before the grid is handed over, taking its value from the
                // cell-format flag.
                this._dgvUI.SaveFormat = this._dgvFuncContextMenu.AllowCellFormat;
                this._dgvUI.DataGridView = _dataGridView;
                try
                {
                    this._dgvFuncContextMenu.DataGridView = _dataGridView;
                }
                catch (Exception ex) { }

                if (_isAddComputeRow || _dataGridView == null)
                {
                    _dgvComputeRow.DataGridViewDetail = _dataGridView;
                }
                // Once the grid is bound, the menu keeps it when the context menu is on and is
                // detached when it is off.
                if (_allowBindingContextMenu)
                {
                    if (_dgvFuncContextMenu.DataGridView == null) _dgvFuncContextMenu.DataGridView = _dataGridView;

                }
                else
                {
                    _dgvFuncContextMenu.DataGridView = null;
                }

                #endregion
            }
            // Runs even when initialisation had not been begun. With the summary row on, the
            // summary grid is handed over as the compute grid.
            if (_isAddComputeRow)
            {
                _dgvComputeRow.DataGridViewCompute = _dataGridViewComputer;
            }
            else
            {
                _dgvComputeRow.DataGridViewDetail = null;
            }
        }

        /// <summary>
        /// Applies each ListCSI formula as a DataColumn expression on the bound table whenever the
        /// data source changes, and makes the grid column GridColName read-only as GridColReadOnly
        /// says. Entries with an empty expression are skipped. DataColName must name an existing
        /// column of that table.
        /// </summary>
        void _dataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            // If the source cannot be resolved to a DataTable, no formula is applied.
            DataTable dt = this.GetDataTableFromDataSource(_dataGridView.DataSource);
            if (dt == null) return;
            // For example, DataColName "Amount" with ColExpression "Price * Qty" turns the table
            // column Amount into a computed column, and GridColReadOnly then sets the grid column
            // named in GridColName.
            foreach (ComputeSetInfo item in this.ListCSI)
            {
                if (item.ColExpression != "")
                {
                    dt.Columns[item.DataColName].Expression = item.ColExpression;
                    if (item.GridColName != null && _dataGridView.Columns.Contains(item.GridColName))
                        _dataGridView.Columns[item.GridColName].ReadOnly = item.GridColReadOnly;
                }
            }
        }

        /// <summary>
        /// Resolves the table behind the data source. A DataSet yields the table the grid's
        /// DataMember names, or its first table, and a BindingSource is resolved through the list
        /// it shows. Any other source, or null, gives null.
        /// </summary>
        private DataTable GetDataTableFromDataSource(object datasource)
        {
            DataTable dt;
            // A DataTable is returned as is, and a DataView gives its Table. For a BindingSource
            // bound to a DataTable, List is a DataView, so the recursion returns that table.
            if (datasource is DataSet)
            {
                DataSet ds = datasource as DataSet;
                // If DataMember does not name a table, as with an empty DataMember or the name of
                // a missing table, the first table is used.
                dt = ds.Tables.Contains(_dataGridView.DataMember) ? ds.Tables[_dataGridView.DataMember] : ds.Tables[0];
            }
            else if (datasource is DataTable)
                dt = datasource as DataTable;
            else if (datasource is DataView)
                dt = (datasource as DataView).Table;
            else if (datasource is BindingSource)
                dt = GetDataTableFromDataSource((datasource as BindingSource).List);
            else
                dt = null;
            return dt;
        }
        #endregion
    }
}
