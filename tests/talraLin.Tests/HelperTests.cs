/*
 * Tests DataGridViewExHelper's header popup, column filters and column chooser on a plain
 * DataGridView. Rig sets these up the way designer code does: it adds the columns by hand and
 * configures the helper between BeginInit and EndInit, with the totals grid attached. Only after
 * that does it show the form and bind the BindingSource. Tests drive the helper by raising mouse
 * events on the grid. They reach its private popups and lists by field name through Rig.Field, so
 * those names must match the helper's fields. Each test disposes its Rig, and with it the form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DataGridViewHelper;
using Xunit;

namespace talraLin.Tests
{
    /// <summary>
    /// A grid with its totals grid and a DataGridViewExHelper, set up as designer code sets them up,
    /// on a shown form and bound to a BindingSource over a small table.
    /// </summary>
    class Rig : IDisposable
    {
        /// <summary>
        /// Each Rig gets its own table, so rows one test adds never reach another test.
        /// </summary>
        public readonly DataTable Table = GridTests.Products();
        public readonly BindingSource Source;
        /// <summary>
        /// AutoGenerateColumns is off, so the grid has only the three columns added in the
        /// constructor.
        /// </summary>
        public readonly DataGridView Grid = new DataGridView { Name = "grid", AutoGenerateColumns = false, Location = new Point(0, 0), Size = new Size(500, 200) };
        public readonly DataGridView Sum = new DataGridView { Name = "sum", Height = 45 };
        public readonly DataGridViewExHelper Helper = new DataGridViewExHelper();
        public readonly Form Form;

        public Rig(Action<DataGridViewExHelper> setup = null)
        {
            // The source is created before the columns and the helper, but it is bound to the grid
            // only after the form is shown.
            Source = new BindingSource(Table, null);
            Column("colName", "name", "名称", "", typeof(string));
            Column("colQty", "qty", "数量", "", typeof(int));
            Column("colPrice", "price", "单价", "N2", typeof(decimal));
            Grid.RowTemplate.DefaultCellStyle.Font = Grid.Font;
            Sum.RowTemplate.DefaultCellStyle.Font = Sum.Font;
            Helper.BeginInit();
            Helper.DataGridView = Grid;
            Helper.AllowDropCopy = true;
            Helper.AllowShowHideColumn = true;
            // These are data property names. Only qty and price are offered in the column chooser,
            // where they are shown by their header text.
            Helper.CanSelectColumns = new[] { "qty", "price" };
            Helper.IsAddComputeRow = true;
            Helper.DataGridViewComputer = Sum;
            Helper.DgvFuncContextMenu = new FuncContextMenu { AllowCellFormat = true, ReturnToTab = true };
            // The caller's setup runs after these defaults and before EndInit, so it can change
            // any of them.
            if (setup != null) setup(Helper);
            Helper.EndInit();
            Form = Ui.Show(Sum, Grid);
            Grid.DataSource = Source;
            Ui.Pump();
        }

        private void Column(string name, string field, string header, string format, Type type)
        {
            DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn { Name = name, DataPropertyName = field, HeaderText = header, ValueType = type };
            // Format N2 on price makes its cells read 2.50, 3.00 and 1.00, which the filter list,
            // copy and xls export tests expect.
            col.DefaultCellStyle.Format = format;
            Grid.Columns.Add(col);
        }

        public T Field<T>(object owner, string name)
        {
            // Reads a private instance field by name; a wrong name makes GetField return null, and
            // the call then throws NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Right-clicks a column header and returns the helper's popup.
        /// </summary>
        public ToolStripDropDown HeaderPopup(int column)
        {
            // A right mouse-up at the centre of the header cell opens the helper's header popup,
            // which is then read from its _tsddBar field.
            Rectangle rc = Grid.GetCellDisplayRectangle(column, -1, false);
            Ui.Raise(Grid, "OnMouseUp", Ui.Mouse(MouseButtons.Right, rc.Left + rc.Width / 2, rc.Top + rc.Height / 2));
            return Field<ToolStripDropDown>(Helper, "_tsddBar");
        }

        public void Click(ToolStripDropDown popup, string tip)
        {
            // Items are matched by ToolTipText, and Single throws if none or more than one item
            // has that tip.
            popup.Items.Cast<ToolStripItem>().Single(i => i.ToolTipText == tip).PerformClick();
        }

        public ToolStripItem MenuItem(string text)
        {
            return Grid.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == text);
        }

        public string[] Names()
        {
            // Skips the empty new row that AllowUserToAddRows keeps at the bottom.
            return Grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => (string)r.Cells["colName"].Value).ToArray();
        }

        public void Dispose()
        {
            Form.Dispose();
        }
    }

    public class HelperTests
    {
        [Fact]
        public void HeaderPopup_SortsByColumnsInPriorityOrder_CancelsSorts_OffersFormatForNumbers_ClosesAfterTheMouseLeaves()
        {
            using (Rig rig = new Rig())
            {
                ToolStripDropDown popup = rig.HeaderPopup(1);
                Assert.True(popup.Visible);
                // Six items in this order. The sixth, 定义单元格格式, is visible for the numeric qty
                // column and hidden for name further down.
                Assert.Equal(new[] { "排序", "取消排序", "取消所有排序", "过滤", "取消所有过滤", "定义单元格格式" }, popup.Items.Cast<ToolStripItem>().Select(i => i.ToolTipText).ToArray());
                Assert.True(popup.Items[5].Visible);
                rig.Click(popup, "排序");
                Assert.Equal("qty", rig.Source.Sort);
                // Sorting the same column a second time reverses its direction.
                rig.Click(popup, "排序");
                Assert.Equal("qty desc", rig.Source.Sort);
                // Ordered by qty descending: c (4), O'Neil (2), a (1).
                Assert.Equal(new[] { "c", "O'Neil", "a" }, rig.Names());

                popup = rig.HeaderPopup(2);
                rig.Click(popup, "排序");
                // Sorting a second column appends it to the sort string, so qty keeps the first
                // priority.
                Assert.Equal("qty desc, price", rig.Source.Sort);
                rig.Grid.Refresh();
                Ui.Pump();

                // cancelling qty and then sorting name puts name after price, as the header numbers show
                popup = rig.HeaderPopup(1);
                rig.Click(popup, "取消排序");
                popup = rig.HeaderPopup(0);
                Assert.False(popup.Items[5].Visible);
                rig.Click(popup, "排序");
                // Once qty is cancelled only price is left, and name is appended after it.
                Assert.Equal("price, name", rig.Source.Sort);
                rig.Click(popup, "取消所有排序");
                Assert.Equal("", rig.Source.Sort);

                popup = rig.HeaderPopup(1);
                Ui.Raise(popup, "OnMouseLeave", EventArgs.Empty);
                // Pumps messages until the popup hides, for up to 150 rounds, because the close
                // can come some time after the mouse leaves.
                for (int i = 0; i < 150 && popup.Visible; i++) Ui.Pump();
                Assert.False(popup.Visible);
            }
        }

        [Fact]
        public void ColumnFilter_KeepsTheCheckedValuesOfEachColumn_AndCancelsAll()
        {
            using (Rig rig = new Rig())
            {
                rig.Table.Rows.Add("a", 2, 5m);
                // Adds a duplicate a, so the name list has four distinct values from five rows. It
                // also adds d with price 1.004, which formats the same as c's 1.
                rig.Table.Rows.Add("d", 8, 1.004m);
                rig.Click(rig.HeaderPopup(0), "过滤");
                Ui.Pump();
                // Filters are indexed by column, and a column never filtered has null (filters[2]
                // below).
                DgvFilterManager filters = rig.Field<DgvFilterManager>(rig.Helper.DgvFuncContextMenu, "_dgvFilterManager");
                Func<CheckedListBox> list = () => rig.Field<CheckedListBox>(filters, "_checkedList");
                Func<Button> ok = () => rig.Field<Button>(filters, "_btnOk");
                // the popup shows the list and its buttons under the header
                Rectangle header = rig.Grid.RectangleToScreen(rig.Grid.GetCellDisplayRectangle(0, -1, false));
                Rectangle shown = list().RectangleToScreen(list().ClientRectangle);
                Assert.True(shown.Width > 100 && shown.Height > 100 && shown.Top >= header.Bottom);
                Assert.True(Ui.Near(list().BackColor, Ui.ScreenPixel(list(), shown.Width / 2, shown.Height - 5)));
                Assert.True(Ui.Near(ok().BackColor, Ui.ScreenPixel(ok(), 5, 5)));
                // The two a rows give one item. The items are sorted ordinally before comparing,
                // so the list's own order is not asserted.
                Assert.Equal(new[] { "O'Neil", "a", "c", "d" }, list().Items.Cast<string>().OrderBy(s => s, StringComparer.Ordinal).ToArray());
                list().SetItemChecked(list().Items.IndexOf("c"), false);
                ok().PerformClick();
                Assert.True(filters[0].Active);
                // Unchecking c removes only that row, and the rest keep their order.
                Assert.Equal(new[] { "a", "O'Neil", "a", "d" }, rig.Names());

                rig.Click(rig.HeaderPopup(1), "过滤");
                for (int i = 0; i < list().Items.Count; i++)
                    list().SetItemChecked(i, (string)list().Items[i] == "2");
                ok().PerformClick();
                // The qty filter applies together with the name filter: of the rows that pass,
                // only O'Neil and the added a have qty 2.
                Assert.Equal(new[] { "O'Neil", "a" }, rig.Names());
                Assert.Null(filters[2]);
                rig.Grid.Refresh();
                Ui.Pump();

                // reopening shows the filter's values checked; checking every value makes it inactive
                rig.Click(rig.HeaderPopup(1), "过滤");
                Assert.Equal(1, list().CheckedItems.Count);
                for (int i = 0; i < list().Items.Count; i++)
                    list().SetItemChecked(i, true);
                ok().PerformClick();
                // Checking every value makes the qty filter inactive, so only the name filter is
                // still applied.
                Assert.False(filters[1].Active);
                Assert.Equal(new[] { "a", "O'Neil", "a", "d" }, rig.Names());

                rig.Click(rig.HeaderPopup(0), "取消所有过滤");
                Assert.False(filters[0].Active);
                // Cancelling all filters brings back all five rows, including c.
                Assert.Equal(5, rig.Names().Length);

                // 1 and 1.004 both show as "1.00": keeping that text keeps both rows
                rig.Click(rig.HeaderPopup(2), "过滤");
                // Items are the formatted N2 texts, one per distinct text: 1 and 1.004 both read
                // 1.00, so there are four items, not five.
                Assert.Equal(new[] { "1.00", "2.50", "3.00", "5.00" }, list().Items.Cast<string>().ToArray());
                for (int i = 0; i < list().Items.Count; i++)
                    list().SetItemChecked(i, i == 0);
                ok().PerformClick();
                // The rows kept are c (1) and d (1.004), because the filter compares the shown
                // text.
                Assert.Equal(new[] { "c", "d" }, rig.Names());
                rig.Click(rig.HeaderPopup(2), "过滤");
                Assert.Equal(new[] { "1.00" }, list().CheckedItems.Cast<string>().ToArray());
                ok().PerformClick();
                // Pressing OK with the same choice reapplies the filter and leaves the same two
                // rows.
                Assert.Equal(new[] { "c", "d" }, rig.Names());
            }
        }

        [Fact]
        public void ColumnChooser_ShowsAndHidesTheSelectableColumns()
        {
            using (Rig rig = new Rig())
            {
                // The right click at (3,3) lands in the top-left corner header and opens the
                // column chooser, not the column header popup.
                Ui.Raise(rig.Grid, "OnMouseUp", Ui.Mouse(MouseButtons.Right, 3, 3));
                DataGridViewColumnSelector chooser = rig.Field<DataGridViewColumnSelector>(rig.Helper, "dgcs");
                ToolStripDropDown popup = rig.Field<ToolStripDropDown>(chooser, "_popup");
                CheckedListBox list = rig.Field<CheckedListBox>(chooser, "_checkedList");
                Assert.True(popup.Visible);
                // Only the CanSelectColumns columns are listed, by header text, and both start
                // checked because both are visible.
                Assert.Equal(new[] { "数量", "单价" }, list.Items.Cast<object>().Select(o => o.ToString()).ToArray());
                Assert.Equal(2, list.CheckedItems.Count);
                list.SetItemChecked(0, false);
                // Unchecking hides the column at once, with no confirm step.
                Assert.False(rig.Grid.Columns["colQty"].Visible);
                list.SetItemChecked(0, true);
                Assert.True(rig.Grid.Columns["colQty"].Visible);
                popup.Close();
            }
        }
    }
}
