/*
 * Shows a one-row totals grid under a detail DataGridView and keeps it in step with that grid.
 * Init copies the detail grid's columns into the totals grid, styles and places it, and subscribes
 * to both grids. InitDataSource then finds the DataTable behind the detail grid, rebuilds the
 * totals columns, subscribes to the table's change events and calls Computer. Computer writes one
 * DataTable.Compute aggregate per bound column into row 0, and runs again whenever the table
 * changes or a binding reset completes. Dispose removes the handlers Init and InitDataSource
 * added, and the grid property setters call it before swapping a grid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace DataGridViewHelper
{
    /// <summary>
    /// 为DataGridView提供的汇总行控件
    /// </summary>
    [Serializable]
    public class DgvComputeRow
    {
        /// <summary>
        /// 记录数据来源
        /// </summary>
        [NonSerialized]
        System.Data.DataTable _DataSource;

        /// <summary>
        /// When true, Init does nothing, so neither grid is touched or subscribed; only the bool
        /// constructor sets it.
        /// </summary>
        bool _designMode = false;

        /// <summary>
        /// 绑定的DataGridView
        /// </summary>
        [NonSerialized]
        DataGridView _dataGridViewDetail = null;

        /// <summary>
        /// 显示汇总行的DataGridView
        /// </summary>
        [NonSerialized]
        DataGridView _dataGridViewCompute = null;

        /// <summary>
        /// 计算行标题
        /// </summary>
        string _ComputerRowName = "汇总";

        /// <summary>
        /// 汇总行的计算方式
        /// </summary>
        ComputeMode _RowComputeMode = ComputeMode.SUM;

        /// <summary>
        /// 记录哪些列使用不同的汇总方式
        /// </summary>
        List<ColumnComputeModeSetting> _listComputeCols = new List<ColumnComputeModeSetting>();

        /// <summary>
        /// 指示汇总表格是否正在滚动
        /// </summary>
        bool _isScrolling = false;


        /// <summary>
        /// 当前控件的计算方式
        /// </summary>
        public enum ComputeMode
        { 
            /// <summary>
            /// Each member's name is written as-is into the aggregate expression built in Computer,
            /// for example SUM([Price]), so renaming a member changes the expression passed to
            /// DataTable.Compute.
            /// </summary>
            SUM,
            MAX,
            MIN,
            AVG,
            COUNT
        }

        /// <summary>
        /// 用于保存单列的汇总方式
        /// </summary>
        [Serializable]
        public class ColumnComputeModeSetting
        {
            /// <summary>
            /// Holds the column's DataPropertyName; Computer and the collection editor match it
            /// against the grid's columns ignoring case.
            /// </summary>
            string _col;
            ComputeMode _cm;

            /// <summary>
            /// 空构造函数
            /// </summary>
            public ColumnComputeModeSetting() { }

            /// <summary>
            /// 构建一个单列汇总方式
            /// </summary>
            /// <param name="col">列属性名称</param>
            /// <param name="cm">汇总方式</param>
            public ColumnComputeModeSetting(string col, ComputeMode cm)
            {
                _col = col;
                _cm = cm;
            }

            /// <summary>
            /// 列名称
            /// </summary>
            [System.ComponentModel.DisplayName("列属性")]
            public string Col
            {
                get { return _col; }
                set { _col = value; }
            }

            /// <summary>
            /// 计算方式
            /// </summary>
            [System.ComponentModel.DisplayName("计算方式")]
            public ComputeMode CM
            {
                get { return _cm; }
                set { _cm = value; }
            }

            public override string ToString()
            {
                // Renders, for example, Price:AVG.
                return string.Format("{0}:{1}", _col, _cm);
            }
        }



        /// <summary>
        /// Empty Constructor
        /// </summary>
        public DgvComputeRow() { }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="DesignMode">设计模式</param>
        public DgvComputeRow(bool DesignMode)
        {
            // With this constructor the object stays inert: Init returns at once, whichever grids
            // are later assigned.
            _designMode = DesignMode;
        }

        /// <summary>
        /// 连接两个DataGridView
        /// </summary>
        /// <param name="dgvDetail">绑定的DataGridView</param>
        /// <param name="dgvCompute">显示汇总行的DataGridView</param>
        /// <param name="dt">该DataGridView的数据源，一定要将此参数赋值到该DataGridView的DataSource属性</param>
        public DgvComputeRow(DataGridView dgvDetail, DataGridView dgvCompute, System.Data.DataTable dt)
        {
            // The table passed in is kept only until Init reaches InitDataSource, which replaces
            // it with whatever GetDataSource reads from the detail grid. If the grid is not bound
            // yet, the field ends up null and nothing is totalled until DataSourceChanged fires.
            _dataGridViewDetail = dgvDetail;
            _dataGridViewCompute = dgvCompute;
            _DataSource = dt;
            Init();
        }


        /// <summary>
        /// 绑定的DataGridView
        /// </summary>
        [System.ComponentModel.DisplayName("绑定的DataGridView")]
        [System.ComponentModel.Category("功能")]
        [System.ComponentModel.Description("绑定需要计算的DataGridView")]
        [System.ComponentModel.ReadOnly(true)]
        public DataGridView DataGridViewDetail
        {
            get { return _dataGridViewDetail; }
            set
            {
                // Assigning the totals grid as its own detail grid is refused with a message box,
                // and the old value stays.
                if (value != null && object.ReferenceEquals(value, _dataGridViewCompute))
                {
                    MessageBox.Show("绑定的DataGridView不能和示汇总行的DataGridView是同一控件", "设计提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    // Dispose runs while the field still holds the old grid, so the handlers come
                    // off that grid before Init subscribes to the new one. Dispose does nothing
                    // unless both grids are set.
                    if (_dataGridViewDetail != null) Dispose();
                    _dataGridViewDetail = value;
                    Init();
                }
            }
        }

        /// <summary>
        /// 显示汇总行的DataGridView
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Description("绑定需要显示汇总行的DataGridView")]
        [System.ComponentModel.DisplayName("显示汇总行的DataGridView")]
        [System.ComponentModel.Category("功能")]
        public DataGridView DataGridViewCompute
        {
            get { return _dataGridViewCompute; }
            set
            {
                if (value != null && object.ReferenceEquals(value, _dataGridViewDetail))
                {
                    MessageBox.Show("显示汇总行的DataGridView不能和绑定的DataGridView是同一控件", "设计提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    // Handlers come off the old totals grid and the detail grid before Init
                    // rebuilds against the new one.
                    if (_dataGridViewCompute != null) Dispose();
                    _dataGridViewCompute = value;
                    Init();
                }
            }

        }

        /// <summary>
        /// This property is not public, so the property grid does not list it; the field is
        /// normally set through InitDataSource.
        /// </summary>
        System.Data.DataTable DataSource
        {
            get { return _DataSource; }
            set { _DataSource = value; }
        }

        /// <summary>
        /// 计算行标题
        /// </summary>
        [System.ComponentModel.DefaultValue("汇总")]
        [System.ComponentModel.DisplayName("计算行标题")]
        public string ComputerRowName
        {
            get { return _ComputerRowName; }
            set { _ComputerRowName = value; }
        }

        /// <summary>
        /// 计算方式
        /// </summary>
        ComputeMode RowComputeMode
        {
            // Computer uses this mode for every bound column when ComputeCols is empty. It stays
            // SUM unless it is set from inside the class.
            get { return _RowComputeMode; }
            set { _RowComputeMode = value; }
        }

        /// <summary>
        /// 哪些列使用特殊的计算方式以及特殊的计算方式
        /// </summary>
        [System.ComponentModel.DisplayName("计算列设置")]
        [System.ComponentModel.Editor(typeof(ContactCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public List<ColumnComputeModeSetting> ComputeCols
        {
            // When this list is not empty, only columns named in it are totalled. Other bound
            // columns are left blank.
            get { return _listComputeCols; }
            // Replacing the list takes effect at the next Computer call; nothing recomputes here.
            set { _listComputeCols = value; }
        }

        /// <summary>
        /// 将列名称和格式一一复制
        /// </summary>
        void Init()
        {
            // The design-mode check comes first, so a designer-created instance never rebuilds
            // columns or hooks events.
            if (_designMode) return;
            if (_dataGridViewCompute == null || _dataGridViewDetail == null) return;
            //-----创建与详细表一样的列名称
            _dataGridViewCompute.Columns.Clear();
            // Totals columns are added in the detail grid's index order, so column i in one grid
            // pairs with column i in the other. Computer and the width and display-index handlers
            // rely on that pairing.
            for (int i = 0; i < _dataGridViewDetail.Columns.Count; i++)
            {
                DataGridViewTextBoxColumn temp = new DataGridViewTextBoxColumn();
                temp.Width = _dataGridViewDetail.Columns[i].Width;
                temp.DisplayIndex = _dataGridViewDetail.Columns[i].DisplayIndex;
                temp.Frozen = _dataGridViewDetail.Columns[i].Frozen;
                temp.Visible = _dataGridViewDetail.Columns[i].Visible;
                temp.DefaultCellStyle = _dataGridViewDetail.Columns[i].DefaultCellStyle;
                _dataGridViewCompute.Columns.Add(temp);
            }

            //-----设置控件属性
            _dataGridViewCompute.AllowUserToDeleteRows = false;
            _dataGridViewCompute.AllowUserToOrderColumns = true;
            _dataGridViewCompute.AllowUserToResizeColumns = false;
            _dataGridViewCompute.AllowUserToResizeRows = false;
            _dataGridViewCompute.AllowUserToAddRows = false;
            _dataGridViewCompute.ReadOnly = true;
            _dataGridViewCompute.ColumnHeadersVisible = false;
            _dataGridViewCompute.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            // Matching the width, row-header settings and border keeps the totals cells lined up
            // under the detail columns.
            _dataGridViewCompute.Width = _dataGridViewDetail.Width;
            _dataGridViewCompute.BackgroundColor = _dataGridViewDetail.BackgroundColor;
            _dataGridViewCompute.RowHeadersVisible = _dataGridViewDetail.RowHeadersVisible;
            _dataGridViewCompute.RowHeadersWidth = _dataGridViewDetail.RowHeadersWidth;
            _dataGridViewCompute.BorderStyle = _dataGridViewDetail.BorderStyle;
            
            // The totals grid's top is 22 pixels above the detail grid's bottom edge. A detail
            // grid at Y = 100 with Height = 300 puts it at Y = 378.
            _dataGridViewCompute.Location = new Point(_dataGridViewDetail.Location.X, _dataGridViewDetail.Location.Y + _dataGridViewDetail.Height - 22);//指定汇总表格的位置
            // Computer writes to row 0, so that row must exist.
            if (_dataGridViewCompute.Columns.Count > 0) _dataGridViewCompute.Rows.Add();//至少要有一行数据

            // Only the totals grid shows a horizontal bar; the Scroll handlers below mirror
            // offsets between the two grids.
            _dataGridViewCompute.ScrollBars = ScrollBars.Horizontal;
            _dataGridViewDetail.ScrollBars = ScrollBars.Both;

            //-----绑定事件
            _dataGridViewCompute.Scroll +=new ScrollEventHandler(_dataGridViewCompute_Scroll);
            _dataGridViewCompute.RowPostPaint += new DataGridViewRowPostPaintEventHandler(_dataGridViewCompute_RowPostPaint);
            _dataGridViewDetail.ColumnWidthChanged += new DataGridViewColumnEventHandler(_dataGridViewDetail_ColumnWidthChanged);
            _dataGridViewDetail.Scroll += new ScrollEventHandler(_dataGridViewDetail_Scroll);
            _dataGridViewDetail.ColumnDisplayIndexChanged += new DataGridViewColumnEventHandler(_dataGridViewDetail_ColumnDisplayIndexChanged);
            // The size and location handlers keep the totals grid pinned under the detail grid as
            // it moves or resizes, while the width and display-index handlers keep the columns
            // aligned.
            _dataGridViewDetail.SizeChanged += new EventHandler(_dataGridViewDetail_SizeChanged);
            _dataGridViewDetail.LocationChanged += new EventHandler(_dataGridViewDetail_LocationChanged);
            _dataGridViewDetail.RowHeadersWidthChanged+= new EventHandler(_dataGridViewDetail_RowHeadersWidthChanged);
            _dataGridViewDetail.DataSourceChanged += new EventHandler(_dataGridViewDetail_DataSourceChanged);
            _dataGridViewDetail.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(_dataGridViewDetail_DataBindingComplete);
            // When a DataTable is found, InitDataSource rebuilds the columns again and adds row 0.
            // If none is found, the columns and row built above remain.
            InitDataSource();
        }

        void _dataGridViewDetail_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Only a Reset completion triggers a recalculation; other changes are covered by the
            // table's own row and column events.
            if (e.ListChangedType == System.ComponentModel.ListChangedType.Reset)
            {
                Computer();
            }
        }

        void _dataGridViewDetail_DataSourceChanged(object sender, EventArgs e)
        {
            InitDataSource();
        }

        void InitDataSource()
        {
            // Handlers are removed from the previous table before the field is replaced. This way
            // a table dropped from the grid stops driving recalculation, and a re-bound table is
            // not subscribed twice.
            if (_DataSource != null)//解除事件绑定
            {
                _DataSource.ColumnChanged -= new System.Data.DataColumnChangeEventHandler(_DataSource_ColumnChanged);
                _DataSource.RowChanged -= new System.Data.DataRowChangeEventHandler(_DataSource_RowChanged);
                _DataSource.RowDeleted -= new System.Data.DataRowChangeEventHandler(_DataSource_RowDeleted);
            }

            //-----获取数据源
            _DataSource = GetDataSource();
            // With no DataTable found, no table events are subscribed, and the totals grid keeps
            // its current cells.
            if (_DataSource == null) return;
            //-----设置计算列
            _dataGridViewCompute.Columns.Clear();
            for (int i = 0; i < _dataGridViewDetail.Columns.Count; i++)
            {
                DataGridViewTextBoxColumn temp = new DataGridViewTextBoxColumn();
                temp.Width = _dataGridViewDetail.Columns[i].Width;
                temp.DisplayIndex = _dataGridViewDetail.Columns[i].DisplayIndex;
                temp.Frozen = _dataGridViewDetail.Columns[i].Frozen;
                temp.Visible = _dataGridViewDetail.Columns[i].Visible;
                temp.DefaultCellStyle = _dataGridViewDetail.Columns[i].DefaultCellStyle;

                _dataGridViewCompute.Columns.Add(temp);
            }
            _dataGridViewCompute.Rows.Add();

            //-----绑定事件
            _DataSource.ColumnChanged += new System.Data.DataColumnChangeEventHandler(_DataSource_ColumnChanged);
            _DataSource.RowChanged += new System.Data.DataRowChangeEventHandler(_DataSource_RowChanged);
            _DataSource.RowDeleted += new System.Data.DataRowChangeEventHandler(_DataSource_RowDeleted);
            //-----初次计算
            Computer();
        }

        /// <summary>
        /// 根据控件返回数据源
        /// </summary>
        /// <returns></returns>
        System.Data.DataTable GetDataSource()
        {
            if (_dataGridViewDetail == null) return null;
            //-----绑定类型为DataTable
            System.Data.DataTable dt = _dataGridViewDetail.DataSource as System.Data.DataTable;
            if (dt != null) return dt;

            //-----绑定类型为DataView
            System.Data.DataView dv = _dataGridViewDetail.DataSource as System.Data.DataView;
            // For a DataView the underlying table is used, so totals cover the table's rows rather
            // than only the rows the view's filter shows.
            if (dv != null) return dv.Table;

            //-----绑定类型为BindSource
            BindingSource bs = _dataGridViewDetail.DataSource as BindingSource;
            if (bs != null)
            {
                dt = bs.DataSource as System.Data.DataTable;
                if (dt != null) return dt;

                dv = bs.DataSource as System.Data.DataView;
                if (dv != null) return dv.Table;
            }
            // Any other source, such as a list or a BindingSource over a DataSet, yields null and
            // turns totalling off.
            return null;
        }

        public void Dispose()
        {
            // Returns early unless both grids are set, which is the only state in which Init
            // subscribes anything.
            if (_dataGridViewCompute == null) return;
            if (_dataGridViewDetail == null) return;

            //-----取消事件绑定
            _dataGridViewCompute.Scroll -= new ScrollEventHandler(_dataGridViewCompute_Scroll);
            _dataGridViewCompute.RowPostPaint -= new DataGridViewRowPostPaintEventHandler(_dataGridViewCompute_RowPostPaint);
            _dataGridViewDetail.ColumnWidthChanged -= new DataGridViewColumnEventHandler(_dataGridViewDetail_ColumnWidthChanged);
            _dataGridViewDetail.Scroll -= new ScrollEventHandler(_dataGridViewDetail_Scroll);
            _dataGridViewDetail.ColumnDisplayIndexChanged -= new DataGridViewColumnEventHandler(_dataGridViewDetail_ColumnDisplayIndexChanged);
            _dataGridViewDetail.SizeChanged -= new EventHandler(_dataGridViewDetail_SizeChanged);
            _dataGridViewDetail.LocationChanged -= new EventHandler(_dataGridViewDetail_LocationChanged);
            _dataGridViewDetail.RowHeadersWidthChanged -= new EventHandler(_dataGridViewDetail_RowHeadersWidthChanged);
            _dataGridViewDetail.DataSourceChanged -= new EventHandler(_dataGridViewDetail_DataSourceChanged);
            _dataGridViewDetail.DataBindingComplete -= new DataGridViewBindingCompleteEventHandler(_dataGridViewDetail_DataBindingComplete);

            // Table handlers are removed last, and only when a table was found.
            if (_DataSource == null) return;
            _DataSource.ColumnChanged -= new System.Data.DataColumnChangeEventHandler(_DataSource_ColumnChanged);
            _DataSource.RowChanged -= new System.Data.DataRowChangeEventHandler(_DataSource_RowChanged);
            _DataSource.RowDeleted -= new System.Data.DataRowChangeEventHandler(_DataSource_RowDeleted);
        }

        void _DataSource_RowDeleted(object sender, System.Data.DataRowChangeEventArgs e)
        {
            Computer();
        }

        void _dataGridViewDetail_RowHeadersWidthChanged(object sender, EventArgs e)
        {
            // Keeps the row-header widths equal so the title cell and the data columns stay
            // aligned.
            _dataGridViewCompute.RowHeadersWidth = _dataGridViewDetail.RowHeadersWidth;
        }

        void _dataGridViewCompute_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            //-----绘制计算行标题
            string computeRowName = _ComputerRowName;
            // The title is drawn with ellipsis trimming, offset 10 and 4 pixels from the row's
            // top-left corner, in the row's inherited font.
            StringFormat stringFormat = new StringFormat();
            stringFormat.Trimming = StringTrimming.EllipsisCharacter;
            e.Graphics.DrawString(computeRowName, e.InheritedRowStyle.Font, Brushes.Black, e.RowBounds.Location.X + 10, e.RowBounds.Location.Y + 4, stringFormat);
            stringFormat.Dispose();
        }

        void _dataGridViewDetail_SizeChanged(object sender, EventArgs e)
        {
            // Width and position both follow the detail grid, using the same 22-pixel placement as
            // Init.
            _dataGridViewCompute.Width = _dataGridViewDetail.Width;
            _dataGridViewCompute.Location = new Point(_dataGridViewDetail.Location.X, _dataGridViewDetail.Location.Y + _dataGridViewDetail.Height - 22);//指定汇总表格的位置
        }

        void _dataGridViewDetail_LocationChanged(object sender, EventArgs e)
        {
            _dataGridViewCompute.Location = new Point(_dataGridViewDetail.Location.X, _dataGridViewDetail.Location.Y + _dataGridViewDetail.Height - 22);//指定汇总表格的位置
        }

        /// <summary>
        /// RowChanged, ColumnChanged and RowDeleted each trigger a full recalculation of all
        /// columns.
        /// </summary>
        void _DataSource_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
        {
            Computer();
        }

        void _DataSource_ColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
        {
            Computer();
        }

        /// <summary>
        /// 汇总绑定数据
        /// </summary>
        void Computer()
        {
            // Totals stay as last written while no DataTable is known.
            if (_DataSource == null) return;
            for (int i = 0; i < _dataGridViewDetail.Columns.Count; i++)
            {
                // Unbound columns, and columns whose DataPropertyName is not in the table, leave
                // their totals cell untouched.
                if (string.IsNullOrEmpty(_dataGridViewDetail.Columns[i].DataPropertyName) || !_DataSource.Columns.Contains(_dataGridViewDetail.Columns[i].DataPropertyName))
                { continue; }//如果列的数据来源为空或不存在，则跳过

                // The default mode is used when ComputeCols is null or empty. A non-empty list
                // decides the mode per column.
                ComputeMode cm = _RowComputeMode;

                //-----如果此列属于特殊列
                if (ComputeCols != null && ComputeCols.Count > 0)
                {
                    // The first setting whose Col matches, ignoring case, decides the mode; later
                    // duplicates for the same column are not reached.
                    bool isFind = false;
                    foreach (ColumnComputeModeSetting item in ComputeCols)
                    {
                        if (string.Compare(item.Col, _dataGridViewDetail.Columns[i].DataPropertyName, true) == 0)
                        {
                            cm = item.CM;
                            isFind = true;
                            break;
                        }
                    }
                    // A column that is not in a non-empty list is not totalled.
                    if (!isFind)
                    {
                        continue;
                    }
                }
                //----- 获取特殊列的计算方式
                string computerStr = string.Format("{0}([{1}])", cm, _dataGridViewDetail.Columns[i].DataPropertyName);
                // For a column Price in MAX mode the expression is MAX([Price]), computed over the
                // table with an empty filter. If Compute throws, the cell keeps its previous
                // value.
                try
                {
                    _dataGridViewCompute.Rows[0].Cells[i].Value = _DataSource.Compute(computerStr, "");
                }
                catch
                { }
            }
        }

        void _dataGridViewDetail_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Columns are paired by Index, not DisplayIndex, so reordering in the detail grid
            // moves the matching totals column to the same position.
            _dataGridViewCompute.Columns[e.Column.Index].DisplayIndex = e.Column.DisplayIndex;
        }

        void _dataGridViewDetail_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Width follows per column through the same index pairing.
            _dataGridViewCompute.Columns[e.Column.Index].Width = e.Column.Width;
        }

        void _dataGridViewDetail_Scroll(object sender, ScrollEventArgs e)
        {
            // _isScrolling is set while one grid's offset is pushed to the other. If that
            // assignment raises the other grid's Scroll event, this check stops that handler from
            // pushing the offset back.
            if (_isScrolling) return;
            if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
            {
                // Equal offsets are not written again, which also ends the exchange once both
                // grids agree.
                if (_dataGridViewCompute.HorizontalScrollingOffset != e.NewValue)
                {
                    try
                    {
                        // Errors from setting the offset are ignored, and the finally block always
                        // clears the flag, so a failed assignment cannot leave both handlers
                        // disabled.
                        _isScrolling = true;
                        _dataGridViewCompute.HorizontalScrollingOffset = e.NewValue;
                    }
                    catch { }
                    finally
                    {
                        _isScrolling = false;
                    }
                }
            }
        }

        void _dataGridViewCompute_Scroll(object sender, ScrollEventArgs e)
        {
            // This mirrors the detail handler: scrolling the totals grid's horizontal bar moves
            // the detail grid.
            if (_isScrolling) return;
            if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
            {
                if (_dataGridViewDetail.HorizontalScrollingOffset != e.NewValue)
                {
                    try
                    {
                        _isScrolling = true;
                        _dataGridViewDetail.HorizontalScrollingOffset = e.NewValue;
                    }
                    catch { }
                    finally
                    {
                        _isScrolling = false;
                    }
                }
            }
        }

    }
}
