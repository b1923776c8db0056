/*
 * Draws a Gantt chart beside a TreeGridView: a two-band date ruler at the top, optional hatched
 * curtains over date ranges, and, for each grid row on screen, planned, actual and progress bars
 * plus predecessor arrows read from a relation table. Rows are matched by vertical position: the
 * grid's column header is forced to the ruler's height, so a grid row and its bar share the same
 * y. Dates and pixels convert through GetBarLocaltion and GetDatefromOffset, both measured from
 * BeginTime and scaled by the time type. Mouse editing runs hover, press, drag, release:
 * OnMouseMove records the hovered row and its bar rectangle, OnMouseDown picks a drag mode from
 * that rectangle, later moves resize or shift it, and OnMouseUp writes the new dates back into the
 * DataRow. Table change events, grid scrolling and node expansion only invalidate the control, and
 * every paint recomputes all geometry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Diagnostics;

namespace talraLin
{
    public partial class GanttView : UserControl
    {

        #region 成员变量
        /// <summary>
        /// 树形图控件
        /// </summary>
        TreeGridView _tgv;
        /// <summary>
        /// 作业类型字段名
        /// </summary>
        string _taskTypeFieldName;
        /// <summary>
        /// 作业状态字段名
        /// </summary>
        string _taskStateFieldName;
        /// <summary>
        /// 作业完成百分比 
        /// </summary>
        string _taskPctFieldName;
        /// <summary>
        /// 新tooltip
        /// </summary>
        TextBox _tbTooltip = new TextBox();

        /// <summary>
        /// Popup that holds _tbTooltip above the edited bar. OnMouseDown opens it when a drag
        /// starts, and OnMouseUp closes it.
        /// </summary>
        ToolStripDropDown _tsdd = new ToolStripDropDown();
        /// <summary>
        /// 移动的类型，也表示鼠标所在的位置
        /// </summary>
        enum DrapType
        {
            /// <summary>
            /// Result of hit-testing a bar (its Left or Rigth handle or its Mid body) and also the
            /// active drag mode. TimeLable marks a press outside any grid row, which pans the ruler
            /// instead of editing a bar.
            /// </summary>
            None = -1, Left, Mid, Rigth,TimeLable
        }
        /// <summary>
        /// 编辑的矩形区域
        /// </summary>
        Rectangle _CurEditBarRect = new Rectangle(100, 100, 100, 10);
        /// <summary>
        /// 当前编辑行的DataRow
        /// </summary>
        DataRow _CurEditDataRow = null;

        /// <summary>
        /// 数据来源
        /// </summary>
        DataTable _dataSource=null;
        /// <summary>
        /// 作业逻辑关系数据源
        /// </summary>
        DataTable _taskRelationDataSource=null;//作业逻辑关系数据源


        ////进度条生成器
        /// <summary>
        /// 拖动起始点
        /// </summary>
        Point _dragStartPoint = new Point();
        /// <summary>
        /// 是否拖动
        /// </summary>
        bool isDrag = false;
        /// <summary>
        /// 拖动模式
        /// </summary>
        DrapType _DragMode = DrapType.None;

        ////时标尺生成器
        /// <summary>
        /// 时间轴开始日期
        /// </summary>
        private DateTime _BeginTime = new DateTime(2010, 2, 1);
        /// <summary>
        /// 时间轴上层高度
        /// </summary>
        private int _headerRowHigh = 20;
        /// <summary>
        /// 工期单元格宽 单位象素 缺省16 固定设置
        /// </summary>
        private int _iTimeCellWidth = 16;//工期单元格宽 单位象素
        /// <summary>
        /// 行高 缺省20
        /// </summary>
        private int _rowHeight = 20;//行高
        /// <summary>
        /// 工期条高度 缺省8
        /// </summary>
        private int _ganttBarHeight = 8;//工期条高度

        /// <summary>
        /// 时间刻度
        /// </summary>
        private GanttDateTimeBarType _GanttTimeType = GanttDateTimeBarType.Day;
        /// <summary>
        /// 逻辑关系数据源原始对象
        /// </summary>
        private object _tskrds = null;

        /// <summary>
        /// Pointer x that the current ruler pan last moved from. OnMouseUp resets it to -100, and
        /// it is read only while _DragMode is TimeLable.
        /// </summary>
        private int _TimeLableDragStart = -100;

        #endregion 成员变量

        public GanttView()
        {
            InitializeComponent();
            // Together with the two styles below, all painting goes through OnPaint into an
            // off-screen buffer, so each full repaint triggered by Invalidate is composed before
            // it is shown.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            // The scroll bar value never maps to a date. hScrollBar1_Scroll turns only the
            // difference between the old and new values into a shift of BeginTime, so this range
            // only limits how far the thumb can travel.
            hScrollBar1.Maximum = 1000;

            // Multiline lets the name, start and end lines that OnMouseMove builds with \r\n show
            // on separate lines.
            _tbTooltip.Multiline = true;
            ToolStripControlHost tsch = new ToolStripControlHost(_tbTooltip);
            _tsdd.Items.Add(tsch);
            // With AutoClose off, the popup stays open while the pointer moves during a drag. Only
            // the explicit Close in OnMouseUp hides it.
            _tsdd.AutoClose = false;
        }

        /// <summary>
        /// 树形图控件
        /// </summary>
        public TreeGridView TreeGridView
        {
            set
            {
                _tgv = value;
                if (_tgv != null)
                {
                    // A header two ruler bands tall puts the first grid row at y = 2 ×
                    // _headerRowHigh (40 px by default). DrawTasksOfTreeView starts its first bar
                    // at that same y. Disabling resizing stops the user from breaking this
                    // alignment.
                    _tgv.ColumnHeadersHeight = _headerRowHigh * 2;
                    _tgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                    // Expanding, collapsing, vertical scrolling and row resizing all move rows, so
                    // each handler only invalidates. Bar positions are rebuilt from row heights on
                    // the next paint.
                    _tgv.NodeCollapsed += new CollapsedEventHandler(_tgv_NodeCollapsed);
                    _tgv.NodeExpanded += new ExpandedEventHandler(_tgv_NodeExpanded);
                    _tgv.RowHeightChanged += new DataGridViewRowEventHandler(_tgv_RowHeightChanged);
                    _tgv.Scroll += new ScrollEventHandler(_tgv_Scroll);
                    // A new grid data source means a new DataTable to follow; see
                    // _tgv_DataSourceChanged.
                    _tgv.DataSourceChanged += new EventHandler(_tgv_DataSourceChanged);
                }
            }
            get
            {
                return _tgv;
            }
        }

        /// <summary>
        /// 树形图改变数据源时响应
        /// </summary>
        private void _tgv_DataSourceChanged(object sender, EventArgs e)
        {
            //取得DataTable并监听数据源改变
            if (_dataSource != null)
            {
                // Handlers come off the old table first. Edits to a table that is no longer shown
                // then stop repainting this control, and reassigning the same table does not stack
                // a second set of handlers.
                _dataSource.ColumnChanged -= new DataColumnChangeEventHandler(_dataSource_ColumnChanged);
                _dataSource.RowChanged -= new DataRowChangeEventHandler(_dataSource_RowChanged);
                _dataSource.RowDeleted -= new DataRowChangeEventHandler(_dataSource_RowDeleted);
            }
            // Unsupported source types resolve to null, which leaves no table subscribed.
            _dataSource = GetDataTableFromDataSource(_tgv.DataSource);
            if (_dataSource != null)
            {
                _dataSource.ColumnChanged += new DataColumnChangeEventHandler(_dataSource_ColumnChanged);
                _dataSource.RowChanged += new DataRowChangeEventHandler(_dataSource_RowChanged);
                _dataSource.RowDeleted += new DataRowChangeEventHandler(_dataSource_RowDeleted);
            }
            this.Invalidate();
        }
        /// <summary>
        /// Any row deletion, row change or column value change in the task table triggers a full
        /// repaint.
        /// </summary>
        private void _dataSource_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            this.Invalidate();
        }
        void _dataSource_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            this.Invalidate();
        }

        void _dataSource_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            this.Invalidate();
        }

        private void _tgv_Scroll(object sender, ScrollEventArgs e)
        {
            // Only vertical scrolling changes which rows are on screen. Horizontal grid scrolling
            // leaves the chart as it is.
            if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
            {
                this.Invalidate();
            }
        }

        private void _tgv_RowHeightChanged(object sender, DataGridViewRowEventArgs e)
        {
            this.Invalidate();
        }

        private void _tgv_NodeExpanded(object sender, ExpandedEventArgs e)
        {
            this.Invalidate();
        }

        private void _tgv_NodeCollapsed(object sender, CollapsedEventArgs e)
        {
            this.Invalidate();
        }

        /// <summary>
        /// Unwraps a binding source down to its DataTable. A DataSet gives its first table, and a
        /// DataView gives its underlying table. A BindingSource recurses through its List, for
        /// example the DataView it exposes over a table. Null or any other type gives null.
        /// </summary>
        private DataTable GetDataTableFromDataSource(object datasource)
        {
            //取得DataTable
            DataTable dtTaskInfo;
            if (datasource is DataSet)
            {
                dtTaskInfo = (datasource as DataSet).Tables[0];
            }
            else if (datasource is DataTable)
                dtTaskInfo = datasource as DataTable;
            else if (datasource is DataView)
                dtTaskInfo = (datasource as DataView).Table;
            else if (datasource is BindingSource)
                dtTaskInfo = GetDataTableFromDataSource((datasource as BindingSource).List);
            else
                dtTaskInfo = null;

            return dtTaskInfo;
        }

        /// <summary>
        /// 逻辑关系数据源
        /// </summary>
        [DisplayName("逻辑关系数据源")]
        [Bindable(true)]
        public object TaskRelationDataSource
        {
            get
            {
                return _tskrds;
            }
            set
            {
                // The raw object is kept for the getter. No change events are attached to the
                // resolved relation table, so edits to it show only when something else repaints
                // the control.
                _tskrds = value;
                // A null value clears the relation table, so no arrows are drawn.
                //取得DataTable并监听数据源改变
                _taskRelationDataSource=GetDataTableFromDataSource(_tskrds);
                this.Invalidate();
            }
        }

#region 绘制
        /// <summary>
        /// 重载绘制函数
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Debug.Print is compiled only into debug builds and has no effect on drawing.
            Debug.Print("({0}",_CurEditBarRect.Location);
            // Paint order sets what sits on top: ruler background and grid lines first, then
            // curtains, then bars and arrows, and the drag overlay last.
            DrawTimeLable(e.Graphics);
            //画幕布
            if (_isShowCurtains)
                DrawCurtains(e.Graphics);
            //最上层画拖动的
            DrawTasksOfTreeView(e.Graphics);//这个是在用gridview 的设计视图层中画

            // During a drag, a translucent rectangle shows the edited position over the bars. The
            // row's dates are not changed until OnMouseUp.
            if (isDrag)
            {
                using (Pen pen = new Pen(Color.Gray))
                using (Brush brush = new SolidBrush(Color.FromArgb(100, Color.Brown)))
                {
                    pen.DashStyle = DashStyle.Dot;
                    e.Graphics.FillRectangle(brush, _CurEditBarRect);
                    e.Graphics.DrawRectangle(pen, _CurEditBarRect);
                }
            }
            // base.OnPaint runs last so that Paint event subscribers draw over the chart.
            base.OnPaint(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (this.TreeGridView != null&&this.TreeGridView.Rows.Count!=0)
            {
                // A positive delta (wheel turned away from the user) scrolls the grid up three
                // rows, clamped at row 0.
                if (e.Delta > 0)
                {
                    if (this.TreeGridView.FirstDisplayedScrollingRowIndex >= 3)
                        this.TreeGridView.FirstDisplayedScrollingRowIndex -= 3;
                    else this.TreeGridView.FirstDisplayedScrollingRowIndex = 0;
                }
                else
                {
                    // Clamped at the last row, as the branch above clamps at the top.
                    this.TreeGridView.FirstDisplayedScrollingRowIndex = Math.Min(this.TreeGridView.FirstDisplayedScrollingRowIndex + 3, this.TreeGridView.Rows.Count - 1);
                }
            }
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// OnMouseDown
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Without a grid there are no rows to hit-test, so the press is only passed on.
            if (_tgv == null)
            {
                base.OnMouseDown(e);
                return;
            }
            // The grid is hit-tested at x = 20 and the pointer's y. Because grid rows and bars
            // share y coordinates, this finds the row level with the pointer wherever the pointer
            // is horizontally.
            DataGridView.HitTestInfo hti = _tgv.HitTest(20, e.Y);

            // A press on the header or below the last row starts panning the ruler. It returns
            // before base.OnMouseDown.
            if (hti.RowIndex < 0)
            {
                this.Cursor = Cursors.Hand;
                _TimeLableDragStart = e.X;
                _DragMode = DrapType.TimeLable;
                return;
            }
            // Pressing anywhere in a row's band selects exactly that row in the grid.
            _tgv.ClearSelection();
            _tgv.Rows[hti.RowIndex].Selected = true;

            // The test uses the rectangle the last hover pass in OnMouseMove stored, so a drag
            // starts only if that pass ran before this press.
            _DragMode = ComputeMouseInBar(_CurEditBarRect, e.Location);
            if (_DragMode != DrapType.None)
            {
                _dragStartPoint = e.Location;
                isDrag = true;
                // The popup opens at the pointer's x, above the bar's top edge.
                _tsdd.Show(this, e.X, _CurEditBarRect.Top - 65);
            }
            base.OnMouseDown(e);
        }
        /// <summary>
        /// OnMouseUp
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Releasing a ruler pan only ends it. BeginTime was already updated during the moves,
            // and no row data is written.
            if (_DragMode == DrapType.TimeLable)
            {
                _TimeLableDragStart = -100;
                _DragMode = DrapType.None;
                base.OnMouseUp(e);
                return;
            }
            if (isDrag)
            {
                switch (_DragMode)
                {
                    case DrapType.Left:
                        // Left drag: the start date becomes the date under the new left edge, and
                        // the end date is left as it was.
                        _CurEditDataRow[_startDateFieldName] = GetDatefromOffset(_CurEditBarRect.Left);
                        break;
                    case DrapType.Mid:
                        // Mid drag shifts both dates by the same whole number of days. Example
                        // with 16 px day cells: start Feb 3 and the left edge moved two cells
                        // right gives Feb 5, so ts is 2 days and an end of Feb 10 becomes Feb 12.
                        // BeginTime is always a midnight date, so ts has no fractional day.
                        DateTime oldDate = (DateTime)_CurEditDataRow[_startDateFieldName];
                        DateTime newDate = GetDatefromOffset(_CurEditBarRect.Left);
                        TimeSpan ts = newDate - oldDate;
                        _CurEditDataRow[_startDateFieldName] = newDate;

                        oldDate = (DateTime)_CurEditDataRow[_endDateFieldName];
                        _CurEditDataRow[_endDateFieldName]=oldDate.AddDays(ts.Days);
                        break;
                    case DrapType.Rigth:
                        // Right is one pixel past the bar, so the end is read at Right-1, as the
                        // tooltip shows it.
                        _CurEditDataRow[_endDateFieldName] = GetDatefromOffset(_CurEditBarRect.Right - 1);
                        break;
                }
                // Repaint draws the bar from the stored dates. The rectangle snaps to whole days,
                // because GetDatefromOffset truncated the pixel position.
                this.Invalidate();
            }
            // Drag state is cleared and the popup closed on every release, including a release
            // with no drag in progress.
            isDrag = false;
            _tsdd.Close();
            base.OnMouseUp(e);
        }

        /// <summary>
        /// OnMouseMove
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            int offset;
            DateTime newDate;
            if (_DragMode == DrapType.TimeLable)
            {
                // The ruler moves against the pointer. In Day mode with 16 px cells, dragging 32
                // px right gives GetDatefromOffset(32) = BeginTime + 2 days, so newDate =
                // BeginTime − 2 days and earlier dates slide into view.
                offset = e.Location.X - _TimeLableDragStart;
                newDate = _BeginTime;
                newDate += (_BeginTime - GetDatefromOffset(offset));
                // Less than one day's worth of pixels gives no change. Returning before
                // _TimeLableDragStart is updated lets small moves add up: 10 px then 20 px in Day
                // mode yields a one-day shift on the second move.
                if (newDate == _BeginTime) return;
                // The property drops the time part and invalidates.
                BeginTime = newDate;
                this.Invalidate();
                // The next move is measured from here, so each step applies only the new distance.
                _TimeLableDragStart = e.X;
                return;
            }
            // Hover pass: finds the bar on the pointer's row, stores it for OnMouseDown, and sets
            // a cursor for the handle under the pointer.
            if (!isDrag)//当光标移动时，去几何重合测试，以确定光标样式
            {
                if (_tgv == null)
                {
                    return;
                }
                DataGridView.HitTestInfo hti = _tgv.HitTest(20, e.Y);
                if (hti.RowIndex < 0)
                {
                    this.Cursor = Cursors.Hand;
                    return;
                }
                Debug.Print("行{0}", hti.RowIndex);
                // Read-only at grid, row, start column or start cell level returns without
                // changing the cursor or the stored bar.
                if (_tgv.ReadOnly || _tgv.Rows[hti.RowIndex].ReadOnly || _tgv.Columns[_startDateFieldName].ReadOnly || _tgv.Rows[hti.RowIndex].Cells[_startDateFieldName].ReadOnly)
                    return;

                // A row without a DataRow, or with either planned date null, has no bar. The
                // stored rectangle and DataRow then keep the last bar hovered.
                DataRow dr = _tgv.GetDataRowForNode(hti.RowIndex);
                // A row with no data row has no bar, as in the drawing loop.
                if (dr == null || dr[_startDateFieldName]==DBNull.Value || dr[_endDateFieldName] == DBNull.Value)
                {
                    this.Cursor = Cursors.Default;
                    return;
                }
                // Horizontal position and width come from the dates. The y and height set below
                // put the rectangle on the painted bar of this row.
                Rectangle rcTemp = GetBarLocaltion((DateTime)dr[_startDateFieldName], (DateTime)dr[_endDateFieldName]);

                // Same vertical placement as the drawing loop, minus one more pixel; keep the two
                // formulas in step or the hit area drifts off the painted bar. The row's top is
                // read from its display rectangle: Mono's HitTestInfo.RowY is the point's own Y.
                rcTemp.Y = _tgv.GetRowDisplayRectangle(hti.RowIndex, false).Y + (_tgv.Rows[hti.RowIndex].Height - _ganttBarHeight * 2 - 2) / 2-1;
                rcTemp.Height = _ganttBarHeight;
                // These two fields are shared state. OnMouseDown tests the rectangle, the drag
                // branch moves it, OnPaint draws it, and OnMouseUp writes dates into this DataRow.
                _CurEditDataRow = dr;
                _CurEditBarRect = rcTemp;

                switch (ComputeMouseInBar(rcTemp, e.Location))
                {
                    case DrapType.None:
                        this.Cursor = Cursors.Default;
                        break;
                    case DrapType.Left:
                        this.Cursor = Cursors.PanWest;
                        break;
                    case DrapType.Mid:
                        this.Cursor = Cursors.NoMoveHoriz;
                        break;
                    case DrapType.Rigth:
                        this.Cursor = Cursors.PanEast;
                        break;
                }
            }
            else
            {
                // Drag pass: moves or resizes _CurEditBarRect by the pointer's x change since the
                // previous move.
                switch (_DragMode)
                {
                    case DrapType.Left:
                        // Moving the left edge keeps Right fixed: X grows by the delta and Width
                        // shrinks by it. Example: X 32, W 48 and a −16 px move give X 16, W 64,
                        // with Right still 80. The move is ignored unless the pointer stays more
                        // than 10 px left of Right.
                        if (e.Location.X < (_CurEditBarRect.Right - 10))
                        {
                            _CurEditBarRect.X = _CurEditBarRect.X + e.Location.X - _dragStartPoint.X;
                            _CurEditBarRect.Width = _CurEditBarRect.Width - e.Location.X + _dragStartPoint.X;
                        }
                        break;
                    case DrapType.Mid:
                        // The body moves the whole rectangle horizontally and keeps its width.
                        _CurEditBarRect.Offset(e.Location.X - _dragStartPoint.X, 0);
                        break;
                    case DrapType.Rigth:
                        // The right edge grows by the delta, but only while the pointer is more
                        // than 10 px right of the left edge.
                        if (e.Location.X > _CurEditBarRect.Left + 10)
                            _CurEditBarRect.Width = _CurEditBarRect.Width + e.Location.X - _dragStartPoint.X;
                        break;
                    case DrapType.TimeLable:
                        offset = e.Location.X - _TimeLableDragStart;
                        _BeginTime = GetDatefromOffset(offset);
                        this.Invalidate();
                        return;
                }
                this.Invalidate();
                // The tooltip dates use the same conversions OnMouseUp will write: start from Left
                // and end from Right − 1.
                _tbTooltip.Text = string.Format("{0}\r\n开始:{1:yyyy-MM-dd}\r\n结束:{2:yyyy-MM-dd}", _CurEditDataRow[_taskNameFieldName], GetDatefromOffset(_CurEditBarRect.Left), GetDatefromOffset(_CurEditBarRect.Right-1));

                Debug.Print("({0}", _CurEditBarRect.Location);


                // Saving the pointer x each move makes every delta incremental. After an ignored
                // move the bar does not catch up to the pointer.
                _dragStartPoint.X = e.Location.X;
                base.OnMouseMove(e);
            }
        }

        /// <summary>
        /// 计算鼠标所在位置
        /// </summary>
        /// <param name="rcBar">矩形条区域</param>
        /// <param name="p">鼠标位置</param>
        /// <returns></returns>
        private DrapType ComputeMouseInBar(Rectangle rcBar, Point p)
        {
            Rectangle rcleft, rcmid, rcRigth;
            // Bars under 10 px wide get handles just outside their edges, so a short bar still
            // offers all three zones. For X 40, W 6: left covers x 37–40, mid 41–46, right 49–52.
            if (rcBar.Width < 10)
            {
                rcleft = new Rectangle(rcBar.Left - 3, rcBar.Top, 4, rcBar.Height);
                rcmid = new Rectangle(rcBar.Left + 1, rcBar.Top, 6, rcBar.Height);
                rcRigth = new Rectangle(rcBar.Right + 3, rcBar.Top, 4, rcBar.Height);
            }
            else
            {
                // Wide bars split inside. For X 32, W 48 (Right 80): left covers 32–35, mid 36–77,
                // right 77–80. Rectangle.Contains includes the left edge and excludes the right
                // edge.
                rcleft = new Rectangle(rcBar.Left, rcBar.Top, 4, rcBar.Height);
                rcmid = new Rectangle(rcBar.Left + 4, rcBar.Top, rcBar.Width - 6, rcBar.Height);
                rcRigth = new Rectangle(rcBar.Right - 3, rcBar.Top, 4, rcBar.Height);
            }

            // Mid is tested first, so where zones overlap (x = 77 in the example above) the body
            // wins.
            if (rcmid.Contains(p))
            {
                return DrapType.Mid;
            }
            else if (rcleft.Contains(p))
            {
                return DrapType.Left;
            }
            else if (rcRigth.Contains(p))
            {
                return DrapType.Rigth;
            }

            return DrapType.None;
        }
#endregion 绘制部分

#region  时标尺生成功能
        /// <summary>
        /// 时标尺起始时间
        /// </summary>
        public DateTime BeginTime
        {
            get
            {
                return _BeginTime;
            }
            set
            {
                // Keeping only the date makes every GetDatefromOffset result a midnight date, so
                // the day differences in OnMouseUp are whole.
                _BeginTime = value.Date;
                this.Invalidate();
            }
        }

        /// <summary>
        /// 时间刻度类型(注意：要设置起始时间）
        /// </summary>
        [DisplayName("时间刻度类型")]
        [Category("外观")]
        public GanttDateTimeBarType GanttTimeType
        {
            set
            {
                // Repaints only on an actual change. BeginTime is not changed by the new scale.
                if (_GanttTimeType != value)
                {
                    _GanttTimeType = value;
                    this.Invalidate();
                }
            }
            get
            {
                return _GanttTimeType;
            }
        }

        /// <summary>
        /// 返回时间刻度类型
        /// </summary>
        public enum GanttDateTimeBarType
        {
            /// <summary>
            /// 天
            /// </summary>
            Day,
            /// <summary>
            /// 周
            /// </summary>
            Week,
            /// <summary>
            /// 月
            /// </summary>
            Month,
            /// <summary>
            /// 季度
            /// </summary>
            Quarter
        }

        /// <summary>
        /// 计算偏移量对应时间
        /// </summary>
        /// <param name="offset">偏移量水平象素值</param>
        /// <returns></returns>
        private DateTime GetDatefromOffset(int offset)
        {
            // Pixels per day. Day is 16, Week is 16/7 ≈ 2.29, and Month or Quarter is 16/30 ≈
            // 0.53, each month cell counted as 30 days.
            float fDayPerWid = _iTimeCellWidth;
            switch (_GanttTimeType)
            {
                case GanttDateTimeBarType.Day:
                    fDayPerWid = _iTimeCellWidth;
                    break;
                case GanttDateTimeBarType.Week:
                    fDayPerWid = (float)_iTimeCellWidth / 7;
                    break;
                case GanttDateTimeBarType.Month:
                case GanttDateTimeBarType.Quarter:
                    fDayPerWid = (float)_iTimeCellWidth / 30;//近似算法(忽略1~2号，默认一月30号,季度30号)
                    break;
            }
            // The day count is truncated toward zero. With offset 40: Day gives 2 days, Week 17
            // days, Month 75 days. In Day mode an offset of −8 gives −0.5, which becomes 0, so
            // small negative offsets map to BeginTime itself.
            TimeSpan ts = new TimeSpan((int)(offset / fDayPerWid), 0, 0, 0);

            return _BeginTime + ts;
        }


        /// <summary>
        /// 计算工期条区域
        /// </summary>
        /// <param name="sDate">开始日期</param>
        /// <param name="eDate">结束日期</param>
        /// <returns></returns>
        private Rectangle GetBarLocaltion(DateTime sDate, DateTime eDate)
        {
            // The end date is inclusive: Feb 3 to Feb 5 is 3 days, and start equal to end is 1
            // day.
            TimeSpan ts = eDate - sDate;
            int calLength = (int)ts.TotalDays + 1;

            ts = sDate - _BeginTime;
            int offsetLength = (int)ts.TotalDays;

            // Unlike GetDatefromOffset, this divisor counts days per cell, not pixels per day.
            float fDayPerWid=_iTimeCellWidth;
            switch (_GanttTimeType)
            {
                case GanttDateTimeBarType.Day:
                    fDayPerWid = 1;
                    break;
                case GanttDateTimeBarType.Week:
                    fDayPerWid = 7;
                    break;
                case GanttDateTimeBarType.Month:
                case GanttDateTimeBarType.Quarter:
                    fDayPerWid = 30;
                    break;
            }
            // Example with BeginTime Feb 1, start Feb 3 and end Feb 5: Day mode gives left 2×16 =
            // 32 and width 3×16 = 48. Week mode gives left (int)(32/7) = 4 and width (int)(48/7) =
            // 6. Start dates before BeginTime give a negative left, which is drawn off the left
            // edge.
            int wbtxleft = (int)(offsetLength * _iTimeCellWidth / fDayPerWid);

            int wbtxwid = (int)(calLength * _iTimeCellWidth / fDayPerWid);//计算出工期条的长度

            Rectangle retRc = new Rectangle(wbtxleft, 0, wbtxwid, _ganttBarHeight);

            return retRc;
        }

        /// <summary>
        /// Length in days is added to the start before the inclusive conversion, so a length of 2
        /// spans 3 days, the same width as the planned bar it copies.
        /// </summary>
        private Rectangle GetBarLocaltion(DateTime sDate, int length)
        {
            DateTime eDate = sDate.AddDays(length);

            return GetBarLocaltion(sDate, eDate);
        }
        /// <summary>
        /// 绘制时间刻度
        /// </summary>
        /// <param name="g">主控件Graphics对象</param>
        private void DrawTimeLable(Graphics g)
        {
            Rectangle rcClient = new Rectangle(0, 0, this.Width, this.Height);
            Brush TlFont = new SolidBrush(Color.FromArgb(10, 249, 210));
            Pen TlLine = new Pen(Color.FromArgb(200, 200, 200));
            Brush bkb = new SolidBrush(Color.FromArgb(247, 248, 250));
            // Two bands fill the header: the upper one holds year or month labels, and the lower
            // one holds day, month or quarter numbers and ticks.
            g.FillRectangle(bkb, new Rectangle(0, 0, rcClient.Width, _headerRowHigh));
            g.FillRectangle(bkb, new Rectangle(0,_headerRowHigh, rcClient.Width, _headerRowHigh));
            bkb.Dispose();
            g.DrawRectangle(TlLine, new Rectangle(0, 0, rcClient.Width, _headerRowHigh));
            g.DrawRectangle(TlLine, new Rectangle(0, _headerRowHigh, rcClient.Width, _headerRowHigh));

            DateTime dttemp = _BeginTime;
            TimeSpan tspStep = new TimeSpan(1, 0, 0, 0);
            string strText;
            // Month mode: each cell of _iTimeCellWidth pixels is one calendar month starting at
            // BeginTime's month.
            if (_GanttTimeType == GanttDateTimeBarType.Month)
            {
                Debug.Print("time : 7");
                int md = _BeginTime.Month;
                int year = _BeginTime.Year;
                for (int x = rcClient.X; x < rcClient.Width; x = x + _iTimeCellWidth)
                {
                    // The year is labelled on January cells and on the first cell, then
                    // incremented. From Nov 2010 the first cell reads 2010 and the next January
                    // reads 2011.
                    if (md == 1 || x == rcClient.Left)
                    {
                        g.DrawLine(TlLine, x, rcClient.Top, x, rcClient.Top + 30 + 1000);
                        strText = year.ToString();
                        g.DrawString(strText, this.Font, TlFont, x + 2, rcClient.Top + 3);
                        year++;
                    }
                    else if (((md - 1) % 3) == 0 && _iTimeCellWidth > 15)
                    {
                        // Months 1, 4, 7 and 10 get a dashed line down through the task area, but
                        // only when cells are wider than 15 px.
                        using (Pen pen = new Pen(Color.FromArgb(50, 50, 50)))
                        {
                            pen.DashStyle = DashStyle.DashDot;
                            g.DrawLine(pen, x, rcClient.Top + 2 * _headerRowHigh, x, 1000);
                        }
                    }
                    g.DrawLine(TlLine, x, rcClient.Top + _headerRowHigh * 1.618f, x, rcClient.Top + _headerRowHigh * 2);
                    if (_iTimeCellWidth > 15)
                    {
                        strText = md.ToString();
                        g.DrawString(strText, this.Font, TlFont, x + 2, rcClient.Top + _headerRowHigh + 3);
                    }
                    // The month counter wraps from 12 back to 1. The year was already advanced
                    // when the January label was drawn.
                    md = md + 1;
                    if (md == 13)
                        md = 1;
                }
            }
            else if (_GanttTimeType == GanttDateTimeBarType.Quarter)
            {
                // Quarter mode still steps one month per cell. Only the labels and guide lines
                // group the months into quarters.
                Debug.Print("time : 8");
                int md = _BeginTime.Month;
                int year = _BeginTime.Year;
                for (int x = rcClient.Left; x < rcClient.Width; x = x + _iTimeCellWidth)
                {
                    if (md == 1 || x == rcClient.Left)
                    {
                        // Draws the year, then increments it, as Month mode does.
                        g.DrawLine(TlLine, x, rcClient.Top, x, rcClient.Top + 30);
                        strText = year.ToString();
                        g.DrawString(strText, this.Font, TlFont, x + 2, rcClient.Top + 3);
                        year++;
                    }
                    if (((md - 1) % 3) == 0)
                    {
                        using (Pen pen = new Pen(Color.FromArgb(220, 220, 220))) 
                        {
                            pen.DashStyle = DashStyle.DashDot;
                            g.DrawLine(pen, x, rcClient.Top + 2 * _headerRowHigh, x, 1000);
                        }
                    }
                    g.DrawLine(TlLine, x, rcClient.Top + _headerRowHigh * 1.618f, x, rcClient.Top + _headerRowHigh * 2);
                    // The quarter number goes on each quarter's first month: md/3 + 1 gives 1→1,
                    // 4→2, 7→3, 10→4.
                    if (_iTimeCellWidth > 15 && (md % 3) == 1)
                    {
                        strText = (md / 3 + 1).ToString();
                        g.DrawString(strText, this.Font, TlFont, x + 2, rcClient.Top + _headerRowHigh + 3);
                    }
                    md = md + 1;
                    if (md == 13)
                        md = 1;
                }
            }
            else
            {
                // Day and Week modes step one calendar day per pass. Only cells that are drawn
                // advance x.
                int x = 0;
                x = rcClient.Left;
                while (x < rcClient.Width)
                {
                    if (dttemp > new DateTime(2035, 12, 31))
                    {
                        break;
                    }
                    // The month label goes where the 1st falls, or at the left edge. In Week mode
                    // this runs before the Sunday skip, so it uses the x of the next cell to be
                    // drawn.
                    if (dttemp.Day == 1 || x == rcClient.Left)
                    {
                        g.DrawLine(TlLine, x, rcClient.Top, x, rcClient.Top + _headerRowHigh);
                        strText = dttemp.ToString("yyyy-MM");
                        g.DrawString(strText, this.Font, TlFont, x + 2, rcClient.Top + 3);
                        g.DrawLine(TlLine, x, rcClient.Top + _headerRowHigh * 2, x, 1000);
                    }

                    // In Week mode every day except Sunday only advances the date. Each cell is
                    // therefore one week, numbered by its Sunday.
                    if (_GanttTimeType == GanttDateTimeBarType.Week && dttemp.DayOfWeek != DayOfWeek.Sunday)
                    {
                        dttemp = dttemp + tspStep;
                        continue;
                    }

                    // In Day mode, Saturday and Sunday cells get a shaded lower band.
                    if (_GanttTimeType == GanttDateTimeBarType.Day) //不是星期模式
                    {
                        if (dttemp.DayOfWeek == DayOfWeek.Sunday || dttemp.DayOfWeek == DayOfWeek.Saturday)//如果是周六日,应突出
                        {
                            Rectangle rcwk = new Rectangle(x, rcClient.Top + _headerRowHigh +1, _iTimeCellWidth, _headerRowHigh-1);
                            using (Brush bk = new SolidBrush(Color.FromArgb(244, 248, 200)))
                                g.FillRectangle(bk, rcwk);
                        }
                    }
                    // A dashed line is drawn down the task area at each Sunday, but only when
                    // cells are wider than 6 px.
                    if (dttemp.DayOfWeek == DayOfWeek.Sunday && _iTimeCellWidth > 6)
                    {
                        using (Pen pp = new Pen(Color.FromArgb(220, 220, 220)))
                        {
                            pp.DashStyle = DashStyle.DashDot;
                            g.DrawLine(pp, x, rcClient.Top + _headerRowHigh * 2, x, 1000);
                        }
                    }

                    g.DrawLine(TlLine, x, rcClient.Top + _headerRowHigh * 1.618f, x, rcClient.Top + _headerRowHigh * 2);
                    if (_iTimeCellWidth > 15)
                    {
                        strText = dttemp.Day.ToString();
                        g.DrawString(strText, this.Font, TlFont, x + 2, rcClient.Top + _headerRowHigh + 3);
                    }
                    dttemp = dttemp + tspStep;
                    x = x + _iTimeCellWidth;
                }
                // The ruler pen turns red here and is reused below for the today line. That line
                // is red only in Day and Week modes and keeps the grey ruler colour in Month and
                // Quarter.
                TlLine.Color = Color.Red;
                TlLine.Width = 2;
                g.DrawLine(TlLine, x, rcClient.Top + _headerRowHigh, x, rcClient.Top + _headerRowHigh * 2);
            }
            // The line for today sits at the left edge of a one-day bar on today, below the
            // header.
            DateTime dt_Now = DateTime.Today;
            Rectangle nowbRc = GetBarLocaltion(dt_Now, dt_Now);//计算出工期条的矩形显示区域
            g.DrawLine(TlLine, nowbRc.X, rcClient.Top + _headerRowHigh * 2, nowbRc.X, rcClient.Height);
            TlLine.Dispose();
            TlFont.Dispose();
        }
#endregion 时标尺生成功能

#region 进度条生成

        /// <summary>
        /// 功能:根据数据库源生成进度条
        /// 步骤:
        /// 1、取得树形控件第一个显示的行
        /// 2、遍历显示区域内的每一行
        /// 3、计算计划工期条区域，并绘制该节点的逻辑关系
        /// 4、分类汇总画线，开工/完工里程碑画旗标
        /// 5、其它节点添加计划工期条，关键路径节点高亮
        /// 6、已开始的节点计算实际工期条与完成百分比
        /// 7、已完成的节点计算实际工期条
        /// 8、按颜色批量填充各结果集
        /// </summary>
        /// <param name="g">Graphics</param>
        private void DrawTasksOfTreeView(Graphics g)
        {
            if (_tgv == null) {	//如果控件为空
                return;
            }

            // Only rows from the first displayed one onward are visited. An empty grid gives −1
            // and nothing is drawn.
            int iFirstDisRow = _tgv.FirstDisplayedScrollingRowIndex;	//从树形控件中算出显示区域内的节点IDS
            if (iFirstDisRow == -1) return;// 当前没有可见的行
            // Bar rows start under the two header bands, at the same y as the first grid row.
            int y = _headerRowHigh *2;

            Brush blueBrush = new SolidBrush(Color.FromArgb(255, Color.Blue));	//蓝色画刷
            Brush yellowBrush= new SolidBrush(Color.FromArgb(255, Color.Yellow));	//黄色画刷
            Brush greenBrush = new SolidBrush(Color.FromArgb(255, Color.Green));	//绿色画刷
            Brush redBrush = new SolidBrush(Color.FromArgb(255, Color.Red));		//红色画刷
            Brush blackBrush = new SolidBrush(Color.FromArgb(255, Color.Black));	//黑色画刷

            // Pen for summary (WBS) rows: diamond caps on a line bar − 2 = 6 px thick.
            Pen p = new Pen(Color.Black);//黑色笔				
            p.StartCap = LineCap.DiamondAnchor;					
            p.EndCap = LineCap.DiamondAnchor;
            p.Width = _ganttBarHeight - 2;

            //数据节点区域高亮显示结果集
            List<Rectangle> BlueTask = new List<Rectangle>();
            List<Rectangle> LowlightTask = new List<Rectangle>();
            List<Rectangle> GreenTask = new List<Rectangle>();	//绿色区 实质是结果节点的进度条

            List<Rectangle> YellowTask = new List<Rectangle>();//已开始
            // Rectangles are collected per colour and filled after the loop with one
            // FillRectangles call per colour.
            List<Rectangle> 关键路径Task = new List<Rectangle>();//关键路径

            // The loop stops at the first row that is not displayed, so y always follows rows that
            // are actually on screen.
            for (; iFirstDisRow < _tgv.Rows.Count; iFirstDisRow++){
				DataGridViewRow gridRow=_tgv.Rows[iFirstDisRow];
				if(!gridRow.Displayed){
					break;
    			}
				//取得行数据DataRow
				DataRow dataRow=_tgv.GetDataRowForNode(iFirstDisRow);
				// A row without data still takes up its height, so y must advance for the rows
				// below to line up.
				if(dataRow==null){
					y+=gridRow.Height;
					continue;
				}
				if (dataRow[_startDateFieldName] == DBNull.Value || dataRow[_endDateFieldName] == DBNull.Value)
				{
					y += gridRow.Height;
					continue;
				}
			
				//获得当前节点的区域
				Rectangle rcNodeArea = GetBarLocaltion((DateTime)dataRow[_startDateFieldName], (DateTime)dataRow[_endDateFieldName]);


				// The planned bar and the actual bar below it, with a 2 px gap, are centred as a
				// pair. For a 20 px row and an 8 px bar: (20 − 16 − 2)/2 = 1, so the planned bar
				// is at y+1…y+9 and the actual bar at y+11…y+19.
				rcNodeArea.Y = y + (gridRow.Height- _ganttBarHeight * 2 - 2)/2;
				// The arrows for this row are drawn right after this, while the bars are filled
				// only after the loop, so each bar is painted over the arrow ends that touch it.
				rcNodeArea.Height = _ganttBarHeight;

				//获得该节点的当期依赖的其它节点的结果集					
				DrawTaskRelation(g, iFirstDisRow,dataRow, rcNodeArea);
				
				// The task type column is optional. Without it every row is drawn as a normal
				// task.
				if (dataRow.Table.Columns.Contains(_taskTypeFieldName))
				{
					if (dataRow[_taskTypeFieldName] != DBNull.Value && dataRow[_taskTypeFieldName] != null)
					{
						// Summary rows get a single thick line across the planned span instead of
						// a filled bar, and skip all progress drawing.
						if (string.Compare("WBS", dataRow[_taskTypeFieldName].ToString(), StringComparison.CurrentCultureIgnoreCase) == 0)	//判断是否是分类汇总
						{
							g.DrawLine(p, rcNodeArea.Location.X, rcNodeArea.Y + 3, rcNodeArea.X + rcNodeArea.Width, rcNodeArea.Y + 3);	//分类汇总直接画线
							y = y + gridRow.Height;
							continue;
						}
						else if ("开工里程碑".Equals(dataRow[_taskTypeFieldName]))
						{
							// Milestone rows get a flag image at the bar's top-left instead of a
							// bar.
							g.DrawImage(talraLin.Properties.Resources.flag_s, rcNodeArea.Location);
							y = y + gridRow.Height;
							continue;
						}
						else if ("完工里程碑".Equals(dataRow[_taskTypeFieldName]))
						{
							g.DrawImage(talraLin.Properties.Resources.flag_e, rcNodeArea.Location);
							y = y + gridRow.Height;
							continue;
						}
					}
				}
				// Every normal task gets a blue planned bar. The colours added below are filled
				// later and paint over it.
				BlueTask.Add(rcNodeArea);

				//判断该节点是否在关键路径上
				if (dataRow.Table.Columns.Contains(_isKeyTaskFieldName))
				{
					// true.Equals matches only a boxed bool true, so a string "True" or a number 1
					// does not mark a key task.
					if (dataRow[_isKeyTaskFieldName] != DBNull.Value && dataRow[_isKeyTaskFieldName] != null && true.Equals(dataRow[_isKeyTaskFieldName]))
					{
						关键路径Task.Add(rcNodeArea);
					}
				}

				//计算该节点的 进度条上百分比
				if (!string.IsNullOrEmpty(_taskStateFieldName) && dataRow.Table.Columns.Contains(_taskStateFieldName))
				{
					// Formatting with "{0}" turns DBNull into an empty string, so a null state
					// skips all progress drawing.
					if (string.Format("{0}", dataRow[_taskStateFieldName]) != "")//如果存在节点进度状态
					{
						if (string.Format("{0}", dataRow[_taskStateFieldName]) == "已开始")
						{
							if (dataRow[_actStartDateFieldName] != DBNull.Value)
							{
								// The actual bar keeps the planned length and moves to the actual
								// start. Planned Feb 3–5 gives 2 days, and
								// GetBarLocaltion(actStart, 2) spans 3 days, the same width.
								TimeSpan PreCalTs = (DateTime)dataRow[_endDateFieldName] - (DateTime)dataRow[_startDateFieldName];
								int PreCalLg = PreCalTs.Days;
								Rectangle rcNodeActArea = GetBarLocaltion((DateTime)dataRow[_actStartDateFieldName], PreCalLg);
								// The actual bar sits 2 px below the planned bar.
								rcNodeActArea.Y = rcNodeArea.Y + _ganttBarHeight +2;
								rcNodeActArea.Height = _ganttBarHeight;
								YellowTask.Add(rcNodeActArea);
								
								// With no percent field set, no progress is drawn.
								if (!string.IsNullOrEmpty(_taskPctFieldName) && dataRow[_taskPctFieldName] != DBNull.Value)
								{
									// A percentage that fails to parse stays 0 and gives a
									// zero-width fill. For 45 on a 48 px bar: 48 × 0.45 = 21.6,
									// truncated to 21 px.
									decimal pctdcm = decimal.Zero;
									decimal.TryParse(dataRow[_taskPctFieldName].ToString(), out pctdcm);
									pctdcm = pctdcm / 100;
									Rectangle rcPredictedWorkDurationCompleted = new Rectangle(rcNodeActArea.Location, rcNodeActArea.Size);
									rcPredictedWorkDurationCompleted.Width = (int)(rcPredictedWorkDurationCompleted.Width * pctdcm);
									// The progress fill is inset 2 px top and bottom inside the
									// yellow actual bar, so the yellow stays visible around it.
									rcPredictedWorkDurationCompleted.Y += 2;
									rcPredictedWorkDurationCompleted.Height -= 4;
									GreenTask.Add(rcPredictedWorkDurationCompleted);
									// On key tasks the progress fill is also added to the red
									// list, which fills after green and covers it.
									if (dataRow.Table.Columns.Contains(_isKeyTaskFieldName))
									{
										if (dataRow[_isKeyTaskFieldName] != DBNull.Value && dataRow[_isKeyTaskFieldName] != null && true.Equals(dataRow[_isKeyTaskFieldName]))
										{
											关键路径Task.Add(rcPredictedWorkDurationCompleted);
										}
									}
								}
							}
						}
						if (string.Format("{0}", dataRow[_taskStateFieldName]) == "已完成")
						{
							// The actual bar needs both actual dates.
							if (dataRow[_actStartDateFieldName] != DBNull.Value && dataRow[_actEndDateFieldName] != DBNull.Value)
							{
								Rectangle rcNodeActArea = GetBarLocaltion((DateTime)dataRow[_actStartDateFieldName], (DateTime)dataRow[_actEndDateFieldName]);
								rcNodeActArea.Y = rcNodeArea.Y + _ganttBarHeight + 2;
								rcNodeActArea.Height = _ganttBarHeight;
								// Finished tasks show their actual span in green, using the real
								// end date rather than the planned length.
								GreenTask.Add(rcNodeActArea);
							}
						}
					}
				}
				y = y + gridRow.Height;//根据节点相应的高度计算出绘制进度条 纵坐标值
            }
            // Fill order is blue, yellow, green, red. Each later colour paints over earlier ones,
            // so key tasks show red and progress shows over the actual bar.
            if (BlueTask.Count > 0) g.FillRectangles(blueBrush, BlueTask.ToArray());
            if (YellowTask.Count>0) g.FillRectangles(yellowBrush, YellowTask.ToArray());
            if (GreenTask.Count>0) g.FillRectangles(greenBrush, GreenTask.ToArray());
            if (关键路径Task.Count>0) g.FillRectangles(redBrush, 关键路径Task.ToArray());
            if (LowlightTask.Count > 0) g.FillRectangles(blackBrush, LowlightTask.ToArray());

            blueBrush.Dispose();
            yellowBrush.Dispose();
            greenBrush.Dispose();
            redBrush.Dispose();
            blackBrush.Dispose();
            p.Dispose();
        }
		/// <summary>
		/// 绘制节点逻辑关系，画箭头
		/// </summary>
		/// <param name="g"></param>
		/// <param name="rowindex"></param>
		/// <param name="curDr"></param>
		/// <param name="curRc"></param>
		private void DrawTaskRelation(Graphics g,int rowindex,DataRow curDr,Rectangle curRc){
            // Without a relation table or a task id column, no arrows are drawn for any row.
            if (_taskRelationDataSource == null)
                return;
		    if (!curDr.Table.Columns.Contains(_taskIDFieldName))
		        return;
		    string strTaskID = curDr[_taskIDFieldName].ToString();
            // Single quotes in the id are doubled for the filter expression. For id A'1: task_id =
            // 'A''1' or pre_task_id = 'A''1'. The field names go in unquoted.
            string datafilter = string.Format("{0} = '{1}' or {2} = '{1}'", _relTaskIDFieldName, strTaskID.Replace("'", "''"), _relPreTaskIDFieldName);
            DataRow[] Drts=_taskRelationDataSource.Select(datafilter);
			
			// Every grid row is scanned, not only the displayed ones, so arrows can come from
			// predecessors scrolled off-screen.
			int iFirstDisRow = 0;	//从树形控件中算出显示区域内的节点IDS
			for(; iFirstDisRow < _tgv.Rows.Count; iFirstDisRow++){
				DataRow dr=_tgv.GetDataRowForNode(iFirstDisRow);
				if(dr==null){
					continue;
				}
				// The id is lowercased here, and the comparison below also ignores case.
				string taskid = dr[_taskIDFieldName].ToString().ToLower();
				// The current row is skipped, so a task is never drawn as its own predecessor.
				if(iFirstDisRow==rowindex)
					continue;
				if(dr[_startDateFieldName]==DBNull.Value||dr[_endDateFieldName]==DBNull.Value){
					continue;
				}

				foreach(DataRow row in Drts){
					// A relation row whose predecessor id matches this grid row draws an arrow
					// from this row's bar to curRc.
					if(string.Compare(row[_relPreTaskIDFieldName].ToString(),taskid, true)==0){
						Rectangle rcNodeArea = GetBarLocaltion((DateTime)dr[_startDateFieldName],(DateTime)dr[_endDateFieldName]);//获得当前节点的区域
						// The display rectangle gives the row's real top on screen, independent of
						// the y accumulated in DrawTasksOfTreeView.
						Rectangle rowRect = _tgv.GetRowDisplayRectangle(iFirstDisRow, true);//计算出树形控件当前节点的实际矩形显示区域
                        if (_tgv.Rows[iFirstDisRow].Displayed)
                        {
                            // For a 20 px row and an 8 px bar this gives a top of row y + 2.
                            rcNodeArea.Y =(rowRect.Y + (_tgv.Rows[iFirstDisRow].Height - _ganttBarHeight - 2) / 2-3);
                        }
                        else//当节点标记不在可见的树形控件上时
                        {
                            // For a predecessor that is not displayed, the bar's y is put far
                            // above or far below the client area, so the line runs off that edge
                            // toward it.
                            if (iFirstDisRow < _tgv.FirstDisplayedScrollingRowIndex)
                                rcNodeArea.Y = -100;
                            else
                                rcNodeArea.Y = 2000;
                        }
                        rcNodeArea.Height = _ganttBarHeight;
						
						// The arrow is red only when both the current task and the predecessor are
						// key tasks. Otherwise it is blue.
						if(curDr.Table.Columns.Contains(_isKeyTaskFieldName)&&curDr[_isKeyTaskFieldName]!=null&&curDr[_isKeyTaskFieldName]!=DBNull.Value&&true.Equals(curDr[_isKeyTaskFieldName])&&((dr[_isKeyTaskFieldName]) !=null && (dr[_isKeyTaskFieldName])!=DBNull.Value) && true.Equals(dr[_isKeyTaskFieldName]))
						{
							DrawTaskRelationLine(g,rcNodeArea,curRc,row[_relRelationTypeFieldName].ToString(),true);
						}
						else{
							DrawTaskRelationLine(g,rcNodeArea,curRc,row[_relRelationTypeFieldName].ToString());
						}
					}
				}
			}
		}

        /// <summary>
        /// 绘制节点逻辑关系箭头
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="rcBarS">当其紧前工作的矩形区域</param>
        /// <param name="rcBarE">当前工作的的矩形区域</param>
        /// <param name="RelationType">关联类型</param>
		/// <param name="isKey">是否关键路径</param>
		private void DrawTaskRelationLine(Graphics g,Rectangle rcBarS,Rectangle rcBarE,string RelationType,bool isKey)
		{
			// The line leaves the predecessor with a 4 px stub and ends 8 px outside the target
			// edge, where the arrowhead is.
			int relationmarginleft=4;
			int relationmarginRight=8;

			Point s,e;
			Point a,b;

			List<Point> allPnts = new List<Point>();
			// The first letter of the relation type picks the predecessor edge: F starts at its
			// right edge, and anything else starts at its left. Both use the bar's vertical
			// middle.
			if(RelationType.StartsWith("F",StringComparison.OrdinalIgnoreCase)){
				s=new Point(rcBarS.Right,rcBarS.Bottom-_ganttBarHeight/2);
				allPnts.Add(s);	
				s.X+= relationmarginleft;
				allPnts.Add(s);
			}
			else{
				s=new Point(rcBarS.Left,rcBarS.Bottom-_ganttBarHeight/2);
				allPnts.Add(s);	
				s.X-= relationmarginleft;
				allPnts.Add(s);
			}
			Point[] arrowPnts;
			// The last letter picks the target edge. F ends at the right edge with the arrowhead
			// pointing left, and anything else ends at the left edge pointing right. b is the
			// opposite edge.
			if(RelationType.EndsWith("F",StringComparison.OrdinalIgnoreCase)){
				e=new Point(rcBarE.Right,rcBarE.Bottom-_ganttBarHeight/2);
				a=e;
				b=new Point(rcBarE.Left,rcBarE.Bottom-_ganttBarHeight/2);
				e.X+= relationmarginRight;
				Point p1=new Point(a.X+5,a.Y-4);
				Point p2=new Point(a.X+5,a.Y+4);
				arrowPnts=new Point[]{p1,p2,a};
			}
			else{
				e=new Point(rcBarE.Left,rcBarE.Bottom-_ganttBarHeight/2);
				a=e;
				b=new Point(rcBarE.Right,rcBarE.Bottom-_ganttBarHeight/2);
				e.X-=relationmarginRight;
				Point p1=new Point(a.X-5,a.Y-4);
				Point p2=new Point(a.X-5,a.Y+4);
				arrowPnts=new Point[]{p1,p2,a};
			}

			// The stub end is moved to the target's height. The checks below decide whether that
			// straight run would cross the target bar.
			s.Offset(0,e.Y-s.Y);

			// A detour is needed when the point lies inside the target or the far edge b lies
			// between s and e. FS example: the predecessor ends at 100 and the target spans
			// 80–128. Then s = (104, e.Y) lies inside the target, so the line goes up or down 8
			// px, across to x 72, then in to the left edge at 80.
			if(rcBarE.Contains(s)||s.X>b.X&&b.X>e.X||s.X<b.X&&b.X<e.X){
				// The detour goes toward the predecessor's side: up when the predecessor's top is
				// above the target's middle, down otherwise. With an 8 px bar the offset is 8/2 +
				// 4 = 8 px.
				s.Y=s.Y+(rcBarS.Top<e.Y? -1:1) * (_ganttBarHeight / 2 + 4);

				allPnts.Add(s);
				s.Offset(e.X-s.X,0);
				allPnts.Add(s);
			}
			else{
				// With no crossing, the line drops straight to the target's height and runs
				// across. Example: predecessor right at 50, target left at 80 gives (54, e.Y) →
				// (72, e.Y) → (80, e.Y).
				allPnts.Add(s);
			}
			
			allPnts.Add(e);
			allPnts.Add(a);

			// The triangle's tip is at a and its base is 5 px back, 8 px tall.
			if(isKey){
				g.DrawLines(Pens.Red,allPnts.ToArray());
				g.FillPolygon(Brushes.Red,arrowPnts);
			}
			else{
				g.DrawLines(Pens.Blue,allPnts.ToArray());
				g.FillPolygon(Brushes.Blue,arrowPnts);
			}
		}
        private void DrawTaskRelationLine(Graphics g, Rectangle rcBarS, Rectangle rcBarE, string RelationType)
        {
            DrawTaskRelationLine(g, rcBarS, rcBarE, RelationType,false);
        }

        /// <summary>
        /// 这个函数无用
        /// </summary>
        /// <param name="g"></param>
        private void DrawTasks(Graphics g)
        {
            if (_dataSource == null)
            {
                return;
            }
            
            int rowTop = _headerRowHigh *2;//第 i 行纵坐标
            Brush blueBrush = new SolidBrush(Color.FromArgb(255, Color.Blue));//蓝色画刷

            //数据节点高亮显示结果集
            List<Rectangle> BlueTask = new List<Rectangle>();
            foreach (DataRow dr in _dataSource.Rows)
            {
                if (dr[_startDateFieldName] == DBNull.Value || dr[_endDateFieldName] == DBNull.Value)
                {
                    rowTop = rowTop + _rowHeight;
                    continue;
                }
                Rectangle rcNodeArea = GetBarLocaltion((DateTime)dr[_startDateFieldName], (DateTime)dr[_endDateFieldName]);//获得当前节点的区域
                rcNodeArea.Y = rowTop + (_rowHeight - _ganttBarHeight) / 2;
                rcNodeArea.Height = _ganttBarHeight;
                BlueTask.Add(rcNodeArea);

                rowTop = rowTop + _rowHeight;
            }
            if (BlueTask.Count > 0) g.FillRectangles(blueBrush, BlueTask.ToArray());
            blueBrush.Dispose();
        }
#endregion  进度条生成

#region 幕布

        /// <summary>
        /// 幕布类，每个幕布设置为一个起止时间，背景颜色，填充模式
        /// </summary>
        [Serializable]
        public class CurtainConfig
        {
            /// <summary>
            /// Text shown where the curtain is listed, for example in the property grid. An empty
            /// title falls back to a fixed label.
            /// </summary>
            public override string ToString()
            {
                if (string.IsNullOrEmpty(_title))
                {
                    return "幕布";
                }
                else
                    return _title;
            }

            private string _title;
            /// <summary>
            /// 幕布标题
            /// </summary>
            [DisplayName("幕布描述")]
            [Category("幕布设置")]
            public string Title
            {
                get { return _title; }
                set { _title = value; }
            }
            private DateTime _startDate;
            /// <summary>
            /// 开始时间
            /// </summary>
            [DisplayName("1.开始时间")]
            [Category("幕布设置")]
            public DateTime StartDate
            {
                get { return _startDate; }
                set { _startDate = value; }
            }

            private DateTime _endDate;
            /// <summary>
            /// 结束时间
            /// </summary>
            [DisplayName("2.结束时间")]
            [Category("幕布设置")]
            public DateTime EndDate
            {
                get { return _endDate; }
                set { _endDate = value; }
            }

            private Color _bgColor;
            /// <summary>
            /// 背景颜色
            /// </summary>
            [DisplayName("3.背景颜色")]
            [Category("幕布设置")]
            public Color BgColor
            {
                get { return _bgColor; }
                set { _bgColor = value; }
            }

            private HatchStyle _hatchStyle;
            /// <summary>
            /// 填充类型
            /// </summary>
            [DisplayName("4.填充类型")]
            [Category("幕布设置")]
            [Editor(typeof(UITypeEDCurtainConfig), typeof(UITypeEditor))]
            public HatchStyle HatchStyle
            {
                get { return _hatchStyle; }
                set { _hatchStyle = value; }
            }
        }
        /// <summary>
        /// 幕布类编制器（窗体）
        /// </summary>
        public class UITypeEDCurtainConfig : UITypeEditor
        {
            /// <summary>
            /// 编辑值
            /// </summary>
            /// <param name="context"></param>
            /// <param name="provider"></param>
            /// <param name="value"></param>
            /// <returns></returns>
            public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // The drop-down list holds every HatchStyle value. Each item is painted as a
                // swatch by lb_DrawItem instead of showing its name.
                ListBox lb = new ListBox();
                lb.DrawMode = DrawMode.OwnerDrawFixed;
                lb.DrawItem += new DrawItemEventHandler(lb_DrawItem);
                lb.SelectedIndexChanged += new EventHandler(lb_SelectedIndexChanged);
                foreach (HatchStyle style in Enum.GetValues(typeof(HatchStyle)))
                {
                    lb.Items.Add(style);
                }
                // The editor service comes from the property grid. Stored in the list's Tag, it
                // lets the selection handler close the drop-down.
                System.Windows.Forms.Design.IWindowsFormsEditorService frmsev = (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
                
                lb.Tag = frmsev;

                // DropDownControl blocks until the drop-down closes, either from a pick in
                // lb_SelectedIndexChanged or by the user dismissing it.
                frmsev.DropDownControl(lb);
                // Closing the list without a pick keeps the current value.
                if (lb.SelectedItem != null) value = lb.SelectedItem;
                return base.EditValue(context, provider, value);
            }

            /// <summary>
            /// Closing on selection makes a single click both choose and commit the style.
            /// </summary>
            private void lb_SelectedIndexChanged(object sender, EventArgs e)
            {
                ListBox lb = sender as ListBox;
                System.Windows.Forms.Design.IWindowsFormsEditorService frmsev = lb.Tag as System.Windows.Forms.Design.IWindowsFormsEditorService;
                frmsev.CloseDropDown();
            }

            private void lb_DrawItem(object sender, DrawItemEventArgs e)
            {
                ListBox lb = sender as ListBox;
                Color bgcolor = Color.White;
                // Each item is drawn as a black-on-white hatch over its whole bounds.
                HatchStyle hs = (HatchStyle)lb.Items[e.Index];
                HatchBrush hb = new HatchBrush(hs, Color.Black, bgcolor);

                e.Graphics.FillRectangle(hb, e.Bounds);
                hb.Dispose();
            }

            /// <summary>
            /// Returning true makes the property grid call PaintValue and show a swatch of the
            /// current style beside the value.
            /// </summary>
            public override bool GetPaintValueSupported(ITypeDescriptorContext context)
            {
                return true;

            }

            /// <summary>
            /// 下拉窗体可调大小
            /// </summary>
            public override bool IsDropDownResizable
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// 本类型编辑器提供编辑界面的样式，默认为DropDown
            /// </summary>
            /// <param name="context"></param>
            /// <returns></returns>
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.DropDown;
            }
            /// <summary>
            /// 这个方法会绘制出在属性编辑器中列表项中自定义的画面，供用户选择
            /// 相当于一个填充模式展示窗
            /// </summary>
            /// <param name="e"></param>
            public override void PaintValue(PaintValueEventArgs e)
            {
                // Draws the current style as a small black-on-white swatch.
                HatchStyle hs = (HatchStyle)e.Value;
                HatchBrush bh = new HatchBrush(hs, Color.Black, Color.White);
                e.Bounds.Inflate(-2, 0);
                e.Graphics.FillRectangle(bh, e.Bounds);
                bh.Dispose();
                base.PaintValue(e);
            }
        }
        /// <summary>
        /// 幕布集合
        /// </summary>
        [DisplayName("幕布")]
        [Category("杂项")]
        public List<CurtainConfig> CurtainConfigs
        {
            set
            {
                _lsCurtainConfig = value;
            }

            get
            {
                return _lsCurtainConfig;
            }
        }

        private List<CurtainConfig> _lsCurtainConfig = new List<CurtainConfig>();
        /// <summary>
        /// Curtains are shown by default. The setter does not invalidate, so a change shows on the
        /// next paint.
        /// </summary>
        private bool _isShowCurtains = true;
        /// <summary>
        /// 显示幕布
        /// </summary>
        [DisplayName("显示幕布")]
        [Category("杂项")]
        public bool IsShowCurtains
        {
            set
            {
                _isShowCurtains = value;
            }
            get
            {
                return _isShowCurtains;
            }
        }
        /// <summary>
        /// 绘制幕布
        /// </summary>
        /// <param name="g"></param>
        private void DrawCurtains(Graphics g)
        {
            // A list set to null draws nothing, while an empty list loops zero times.
            if (_lsCurtainConfig == null)
                return;
            foreach (CurtainConfig item in _lsCurtainConfig)
            {
                // Curtains use the same inclusive date-to-pixel conversion as task bars and span
                // from below the header downward.
                Rectangle rcCurtain = GetBarLocaltion(item.StartDate, item.EndDate);
                rcCurtain.Y = _headerRowHigh * 2;
                rcCurtain.Height = 1000;
                // The hatch uses the curtain's colour on white. It is drawn before the bars, so
                // the bars sit on top of it.
                HatchBrush hb = new HatchBrush(item.HatchStyle, item.BgColor, Color.White);
                g.FillRectangle(hb, rcCurtain);
                hb.Dispose();
            }
        }

#endregion 幕布

        #region TreeGridView 数据源字段定义

        /// <summary>
        /// 开始时间字段名
        /// </summary>
        string _startDateFieldName = "StartDate";
        /// <summary>
        /// 结束时间字段名
        /// </summary>
        string _endDateFieldName = "EndDate";
        /// <summary>
        /// 任务ID字段名
        /// </summary>
        string _taskIDFieldName = "task_id";
        /// <summary>
        /// 任务名称字段名
        /// </summary>
        string _taskNameFieldName = "Task_Name";
        /// <summary>
        /// 任务实际开始时间字段名
        /// </summary>
        string _actStartDateFieldName = "actStartDate";
        /// <summary>
        /// 任务实际结束时间字段名
        /// </summary>
        string _actEndDateFieldName = "actEndDate";
        /// <summary>
        /// 是否关键路径字段名
        /// </summary>
        string _isKeyTaskFieldName = "isKeyTask";
        /// <summary>
        /// 逻辑关系-任务ID字段名
        /// </summary>
        string _relTaskIDFieldName = "task_id";
        /// <summary>
        /// 逻辑关系-紧前任务ID字段名
        /// </summary>
        string _relPreTaskIDFieldName = "pre_task_id";
        /// <summary>
        /// 逻辑关系-关系类型字段名
        /// </summary>
        string _relRelationTypeFieldName = "relation_type";

        /// <summary>
        /// 作业类型
        /// </summary>
        private enum TaskType
        {
            tskWork=0,  //非关键作业
            tskIndependence,	//独立作业
            tskMileStoneS,	//开工作业
            tskMileStoneF		//完工作业
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        [DisplayName("计划开始时间")]
        [Category("字段名称对应关系")]
        public string StartDateFieldName
        {
            // None of the field-name setters repaint. The new name takes effect on the next paint
            // or mouse event.
            get { return _startDateFieldName; }
            set { _startDateFieldName = value; }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        [DisplayName("计划结束时间")]
        [Category("字段名称对应关系")]
        public string EndDateFieldName
        {
            get { return _endDateFieldName; }
            set { _endDateFieldName = value; }
        }

        /// <summary>
        /// 任务ID
        /// </summary>
        [DisplayName("作业id")]
        [Category("字段名称对应关系")]
        [DefaultValue("task_id")]
        public string TaskIDFieldName
        {
            // The relation table's own task id column defaults to the same name as this one, but
            // the two are set independently.
            get { return _taskIDFieldName; }
            set { _taskIDFieldName = value; }
        }

        /// <summary>
        /// 任务名称
        /// </summary>
        [DisplayName("作业名称")]
        [Category("字段名称对应关系")]
        public string TaskNameFieldName
        {
            get { return _taskNameFieldName; }
            set { _taskNameFieldName = value; }
        }
        /// <summary>
        /// 作业类型字段名
        /// </summary>
        [DisplayName("作业类型")]
        [Category("字段名称对应关系")]
        public string TaskTypeFieldName
        {
            get { return _taskTypeFieldName; }
            set { _taskTypeFieldName = value; }
        }
        /// <summary>
        /// 作业状态字段名
        /// </summary>
        [DisplayName("作业状态")]
        [Category("字段名称对应关系")]
        public string TaskStateFieldName
        {
            // No state field name is set by default. DrawTasksOfTreeView checks for an empty name
            // before reading it, so by default no actual or progress bars are drawn.
            get { return _taskStateFieldName; }
            set { _taskStateFieldName = value; }
        }
        /// <summary>
        /// 作业完成百分比 
        /// </summary>
        [DisplayName("作业完成百分比")]
        [Category("字段名称对应关系")]
        public string TaskPctFieldName
        {
            get { return _taskPctFieldName; }
            set { _taskPctFieldName = value; }
        }

        /// <summary>
        /// 任务实际开始时间
        /// </summary>
        [DisplayName("实际开始时间")]
        [Category("字段名称对应关系")]
        public string ActStartDateFieldName
        {
            get { return _actStartDateFieldName; }
            set { _actStartDateFieldName = value; }
        }

        /// <summary>
        /// 任务实际结束时间
        /// </summary>
        [DisplayName("实际结束时间")]
        [Category("字段名称对应关系")]
        public string ActEndDateFieldName
        {
            get { return _actEndDateFieldName; }
            set { _actEndDateFieldName = value; }
        }

        /// <summary>
        /// 是否关键路径
        /// </summary>
        [DisplayName("关键路径")]
        [Category("字段名称对应关系")]
        [DefaultValue("isKeyTask")]
        public string IsKeyTaskFieldName
        {
            get { return _isKeyTaskFieldName; }
            set { _isKeyTaskFieldName = value; }
        }

        /// <summary>
        /// 逻辑关系-任务ID
        /// </summary>
        [DisplayName("逻辑关系 作业id")]
        [Category("字段名称对应关系")]
        [DefaultValue("task_id")]
        public string RelTaskIDFieldName
        {
            get { return _relTaskIDFieldName; }
            set { _relTaskIDFieldName = value; }
        }

        /// <summary>
        /// 逻辑关系-紧前任务ID
        /// </summary>
        [DisplayName("逻辑关系 紧前作业id")]
        [Category("字段名称对应关系")]
        [DefaultValue("pre_task_id")]
        public string RelPreTaskIDFieldName
        {
            get { return _relPreTaskIDFieldName; }
            set { _relPreTaskIDFieldName = value; }
        }

        /// <summary>
        /// 逻辑关系-紧前类型
        /// </summary>
        [DisplayName("逻辑关系 紧前类型")]
        [Category("字段名称对应关系")]
        [DefaultValue("relation_type")]
        public string RelRelationTypeFieldName
        {
            get { return _relRelationTypeFieldName; }
            set { _relRelationTypeFieldName = value; }
        }

        #endregion TreeGridView 数据源字段定义


        /// <summary>
        /// BeginTime moves by the scroll delta in days: from 5 to 4 moves one day earlier.
        /// </summary>
        private void hScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            Debug.Print("{0}-{1}",e.OldValue,e.NewValue);
            // At the left end, clicking the left arrow leaves both values at 0, a delta of 0. The
            // explicit −1 day still lets the timeline move earlier than the thumb's range.
            if (e.Type == ScrollEventType.SmallDecrement && e.NewValue == 0)
            {
                if (e.OldValue == 0)
                {
                    BeginTime = _BeginTime.AddDays(-1d);
                }
                else
                {
                    BeginTime = _BeginTime.AddDays(e.NewValue - e.OldValue);
                }
            }
            else
            {
                BeginTime = _BeginTime.AddDays(e.NewValue - e.OldValue);
            }
        }

    }
}
