/*
 * Tests the talraLin grid controls through their public members on shown forms. MutilColumnDGV is
 * covered for its merged multi-level headers, its header editor reached both from a designer verb
 * and from a property editor, and its totals line. RibbonGrid is covered for gradient painting,
 * and TreeGridView for the tree it builds from a table. Products and Tasks build small tables and
 * accept their changes, so every row starts Unchanged; the helper rig reuses Products. Each grid
 * test disposes its form in a finally block, and pixel asserts follow a Refresh and a message pump
 * so the grid has painted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xunit;

namespace talraLin.Tests
{
    public class GridTests
    {
        /// <summary>
        /// Three rows whose qty values sum to 1+2+4 = 7 and whose prices sum to 2.5+3+1 = 6.5,
        /// which the totals assertions expect. The O'Neil row carries an apostrophe through the
        /// sort, filter and export tests.
        /// </summary>
        internal static DataTable Products()
        {
            DataTable t = new DataTable("products");
            t.Columns.Add("name", typeof(string));
            t.Columns.Add("qty", typeof(int));
            t.Columns.Add("price", typeof(decimal));
            t.Rows.Add("a", 1, 2.5m);
            t.Rows.Add("O'Neil", 2, 3m);
            t.Rows.Add("c", 4, 1m);
            // Marks all rows Unchanged, so a later grid edit shows as Modified rather than Added.
            t.AcceptChanges();
            return t;
        }

        [Fact]
        public void MutilColumnDGV_MakesColumnsOnFirstBind_SizesAndPaintsMergedHeaders_FromItsDesignerVerb()
        {
            MutilColumnDGV grid = new MutilColumnDGV { Size = new Size(400, 200) };
            grid.RowTemplate.DefaultCellStyle.Font = grid.Font;
            // ColumnDeep is set here and the heights come later from the editor; the assertion at
            // 37 shows the heights given after ColumnDeep decide ColumnHeadersHeight.
            grid.ColumnDeep = 2;
            Form form = Ui.Show(grid);
            try
            {
                // Binding generates one column per table column, in table order, and the editor
                // lists these columns as its starting nodes.
                grid.DataSource = Products();
                Assert.Equal(new[] { "name", "qty", "price" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.DataPropertyName).ToArray());

                // the "编辑标题列" verb, from the designer the design host creates for the grid:
                // put qty and price under a parent "组", with level heights 20,17
                ControlDesigner designer = (ControlDesigner)TypeDescriptor.CreateDesigner(grid, typeof(IDesigner));
                // Siting the grid in a Container before Initialize gives the designer a component
                // with a site, as a design host would.
                new Container().Add(grid, "grid");
                designer.Initialize(grid);
                // The first lambda drives the MutilColumnSetForm once it opens, and the second
                // opens it by invoking the verb whose Text is 编辑标题列.
                Ui.WhenOpen<MutilColumnSetForm>(f =>
                {
                    TreeView tree = Ui.Find<TreeView>(f, "tvColumns");
                    Assert.Equal(new[] { "name", "qty", "price" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Name).ToArray());
                    // qty and price are adjacent, so checking both and clicking btnGroup with
                    // caption 组 makes them children of one new top-level node.
                    tree.Nodes[1].Checked = true;
                    tree.Nodes[2].Checked = true;
                    Ui.Find<TextBox>(f, "txtCaption").Text = "组";
                    Ui.Find<Button>(f, "btnGroup").PerformClick();
                    // One height per header level, separated by commas: "20,17" becomes
                    // EachColumnHeigt {20, 17}.
                    Ui.Find<TextBox>(f, "txtHeights").Text = "20,17";
                    Ui.Find<Button>(f, "btnOK").PerformClick();
                }, () => designer.Verbs.Cast<DesignerVerb>().Single(v => v.Text == "编辑标题列").Invoke());
                // ColumnTree holds the top-level nodes and NadirColumnList holds the leaves in
                // column order. The group node carries only a caption, while the leaves keep the
                // data property names as their Name.
                Assert.Equal(new[] { "name", "组" }, grid.ColumnTree.Cast<TreeNode>().Select(n => n.Text).ToArray());
                Assert.Equal(new[] { "qty", "price" }, grid.ColumnTree[1].Nodes.Cast<TreeNode>().Select(n => n.Name).ToArray());
                Assert.Equal(new[] { "name", "qty", "price" }, grid.NadirColumnList.Cast<TreeNode>().Select(n => n.Name).ToArray());
                Assert.Equal(new List<int> { 20, 17 }, grid.EachColumnHeigt);
                // the heights, set after ColumnDeep, size the header
                Assert.Equal(37, grid.ColumnHeadersHeight);
                grid.IsShowAggLine = true;
                // The totals line adds one more band of 17 under the two levels, so 20+17 = 37
                // becomes 54.
                Assert.Equal(37 + 17, grid.ColumnHeadersHeight);
                grid.Refresh();
                Ui.Pump();
                // the merged "组" header spans qty and price with the Office gradient
                Rectangle qty = grid.GetCellDisplayRectangle(1, -1, false);
                Rectangle price = grid.GetCellDisplayRectangle(2, -1, false);
                Assert.True(Ui.Near(new OfficeColorTable().ColumnHeaderStartColor, Ui.ScreenPixel(grid, price.Left + 3, qty.Top + 1)));

                // a level of height 8 is sized and painted as one of ColumnHeight (17)
                grid.EachColumnHeigt = new List<int> { 17, 17 };
                // Reference painting with both levels at 17, which the 8-high case must match.
                Bitmap asColumnHeight = Ui.Paint(grid);
                grid.EachColumnHeigt = new List<int> { 8, 17 };
                // The 8 counts as 17, so the height is 17+17 for the levels plus 17 for the totals
                // line, which is 51.
                Assert.Equal(34 + 17, grid.ColumnHeadersHeight);
                using (asColumnHeight)
                using (Bitmap header = Ui.Paint(grid))
                {
                    // Only the header band is compared, so differences in the rows below do not
                    // count.
                    Assert.True(Ui.Same(asColumnHeight, header, new Rectangle(0, 0, grid.Width, grid.ColumnHeadersHeight)));
                    // the 合计 line shows each column's sum; a text column has none
                    Assert.True(ShowsSum(header, grid, 1, "7"));
                    // A wrong sum must fail, which shows that ShowsSum does not accept any strip.
                    Assert.False(ShowsSum(header, grid, 1, "8"));
                    Assert.True(ShowsSum(header, grid, 2, "6.5"));
                    // name holds text, so its strip must match a strip filled with the background
                    // and carrying no text.
                    Assert.True(ShowsSum(header, grid, 0, ""));
                }

                // IsShowLineNum numbers the rows in the row header
                Rectangle row = grid.GetRowDisplayRectangle(1, false);
                // The row-header part of row 1: from the row's left edge, RowHeadersWidth wide and
                // as tall as the row.
                Rectangle rowHeader = new Rectangle(row.Left, row.Top, grid.RowHeadersWidth, row.Height);
                using (Bitmap plain = Ui.Paint(grid))
                {
                    grid.IsShowLineNum = true;
                    using (Bitmap numbered = Ui.Paint(grid))
                        Assert.False(Ui.Same(plain, numbered, rowHeader));
                }
            }
            finally
            {
                form.Dispose();
            }
        }

        /// <summary>
        /// Whether the column's 合计 cell shows the text as the grid draws a sum: in black, at the
        /// left of the strip, on the grid's background.
        /// </summary>
        private static bool ShowsSum(Bitmap painted, MutilColumnDGV grid, int column, string text)
        {
            // Row -1 gives the header cell, and the totals strip is its bottom 17 pixels less one
            // pixel of width and height. For example, a cell at Left 50, Width 100, Bottom 54
            // gives a strip at (50, 37) of size 99 by 16.
            Rectangle cell = grid.GetCellDisplayRectangle(column, -1, false);
            Rectangle strip = new Rectangle(cell.Left, cell.Bottom - 17, cell.Width - 1, 16);
            // The expected image is the painted one with only the strip redrawn, so the two
            // bitmaps agree over the strip exactly when the grid drew this text in black on the
            // background, offset one pixel left.
            using (Bitmap expected = (Bitmap)painted.Clone())
            {
                using (Graphics g = Graphics.FromImage(expected))
                using (SolidBrush back = new SolidBrush(grid.BackgroundColor))
                {
                    g.FillRectangle(back, strip);
                    g.DrawString(text, grid.Font, Brushes.Black, strip.Left - 1, strip.Top);
                }
                return Ui.Same(painted, expected, strip);
            }
        }

        [Fact]
        public void MutilColumnDGV_SingleHeaderShowsTotals_LevelsPastTheHeightListTakeColumnHeight()
        {
            MutilColumnDGV grid = new MutilColumnDGV { Size = new Size(400, 200) };
            Form form = Ui.Show(grid);
            try
            {
                // one level and no header tree: the totals line shows the sums
                grid.DataSource = Products();
                grid.IsShowAggLine = true;
                using (Bitmap header = Ui.Paint(grid))
                    Assert.True(ShowsSum(header, grid, 1, "7"));

                // three levels with one listed height: qty sits under 组 and 子
                grid.ColumnTree.AddRange(new[] { new TreeNode("name") { Name = "name" },
                    new TreeNode("组", new[] { new TreeNode("子", new[] { new TreeNode("qty") { Name = "qty" } }) }), new TreeNode("price") { Name = "price" } });
                grid.ColumnDeep = 3;
                grid.EachColumnHeigt = new List<int> { 20, 17, 17 };
                // The header band is measured once, with all three heights listed, and both
                // paintings are compared over that same rectangle.
                Rectangle headers = new Rectangle(0, 0, grid.Width, grid.ColumnHeadersHeight);
                using (Bitmap listed = Ui.Paint(grid))
                {
                    // Only the first level is listed, so levels 2 and 3 fall back to ColumnHeight.
                    // With ColumnHeight at 17 they must paint the same as the explicit {20, 17,
                    // 17}.
                    grid.EachColumnHeigt = new List<int> { 20 };
                    using (Bitmap unlisted = Ui.Paint(grid))
                        Assert.True(Ui.Same(listed, unlisted, headers));
                }
                // a tree deeper than ColumnDeep paints
                grid.ColumnDeep = 2;
                grid.EachColumnHeigt = new List<int> { 20, 17 };
                // The bitmap is disposed at once; the test passes as long as painting throws no
                // exception.
                Ui.Paint(grid).Dispose();
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void MutilColumnEditor_RenamesAndUngroupsHeaderNodes_GroupsOnlyAdjacentNodes()
        {
            // No data binding here: columns are added by hand, and each tree leaf's Name equals a
            // column's DataPropertyName (a, b, c).
            MutilColumnDGV grid = new MutilColumnDGV();
            grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "a", HeaderText = "A" });
            grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "b", HeaderText = "B" });
            grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "c", HeaderText = "C" });
            grid.ColumnTree.AddRange(new[] { new TreeNode("组", new[] { new TreeNode("A") { Name = "a" }, new TreeNode("B") { Name = "b" } }), new TreeNode("C") { Name = "c" } });
            // The editor comes from the ColumnTree property descriptor, as a property grid would
            // get it. EditorHost serves as both the type descriptor context and the service
            // provider.
            PropertyDescriptor tree = TypeDescriptor.GetProperties(grid)["ColumnTree"];
            System.Drawing.Design.UITypeEditor editor = (System.Drawing.Design.UITypeEditor)tree.GetEditor(typeof(System.Drawing.Design.UITypeEditor));
            object result = null;
            EditorHost context = new EditorHost(grid, c => { });
            Ui.WhenOpen<MutilColumnSetForm>(f =>
            {
                TreeView view = Ui.Find<TreeView>(f, "tvColumns");
                view.SelectedNode = view.Nodes[0];
                // Ungrouping the selected 组 node puts A and B back at the top level, which leaves
                // three nodes: A, B, C.
                Ui.Find<Button>(f, "btnUngroup").PerformClick();
                // A and C have B between them: grouping them would put C's caption over B's data
                view.Nodes[0].Checked = true;
                view.Nodes[2].Checked = true;
                Ui.Find<Button>(f, "btnGroup").PerformClick();
                // The node count is still 3, so the btnGroup click on the non-adjacent A and C
                // made no group.
                Assert.Equal(3, view.Nodes.Count);
                view.SelectedNode = view.Nodes[1];
                Ui.Find<TextBox>(f, "txtCaption").Text = "乙";
                // Rename changes only the Text of node 1 (B). Its Name stays b, as NadirColumnList
                // shows after the dialog.
                Ui.Find<Button>(f, "btnRename").PerformClick();
                Ui.Find<Button>(f, "btnOK").PerformClick();
            }, () => result = editor.EditValue(context, context, grid.ColumnTree));
            // EditValue returns the edited tree, and writing it back through the descriptor is
            // what updates the grid.
            tree.SetValue(grid, result);
            Assert.Equal(new[] { "A", "乙", "C" }, grid.ColumnTree.Cast<TreeNode>().Select(n => n.Text).ToArray());
            Assert.Equal(new[] { "a", "b", "c" }, grid.NadirColumnList.Cast<TreeNode>().Select(n => n.Name).ToArray());

            // with no tree yet, each unbound column gets its own node
            MutilColumnDGV plain = new MutilColumnDGV();
            foreach (string header in new[] { "X", "Y", "Z" })
                plain.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = header });
            context = new EditorHost(plain, c => { });
            string[] nodes = null;
            Ui.WhenOpen<MutilColumnSetForm>(f =>
            {
                // With an empty ColumnTree, the nodes take their text from each column's
                // HeaderText, in column order.
                nodes = Ui.Find<TreeView>(f, "tvColumns").Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                Ui.Find<Button>(f, "btnOK").PerformClick();
            }, () => editor.EditValue(context, context, plain.ColumnTree));
            Assert.Equal(new[] { "X", "Y", "Z" }, nodes);
        }

        [Fact]
        public void RibbonGrid_PaintsGradientHeadersAndRows()
        {
            RibbonGrid grid = new RibbonGrid { Size = new Size(400, 200) };
            Form form = Ui.Show(grid);
            try
            {
                grid.DataSource = Products();
                grid.Rows[1].ReadOnly = true;
                // Clearing first leaves row 2 as the only selected row, since binding may already
                // select a first cell.
                grid.ClearSelection();
                grid.Rows[2].Selected = true;
                grid.Refresh();
                Ui.Pump();
                OfficeColorTable ct = new OfficeColorTable();
                Rectangle header = grid.GetCellDisplayRectangle(0, -1, false);
                // The top of the header cell shows the start colour and the bottom shows the end
                // colour, so the gradient runs top to bottom.
                Assert.True(Ui.Near(ct.ColumnHeaderStartColor, Ui.ScreenPixel(grid, header.Left + 5, header.Top + 1)));
                Assert.True(Ui.Near(ct.ColumnHeaderEndColor, Ui.ScreenPixel(grid, header.Left + 5, header.Bottom - 1)));

                // the selected row is filled with the current-row colour, its name in the selection colour on it
                Rectangle name = grid.GetCellDisplayRectangle(0, 2, false);
                // Three pixels in from the right, at mid height, the name cell has no text, so
                // this pixel shows the fill colour.
                Assert.True(Ui.Near(ct.ActiveCellColor, Ui.ScreenPixel(grid, name.Right - 3, name.Top + name.Height / 2)));
                // Counts pixels inside the cell borders that match SelectionForeColor; any count
                // above 0 means text was drawn.
                int text = 0;
                for (int x = name.Left + 1; x < name.Right - 1; x++)
                    for (int y = name.Top + 1; y < name.Bottom - 1; y++)
                        if (Ui.Near(grid.DefaultCellStyle.SelectionForeColor, Ui.ScreenPixel(grid, x, y))) text++;
                Assert.True(text > 0, "the selected row's name shows");
            }
            finally
            {
                form.Dispose();
            }
        }

        /// <summary>
        /// Five tasks in which parent_id and code give the same tree. Each code level adds two
        /// digits: 01 holds 0101 and 0102, 0102 holds 010201, and 02 is a second root.
        /// </summary>
        internal static DataTable Tasks(DateTime start)
        {
            DataTable t = new DataTable("tasks");
            t.Columns.Add("task_id", typeof(string));
            t.Columns.Add("parent_id", typeof(string));
            t.Columns.Add("code", typeof(string));
            t.Columns.Add("Task_Name", typeof(string));
            t.Columns.Add("StartDate", typeof(DateTime));
            t.Columns.Add("EndDate", typeof(DateTime));
            t.Rows.Add("1", null, "01", "项目", start, start.AddDays(10));
            t.Rows.Add("2", "1", "0101", "设计", start.AddDays(2), start.AddDays(4));
            t.Rows.Add("3", "1", "0102", "开发", start.AddDays(5), start.AddDays(8));
            t.Rows.Add("4", "3", "010201", "界面", start.AddDays(5), start.AddDays(6));
            t.Rows.Add("5", null, "02", "验收", start.AddDays(9), start.AddDays(10));
            t.AcceptChanges();
            return t;
        }

        private static string[] Names(TreeGridView tgv)
        {
            // Reads Task_Name from the DataRow behind each grid row, so the result lists the
            // visible rows in display order and leaves out collapsed children.
            return tgv.Rows.Cast<DataGridViewRow>().Select(r => (string)tgv.GetDataRowForNode(r.Index)["Task_Name"]).ToArray();
        }

        [Fact]
        public void TreeGridView_ShowsTheTableAsATree_GlyphCollapsesAndExpands_EditsReachTheDataRow()
        {
            DataTable t = Tasks(DateTime.Today);
            // Task 5 (验收) now names 4 as its parent, and task 4 (界面) names 5, which forms a
            // two-row cycle with no path to a root.
            t.Rows[4]["parent_id"] = "4";
            t.Rows[3]["parent_id"] = "5";
            t.AcceptChanges();
            TreeGridView tgv = new TreeGridView { Size = new Size(500, 300), TreeMode = TreeMode.ParentChildKey, KeyFieldName = "task_id", ParentKeyFieldName = "parent_id" };
            Form form = Ui.Show(tgv);
            try
            {
                int sourceChanged = 0;
                tgv.DataSourceChanged += (s, e) => sourceChanged++;
                tgv.DataSource = new BindingSource(t, null);
                // A single DataSource assignment raises DataSourceChanged exactly once, including
                // the tree building done for it.
                Assert.Equal(1, sourceChanged);
                Assert.Equal(t.Columns.Count, tgv.Columns.Count);
                // 4 and 5 name each other as parent: the loop is broken, one of them is a root
                Assert.Equal(new[] { "项目", "设计", "开发", "验收", "界面" }, Names(tgv));
                // An index past the last row returns null rather than throwing.
                Assert.Null(tgv.GetDataRowForNode(99));

                // A fresh table without the cycle. In Code mode, 界面 (010201) nests under 开发 (0102)
                // by code prefix.
                t = Tasks(DateTime.Today);
                tgv.TreeMode = TreeMode.Code;
                tgv.CodeFieldName = "code";
                tgv.DataSource = t;
                Assert.Equal(new[] { "项目", "设计", "开发", "界面", "验收" }, Names(tgv));
                TreeGridNode dev = (TreeGridNode)tgv.Rows[2];
                // Levels count from 0 at the roots, so 开发 under 项目 is level 1.
                Assert.Equal(1, dev.Level);
                Assert.Equal("项目", dev.Parent.DataRow["Task_Name"]);

                List<string> events = new List<string>();
                tgv.NodeCollapsed += (s, e) => events.Add("collapsed " + e.Node.DataRow["Task_Name"]);
                tgv.NodeExpanded += (s, e) => events.Add("expanded " + e.Node.DataRow["Task_Name"]);
                // 开发 is collapsed first, and the later asserts show it stays collapsed while its
                // parent 项目 is collapsed and expanded again.
                dev.Collapse();
                TreeGridNode root = (TreeGridNode)tgv.Rows[0];
                Rectangle cell = tgv.GetCellDisplayRectangle(0, 0, false);
                // A left mouse-down at x=8, mid height in row 0's first cell, hits the expand
                // glyph of 项目 and collapses it, so only the two roots remain.
                Ui.Raise(tgv, "OnCellMouseDown", new DataGridViewCellMouseEventArgs(0, 0, 8, cell.Height / 2, Ui.Mouse(MouseButtons.Left, 8, cell.Height / 2)));
                Assert.Equal(new[] { "项目", "验收" }, Names(tgv));
                Ui.Raise(tgv, "OnCellMouseDown", new DataGridViewCellMouseEventArgs(0, 0, 8, cell.Height / 2, Ui.Mouse(MouseButtons.Left, 8, cell.Height / 2)));
                Assert.Equal(new[] { "项目", "设计", "开发", "验收" }, Names(tgv));
                dev.Expand();
                Assert.Equal(new[] { "项目", "设计", "开发", "界面", "验收" }, Names(tgv));
                // Events follow the order of the toggles, and expanding 项目 raises no event for 开发,
                // which was still collapsed.
                Assert.Equal(new[] { "collapsed 开发", "collapsed 项目", "expanded 项目", "expanded 开发" }, events.ToArray());
                // a click on the text, not the glyph, does not toggle
                Ui.Raise(tgv, "OnCellMouseDown", new DataGridViewCellMouseEventArgs(0, 0, cell.Width - 5, 5, Ui.Mouse(MouseButtons.Left, cell.Width - 5, 5)));
                // All five rows remain, so the click on the text changed nothing.
                Assert.Equal(5, tgv.Rows.Count);
                tgv.Refresh();

                // An edit in the grid is written into the bound DataRow, which becomes Modified;
                // Tasks had accepted its changes, so nothing else is pending.
                tgv.CurrentCell = tgv.Rows[1].Cells["Task_Name"];
                tgv.BeginEdit(true);
                tgv.EditingControl.Text = "概要设计";
                tgv.EndEdit();
                Assert.Equal("概要设计", t.Rows[1]["Task_Name"]);
                Assert.Equal(DataRowState.Modified, t.Rows[1].RowState);
                // The reverse direction: a change in the table shows in the grid cell without a
                // rebind.
                t.Rows[3]["Task_Name"] = "页面";
                Assert.Equal("页面", tgv.Rows[3].Cells["Task_Name"].Value);

                // rows added to and deleted from the table follow in the tree
                t.Rows[4].Delete();
                t.Rows.Add("6", null, "0103", "测试", DateTime.Today, DateTime.Today);
                // The new row's code, 0103, places 测试 under 项目 after the 0102 branch, and 验收 is
                // gone.
                Assert.Equal(new[] { "项目", "概要设计", "开发", "页面", "测试" }, Names(tgv));
            }
            finally
            {
                form.Dispose();
            }
        }
    }
}
