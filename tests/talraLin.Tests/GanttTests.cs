/*
 * Drives GanttView next to a TreeGridView bound to GridTests.Tasks. Mouse drags on a bar must
 * rewrite that task's StartDate or EndDate. Dragging the time scale or scrolling must move
 * BeginTime, and tree and data changes must repaint the chart. Relation arrows, the quarter scale
 * label, wheel scrolling and the curtain hatch editor are checked as well. Show builds the shared
 * layout, with the tree on the left and the chart to its right reading rows through TreeGridView.
 * BarY and pixel offsets from Begin locate each bar for the synthetic mouse events.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace talraLin.Tests
{
    public class GanttTests
    {
        /// <summary>
        /// Serves both as the base date of every task table and as the chart's BeginTime, so a
        /// task's day offset maps straight to an x position counted from zero.
        /// </summary>
        private static readonly DateTime Begin = new DateTime(2024, 3, 4);

        /// <summary>
        /// The chart is linked to the tree and given BeginTime before the table is bound. The
        /// caller owns the returned form and disposes it, which every test does in a finally block.
        /// </summary>
        private static Form Show(out TreeGridView tgv, out GanttView gantt, DataTable tasks)
        {
            tgv = new TreeGridView { Location = new Point(0, 0), Size = new Size(300, 260), KeyFieldName = "task_id", ParentKeyFieldName = "parent_id" };
            gantt = new GanttView { Location = new Point(300, 0), Size = new Size(500, 260), TaskTypeFieldName = "task_type" };
            gantt.TreeGridView = tgv;
            gantt.BeginTime = Begin;
            Form form = Ui.Show(tgv, gantt);
            tgv.DataSource = tasks;
            Ui.Pump();
            return form;
        }

        /// <summary>
        /// A y inside the planned bar of a row.
        /// </summary>
        private static int BarY(TreeGridView tgv, int row)
        {
            // Worked through for a row 22 pixels high: (22 - 16 - 2) / 2 - 1 + 4 = 5, so the y
            // returned is rc.Y + 5.
            Rectangle rc = tgv.GetRowDisplayRectangle(row, false);
            return rc.Y + (rc.Height - 8 * 2 - 2) / 2 - 1 + 4;
        }

        private static void Drag(GanttView gantt, int x, int y, int toX)
        {
            // A hover move comes first, then the press, an optional move with the left button
            // held, and the release. When toX equals x no held move is sent, which makes the call
            // a plain click at x.
            Ui.Raise(gantt, "OnMouseMove", Ui.Mouse(MouseButtons.None, x, y, 0));
            Ui.Raise(gantt, "OnMouseDown", Ui.Mouse(MouseButtons.Left, x, y));
            if (toX != x) Ui.Raise(gantt, "OnMouseMove", Ui.Mouse(MouseButtons.Left, toX, y, 0));
            Ui.Raise(gantt, "OnMouseUp", Ui.Mouse(MouseButtons.Left, toX, y));
        }

        [Fact]
        public void GanttView_DraggingABarWritesItsDates_DraggingTheScaleOrScrollbarPans_ItRepaintsOnTreeAndDataChanges()
        {
            DataTable t = GridTests.Tasks(Begin);
            TreeGridView tgv;
            GanttView gantt;
            Form form = Show(out tgv, out gantt, t);
            try
            {
                // 设计 runs from day 2 to day 4: 16 pixels a day, its right edge at 80
                Drag(gantt, 78, BarY(tgv, 1), 78);
                // A click at 78, just inside the right edge, without moving leaves EndDate at day
                // 4. The drag to 110 that follows adds 32 pixels, two days, so EndDate becomes day
                // 6 while StartDate stays at day 2.
                Assert.Equal(Begin.AddDays(4), t.Rows[1]["EndDate"]);
                Drag(gantt, 78, BarY(tgv, 1), 110);
                Assert.Equal(Begin.AddDays(6), t.Rows[1]["EndDate"]);
                Assert.Equal(Begin.AddDays(2), t.Rows[1]["StartDate"]);

                // 开发, day 5 to 8, moved by two days from its middle
                Drag(gantt, 100, BarY(tgv, 2), 132);
                // The press at 100 lies inside the bar (100 / 16 = 6.25, between days 5 and 8),
                // away from both edges, so the whole bar moves. The +32 pixels shift both dates by
                // two days, to 7 and 10.
                Assert.Equal(Begin.AddDays(7), t.Rows[2]["StartDate"]);
                Assert.Equal(Begin.AddDays(10), t.Rows[2]["EndDate"]);

                // 验收, day 9 to 10, its left edge pulled back two days
                Drag(gantt, 145, BarY(tgv, 4), 113);
                // The press at 145 is just past the left edge at 144 (9 × 16). Moving to 113 is
                // -32 pixels, so only StartDate moves back two days, to day 7, and EndDate keeps
                // day 10.
                Assert.Equal(Begin.AddDays(7), t.Rows[4]["StartDate"]);
                Assert.Equal(Begin.AddDays(10), t.Rows[4]["EndDate"]);

                // dragging the scale right by two days shows two days earlier
                Ui.Raise(gantt, "OnMouseDown", Ui.Mouse(MouseButtons.Left, 200, 10));
                Ui.Raise(gantt, "OnMouseMove", Ui.Mouse(MouseButtons.Left, 232, 10, 0));
                Ui.Raise(gantt, "OnMouseUp", Ui.Mouse(MouseButtons.Left, 232, 10));
                Assert.Equal(Begin.AddDays(-2), gantt.BeginTime);
                HScrollBar bar = gantt.Controls.OfType<HScrollBar>().Single();
                // Starting from Begin - 2, a scroll from value 0 to 3 lands on Begin + 1. That is
                // three days later, so one scroll step is one day here.
                Ui.Raise(bar, "OnScroll", new ScrollEventArgs(ScrollEventType.SmallIncrement, 0, 3));
                Assert.Equal(Begin.AddDays(1), gantt.BeginTime);

                // a task added under 开发 shows in the tree and the chart; a deleted one leaves both
                Rectangle all = new Rectangle(0, 0, gantt.Width, gantt.Height);
                using (Bitmap before = Ui.Paint(gantt))
                {
                    // The row is added with parent 3 and must appear as tree node 4, with its name
                    // read back through the node's data row.
                    t.Rows.Add("6", "3", "010202", "接口", Begin.AddDays(8), Begin.AddDays(9));
                    Assert.Equal("接口", tgv.GetDataRowForNode(4)["Task_Name"]);
                    using (Bitmap added = Ui.Paint(gantt))
                        Assert.False(Ui.Same(before, added, all));
                    // Deleting data row 3 removes its node from the tree. The chart is then
                    // painted once more, so it must draw without the deleted row.
                    t.Rows[3].Delete();
                    Assert.Equal(new[] { "项目", "设计", "开发", "接口", "验收" }, tgv.Rows.Cast<DataGridViewRow>().Select(r => (string)tgv.GetDataRowForNode(r.Index)["Task_Name"]).ToArray());
                    Ui.Paint(gantt).Dispose();
                }

                // Collapsing a node and editing a date must each invalidate the chart. The counter
                // is reset between them so each change is checked on its own.
                int repaints = 0;
                gantt.Invalidated += (s, e) => repaints++;
                ((TreeGridNode)tgv.Rows[0]).Collapse();
                Assert.True(repaints > 0);
                repaints = 0;
                t.Rows[0]["EndDate"] = Begin.AddDays(12);
                Assert.True(repaints > 0);
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void GanttView_PaintsTasksWithMissingActualFields_AndHoversARowWithoutADataRow()
        {
            DataTable t = GridTests.Tasks(Begin);
            // The actual-date and state columns are added after the table is built. Row 1 gets an
            // actual start and no actual end, and row 2 only an actual start.
            t.Columns.Add("actStartDate", typeof(DateTime));
            t.Columns.Add("actEndDate", typeof(DateTime));
            t.Columns.Add("state", typeof(string));
            // 设计 is done with no actual end; 开发 is under way, and no percent field is set
            t.Rows[1]["state"] = "已完成";
            t.Rows[1]["actStartDate"] = Begin.AddDays(2);
            t.Rows[2]["state"] = "已开始";
            t.Rows[2]["actStartDate"] = Begin.AddDays(5);
            TreeGridView tgv;
            GanttView gantt;
            Form form = Show(out tgv, out gantt, t);
            try
            {
                // Set after the data is bound, so the paint below is the first that reads state
                // from this column.
                gantt.TaskStateFieldName = "state";
                // 开发's actual bar runs from day 5 for its planned three days, below its planned bar
                using (Bitmap painted = Ui.Paint(gantt))
                    Assert.Equal(Color.Yellow.ToArgb(), painted.GetPixel(100, BarY(tgv, 2) - 3 + 8 + 2 + 4).ToArgb());

                // a row the code adds, with no data row, has no bar to hover
                tgv.Rows.Add();
                // The added row is hovered at index 5 through BarY. The cursor must stay Default,
                // with no bar under the pointer to resize or move.
                Ui.Raise(gantt, "OnMouseMove", Ui.Mouse(MouseButtons.None, 100, BarY(tgv, 5), 0));
                Assert.Equal(Cursors.Default, gantt.Cursor);
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void GanttView_DrawsRelationArrowsOnlyWhileItHasARelationSource()
        {
            DataTable relations = new DataTable();
            relations.Columns.Add("task_id");
            relations.Columns.Add("pre_task_id");
            relations.Columns.Add("relation_type");
            // One relation row links task 3 to task 2. The arrows drawn for it are the only
            // difference expected between the pictures.
            relations.Rows.Add("3", "2", "FS");
            TreeGridView tgv;
            GanttView gantt;
            Form form = Show(out tgv, out gantt, GridTests.Tasks(Begin));
            try
            {
                Rectangle all = new Rectangle(0, 0, gantt.Width, gantt.Height);
                using (Bitmap none = Ui.Paint(gantt))
                {
                    gantt.TaskRelationDataSource = relations;
                    using (Bitmap arrows = Ui.Paint(gantt))
                        Assert.False(Ui.Same(none, arrows, all));
                    // Clearing the source must give back exactly the first picture over the whole
                    // chart, so no arrow may be left behind.
                    gantt.TaskRelationDataSource = null;
                    using (Bitmap cleared = Ui.Paint(gantt))
                        Assert.True(Ui.Same(none, cleared, all));
                }
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void GanttView_QuarterScaleLabelsTheYearOfBeginTime_AsTheMonthScaleDoes()
        {
            TreeGridView tgv;
            GanttView gantt;
            Form form = Show(out tgv, out gantt, GridTests.Tasks(Begin));
            try
            {
                // Only the top-left label area is compared. There the quarter scale must draw the
                // same year text as the month scale.
                Rectangle label = new Rectangle(2, 2, 44, 16);
                gantt.GanttTimeType = GanttView.GanttDateTimeBarType.Month;
                using (Bitmap month = Ui.Paint(gantt))
                {
                    gantt.GanttTimeType = GanttView.GanttDateTimeBarType.Quarter;
                    using (Bitmap quarter = Ui.Paint(gantt))
                        Assert.True(Ui.Same(month, quarter, label));
                }
                gantt.GanttTimeType = GanttView.GanttDateTimeBarType.Week;
                // The week scale is painted only to run that drawing path, so the test fails here
                // only if painting throws.
                Ui.Paint(gantt).Dispose();
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void GanttView_WheelDownStopsAtTheLastRow()
        {
            DataTable t = GridTests.Tasks(Begin);
            // Thirty extra rows with a null parent make the tree much taller than the chart,
            // giving the wheel room to scroll.
            for (int i = 0; i < 30; i++)
                t.Rows.Add("x" + i, null, "9" + i, "任务" + i, Begin, Begin.AddDays(1));
            TreeGridView tgv;
            GanttView gantt;
            Form form = Show(out tgv, out gantt, t);
            try
            {
                // Fifteen notches of -120 scroll down, and the first shown row must never pass the
                // last row. One notch up must then leave at least four rows from the first shown
                // one to the end.
                for (int i = 0; i < 15; i++)
                    Ui.Raise(gantt, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 100, 100, -120));
                Assert.InRange(tgv.FirstDisplayedScrollingRowIndex, 1, tgv.Rows.Count - 1);
                Ui.Raise(gantt, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 100, 100, 120));
                Assert.InRange(tgv.FirstDisplayedScrollingRowIndex, 0, tgv.Rows.Count - 4);
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void GanttView_CurtainEditorPicksAHatchStyle()
        {
            GanttView.UITypeEDCurtainConfig editor = new GanttView.UITypeEDCurtainConfig();
            Assert.Equal(System.Drawing.Design.UITypeEditorEditStyle.DropDown, editor.GetEditStyle(null));
            // The drop-down callback selects Cross in the list, and EditValue must return that
            // pick instead of the Horizontal it was given.
            EditorHost host = new EditorHost(null, c => ((ListBox)c).SelectedItem = HatchStyle.Cross);
            Assert.Equal(HatchStyle.Cross, editor.EditValue(host, host, HatchStyle.Horizontal));
            // closing the list without a pick keeps the current value
            host = new EditorHost(null, c => { });
            Assert.Equal(HatchStyle.Horizontal, editor.EditValue(host, host, HatchStyle.Horizontal));
        }
    }
}
