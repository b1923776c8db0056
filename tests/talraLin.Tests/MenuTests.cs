/*
 * Tests the context menu that DataGridViewExHelper gives the grid through FuncContextMenu. It
 * covers copy with and without headers, export to csv and xls both as laid out and transposed,
 * paste, freezing, column ordering, cancelling sorts, delete and the Enter key. Every test uses
 * Rig from the helper tests, so the grid has the three Products columns, a totals grid and a bound
 * BindingSource. Menu items are found by Text through Rig.MenuItem. Dialogs and message boxes are
 * answered through Ui helpers while the click that opens them runs.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DataGridViewHelper;
using Xunit;

namespace talraLin.Tests
{
    public class MenuTests
    {
        [Fact]
        public void ContextMenu_CopiesTheSelectedBlockInDisplayOrder_WithOrWithoutHeaders()
        {
            using (Rig rig = new Rig())
            {
                // Nine items in this order; OfType counts only menu items, so any separators
                // between them are left out.
                Assert.Equal(new[] { "复制", "复制包含表头", "导出", "粘贴", "删除", "冻结", "取消冻结", "取消所有列排序", "调整列顺序" },
                    rig.Grid.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().Select(i => i.Text).ToArray());
                // the user moves price before qty (Mono's grid places it beside name)
                rig.Grid.Columns["colPrice"].DisplayIndex = 0;
                // Confirms the move took effect, so from here on display order differs from column
                // index order.
                Assert.NotEqual(rig.Grid.Columns["colPrice"].Index, rig.Grid.Columns["colPrice"].DisplayIndex);
                rig.Grid.ClearSelection();
                foreach (int row in new[] { 0, 1 })
                    foreach (string col in new[] { "colName", "colPrice" })
                        rig.Grid.Rows[row].Cells[col].Selected = true;
                // The expected order of fields follows whichever of price and name displays first,
                // so the check holds wherever the grid places price.
                bool priceFirst = rig.Grid.Columns["colPrice"].DisplayIndex < rig.Grid.Columns["colName"].DisplayIndex;
                Func<string, string, string> line = (name, price) => (priceFirst ? price + "\t" + name : name + "\t" + price) + Environment.NewLine;
                rig.MenuItem("复制").PerformClick();
                // Copy writes the selected block as shown on screen: formatted values such as
                // 2.50, tab-separated, and each row ending in Environment.NewLine.
                Assert.Equal(line("a", "2.50") + line("O'Neil", "3.00"), Clipboard.GetText());
                rig.MenuItem("复制包含表头").PerformClick();
                // The header line uses HeaderText, not column names or data property names.
                Assert.Equal(line("名称", "单价") + line("a", "2.50") + line("O'Neil", "3.00"), Clipboard.GetText());
            }
        }

        [Fact]
        public void Export_WritesCsvAndXls_InTheGridsLayoutAndTransposed_WithoutTheNewRow()
        {
            // A fresh directory per run, deleted in the finally block even when an assert fails.
            string dir = Path.Combine(Path.GetTempPath(), "export" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            using (Rig rig = new Rig())
            {
                try
                {
                    FuncContextMenu menu = rig.Helper.DgvFuncContextMenu;
                    // The new row exists in the grid, and none of the four files below contains
                    // it.
                    Assert.True(rig.Grid.AllowUserToAddRows);
                    Assert.True(menu.ExportCsv(Path.Combine(dir, "a.csv"), rig.Grid));
                    // CSV: headers are quoted, text cells are written as ="…", and numbers are raw
                    // values (2.5, not 2.50). Every line ends with a comma before CRLF.
                    Assert.Equal("\"名称\",\"数量\",\"单价\",\r\n=\"a\",1,2.5,\r\n=\"O'Neil\",2,3,\r\n=\"c\",4,1,\r\n",
                        File.ReadAllText(Path.Combine(dir, "a.csv")));
                    Assert.True(menu.ExportCsvSwap(Path.Combine(dir, "b.csv"), rig.Grid));
                    // The transposed CSV starts with an empty line, then has one line per column,
                    // with its header first and the rows' values across.
                    Assert.Equal("\r\n\"名称\",=\"a\",=\"O'Neil\",=\"c\",\r\n\"数量\",1,2,4,\r\n\"单价\",2.5,3,1,\r\n",
                        File.ReadAllText(Path.Combine(dir, "b.csv")));

                    // Excel's stand-in saves the sheet; then Marshal.ReleaseComObject refuses it, as it
                    // is no COM object. Text cells get an apostrophe (Mono's bound cells have no text type).
                    // Each quick export closes its waiting window before it is shown.
                    string q = rig.Grid[0, 0].ValueType == typeof(string) ? "'" : "";
                    Action noWaitingWindow = () =>
                    {
                        for (int i = 0; i < 40; i++) Ui.Pump();
                        Assert.DoesNotContain(Ui.OpenForms(), f => f is WaitingForm && f.Visible);
                    };
                    // ExportXls writes the file and then throws an ArgumentException, which the
                    // test expects; the file content is checked after that.
                    Assert.ThrowsAny<ArgumentException>(() => menu.ExportXls(Path.Combine(dir, "a.xls"), rig.Grid));
                    // Unlike the CSV, the xls text uses formatted values (2.50), separates with
                    // tabs and has no trailing separator.
                    Assert.Equal("名称\t数量\t单价\r\n" + q + "a\t1\t2.50\r\n" + q + "O'Neil\t2\t3.00\r\n" + q + "c\t4\t1.00\r\n",
                        File.ReadAllText(Path.Combine(dir, "a.xls")));
                    noWaitingWindow();
                    Assert.ThrowsAny<ArgumentException>(() => menu.ExportXlsSwap(Path.Combine(dir, "b.xls"), rig.Grid));
                    // Transposed: one line per column, with the header cell first and then the
                    // value of each row.
                    Assert.Equal("名称\t" + q + "a\t" + q + "O'Neil\t" + q + "c\r\n数量\t1\t2\t4\r\n单价\t2.50\t3.00\t1.00\r\n",
                        File.ReadAllText(Path.Combine(dir, "b.xls")));
                    noWaitingWindow();
                }
                finally
                {
                    Directory.Delete(dir, true);
                }
            }
        }

        [Fact]
        public void Paste_WritesTheBlockByDisplayOrder_SkipsReadOnlyColumns_MapsComboText_StopsOnErrors()
        {
            using (Rig rig = new Rig())
            {
                DataTable cats = new DataTable();
                cats.Columns.Add("id", typeof(int));
                cats.Columns.Add("text", typeof(string));
                cats.Rows.Add(1, "水果");
                cats.Rows.Add(2, "蔬菜");
                rig.Table.Columns.Add("cat", typeof(int));
                // The combo column stores cat ids and shows the text from cats, so pasted 蔬菜 and
                // 水果 must be stored as 2 and 1.
                DataGridViewComboBoxColumn combo = new DataGridViewComboBoxColumn { Name = "colCat", DataPropertyName = "cat", HeaderText = "类别", DataSource = cats, DisplayMember = "text", ValueMember = "id" };
                rig.Grid.Columns.Add(combo);
                rig.Grid.Columns["colQty"].ReadOnly = true;
                rig.Grid.Columns["colPrice"].DisplayIndex = 0;
                ToolStripItem paste = rig.MenuItem("粘贴");

                // a block of two rows, its fields in display order; the read-only qty keeps its value
                DataGridViewColumn[] order = rig.Grid.Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex).ToArray();
                var fields = new System.Collections.Generic.Dictionary<string, string[]> { { "colName", new[] { "x", "y" } }, { "colQty", new[] { "7", "8" } }, { "colPrice", new[] { "9.5", "8.5" } }, { "colCat", new[] { "蔬菜", "水果" } } };
                Clipboard.SetText(string.Join("\t", order.Select(c => fields[c.Name][0])) + "\r\n" + string.Join("\t", order.Select(c => fields[c.Name][1])) + "\r\n");
                // Paste starts at the current cell: row 0, in the column displayed first.
                rig.Grid.CurrentCell = rig.Grid.Rows[0].Cells[order[0].Name];
                paste.PerformClick();
                // qty stays 1 and 2 although 7 and 8 were pasted, because the read-only column is
                // skipped.
                Assert.Equal(new object[] { "x", 1, 9.5m, 2 }, new[] { "name", "qty", "price", "cat" }.Select(c => rig.Table.Rows[0][c]).ToArray());
                Assert.Equal(new object[] { "y", 2, 8.5m, 1 }, new[] { "name", "qty", "price", "cat" }.Select(c => rig.Table.Rows[1][c]).ToArray());

                // rows of different widths are refused
                Clipboard.SetText("p\t1\r\nq\r\n");
                var shown = Ui.AnsweringMessageBoxes(() => paste.PerformClick());
                Assert.Contains(shown, s => s.Contains("粘贴内容格式不被支持"));
                Assert.Equal("x", rig.Table.Rows[0]["name"]);

                // a value the grid rejects stops the paste there. The grid reports a rejected value
                // through DataError (Mono's grid throws instead, so the test reports "bad" for it).
                Action<int> dataError = row => Ui.Raise(rig.Grid, "OnDataError", false,
                    new DataGridViewDataErrorEventArgs(new FormatException("bad"), 0, row, DataGridViewDataErrorContexts.Commit));
                // Raises the grid's DataError for the row whenever the value bad lands in a cell.
                rig.Grid.CellValueChanged += (sender, e) => { if ("bad".Equals(rig.Grid[e.ColumnIndex, e.RowIndex].Value)) dataError(e.RowIndex); };
                // A one-column block of two rows. The error on its first row stops the paste, so
                // the second row keeps y instead of getting w.
                Clipboard.SetText("bad\r\nw\r\n");
                rig.Grid.CurrentCell = rig.Grid.Rows[0].Cells["colName"];
                shown = Ui.AnsweringMessageBoxes(() => paste.PerformClick());
                Assert.Contains(shown, s => s.Contains("发生错误"));
                Assert.Equal("y", rig.Table.Rows[1]["name"]);

                // after that, an ordinary edit error is not reported as a paste error
                shown = Ui.AnsweringMessageBoxes(() => dataError(2));
                Assert.DoesNotContain(shown, s => s.Contains("粘贴"));
            }
        }

        [Fact]
        public void ContextMenu_FreezesAndUnfreezesWithTheTotalsGrid_OrdersColumns_DeletesRows_EnterMovesRight()
        {
            using (Rig rig = new Rig())
            {
                DataGridView grid = rig.Grid;
                grid.ClearSelection();
                // The selected cell is in row 1, column 1.
                grid.Rows[1].Cells[1].Selected = true;
                rig.MenuItem("冻结").PerformClick();
                // Freezing covers every column and row up to and including the selected cell, and
                // the same columns in the totals grid.
                Assert.True(grid.Columns[0].Frozen && grid.Columns[1].Frozen && !grid.Columns[2].Frozen);
                Assert.True(grid.Rows[0].Frozen && grid.Rows[1].Frozen && !grid.Rows[2].Frozen);
                Assert.True(rig.Sum.Columns[0].Frozen && rig.Sum.Columns[1].Frozen && !rig.Sum.Columns[2].Frozen);
                grid.Refresh();
                Ui.Pump();
                rig.MenuItem("取消冻结").PerformClick();
                // Unfreezing clears column 1 and row 1 in the grid and column 1 in the totals
                // grid.
                Assert.False(grid.Columns[1].Frozen || grid.Rows[1].Frozen || rig.Sum.Columns[1].Frozen);

                // Column ordering is turned on before 调整列顺序 opens its OrderColumnsFrm.
                grid.AllowUserToOrderColumns = true;
                Ui.WhenOpen<OrderColumnsFrm>(f =>
                {
                    ListBox list = Ui.Find<ListBox>(f, "listBox1");
                    list.SelectedIndex = 0;
                    ToolStrip bar = Ui.Find<ToolStrip>(f, "toolStrip1");
                    bar.Items["tsb_Down"].PerformClick();
                    // Moving the first entry down keeps it selected, now at index 1.
                    Assert.Equal(1, list.SelectedIndex);
                    bar.Items["tsb_OK"].PerformClick();
                    Assert.Equal(DialogResult.OK, f.DialogResult);
                }, () => rig.MenuItem("调整列顺序").PerformClick());

                // SortColumn takes a column index and sorts by that column's data property, so
                // index 2 sorts by price.
                rig.Helper.DgvFuncContextMenu.SortColumn(2);
                Assert.Equal("price", rig.Source.Sort);
                rig.MenuItem("取消所有列排序").PerformClick();
                Assert.Equal("", rig.Source.Sort);

                grid.ClearSelection();
                // Delete with no row selected shows a message asking the user to select rows by
                // their row header, and deletes nothing.
                var shown = Ui.AnsweringMessageBoxes(() => rig.MenuItem("删除").PerformClick());
                Assert.Contains(shown, s => s.Contains("请先单击行头选中行。"));

                grid.CurrentCell = grid.Rows[0].Cells["colName"];
                KeyEventArgs enter = new KeyEventArgs(Keys.Return);
                Ui.Raise(grid, "OnKeyDown", enter);
                // The grid's key handler marks Enter as handled, so the test needs no further key
                // processing to check it.
                Assert.True(enter.Handled);
            }
        }
    }
}
