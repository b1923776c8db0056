/*
 * Exercises DataGridViewExHelper's grid features on a Rig form. There rig.Grid is bound to
 * rig.Table with the columns colName, colQty and colPrice, and rig.Sum is the totals grid that
 * follows it. The features covered are the fill-handle drag copy, the related-column editor, the
 * totals row and its compute modes, the compute column collection editor, row numbering, saved
 * column layouts, formula columns and the multi-column RowComparer. Each test starts from the same
 * three rows, whose values the assertions bear out: qty is 1, 2 and 4 and price is 2.5, 3 and 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DataGridViewHelper;
using Xunit;

namespace talraLin.Tests
{
    public class GridHelperTests
    {
        [Fact]
        public void DragCopy_TheFillHandleCopiesTheCurrentCellDownWithItsRelatedColumns()
        {
            using (Rig rig = new Rig())
            {
                DataGridView grid = rig.Grid;
                ColRelation qty = rig.Helper.ColRelation.Single(r => r.ColName == "colQty");
                // colPrice is made related to colQty, so copying qty also copies price. colName is
                // not related, so it keeps its own values.
                qty.OtherRelationCol = new List<ColRelation> { rig.Helper.ColRelation.Single(r => r.ColName == "colPrice") };
                grid.CurrentCell = grid.Rows[0].Cells["colQty"];
                Ui.Pump();
                // The handle is the only PictureBox on the grid. It shows once a cell is current
                // and sits 6 pixels inside that cell's bottom-right corner.
                PictureBox handle = grid.Controls.OfType<PictureBox>().Single();
                Assert.True(handle.Visible);
                Rectangle cell = grid.GetCellDisplayRectangle(1, 0, false);
                Assert.Equal(new Point(cell.Right - 6, cell.Bottom - 6), handle.Location);

                // drag the handle down to row 2 and let go, then the grid copies on the next move
                Rectangle target = grid.GetCellDisplayRectangle(1, 2, false);
                // The handle's mouse events take its own client coordinates, so the target point
                // is mapped from the grid to screen space and back to the handle.
                Point over = handle.PointToClient(grid.PointToScreen(new Point(target.Left + 5, target.Top + 5)));
                Ui.Raise(handle, "OnMouseMove", Ui.Mouse(MouseButtons.Left, over.X, over.Y, 0));
                Assert.True(grid.Rows[2].Cells["colQty"].Selected);
                // Release alone does not copy; the copy happens on the grid's next mouse move.
                // After it, rows 1 and 2 take row 0's qty of 1 and price of 2.5, while name on row
                // 2 stays c.
                Ui.Raise(handle, "OnMouseUp", Ui.Mouse(MouseButtons.Left, over.X, over.Y));
                Ui.Raise(grid, "OnMouseMove", Ui.Mouse(MouseButtons.None, target.Left + 5, target.Top + 5, 0));
                Assert.Equal(new object[] { 1, 1, 1 }, rig.Table.Rows.Cast<DataRow>().Select(r => r["qty"]).ToArray());
                Assert.Equal(new object[] { 2.5m, 2.5m, 2.5m }, rig.Table.Rows.Cast<DataRow>().Select(r => r["price"]).ToArray());
                Assert.Equal("c", rig.Table.Rows[2]["name"]);
            }
        }

        [Fact]
        public void RelationColEditor_PicksTheRelatedColumnsFromTheGrid()
        {
            using (Rig rig = new Rig())
            {
                ColRelation qty = rig.Helper.ColRelation.Single(r => r.ColName == "colQty");
                // The editor gets the colQty relation as its instance. The callback checks the
                // offered list and ticks index 1, which is colPrice.
                EditorHost host = new EditorHost(qty, c =>
                {
                    CheckedListBox list = (CheckedListBox)c;
                    // the column being edited is not offered as related to itself
                    Assert.Equal(new[] { "名称(colName)", "单价(colPrice)" }, list.Items.Cast<object>().Select(o => o.ToString()).ToArray());
                    list.SetItemChecked(1, true);
                });
                // Only the ticked item comes back, as a one-item list of ColRelation.
                List<ColRelation> picked = (List<ColRelation>)new RelationColEditor().EditValue(host, host, null);
                Assert.Equal("colPrice", picked.Single().ColName);
            }
        }

        [Fact]
        public void TotalsRow_ComputesPerColumn_FollowsChanges_KeepsFormatsWidthsAndPlace()
        {
            using (Rig rig = new Rig())
            {
                DataGridView sum = rig.Sum;
                // A total is read from row 0 of the sum grid, at the same column index the column
                // has in the main grid.
                Func<string, object> total = col => sum.Rows[0].Cells[rig.Grid.Columns[col].Index].Value;
                // no ComputeCols set: every bound column is summed
                Assert.Equal(7, Convert.ToInt32(total("colQty")));
                // Summing gives qty 1 + 2 + 4 = 7 and price 2.5 + 3 + 1 = 6.5. The text column
                // gets no total, and the price total column is formatted N2.
                Assert.Equal(6.5m, Convert.ToDecimal(total("colPrice")));
                Assert.Null(total("colName"));
                Assert.Equal("N2", sum.Columns[rig.Grid.Columns["colPrice"].Index].DefaultCellStyle.Format);

                // Setting row 0 to 10 gives 10 + 2 + 4 = 16. Deleting row 2, whose qty is 4, gives
                // 12, so both edits and deletes refresh the totals.
                rig.Table.Rows[0]["qty"] = 10;
                Assert.Equal(16, Convert.ToInt32(total("colQty")));
                rig.Table.Rows[2].Delete();
                Assert.Equal(12, Convert.ToInt32(total("colQty")));

                // Here ComputeCols names only price, in MAX mode, and takes effect once the grid
                // is rebound. The copy's remaining prices are 2.5 and 3, so the total is 3, and
                // qty no longer has a total.
                rig.Helper.DgvComputeRow.ComputeCols = new List<DgvComputeRow.ColumnComputeModeSetting> { new DgvComputeRow.ColumnComputeModeSetting("price", DgvComputeRow.ComputeMode.MAX) };
                rig.Grid.DataSource = new BindingSource(rig.Table.Copy(), null);
                Assert.Equal(3m, Convert.ToDecimal(total("colPrice")));
                Assert.Null(total("colQty"));

                // The sum grid follows the main grid's layout: it takes colQty's width at index 1,
                // the grid's width, and a top 22 pixels above the grid's bottom.
                rig.Grid.Columns["colQty"].Width = 77;
                Assert.Equal(77, sum.Columns[1].Width);
                rig.Grid.Height = 150;
                Assert.Equal(rig.Grid.Bottom - 22, sum.Top);
                Assert.Equal(rig.Grid.Width, sum.Width);
                // The sum grid is refreshed at its new size so it paints there once.
                sum.Refresh();
                Ui.Pump();

                // paired with another detail grid, a new source on the first grid leaves the totals alone
                DataGridView other = new DataGridView { Top = 300 };
                rig.Form.Controls.Add(other);
                other.DataSource = GridTests.Products();
                // Once DataGridViewDetail points at another grid, rebinding rig.Grid no longer
                // rebuilds the sum columns, so the same column object is still first.
                rig.Helper.DgvComputeRow.DataGridViewDetail = other;
                DataGridViewColumn first = sum.Columns[0];
                rig.Grid.DataSource = new BindingSource(rig.Table, null);
                Assert.Same(first, sum.Columns[0]);
            }
        }

        [Fact]
        public void ContactCollectionEditor_FillsComputeColsFromTheGrid()
        {
            using (Rig rig = new Rig())
            {
                DgvComputeRow row = rig.Helper.DgvComputeRow;
                EditorHost host = new EditorHost(row, c => { });
                // The editor fills one SUM entry for each bound column of the grid, in column
                // order. Each entry prints as data name and mode.
                object value = new ContactCollectionEditor(typeof(List<DgvComputeRow.ColumnComputeModeSetting>)).EditValue(host, host, row.ComputeCols);
                Assert.Equal(new[] { "name:SUM", "qty:SUM", "price:SUM" }, ((IEnumerable)value).Cast<object>().Select(o => o.ToString()).ToArray());
            }
        }

        [Fact]
        public void UI_NumbersRows_AlsoOnATreeGridView()
        {
            // The row-number check runs on the Rig's grid with the helper's own part. It then runs
            // on a TreeGridView with a separately created object bound to it.
            using (Rig rig = new Rig())
                AssertNumbersRows(rig.Grid, rig.Helper.DgvUI);

            TreeGridView tgv = new TreeGridView { Size = new Size(300, 200), KeyFieldName = "task_id", ParentKeyFieldName = "parent_id" };
            UI ui = new UI();
            ui.DataGridView = tgv;
            Form form = Ui.Show(tgv);
            try
            {
                tgv.DataSource = GridTests.Tasks(DateTime.Today);
                // Mono's InheritedStyle is the row's own style; a node is not made from RowTemplate
                foreach (DataGridViewRow row in tgv.Rows) row.DefaultCellStyle.Font = tgv.Font;
                AssertNumbersRows(tgv, ui);
            }
            finally
            {
                form.Dispose();
            }
        }

        /// <summary>
        /// The header of row 1 (not the current row) changes when ShowRowNumber is turned on.
        /// </summary>
        private static void AssertNumbersRows(DataGridView grid, UI ui)
        {
            // Only the header strip of row 1 is compared, from the row's left over
            // RowHeadersWidth, so changes elsewhere in the grid do not count.
            Rectangle row = grid.GetRowDisplayRectangle(1, false);
            Rectangle header = new Rectangle(row.Left, row.Top, grid.RowHeadersWidth, row.Height);
            ui.ShowRowNumber = false;
            using (Bitmap plain = Ui.Paint(grid))
            {
                ui.ShowRowNumber = true;
                using (Bitmap numbered = Ui.Paint(grid))
                    Assert.False(Ui.Same(plain, numbered, header), "a row number is drawn in the row header");
            }
        }

        [Fact]
        public void UI_SavesTheColumnLayoutOnChange_AndRestoresItWhenAGridIsBoundAgain()
        {
            // the layout is kept below the program's folder, so a program hosts this job
            string[] lines = Ui.RunAppHost("Layout").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // Each output line describes one column. The first must show name with width 123 and
            // frozen, the second format N2, and the third hidden.
            Assert.StartsWith("name width 123,", lines[0]);
            Assert.Contains("frozen True", lines[0]);
            Assert.Contains("format N2", lines[1]);
            Assert.Contains("visible False", lines[2]);
        }

        [Fact]
        public void FormulaColumns_AreEditedInTheirDialog_AndAppliedWhenTheDataSourceChanges()
        {
            using (Rig rig = new Rig())
            {
                // An amount column is added to both the table and the grid, giving the formula a
                // target column.
                rig.Table.Columns.Add("amount", typeof(decimal));
                rig.Grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "colAmount", DataPropertyName = "amount" });
                PropertyDescriptor listCsi = TypeDescriptor.GetProperties(rig.Helper)["ListCSI"];
                // The editor is taken from the ListCSI property descriptor, the same way a
                // property grid would get it.
                System.Drawing.Design.UITypeEditor editor = (System.Drawing.Design.UITypeEditor)listCsi.GetEditor(typeof(System.Drawing.Design.UITypeEditor));
                EditorHost host = new EditorHost(rig.Helper, f =>
                {
                    DataGridView set = Ui.Find<DataGridView>(f, "dgvSet");
                    // The dialog lists every grid column in order. The expression is entered on
                    // the fourth row, colAmount, and OK accepts it.
                    Assert.Equal(new[] { "colName", "colQty", "colPrice", "colAmount" }, set.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["GridColName"].Value).ToArray());
                    set.Rows[3].Cells["ColExpression"].Value = "qty * price";
                    Ui.Find<Button>(f, "btnOK").PerformClick();
                });
                List<ComputeSetInfo> formulas = (List<ComputeSetInfo>)editor.EditValue(host, host, rig.Helper.ListCSI);
                // The single entry is keyed by the data column name, amount, not by the grid
                // column name.
                Assert.Equal("amount", formulas.Single().DataColName);
                // SetValue through the descriptor stores the list on the helper. The formula is
                // applied when the grid gets its next data source.
                listCsi.SetValue(rig.Helper, formulas);

                rig.Grid.DataSource = new BindingSource(rig.Table, null);
                // Row 0 gives 1 × 2.5 = 2.5 and row 2 gives 4 × 1 = 4.
                Assert.Equal(2.5m, rig.Table.Rows[0]["amount"]);
                Assert.Equal(4m, rig.Table.Rows[2]["amount"]);
                // the formula column is read-only in the grid (GridColReadOnly is true by default)
                Assert.True(rig.Grid.Columns["colAmount"].ReadOnly);

                // bound to a DataSet, the formula goes to the table DataMember names (Mono's grid
                // clears its own DataMember when DataSource is set, so a BindingSource names it)
                DataTable second = GridTests.Products();
                second.TableName = "second";
                second.Columns.Add("amount", typeof(decimal));
                DataSet tables = new DataSet();
                tables.Tables.Add(new DataTable("first"));
                tables.Tables.Add(second);
                // The DataSet's first table has no columns at all, so a filled amount in second
                // shows that the formula went to the member named by the BindingSource.
                rig.Grid.DataSource = new BindingSource(tables, "second");
                Assert.Equal(2.5m, second.Rows[0]["amount"]);

                // 取消 keeps the list it was given; with no grid the list comes back unchanged
                host = new EditorHost(rig.Helper, f => Ui.Find<Button>(f, "btnCancel").PerformClick());
                Assert.Same(formulas, editor.EditValue(host, host, formulas));
                DataGridViewExHelper empty = new DataGridViewExHelper();
                Assert.Same(formulas, editor.EditValue(new EditorHost(empty, f => { }), null, formulas));
            }
        }

        [Fact]
        public void RowComparer_OrdersRowsByColumnsAscendingOrDescending()
        {
            // With no new-row line the grid holds exactly the three added rows, so the sorted
            // order can be compared in full.
            DataGridView grid = new DataGridView { AllowUserToAddRows = false };
            grid.Columns.Add("a", "a");
            grid.Columns.Add("b", "b");
            grid.Rows.Add("x", "1");
            grid.Rows.Add("y", "2");
            grid.Rows.Add("x", "3");
            Form form = Ui.Show(grid);
            try
            {
                RowComparer comparer = new RowComparer();
                // Values 1 and 2 sort a ascending, putting x before y, and b descending within x,
                // putting 3 before 1, so the order is x3, x1, y2.
                comparer.DicColumnSorted = new Dictionary<string, int> { { "a", 1 }, { "b", 2 } };
                grid.Sort(comparer);
                Assert.Equal(new[] { "x3", "x1", "y2" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value + r.Cells[1].Value).ToArray());
                // With a at 0, a plays no part and only b ascending orders the rows, 1, 2, 3,
                // which splits the two x rows.
                comparer.DicColumnSorted = new Dictionary<string, int> { { "a", 0 }, { "b", 1 } };
                grid.Sort(comparer);
                Assert.Equal(new[] { "x1", "y2", "x3" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value + r.Cells[1].Value).ToArray());
            }
            finally
            {
                form.Dispose();
            }
        }
    }
}
