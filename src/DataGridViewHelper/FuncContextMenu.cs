/*
 * Adds a right-click menu and header behaviour to a DataGridView. The menu copies the selection to
 * the clipboard as tab text and CSV, exports to a CSV or .xls file, pastes tab-separated clipboard
 * text, deletes rows and freezes rows or columns, and it also keeps a multi-column sort. Assigning
 * the DataGridView property runs Dispose to unhook the old grid and then Init to build the menus
 * and hook the new grid's events. The sort state lives in _dicColumnSorted and SortCols:
 * SortGridView turns it into a Sort string on a DataView or BindingSource source, and CellPainting
 * draws arrows and priority numbers from it. Freeze state lives in _frozenPos, and Paste works
 * with the DataError handler through the InPasting and hasPasteError flags.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Collections;

using System.ComponentModel;
using System.Drawing.Design;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using DataGridViewHelper;
using Microsoft.Office.Interop.Excel;

namespace DataGridViewHelper
{
    /// <summary>
    /// The grid, the filter manager, the menus and the menu items are marked NonSerialized, so they
    /// are not serialized; the option flags and the plain sort and freeze fields are not marked.
    /// </summary>
    [Serializable]
    public class FuncContextMenu
    {
        /// <summary>
        /// When true, Init returns at once, so no menu is built and no grid event is hooked. Only
        /// the bool constructor sets it.
        /// </summary>
        private bool _designMode = false;
        /// <summary>
        /// The grid being served. It is null until set through a constructor or the DataGridView
        /// property, and the menu and sort handlers use it without checking, so they need a grid.
        /// </summary>
        [NonSerialized]
        private DataGridView _dataGridView = null;
        /// <summary>
        /// Created only by Init, and only when AllowColumnFilter is true; otherwise it stays null.
        /// CellPainting checks for null, but ShowFilter and CancelAllFilter call it directly.
        /// </summary>
        [NonSerialized]
        private DgvFilterManager _dgvFilterManager = null;
        /// <summary>
        /// 右键菜单
        /// </summary>
        [NonSerialized]
        private ContextMenuStrip _cms = new ContextMenuStrip();
        /// <summary>
        /// 列排序右键菜单
        /// </summary>
        [NonSerialized]
        private ContextMenuStrip _cmsHeader = new ContextMenuStrip();

        /// <summary>
        /// The copy item shown on the cell menu; the copy-with-header item is added both as its
        /// drop-down and as a top-level entry.
        /// </summary>
        [NonSerialized]
        private ToolStripMenuItem tsb_copy = new ToolStripMenuItem("复制", talraLin.Properties.Resources.copy);
        /// <summary>
        /// Gets the Ctrl+C shortcut and the same Copy handler in Init.
        /// </summary>
        [NonSerialized]
        private ToolStripMenuItem tsb_copyContext = new ToolStripMenuItem("复制", talraLin.Properties.Resources.copy);
        //复制包含表头
        [NonSerialized]
        private ToolStripMenuItem tsb_copyIncludeHeader = new ToolStripMenuItem("复制包含表头", talraLin.Properties.Resources.copy);

        /// <summary>
        /// Exports the whole grid; holding Shift at click time exports it transposed, one line per
        /// column.
        /// </summary>
        [NonSerialized]
        private ToolStripMenuItem tsb_ExportCsv = new ToolStripMenuItem("导出", talraLin.Properties.Resources.export);

        [NonSerialized]
        private ToolStripMenuItem tsb_paste = new ToolStripMenuItem("粘贴", talraLin.Properties.Resources.paste);

        [NonSerialized]
        private ToolStripMenuItem tsb_delete = new ToolStripMenuItem("删除", talraLin.Properties.Resources.delete);

        /// <summary>
        /// Goes on the header menu. A ToolStripItem has one owner at a time, so the cell menu needs
        /// the separate copy tsb_cancelSort1.
        /// </summary>
        [NonSerialized]
        private ToolStripMenuItem tsb_cancelSort = new ToolStripMenuItem("取消所有列排序", talraLin.Properties.Resources.down);
        /// <summary>
        /// The cancel-all item for the cell menu. _cms_Opening enables it only while some column is
        /// sorted.
        /// </summary>
        [NonSerialized]
        private ToolStripMenuItem tsb_cancelSort1 = new ToolStripMenuItem("取消所有列排序", talraLin.Properties.Resources.down);
        /// <summary>
        /// Its Tag must hold a column name before it is clicked, because the click handler reads
        /// Tag.ToString() as the column to unsort.
        /// </summary>
        [NonSerialized]
        private ToolStripMenuItem tsb_cancelOneColSort = new ToolStripMenuItem("取消当前列排序", talraLin.Properties.Resources.down);

        /// <summary>
        /// The freeze and unfreeze items are enabled one at a time by _cms_Opening, depending on
        /// whether _frozenPos holds a freeze.
        /// </summary>
        [NonSerialized]
        private ToolStripMenuItem tsb_frooze = new ToolStripMenuItem("冻结", talraLin.Properties.Resources._lock);
        [NonSerialized]
        private ToolStripMenuItem tsb_unfrooze = new ToolStripMenuItem("取消冻结", talraLin.Properties.Resources.unlocked);

        //调整列顺序
        [NonSerialized]
        private ToolStripMenuItem tsb_orderColumns = new ToolStripMenuItem("调整列顺序", talraLin.Properties.Resources.configure);

        #region 几个关键属性
        /// <summary>
        /// Read on every menu opening, so a change takes effect the next time the menu opens.
        /// </summary>
        private bool _allowShowPaste = true;
        [DisplayName("显示粘贴")]
        [DefaultValue(true)]
        public bool AllowShowPaste
        {
            get { return _allowShowPaste; }
            set { _allowShowPaste = value; }
        }
        /// <summary>
        /// Read on every menu opening. Delete also needs an editable grid, AllowUserToDeleteRows
        /// and at least one whole row selected.
        /// </summary>
        private bool _allowShowDelete = true;
        [DisplayName("显示删除")]
        [DefaultValue(true)]
        public bool AllowShowDelete
        {
            get { return _allowShowDelete; }
            set { _allowShowDelete = value; }
        }

        /// <summary>
        /// Init reads this to switch Automatic columns to Programmatic, and every sort and paint
        /// handler returns early when it is false. Turning it off after Init leaves those columns
        /// Programmatic.
        /// </summary>
        private bool _allowMulColumnSort = true;
        [DefaultValue(true)]
        [DisplayName("允许多行排序")]
        //允许多列同时排序
        public bool AllowMulColumnSort
        {
            get { return _allowMulColumnSort; }
            set { _allowMulColumnSort = value; }
        }
        /// <summary>
        /// Read only by Init, so it must be set before the grid is assigned; changing it later does
        /// not create or drop the filter manager.
        /// </summary>
        private bool _allowColumnFilter = true;
        [DisplayName("允许列过滤")]
        [DefaultValue(true)]
        public bool AllowColumnFilter
        {
            get { return _allowColumnFilter; }
            set { _allowColumnFilter = value; }
        }
        private bool _allowCellFormat = false;
        [DisplayName("允许单元格自定义格式")]
        [DefaultValue(false)]
        public bool AllowCellFormat
        {
            get { return _allowCellFormat; }
            set { _allowCellFormat = value; }
        }
        private bool _returnToTab = false;
        [DefaultValue(false)]
        [DisplayName("回车跳到同行单元格")]
        public bool ReturnToTab
        {
            get { return _returnToTab; }
            set
            {
                if (_dataGridView != null)
                {
                    // Removing first keeps at most one subscription. Delegates with the same
                    // target and method compare equal, so this removes one added earlier, and
                    // removing one that was never added does nothing.
                    _dataGridView.KeyDown -= new KeyEventHandler(_dataGridView_KeyDown);
                    if (value)
                        _dataGridView.KeyDown += new KeyEventHandler(_dataGridView_KeyDown);
                }

                _returnToTab = value;
            }
        }

        /// <summary>
        /// Enter is turned into a Tab keystroke through SendKeys, so Enter moves to the next cell
        /// in the same row. Setting Handled asks the grid not to act on the Enter key itself.
        /// </summary>
        void _dataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                SendKeys.Send("{tab}");
                e.Handled = true;
            }
        }

        #endregion

        //列排序状态记录 1:ASC 2:DESC
        private Dictionary<string, int> _dicColumnSorted = new Dictionary<string, int>();
        /// <summary>
        /// 构造
        /// </summary>
        public FuncContextMenu()
        {
        }
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="dgv"></param>
        public FuncContextMenu(DataGridView dgv)
        {
            // Stores the grid but does not call Init, so the caller must call Init before the menu
            // or any grid hook exists.
            _dataGridView = dgv;
        }
        public FuncContextMenu(bool designMode)
        {
            // With designMode true, Init does nothing, which keeps menus and hooks off a grid in a
            // designer.
            _designMode = designMode;
        }

        /// <summary>
        /// 属性适用的DataGridView
        /// </summary>
        [Browsable(false)]
        public DataGridView DataGridView
        {
            get { return _dataGridView; }
            set
            {
                // Acts only on a change of grid, so assigning the same grid twice can't subscribe
                // the handlers twice. Sort and freeze state are not reset, so they carry over to
                // the next grid.
                if (_dataGridView != value)
                {
                    Dispose();
                    _dataGridView = value;
                    Init();
                }
            }
        }

        /// <summary>
        /// 自定义菜单项初始化
        /// </summary>
        public void Init()
        {
            // Init can run before a grid is known: the menus are built first, and the grid hooks
            // follow only when _dataGridView is set.
            if (_designMode) return;
            // The previous menu is released; its items are taken off first, as they go on the new
            // one.
            if (_cms != null)
            {
                _cms.Items.Clear();
                _cms.Dispose();
            }
            _cms = new ContextMenuStrip();

            // These += calls are not undone by Init itself. Dispose removes them, so a repeated
            // Init must come after Dispose, as the DataGridView setter does, or each click would
            // run its handler twice.
            tsb_copy.Click += new EventHandler(Copy);
            tsb_copy.DropDownItems.Add(tsb_copyIncludeHeader);
            tsb_copyIncludeHeader.Click += new EventHandler(Copy);
            tsb_copyContext.Click += new EventHandler(Copy);
            tsb_copyContext.ShortcutKeys = Keys.C | Keys.Control;
            tsb_ExportCsv.Click += new EventHandler(ExportCvs);

            tsb_ExportCsv.ToolTipText = "按住[Shift]建,行列转换后导出.";

            tsb_paste.Click += new EventHandler(Paste);
            tsb_paste.ShortcutKeys = Keys.V | Keys.Control;

            tsb_delete.Click += new EventHandler(Delete);

            tsb_cancelSort.Click += new EventHandler(CancelAllColumnSort);
            tsb_cancelSort1.Click += new EventHandler(CancelAllColumnSort);
            tsb_cancelOneColSort.Click += new EventHandler(CancelOneColumnSort);

            tsb_frooze.Click += new EventHandler(Frozen);
            tsb_unfrooze.Click += new EventHandler(UnFrozen);

            tsb_orderColumns.Click += new EventHandler(tsb_orderColumns_Click);

            // Sets the order of the cell menu: copy, export, paste, delete, the freeze items,
            // cancel-all-sort and column order, with separators between the groups.
            _cms.Items.Clear();
            _cms.Items.Add(tsb_copy);
            _cms.Items.Add(tsb_copyIncludeHeader);
            _cms.Items.Add(tsb_ExportCsv);
            _cms.Items.Add(new ToolStripSeparator());
            _cms.Items.Add(tsb_paste);
            _cms.Items.Add(tsb_delete);

            _cms.Items.Add(new ToolStripSeparator());
            _cms.Items.Add(tsb_frooze);
            _cms.Items.Add(tsb_unfrooze);
            _cms.Items.Add(tsb_cancelSort1);

            _cms.Items.Add(tsb_orderColumns);

            // _cmsHeader is not recreated here, unlike _cms; it only receives the one-column and
            // all-column cancel items.
            _cmsHeader.Items.Add(tsb_cancelOneColSort);
            _cmsHeader.Items.Add(tsb_cancelSort);

            // Everything past this point hooks the grid, so a null grid gets menus but no
            // behaviour.
            if (_dataGridView == null) return;
            _dataGridView.ContextMenuStrip = _cms;
            _cms.Opening += new CancelEventHandler(_cms_Opening);
            // A ReturnToTab set before the grid was assigned attaches its handler now.
            ReturnToTab = _returnToTab;


            // The filter manager is bound to this grid. Dispose drops it, and the next Init makes
            // a new one.
            if (_allowColumnFilter)
            {
                //列过滤
                _dgvFilterManager = new DgvFilterManager(_dataGridView);
            }

            _dataGridView.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(_dataGridView_ColumnHeaderMouseClick);
            _dataGridView.ColumnHeaderMouseDoubleClick += new DataGridViewCellMouseEventHandler(_dataGridView_ColumnHeaderMouseDoubleClick);

            _dataGridView.CellContextMenuStripNeeded += new DataGridViewCellContextMenuStripNeededEventHandler(_dataGridView_CellContextMenuStripNeeded);

            _dataGridView.CellPainting += new DataGridViewCellPaintingEventHandler(_dataGridView_CellPainting);
            _dataGridView.DataError += new DataGridViewDataErrorEventHandler(_dataGridView_DataError);

            _dataGridView.CellToolTipTextNeeded += new DataGridViewCellToolTipTextNeededEventHandler(_dataGridView_CellToolTipTextNeeded);

            _dataGridView.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(_dataGridView_DataBindingComplete);

            _dataGridView.CellMouseDown += new DataGridViewCellMouseEventHandler(_dataGridView_CellMouseDown);

            // An Automatic column would let the grid sort on its own when the header is clicked.
            // Programmatic columns are sorted only through SortColumn and the data source's Sort
            // string. Columns added after Init are switched later, in SortColumn.
            if (_allowMulColumnSort)
            {
                foreach (DataGridViewColumn item in _dataGridView.Columns)
                {
                    if (item.SortMode == DataGridViewColumnSortMode.Automatic)
                        item.SortMode = DataGridViewColumnSortMode.Programmatic;
                }
            }

        }

        /// <summary>
        /// Opens OrderColumnsFrm modally, owned by the grid, and hands it the same grid.
        /// </summary>
        private void tsb_orderColumns_Click(object sender, EventArgs e)
        {
            OrderColumnsFrm frm = new OrderColumnsFrm();
            frm.DataGridView = this.DataGridView;
            frm.ShowDialog(this.DataGridView);
        }
        /// <summary>
        /// 移除事件
        /// </summary>
        public void Dispose()
        {
            // Mirrors Init: each handler added there is removed here with an equal delegate. The
            // menus themselves are not disposed here; Init disposes the old _cms when it runs
            // again.
            if (_cms != null)
                _cms.Opening -= new CancelEventHandler(_cms_Opening);
            tsb_copy.Click -= new EventHandler(Copy);
            tsb_copy.DropDownItems.Add(tsb_copyIncludeHeader);
            tsb_copyIncludeHeader.Click -= new EventHandler(Copy);
            tsb_copyContext.Click -= new EventHandler(Copy);
            tsb_ExportCsv.Click -= new EventHandler(ExportCvs);

            tsb_paste.Click -= new EventHandler(Paste);

            tsb_delete.Click -= new EventHandler(Delete);

            tsb_cancelSort.Click -= new EventHandler(CancelAllColumnSort);
            tsb_cancelSort1.Click -= new EventHandler(CancelAllColumnSort);
            tsb_cancelOneColSort.Click -= new EventHandler(CancelOneColumnSort);

            tsb_frooze.Click -= new EventHandler(Frozen);
            tsb_unfrooze.Click -= new EventHandler(UnFrozen);

            tsb_orderColumns.Click -= new EventHandler(tsb_orderColumns_Click);

            // With no grid there are no grid hooks to remove, so Dispose stops after the menu
            // items.
            if (_dataGridView == null) return;
            // Detaching the menu stops the old grid from showing it after it is replaced.
            _dataGridView.ContextMenuStrip = null;


            _dataGridView.ColumnHeaderMouseClick -= new DataGridViewCellMouseEventHandler(_dataGridView_ColumnHeaderMouseClick);
            _dataGridView.ColumnHeaderMouseDoubleClick -= new DataGridViewCellMouseEventHandler(_dataGridView_ColumnHeaderMouseDoubleClick);

            _dataGridView.CellContextMenuStripNeeded -= new DataGridViewCellContextMenuStripNeededEventHandler(_dataGridView_CellContextMenuStripNeeded);

            _dataGridView.CellPainting -= new DataGridViewCellPaintingEventHandler(_dataGridView_CellPainting);
            _dataGridView.DataError -= new DataGridViewDataErrorEventHandler(_dataGridView_DataError);
            _dataGridView.CellToolTipTextNeeded -= new DataGridViewCellToolTipTextNeededEventHandler(_dataGridView_CellToolTipTextNeeded);
            _dataGridView.DataBindingComplete -= new DataGridViewBindingCompleteEventHandler(_dataGridView_DataBindingComplete);
            _dataGridView.CellMouseDown -= new DataGridViewCellMouseEventHandler(_dataGridView_CellMouseDown);
            // The filter manager belongs to this grid; Init makes a new one for the next grid.
            _dgvFilterManager = null;
        }

        #region 事件

        //取消当前列排序
        void CancelOneColumnSort(object sender, EventArgs e)
        {
            // The column name comes from the item's Tag. A null Tag throws here, so the Tag must
            // be set before the click.
            CancelOneColumnSort(tsb_cancelOneColSort.Tag.ToString());
        }

        public void CancelOneColumnSort(string ColName)
        {
            // A name that is not sorted does nothing. Otherwise both sort structures lose the name
            // together, because GetSortExp looks up every SortCols entry in the dictionary.
            if (_dicColumnSorted.ContainsKey(ColName))
            {
                _dicColumnSorted.Remove(ColName);
                SortCols.Remove(ColName);
                // Repaints the header so its arrow and number go away; SortGridView then applies
                // the remaining columns in their kept order.
                _dataGridView.InvalidateColumn(_dataGridView.Columns[ColName].Index);
                SortGridView();
            }
            return;
        }
        /// <summary>
        /// 打开列过滤
        /// </summary>
        /// <param name="colIndex"></param>
        public void ShowFilter(int colIndex)
        {
            // Needs the filter manager, so AllowColumnFilter must have been true when Init ran.
            _dgvFilterManager.ShowPopup(colIndex);
        }
        /// <summary>
        /// 取消所有列过滤
        /// </summary>
        public void CancelAllFilter()
        {
            // Turns every filter off through the filter manager, which also needs
            // AllowColumnFilter true at Init.
            _dgvFilterManager.ActivateAllFilters(false);
        }
        //取消所有列的排序
        void CancelAllColumnSort(object sender, EventArgs e)
        {
            CancelAllColumnSort();
        }

        public void CancelAllColumnSort()
        {
            // Each column is invalidated so every header arrow and number is repainted away; the
            // Clear calls below remove any remaining names.
            foreach (DataGridViewColumn item in _dataGridView.Columns)
            {
                _dicColumnSorted.Remove(item.Name);
                _dataGridView.InvalidateColumn(item.Index);
            }
            // With both structures empty, GetSortExp returns an empty string, and setting that as
            // Sort leaves the view unsorted.
            SortCols.Clear();
            _dicColumnSorted.Clear();
            SortGridView();
        }
        /// <summary>
        /// 列排序状态
        /// </summary>
        /// <param name="ColumnIndex"></param>
        /// <returns></returns>
        public int GetColumnSortState(int ColumnIndex)
        {
            // Returns 1 for ascending, 2 for descending and 0 for a column that is not sorted. An
            // index out of range throws from the Columns indexer.
            string Key = _dataGridView.Columns[ColumnIndex].Name;
            if (_dicColumnSorted.ContainsKey(Key))
            {
                return _dicColumnSorted[Key];
            }
            else
                return 0;

        }

        //在 DataGridView 控件已将数据绑定到相应的数据源后发生。
        void _dataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // A new binding brings a new view with its own Sort, so the kept sort is applied again
            // after each rebind.
            if (!_allowMulColumnSort) return;
            SortGridView();
        }
        void _dataGridView_CellContextMenuStripNeeded(object sender, DataGridViewCellContextMenuStripNeededEventArgs e)
        {
        }
        void _dataGridView_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
        }
        void _dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (!_allowMulColumnSort) return;

            // RowIndex -1 with a real column is a column header. Every other cell, including the
            // top-left corner, goes to the freeze branch.
            if (e.RowIndex == -1 && e.ColumnIndex != -1) //表头
            {
                // A column without DataPropertyName can't appear in the sort expression, so its
                // header is left to the grid's default painting.
                if (string.IsNullOrEmpty(_dataGridView.Columns[e.ColumnIndex].DataPropertyName)) return;
                Debug.Print(e.CellBounds.X.ToString());
                // When the grid is a talraLin.MutilColumnDGV and this column has an active filter,
                // background and content are not painted here. In every other case they are
                // painted before the sort glyph is drawn on top.
                if (!(_dataGridView is talraLin.MutilColumnDGV) || _dgvFilterManager == null || _dgvFilterManager[e.ColumnIndex] == null || !_dgvFilterManager[e.ColumnIndex].Active)
                {
                    e.PaintBackground(e.CellBounds, true);
                    e.PaintContent(e.CellBounds);
                }

                Image img = null;
                // An unsorted column returns without setting Handled, so the grid paints its
                // header in the usual way.
                if (!_dicColumnSorted.ContainsKey(_dataGridView.Columns[e.ColumnIndex].Name))
                {
                    return;
                }

                string ColName = _dataGridView.Columns[e.ColumnIndex].Name;
                int State = _dicColumnSorted[ColName];
                // i becomes the 1-based position of the column in SortCols, which is its sort
                // priority. With SortCols = [Name, Age], painting Age gives i = 2.
                int i = 1;
                foreach (string item in SortCols)
                {
                    if (item == ColName) { break; }
                    i++;
                }

                // State 1 (ascending) draws the down image and state 2 (descending) draws the up
                // image; any other value draws nothing.
                if (State == 1)
                {
                    img = talraLin.Properties.Resources.down;
                }
                else if (State == 2)
                {
                    img = talraLin.Properties.Resources.up;
                }

                if (img != null)
                {

                    // The glyph sits 16 px from the right edge and 18 px above the bottom, with
                    // the bold blue priority number 3 px further right and 2 px lower. For a
                    // header at X=100, width 80 and bottom 24, the image goes at (164, 6) and the
                    // digit at (167, 8).
                    e.Graphics.DrawImage(img, e.CellBounds.X + e.CellBounds.Width - 16, e.CellBounds.Bottom - 18);
                    using (Brush b = new SolidBrush(Color.Blue))
                    {
                        using (System.Drawing.Font f = new System.Drawing.Font(_dataGridView.Font, FontStyle.Bold))
                        {
                            e.Graphics.DrawString(i.ToString(), f, b, e.CellBounds.X + e.CellBounds.Width - 16 + 3, e.CellBounds.Bottom - 16);
                        }
                    }
                }

                // Handled stops the grid from painting its own header over the glyph.
                e.Handled = true;
            }
            else if (_frozenPos.X != -1 || _frozenPos.Y != -1) {
                // Runs only when a freeze is set and AllowMulColumnSort is on, because of the
                // early return above. A 2 px line in _frozenColor marks the bottom of the frozen
                // row and the right edge of the frozen column.
                using (Pen pen = new Pen(_frozenColor,2))
                {
                    // Cells on the frozen row or column are painted fully here and marked Handled,
                    // so the grid does not paint over the line. With _frozenPos = (2, -1), only
                    // the cells of column 2 get a line along their right edge.
                    if (e.RowIndex == _frozenPos.Y || e.ColumnIndex == _frozenPos.X) {
                        e.Handled = true;
                        e.PaintBackground(e.CellBounds, true);
                        e.PaintContent(e.CellBounds);
                    }

                    if (e.RowIndex == _frozenPos.Y)
                    {
                        e.Graphics.DrawLine(
                            pen,
                            e.CellBounds.Left,
                            e.CellBounds.Bottom,
                            e.CellBounds.Right,
                            e.CellBounds.Bottom);
                    }
                    if (e.ColumnIndex == _frozenPos.X)
                    {
                        e.Graphics.DrawLine(pen, e.CellBounds.Right, e.CellBounds.Top, e.CellBounds.Right, e.CellBounds.Bottom);
                    }
                }
                
            }
        }

        //双击表头
        void _dataGridView_ColumnHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (!_allowMulColumnSort) return;
            // A double-click drops this column from the sort, keeping the other columns and their
            // priority order.
            _dicColumnSorted.Remove(_dataGridView.Columns[e.ColumnIndex].Name);
            SortCols.Remove(_dataGridView.Columns[e.ColumnIndex].Name);
            // The rest of the sort is applied again and the header loses its arrow, as in
            // CancelOneColumnSort.
            _dataGridView.InvalidateColumn(e.ColumnIndex);
            SortGridView();
        }
        public void SortColumn(int colIndex)
        {
            // Each call on a new column adds it ascending, at the end of the priority list. A
            // later call toggles it between 1 and 2 and keeps its place. Example: clicking A, B,
            // then A gives {A:2, B:1} with SortCols [A, B], which is "A desc, B".
            if (!_allowMulColumnSort) return;

            // When the current row is the uncommitted new row, its edit is cancelled through the
            // binding's currency manager before the view is re-sorted.
            if (_dataGridView.DataSource != null && _dataGridView.BindingContext != null)
            {
                if (_dataGridView.CurrentRow != null && _dataGridView.CurrentRow.IsNewRow)
                    _dataGridView.BindingContext[_dataGridView.DataSource].CancelCurrentEdit();
            }

            if (!_dicColumnSorted.ContainsKey(_dataGridView.Columns[colIndex].Name))
            {
                _dicColumnSorted.Add(_dataGridView.Columns[colIndex].Name, 1);
                SortCols.Add(_dataGridView.Columns[colIndex].Name);
                // A column added after Init may still be Automatic; it is switched here so the
                // grid does not also sort it by itself.
                if (_dataGridView.Columns[colIndex].SortMode == DataGridViewColumnSortMode.Automatic)
                    _dataGridView.Columns[colIndex].SortMode = DataGridViewColumnSortMode.Programmatic;
                SortGridView();

            }
            else
            {
                // Only 1 and 2 are stored by this code; case 0 turns a zero entry back into
                // ascending.
                switch (_dicColumnSorted[_dataGridView.Columns[colIndex].Name])
                {
                    case 0:
                        _dicColumnSorted[_dataGridView.Columns[colIndex].Name] = 1;
                        break;
                    case 1:
                        _dicColumnSorted[_dataGridView.Columns[colIndex].Name] = 2;
                        break;
                    case 2:
                        _dicColumnSorted[_dataGridView.Columns[colIndex].Name] = 1;
                        break;
                    default:
                        break;
                }
                SortGridView();
            }
        }
        void _dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
        }

        void SortGridView()
        {
            // The horizontal scroll offset and the first displayed column are saved and put back
            // afterwards, so re-sorting does not move the view sideways. fIndex is -1 when no
            // scrolling column is displayed, and then it is not restored.
            int hOffset = _dataGridView.HorizontalScrollingOffset;
            int fIndex = _dataGridView.FirstDisplayedScrollingColumnIndex;

            try
            {
                // Only DataView and BindingSource sources receive a Sort string; other sources are
                // left as they are. An exception from setting Sort, such as a property name the
                // source doesn't know, is swallowed and the old order stays.
                if (_dataGridView.DataSource is System.Data.DataView)
                {
                    (_dataGridView.DataSource as System.Data.DataView).Sort = GetSortExp();
                }
                else if (_dataGridView.DataSource is System.Windows.Forms.BindingSource)
                {
                    (_dataGridView.DataSource as System.Windows.Forms.BindingSource).Sort = GetSortExp();
                }
            }
            catch { }

            _dataGridView.HorizontalScrollingOffset = hOffset;
            if (fIndex != -1) _dataGridView.FirstDisplayedScrollingColumnIndex = fIndex;
        }
        /// <summary>
        /// The sort string is built from DataPropertyName, not from the column name. For example,
        /// {A:1, B:2} gives "A, B desc". SortCols order decides the priority, as the numbers drawn
        /// on the headers show.
        /// </summary>
        string GetSortExp()
        {
            StringBuilder exp = new StringBuilder();

            foreach (string col in SortCols)
            {
                KeyValuePair<string, int> item = new KeyValuePair<string, int>(col, _dicColumnSorted[col]);
                // A zero entry counts as not sorted and adds nothing to the expression.
                if (item.Value == 0) continue;

                // A column with no DataPropertyName is skipped, but it keeps its place in
                // SortCols.
                if (string.IsNullOrEmpty(_dataGridView.Columns[item.Key].DataPropertyName))
                {
                    continue;
                }
                exp.Append(_dataGridView.Columns[item.Key].DataPropertyName);
                if (item.Value == 1)
                {
                    exp.Append(", ");
                }
                else
                {
                    exp.Append(" desc, ");
                }
            }

            string temp = exp.ToString();
            // Removes the ", " left after the last column; with no usable column the result is an
            // empty string.
            temp = temp.TrimEnd(' ', ',');
            return temp;
        }

        void _dataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only the top-left corner cell has both indexes below zero. A press there makes the
            // next menu opening cancel itself; any other cell, header cells included, lets the
            // menu open.
            if (e.ColumnIndex < 0 && e.RowIndex < 0)
                clickinggridcell = false;
            else
                clickinggridcell = true;
        }

        #endregion
        #region 右键菜单
        //表头左键不出现右键菜单
        private bool clickinggridcell = true;
        void _cms_Opening(object sender, CancelEventArgs e)
        {
            // Cancelling does not return, so the Enabled states below are still recomputed.
            if (!clickinggridcell)
                e.Cancel = true;


            //自定义菜单项相关变量及初始化
            if (_dataGridView.ReadOnly || !_allowShowPaste)
            {
                tsb_paste.Enabled = false;
            }
            else
            {

                // Paste needs exactly one selected cell as its anchor; a wider selection disables
                // it.
                if (_dataGridView.SelectedCells.Count != 1)
                {
                    tsb_paste.Enabled = false;
                }
                else
                {
                    tsb_paste.Enabled = true;
                }
            }

            // With copying disabled on the grid, both copy items are turned off.
            if (_dataGridView.ClipboardCopyMode == DataGridViewClipboardCopyMode.Disable)
            {
                tsb_copy.Enabled = false;
                tsb_copyIncludeHeader.Enabled = false;
            }

            // Delete needs an editable grid, the option turned on, AllowUserToDeleteRows and at
            // least one whole row selected through its row header.
            if (_dataGridView.ReadOnly || !_allowShowDelete || !_dataGridView.AllowUserToDeleteRows)
            {
                tsb_delete.Enabled = false;
            }
            else
            {
                if (_dataGridView.SelectedRows.Count == 0)
                {
                    tsb_delete.Enabled = false;
                }
                else
                {
                    tsb_delete.Enabled = true;
                }
            }

            // Column reordering follows the grid's own AllowUserToOrderColumns flag.
            if (_dataGridView.AllowUserToOrderColumns)
            {
                tsb_orderColumns.Enabled = true;
            }
            else
            {
                tsb_orderColumns.Enabled = false;
            }

            // Only one freeze is kept at a time: while either axis is frozen, freeze is disabled
            // and unfreeze is enabled.
            if (_frozenPos.X == -1 && _frozenPos.Y == -1)
            {
                tsb_frooze.Enabled = true;
                tsb_unfrooze.Enabled = false;
            }
            else
            {
                tsb_frooze.Enabled = false;
                tsb_unfrooze.Enabled = true;
            }


            // Cancel-all is enabled only when some current grid column has a sort entry.
            tsb_cancelSort1.Enabled = false;
            foreach (DataGridViewColumn col in _dataGridView.Columns)
            {
                if (_dicColumnSorted.ContainsKey(col.Name))
                {
                    tsb_cancelSort1.Enabled = true;
                    break;
                }
            }
        }
        void _cms_MouseClick(object sender, EventArgs e)
        {

        }
        private void Copy(object sender, EventArgs e)
        {
            // The grid's copy mode is switched only for the copy-with-header item and is restored
            // after copying. Copy(dgv) decides whether to write a header from this mode.
            DataGridViewClipboardCopyMode savedMode = _dataGridView.ClipboardCopyMode;
            if (sender == tsb_copyIncludeHeader)
            {
                _dataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
            }
            Copy(_dataGridView);
            _dataGridView.ClipboardCopyMode = savedMode;
        }
        private void Copy(DataGridView dgv)
        {
            //复制被选择的列和行
            //处理隐藏列和转场后列
            SortedDictionary<int, DataGridViewColumn> cs = new SortedDictionary<int, DataGridViewColumn>();
            // Keying by DisplayIndex orders the visible columns as they are shown, left to right;
            // DisplayIndex is unique per column, so Add never meets a duplicate key.
            foreach (DataGridViewColumn dc in dgv.Columns)
            {
                if (!dc.Visible) continue;
                cs.Add(dc.DisplayIndex, dc);
            }

            //处理矩形选择区域
            int LeftDisplayIndex = 10000;
            int TopRowIndex = 10000;
            int RightDisplayIndex = -10000;
            int BottomRowIndex = -10000;
            // The bounds are display positions, as they are compared against DisplayIndex below.
            // 10000 and -10000 are sentinels for the first comparison.
            foreach (DataGridViewCell cell in dgv.SelectedCells)
            {
                LeftDisplayIndex = Math.Min(cell.OwningColumn.DisplayIndex, LeftDisplayIndex);
                TopRowIndex = Math.Min(cell.RowIndex, TopRowIndex);
                RightDisplayIndex = Math.Max(cell.OwningColumn.DisplayIndex, RightDisplayIndex);
                BottomRowIndex = Math.Max(cell.RowIndex, BottomRowIndex);
            }

            StringBuilder sb = new StringBuilder();
            StringBuilder sbcsv = new StringBuilder();

            //输出头
            if (dgv.ClipboardCopyMode == DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText)
            {
                // Only headers inside the selected display range are written, separated by tab in
                // the text and by comma in the CSV, with a line end after the rightmost one.
                foreach (DataGridViewColumn dc in cs.Values)
                {
                    if (dc.DisplayIndex < LeftDisplayIndex || dc.DisplayIndex > RightDisplayIndex) continue;

                    sb.Append(dc.HeaderText);
                    sbcsv.Append(dc.HeaderText);
                    if (dc.DisplayIndex != RightDisplayIndex)
                    {
                        sb.Append("\t");
                        sbcsv.Append(",");
                    }
                    else
                    {
                        sb.AppendLine();
                        sbcsv.AppendLine();
                    }
                }
            }

            // Rows are walked in index order, and the loop stops past the bottom bound. The new
            // row and hidden rows are left out. With no selection, the bounds keep their sentinel
            // values and no row is written.
            foreach (DataGridViewRow row in dgv.Rows)
            {
                if (row.IsNewRow) continue;
                if (!row.Visible) continue;
                if (row.Index < TopRowIndex) continue;
                if (row.Index > BottomRowIndex) { break; }

                string sline = "";
                string sline1 = "";
                bool hasData = false;
                foreach (DataGridViewColumn dc in cs.Values)
                {
                    // An unselected cell inside the rectangle still adds an empty field, so the
                    // columns stay aligned. Selecting a and c in the same row, with b between
                    // them, gives "a\t\tc" in the text and "\"a\",,\"c\"" in the CSV for
                    // non-string columns.
                    if (!row.Cells[dc.Index].Selected)
                    {
                        if (dc.DisplayIndex < LeftDisplayIndex || dc.DisplayIndex > RightDisplayIndex) { continue; }
                        sline += "\t";
                        sline1 += ",";
                        continue;
                    }
                    hasData = true;

                    // Uses the displayed (formatted) text. In the CSV, inner quotes are doubled
                    // and the value is quoted.
                    string colval = row.Cells[dc.Index].FormattedValue.ToString();
                    string s = colval.Replace("\"", "\"\"");
                    // String columns are written as ="…" so Excel keeps the text as it is; 007
                    // stays 007 instead of becoming 7.
                    if (dc.ValueType == typeof(string))
                    {
                        sline1 += string.Format("=\"{0}\",", s);
                    }
                    else
                    {
                        sline1 += string.Format("\"{0}\",", s);
                    }

                    // Line breaks and tabs are removed from the tab text, so each cell stays one
                    // field and each row stays one line. Paste's field-count check depends on
                    // that.
                    colval = colval.Replace("\n", "");
                    colval = colval.Replace("\r", "");
                    colval = colval.Replace("\t", "");
                    sline += string.Format("{0}\t", colval);
                }

                // A row with no selected cell in it is dropped, so selecting cells in rows 1 and 3
                // yields two lines. hasData guarantees a trailing separator to cut off.
                if (hasData)
                {
                    sline1 = sline1.Substring(0, sline1.Length - 1);
                    sbcsv.AppendLine(sline1);

                    sline = sline.Substring(0, sline.Length - 1);
                    sb.AppendLine(sline);
                }
            }
            DataObject doo = new DataObject();

            // The CSV bytes are encoded as GB2312, with UTF-8 used only if that encoding comes
            // back null.
            Encoding encoding = Encoding.GetEncoding("GB2312");
            if (encoding == null) encoding = Encoding.UTF8;

            byte[] byt = encoding.GetBytes(sbcsv.ToString());

            // The same CSV stream is stored under three format names, so a program asking for any
            // one of them finds it.
            MemoryStream ms = new MemoryStream(byt);
            doo.SetData(DataFormats.CommaSeparatedValue, ms);
            doo.SetData("CSV", ms);
            doo.SetData("Csv", ms);


            // The tab text goes in as Unicode text; this is what plain-text pastes, and this
            // class's own Paste, receive.
            doo.SetText(sb.ToString(), TextDataFormat.UnicodeText);


            // Passing true keeps the data on the clipboard after the application exits.
            Clipboard.SetDataObject(doo, true);
        }
        private void ExportCvs(object sender, EventArgs e)
        {
            // Shift is read when the item is clicked. The test is an exact match, so Shift
            // together with Ctrl or Alt counts as a normal export.
            if (_dataGridView == null) return;
            bool isSwap = false;
            if (Control.ModifierKeys == Keys.Shift) { isSwap = true; }

            System.Windows.Forms.SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Excel文件(*.xls)|*.xls|表格数据文件(*.csv)|*.csv";
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only the .xls extension, in any letter case, goes to Excel automation; any other
                // name is written as CSV. A failure to start Excel lands in the catch below.
                if (saveFileDialog.FileName.EndsWith(".xls", StringComparison.CurrentCultureIgnoreCase))
                {
                    try
                    {
                        if (isSwap)
                            ExportXlsSwap(saveFileDialog.FileName, _dataGridView);
                        else
                            ExportXls(saveFileDialog.FileName, _dataGridView);
                    }
                    catch
                    {
                        MessageBox.Show("导出失败:\r\n 请检查是否本机已安装Excel软件.\r\n提示:\r\n您可以导出CSV格式.", "导出");
                    }

                }
                else
                {
                    if (isSwap)
                        ExportCsvSwap(saveFileDialog.FileName, _dataGridView);
                    else
                        ExportCsv(saveFileDialog.FileName, _dataGridView);
                }
            }
        }
        
        /// <summary>
        /// Writes all visible columns in display order and every row except the new row, hidden
        /// rows included. Raw cell values are used, not the formatted text that Copy uses. Returns
        /// false after showing the error when the file can't be written.
        /// </summary>
        public bool ExportCsv(string filename, DataGridView dgv)
        {
            //处理显示和转换后列的顺序
            List<DataGridViewColumn> cols = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn item in dgv.Columns)
            {
                if (item.Visible) cols.Add(item);
            }
            cols.Sort(delegate(DataGridViewColumn c1, DataGridViewColumn c2)
            {
                return c1.DisplayIndex.CompareTo(c2.DisplayIndex);
            });

            StringBuilder sb = new StringBuilder();

            //处理头部
            foreach (DataGridViewColumn item in cols)
            {
                // Each header is quoted and followed by a comma, so every line, data lines too,
                // ends with a trailing comma.
                sb.AppendFormat("\"{0}\",", item.HeaderText);
            }
            sb.Append("\r\n");

            foreach (DataGridViewRow row in dgv.Rows)
            {
                if (row.IsNewRow) continue;
                foreach (DataGridViewColumn item in cols)
                {
                    // String columns use the ="…" form from FormatCsvString, and other columns use
                    // the plain value.
                    if (item.ValueType == typeof(string))
                    {
                        sb.Append(FormatCsvString(row.Cells[item.Index].Value));
                    }
                    else
                        sb.Append(FormatCsvNoString(row.Cells[item.Index].Value));
                }
                sb.Append("\r\n");
            }

            try
            {
                // File.WriteAllText with Encoding.UTF8 writes a byte order mark, which Excel uses
                // to read the text as UTF-8.
                File.WriteAllText(filename, sb.ToString(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Writes the grid transposed: an empty first line, then one line per visible column
        /// holding its quoted header followed by that column's value in every row. Columns Name and
        /// Age with rows (Tom, 3) and (Ann, 5) give "\"Name\",=\"Tom\",=\"Ann\"," and
        /// "\"Age\",3,5,".
        /// </summary>
        public bool ExportCsvSwap(string filename, DataGridView dgv)
        {
            //处理显示和转换后列的顺序
            List<DataGridViewColumn> cols = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn item in dgv.Columns)
            {
                if (item.Visible) cols.Add(item);
            }
            cols.Sort(delegate(DataGridViewColumn c1, DataGridViewColumn c2)
            {
                return c1.DisplayIndex.CompareTo(c2.DisplayIndex);
            });

            StringBuilder sb = new StringBuilder();

            //处理头部
            sb.Append("\r\n");

            foreach (DataGridViewColumn item in cols)
            {

                sb.AppendFormat("\"{0}\",", item.HeaderText);

                foreach (DataGridViewRow row in dgv.Rows)
                {
                    if (row.IsNewRow) continue;
                    if (item.ValueType == typeof(string))
                    {
                        sb.Append(FormatCsvString(row.Cells[item.Index].Value));
                    }
                    else
                        sb.Append(FormatCsvNoString(row.Cells[item.Index].Value));
                }
                sb.Append("\r\n");
            }

            try
            {
                File.WriteAllText(filename, sb.ToString(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Starts Excel through COM, hidden, and writes headers into row 1 one cell at a time, with
        /// a width of the column's pixel width divided by 8 and a border. The data go in as a
        /// single array from row 2 in one set_Value call, which avoids one COM call per cell. The
        /// completion message appears only on success.
        /// </summary>
        public bool ExportXls(string filename, DataGridView dgv)
        {
            //处理显示和转换后列的顺序
            List<DataGridViewColumn> cols = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn item in dgv.Columns)
            {
                if (item.Visible) cols.Add(item);
            }
            cols.Sort(delegate(DataGridViewColumn c1, DataGridViewColumn c2)
            {
                return c1.DisplayIndex.CompareTo(c2.DisplayIndex);
            });


            // The Excel application and workbook are created before the try, so a failure here is
            // not caught by this method; ExportCvs catches it instead.
            Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.Application();
            Microsoft.Office.Interop.Excel.Workbook workbook = excel.Workbooks.Add(true);
            talraLin.WaitProcess wp = new talraLin.WaitProcess(_dataGridView);
            try
            {
                wp.WaitShow("导出中...");
                excel.Visible = false;
                for (int i = 0; i < cols.Count; i++)
                {
                    // Excel cells are 1-based, so header i goes to row 1, column i + 1.
                    excel.Cells[1, i + 1] = cols[i].HeaderText;
                    excel.get_Range(excel.Cells[1, i + 1], excel.Cells[1, i + 1]).ColumnWidth = cols[i].Width / 8;

                    excel.get_Range(excel.Cells[1, i + 1], excel.Cells[1, i + 1]).Borders.LineStyle = XlLineStyle.xlContinuous;

                }

                // The array has a row for every grid row plus one. The new row is always last, so
                // the break leaves only the final slots null, and they are written as empty cells.
                object[,] value = new object[dgv.RowCount + 1, cols.Count];

                for (int i = 0; i < dgv.RowCount; i++)
                {
                    if (dgv.Rows[i].IsNewRow) { break; }
                    for (int k = 0; k < cols.Count; k++)
                    {
                        int colIndex = cols[k].Index;
                        if (dgv[colIndex, i].ValueType == typeof(string))
                        {
                            // An apostrophe in front makes Excel store the value as text, so 007
                            // stays 007 and digit strings are not read as numbers or dates.
                            value[i, k] = "'" + dgv[colIndex, i].FormattedValue.ToString();
                        }
                        else
                            value[i, k] = dgv[colIndex, i].FormattedValue.ToString();
                    }
                }

                // One set_Value call writes the whole block from row 2, under the headers, and the
                // borders are then set over the same range.
                excel.get_Range(excel.Cells[2, 1], excel.Cells[dgv.RowCount + 1, cols.Count]).set_Value(System.Reflection.Missing.Value, value);


                excel.get_Range(excel.Cells[2, 1], excel.Cells[dgv.RowCount + 1, cols.Count]).Borders.LineStyle = XlLineStyle.xlContinuous;

                // With alerts off, SaveAs overwrites an existing file without Excel asking for
                // confirmation.
                excel.DisplayAlerts = false;

                object missing = System.Reflection.Missing.Value;
                // Versions below 12 save in their default format. Newer versions are given
                // xlExcel8, the .xls format, because their default format differs from what the
                // .xls name promises.
                if (Convert.ToDecimal(excel.Version) < 12)
                    workbook.SaveAs(filename, missing, missing, missing, missing, missing, XlSaveAsAccessMode.xlNoChange, missing, missing, missing, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                else
                    workbook.SaveAs(filename, Microsoft.Office.Interop.Excel.XlFileFormat.xlExcel8, missing, missing, missing, missing, XlSaveAsAccessMode.xlNoChange, missing, missing, missing, System.Reflection.Missing.Value, System.Reflection.Missing.Value);

            }
            catch (Exception ex)
            {
                MessageBox.Show("导出失败。\r\n" + ex.Message, "导出");
                return false;
            }
            finally
            {
                // Runs after success and after failure: it closes the workbook without saving
                // again, quits Excel and releases both COM objects, so the hidden Excel process
                // can end.
                wp.WaitClose();
                workbook.Close(false, null, null);
                excel.Quit();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(workbook);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(excel);

                workbook = null;
                excel = null;

            }


            MessageBox.Show("导出完成。", "导出");

            return true;
        }
        /// <summary>
        /// Same as ExportXls, but transposed: each visible column becomes a worksheet row, with its
        /// header in column A and the grid rows following to the right. All of it goes in one array
        /// written from A1.
        /// </summary>
        public bool ExportXlsSwap(string filename, DataGridView dgv)
        {
            //处理显示和转换后列的顺序
            List<DataGridViewColumn> cols = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn item in dgv.Columns)
            {
                if (item.Visible) cols.Add(item);
            }
            cols.Sort(delegate(DataGridViewColumn c1, DataGridViewColumn c2)
            {
                return c1.DisplayIndex.CompareTo(c2.DisplayIndex);
            });


            Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.Application();
            Microsoft.Office.Interop.Excel.Workbook workbook = excel.Workbooks.Add(true);
            talraLin.WaitProcess wp = new talraLin.WaitProcess(_dataGridView);
            try
            {
                wp.WaitShow("导出中...");

                excel.Visible = false;


                // Index [i, 0] holds column i's header and [i, j + 1] holds grid row j. With 3
                // visible columns and 10 grid rows, the new row included, the range is 3 rows by
                // 11 columns, and the last column stays empty.
                object[,] value = new object[cols.Count, dgv.RowCount + 1];

                for (int i = 0; i < cols.Count; i++)
                {
                    value[i, 0] = cols[i].HeaderText;
                    for (int j = 0; j < dgv.RowCount; j++)
                    {
                        // The new-row placeholder is always last and is left out, as in ExportXls.
                        if (dgv.Rows[j].IsNewRow) break;
                        int colIndex = cols[i].Index;
                        if (dgv[colIndex, j].ValueType == typeof(string))
                        {
                            value[i, j + 1] = "'" + dgv[colIndex, j].FormattedValue.ToString();
                        }
                        else
                            value[i, j + 1] = dgv[colIndex, j].FormattedValue.ToString();
                    }
                }
                // The range is cols.Count rows tall and RowCount + 1 columns wide, matching the
                // array's shape.
                excel.get_Range(excel.Cells[1, 1], excel.Cells[cols.Count, dgv.RowCount + 1]).set_Value(System.Reflection.Missing.Value, value);


                excel.get_Range(excel.Cells[1, 1], excel.Cells[cols.Count, dgv.RowCount + 1]).Borders.LineStyle = XlLineStyle.xlContinuous;

                excel.DisplayAlerts = false;

                object missing = System.Reflection.Missing.Value;
                if (Convert.ToDecimal(excel.Version) < 12)
                    workbook.SaveAs(filename, missing, missing, missing, missing, missing, XlSaveAsAccessMode.xlNoChange, missing, missing, missing, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                else
                    workbook.SaveAs(filename, Microsoft.Office.Interop.Excel.XlFileFormat.xlExcel8, missing, missing, missing, missing, XlSaveAsAccessMode.xlNoChange, missing, missing, missing, System.Reflection.Missing.Value, System.Reflection.Missing.Value);

            }
            catch (Exception ex)
            {
                MessageBox.Show("导出失败。\r\n" + ex.Message, "导出");
                return false;
            }
            finally
            {
                wp.WaitClose();
                workbook.Close(false, null, null);
                excel.Quit();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(workbook);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(excel);

                workbook = null;
                excel = null;

            }

            MessageBox.Show("导出完成。", "导出");

            return true;

        }
        
        /// <summary>
        /// Null gives an empty field (a lone comma). Quotes are doubled and the value is quoted. A
        /// value with a line break stays a plain quoted field; any other value gets = in front so
        /// Excel reads it as text. Example: 007 becomes =\"007\", and a\nb becomes \"a\nb\",.
        /// </summary>
        private string FormatCsvString(object cellValue)
        {
            if (cellValue == null) return ",";
            string val = cellValue.ToString();

            val = val.Replace("\"", "\"\"");
            val = "\"" + val + "\",";
            if (val.IndexOf("\r") != -1 || val.IndexOf("\n") != -1) return val;
            return "=" + val;
        }

        /// <summary>
        /// Null and DBNull give an empty field; any other value is written unquoted through
        /// ToString, so 3.5 gives "3.5,".
        /// </summary>
        private string FormatCsvNoString(object cellValue)
        {
            if (cellValue == null || cellValue is DBNull) return ",";
            string val = cellValue.ToString();
            return val + ",";
        }

        private bool ValidPaste(string pasteText)
        {
            pasteText = pasteText.Replace("\r\n", "\r");

            pasteText = pasteText.TrimEnd('\r');
            string[] rows = pasteText.Split('\r');
            int cols = -1;
            int count = 0;

            foreach (string row in rows)
            {
                count++;
                string[] cells = row.Split('\t');

                if (cols == -1)
                {
                    cols = cells.Length;
                }
                else
                {
                    if (cols != cells.Length)
                    {
                        string msg = string.Format("粘贴内容格式不被支持。\r\n请确认粘贴内容是否包含换行、回车、制表符(Tab)等控制字符\r\n程序判断粘贴内容的第[{0}]或[{1}]行数据有问题,请检查。", count - 1, count);
                        MessageBox.Show(msg, "粘贴提示", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
            }
            return true;
        }
        private void Paste(object sender, EventArgs e)
        {

            // Paste needs a current cell as its anchor, non-empty clipboard text and a rectangular
            // shape; otherwise it returns without changes.
            if (_dataGridView.CurrentCell == null) return;

            Int32 rowIndex = _dataGridView.CurrentCell.RowIndex;
            Int32 colIndex = _dataGridView.CurrentCell.ColumnIndex;
            string pasteText = Clipboard.GetText();
            if (string.IsNullOrEmpty(pasteText)) return;
            if (!ValidPaste(pasteText)) return;

            // Splits the text into lines the same way ValidPaste does, so the lines match the
            // shape that was checked.
            pasteText = pasteText.Replace("\r\n", "\r");
            pasteText = pasteText.TrimEnd('\r');
            string[] lines = pasteText.Split('\r');

            {
                // Turns on the paste-only branch of the DataError handler, which reports bad
                // values and sets hasPasteError.
                InPasting = true;
                List<DataGridViewCell> sel = new List<DataGridViewCell>();
                // Maps each display index to the column name. DisplayIndex is unique, so every
                // index from 0 to the column count minus 1 has one entry.
                SortedList<int, string> colNames = new SortedList<int, string>();
                foreach (DataGridViewColumn col in _dataGridView.Columns)
                {
                    colNames.Add(col.DisplayIndex, col.Name);
                }
                // From here on colIndex holds a display index, not a column index; cells are
                // reached through colNames, which maps a display index to the column's name.
                colIndex = _dataGridView.Columns[colIndex].DisplayIndex;
                // Line k of the text goes to the anchor row plus k. Lines past the grid's last row
                // are dropped by the break below.
                foreach (string line in lines)
                {
                    string[] cells = line.Split('\t');
                    if (rowIndex >= _dataGridView.Rows.Count)
                    {
                        break;
                    }

                    DataGridViewRow dgvRow = _dataGridView.Rows[rowIndex];
                    Debug.Print("行{0}", rowIndex);
                    int dispIndex = colIndex;
                    int i = colIndex;

                    // dispIndex walks the display positions to the right of the anchor, and i
                    // counts the values used. A read-only cell uses up a value without writing it,
                    // while a hidden column does not use one, because the i-- is undone by the i++
                    // below. With the anchor at display 1, the line "x\ty" and display 2
                    // read-only, x is written and y is dropped.
                    while (dispIndex < dgvRow.Cells.Count && i < colIndex + cells.Length)
                    {
                        string ColName = colNames[dispIndex];

                        if (dgvRow.Cells[ColName].ReadOnly) { }
                        else if (!_dataGridView.Columns[ColName].Visible)
                        {
                            i--;
                        }
                        else
                        {

                            // On the new row, the first pasted column is entered, an edit is
                            // started, keystrokes are queued and DoEvents lets the grid handle
                            // them, and the edit is committed. This makes the grid act on the new
                            // row before any value is assigned to it.
                            if (_dataGridView.Rows[rowIndex].IsNewRow && dispIndex == colIndex)
                            {
                                _dataGridView.CurrentCell = _dataGridView.Rows[rowIndex].Cells[ColName];
                                _dataGridView.BeginEdit(true);
                                SendKeys.Send("^0");
                                SendKeys.Send("{enter}");
                                System.Windows.Forms.Application.DoEvents();
                                _dataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                            }

                            try
                            {
                                // Each target cell becomes the current cell before its value is
                                // set, and CommitEdit then pushes the value to the data source.
                                // Combo cells get the item that matches the text.
                                _dataGridView.CurrentCell = _dataGridView.Rows[rowIndex].Cells[ColName];
                                if (dgvRow.Cells[ColName] is DataGridViewComboBoxCell)
                                {
                                    SetDgvComboBoxCellValue(dgvRow.Cells[ColName] as DataGridViewComboBoxCell, cells[i - colIndex]);
                                }
                                else
                                {
                                    dgvRow.Cells[ColName].Value = cells[i - colIndex];
                                }
                                _dataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                            }
                            // A value whose assignment throws is reported as a data error, so
                            // the paste stops there too.
                            catch (Exception ex)
                            {
                                _dataGridView_DataError(_dataGridView, new DataGridViewDataErrorEventArgs(ex, dgvRow.Cells[ColName].ColumnIndex, rowIndex, DataGridViewDataErrorContexts.Commit));
                            }

                            // hasPasteError is set by the DataError handler while InPasting is
                            // true. Returning here stops the paste at the first rejected value.
                            if (hasPasteError)
                            {
                                hasPasteError = false;
                                InPasting = false;
                                return;
                            }

                            // The pasted cells are collected so they can be reselected once the
                            // current cell has been moved around below.
                            dgvRow.Cells[ColName].Selected = true;
                            sel.Add(dgvRow.Cells[ColName]);
                        }
                        dispIndex++;
                        i++;
                    }
                    // Each line is finished by ending the edit, repainting its row and letting
                    // queued messages run before the next row is touched.
                    _dataGridView.EndEdit();
                    _dataGridView.InvalidateRow(rowIndex);
                    rowIndex++;
                    System.Windows.Forms.Application.DoEvents();
                }
                // The current cell is cleared and then restored, with DoEvents between, so the
                // grid handles leaving that cell before the selection is rebuilt.
                DataGridViewCell cell = _dataGridView.CurrentCell;
                _dataGridView.CurrentCell = null;
                System.Windows.Forms.Application.DoEvents();
                _dataGridView.CurrentCell = cell;
                
                InPasting = false;
                // The new row's cell in the anchor column is deselected, then only the pasted
                // cells are selected again.
                if (_dataGridView.NewRowIndex != -1)_dataGridView.Rows[_dataGridView.NewRowIndex].Cells[colNames[colIndex]].Selected = false;
                foreach (DataGridViewCell SelectedCell in sel)
                {
                    SelectedCell.Selected = true;
                }
            }
           
        }
        /// <summary>
        /// 设置一个下拉Cell的值。
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="value"></param>
        void SetDgvComboBoxCellValue(DataGridViewComboBoxCell cell, string value)
        {
            // Matching is done only for a combo bound through DataRowView items with DisplayMember
            // and ValueMember set. For any other combo, the pasted text is not used and the value
            // is set to null.
            if (cell.DataSource != null && !string.IsNullOrEmpty(cell.DisplayMember) &&
                !string.IsNullOrEmpty(cell.ValueMember) && cell.Items.Count > 0 &&
                cell.Items[0] is DataRowView)
            {
                object selVal = null;
                foreach (object obj in cell.Items)
                {
                    DataRowView dataRv = obj as DataRowView;
                    // An empty pasted value matches an item whose display field is null or DBNull.
                    // Any other text matches the first item whose display text is equal, ignoring
                    // case. With items (1, "Red") and (2, "Blue"), pasting "blue" stores 2.
                    if ((dataRv[cell.DisplayMember] == null || dataRv[cell.DisplayMember] == DBNull.Value) && string.IsNullOrEmpty(value))
                    {
                        selVal = dataRv[cell.ValueMember];
                        break;
                    }
                    else
                        if (dataRv[cell.DisplayMember].ToString().Equals(value, StringComparison.CurrentCultureIgnoreCase))
                        {
                            selVal = dataRv[cell.ValueMember];
                            break;
                        }
                }
                // When no item matches, selVal is still null, so the cell is cleared.
                cell.Value = selVal;
            }
            else
            {
                cell.Value = null;
            }
        }

        /// <summary>
        /// Both flags matter only while Paste runs. Paste sets InPasting for the whole loop and
        /// clears both flags when it stops on an error.
        /// </summary>
        bool InPasting = false;
        bool hasPasteError = false;
        /// <summary>
        /// With any handler attached, the grid shows no default error dialog. Outside pasting, this
        /// handler does nothing, so those errors produce no message.
        /// </summary>
        void _dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            if (InPasting)
            {
                string msg = string.Format("粘贴内容格式不被支持。\r\n粘贴内容在：第{0}行第{1}列({2}) 发生错误。\r\n描述：{3}", e.RowIndex + 1, e.ColumnIndex + 1, _dataGridView.Columns[e.ColumnIndex].HeaderText, e.Exception.Message);
                MessageBox.Show(msg, "粘贴提示", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Cancel keeps the cell from taking the bad value, and hasPasteError tells Paste
                // to stop after this cell. The reported row and column are 1-based.
                e.Cancel = true;
                hasPasteError = true;
            }
        }

        private void Delete(object sender, EventArgs e)
        {
            // Deleting needs whole rows selected. The Delete key is then sent to the active
            // control, so the grid's own row deletion and its events run.
            if (_dataGridView.SelectedRows.Count == 0)
            {
                MessageBox.Show("请先单击行头选中行。");
                return;
            }
            else
                SendKeys.Send("{delete}");
        }
        #endregion
        
        #region 冻结
        /// <summary>
        /// X is the frozen column index and Y is the frozen row index; -1 on an axis means that
        /// axis is not frozen. CellPainting and _cms_Opening both read it.
        /// </summary>
        private System.Drawing.Point _frozenPos = new System.Drawing.Point(-1, -1);
        /// <summary>
        /// The color of the 2 px boundary line that CellPainting draws.
        /// </summary>
        private System.Drawing.Color _frozenColor = System.Drawing.Color.Black;

        /// <summary>
        /// Raised after each freeze or unfreeze, with the grid as sender and the new _frozenPos.
        /// After an unfreeze it carries (-1, -1).
        /// </summary>
        public delegate void OnFrozenChangedHandle(object sender, System.Drawing.Point Col);
        public event OnFrozenChangedHandle OnFrozenChanged;
        /// <summary>
        /// The kind of selection decides what is frozen: one whole row, then one whole column, then
        /// one single cell, checked in that order. Selecting the cell at column 2, row 4 freezes
        /// columns 0–2 and rows 0–4 and sets _frozenPos to (2, 4). Any other selection does
        /// nothing.
        /// </summary>
        void Frozen(object sender, EventArgs e)
        {
            if (_dataGridView.SelectedRows.Count == 1)
            {
                FrozenRow(_dataGridView.SelectedRows[0].Index);

                _frozenPos.Y = _dataGridView.SelectedRows[0].Index;
                if (OnFrozenChanged != null)
                    OnFrozenChanged(_dataGridView, _frozenPos);
            }
            else if (_dataGridView.SelectedColumns.Count == 1)
            {
                FrozenColumn(_dataGridView.SelectedColumns[0].Index);
                _frozenPos.X = _dataGridView.SelectedColumns[0].Index;
                if (OnFrozenChanged != null)
                    OnFrozenChanged(_dataGridView, _frozenPos);
            }
            else if (_dataGridView.SelectedCells.Count == 1)
            {
                // A single cell freezes both axes, using its column and row as the two limits.
                _frozenPos.X = _dataGridView.SelectedCells[0].ColumnIndex;
                _frozenPos.Y = _dataGridView.SelectedCells[0].RowIndex;

                FrozenColumn(_dataGridView.SelectedCells[0].ColumnIndex);
                FrozenRow(_dataGridView.SelectedCells[0].RowIndex);

                if (OnFrozenChanged != null)
                    OnFrozenChanged(_dataGridView, _frozenPos);
            }
        }
        /// <summary>
        /// Unfreezes whatever axes _frozenPos records, then resets both coordinates to -1, which
        /// enables freeze again in the menu.
        /// </summary>
        void UnFrozen(object sender, EventArgs e)
        {
            if (_frozenPos.X != -1)
            {
                FrozenColumn(_frozenPos.X, false);
            }
            if (_frozenPos.Y != -1)
            {
                FrozenRow(_frozenPos.Y, false);
            }
            _frozenPos.X = -1;
            _frozenPos.Y = -1;
            if (OnFrozenChanged != null)
                OnFrozenChanged(_dataGridView, _frozenPos);
        }

        private void FrozenRow(int rowindex)
        {
            FrozenRow(rowindex, true);
        }

        /// <summary>
        /// Sets Frozen on every row from 0 through rowindex, inclusive. The same loop with false
        /// clears the same rows when unfreezing.
        /// </summary>
        private void FrozenRow(int rowindex, bool isFrozen)
        {
            for (int i = 0; i <= rowindex; i++)
            {
                _dataGridView.Rows[i].Frozen = isFrozen;
            }
        }
        private void FrozenColumn(int colindex)
        {
            FrozenColumn(colindex, true);
        }

        /// <summary>
        /// Uses collection indexes: columns 0 through colindex by their Index, the same Index that
        /// Frozen stores in _frozenPos.X.
        /// </summary>
        private void FrozenColumn(int colindex, bool isFrozen)
        {
            for (int i = 0; i <= colindex; i++)
            {
                _dataGridView.Columns[i].Frozen = isFrozen;
            }
        }

        #endregion

        #region Api
        /// <summary>
        /// A P/Invoke declaration of the Win32 SendMessage function; WM_KEYDOWN is the standard
        /// key-down message number to use with it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam); 
        private const int WM_KEYDOWN = 0x100;
        #endregion

        /// <summary>
        /// Sorted column names in priority order, the first being the primary sort key. Each entry
        /// must also be a key in _dicColumnSorted, which holds 1 for ascending and 2 for
        /// descending. CellPainting draws an entry's position plus one on its header.
        /// </summary>
        private ArrayList SortCols = new ArrayList();
    }
}
