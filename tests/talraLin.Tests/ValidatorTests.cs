/*
 * Tests Validator against real controls on a shown form. The first test gives text boxes and grid
 * columns rules through CtrlName strings, checks the styling that SetCtrlProperty applies, then
 * breaks one rule at a time from a passing baseline and checks grid cell error texts. The second
 * checks that DBNull cells of a bound grid pass the number rules. The third checks that Validator
 * extends a sited TextBox and keeps one ValidateInfo per control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace talraLin.Tests
{
    public class ValidatorTests
    {
        [Fact]
        public void Validator_StylesControlsAndColumns_ValidateChecksEachRuleAndMarksErrors()
        {
            // Top offsets keep the boxes from overlapping. The grid has no new row, so only the
            // two added rows are validated.
            TextBox name = new TextBox(), qty = new TextBox { Top = 25 }, stock = new TextBox { Top = 50 }, rate = new TextBox { Top = 75 }, code = new TextBox { Top = 100 };
            DataGridView grid = new DataGridView { Name = "grid", Top = 130, Size = new Size(400, 150), AllowUserToAddRows = false };
            grid.Columns.Add("colName", "名称");
            grid.Columns.Add("colQty", "数量");
            grid.Columns.Add("colPrice", "单价");
            // Only colQty has a DataPropertyName, and "qty" is the name the rule on the next lines
            // uses to reach it.
            grid.Columns["colQty"].DataPropertyName = "qty";
            grid.Rows.Add("a", "1", "2");
            grid.Rows.Add("b", "2", "3");
            Validator v = new Validator();
            v.ListValidatorInfo.Add(new ValidateInfo(ValidateTypes.MustNotEmpty, "名称不能为空", "") { CtrlName = "name" });
            v.ListValidatorInfo.Add(new ValidateInfo(ValidateTypes.MustRightZero, "", "") { CtrlName = "qty" });
            v.ListValidatorInfo.Add(new ValidateInfo(ValidateTypes.MustRightOrEqualZero, "", "") { CtrlName = "stock" });
            v.ListValidatorInfo.Add(new ValidateInfo(ValidateTypes.MustNotEqualZero, "", "") { CtrlName = "rate" });
            v.ListValidatorInfo.Add(new ValidateInfo(ValidateTypes.Regex, "只能是大写字母", "^[A-Z]+$") { CtrlName = "code", NotEmpty = true });
            // Grid rules are named grid|column|data property; here the column part alone
            // identifies the column.
            v.ListValidatorInfo.Add(new ValidateInfo(ValidateTypes.MustNotEmpty, "", "") { CtrlName = "grid|colName|" });
            // found by its DataPropertyName, as its name part does not match
            v.ListValidatorInfo.Add(new ValidateInfo(ValidateTypes.MustRightZero, "", "") { CtrlName = "grid|other|qty" });
            // A None rule carries no check and only styles the column: read-only and hidden, as
            // asserted below.
            v.ListValidatorInfo.Add(new ValidateInfo(ValidateTypes.None, "", "") { CtrlName = "grid|colPrice|", CanWrite = false, NotVisible = true });
            // Maps the first part of each CtrlName to its control; SetCtrlProperty and
            // Validate(ctrls) look controls up here.
            Dictionary<string, object> ctrls = new Dictionary<string, object> { { "name", name }, { "qty", qty }, { "stock", stock }, { "rate", rate }, { "code", code }, { "grid", grid } };
            Form form = Ui.Show(name, qty, stock, rate, code, grid);
            try
            {
                v.SetCtrlProperty(ctrls);
                // Both MustNotEmpty targets, the box and the column, get one colour, while the
                // MustRightZero box gets another.
                Assert.Equal(Color.FromArgb(251, 223, 160), name.BackColor);
                Assert.Equal(Color.FromArgb(231, 250, 254), qty.BackColor);
                Assert.Equal(Color.FromArgb(251, 223, 160), grid.Columns["colName"].DefaultCellStyle.BackColor);
                Assert.True(grid.Columns["colPrice"].ReadOnly);
                Assert.False(grid.Columns["colPrice"].Visible);

                // A baseline where every rule passes: stock 0 meets the zero-or-more rule and rate
                // -1 meets the not-zero rule.
                Action valid = () => { name.Text = "n"; qty.Text = "1"; stock.Text = "0"; rate.Text = "-1"; code.Text = "AB"; };
                valid();
                Assert.True(v.Validate(ctrls));
                // Each action breaks one rule from the baseline: a blank " " counts as empty, and
                // "x" fails the positive-number check just as "0" does.
                foreach (Action<string> broken in new Action<string>[] { s => name.Text = " ", s => qty.Text = "0", s => stock.Text = "-1", s => rate.Text = "0", s => code.Text = "ab", s => code.Text = "", s => qty.Text = "x" })
                {
                    valid();
                    broken(null);
                    Assert.False(v.Validate(ctrls));
                }

                valid();
                grid.Rows[1].Cells["colName"].Value = "";
                grid.Rows[1].Cells["colQty"].Value = "0";
                // The parameterless Validate still checks the grid rules and puts the messages on
                // the failing cells' ErrorText.
                Assert.False(v.Validate());
                Assert.Equal("不能为空！", grid.Rows[1].Cells["colName"].ErrorText);
                Assert.Equal("必须大于0！", grid.Rows[1].Cells["colQty"].ErrorText);
                grid.Rows[1].Cells["colName"].Value = "b";
                grid.Rows[1].Cells["colQty"].Value = "3";
                Assert.True(v.Validate());
                // A passing check clears the error text left by the previous call.
                Assert.Equal("", grid.Rows[1].Cells["colName"].ErrorText);
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void Validator_SkipsEmptyCellsOfABoundGridInTheNumberChecks()
        {
            DataTable t = new DataTable();
            t.Columns.Add("rate", typeof(decimal));
            t.Columns.Add("stock", typeof(decimal));
            // The first row is all DBNull and must pass both number rules; the second row starts
            // valid.
            t.Rows.Add(DBNull.Value, DBNull.Value);
            t.Rows.Add(1m, 0m);
            DataGridView grid = new DataGridView { Name = "grid", AllowUserToAddRows = false };
            Validator v = new Validator();
            v.ListValidatorInfo.Add(new ValidateInfo(ValidateTypes.MustNotEqualZero, "", "") { CtrlName = "grid|rate|rate" });
            v.ListValidatorInfo.Add(new ValidateInfo(ValidateTypes.MustRightOrEqualZero, "", "") { CtrlName = "grid|stock|stock" });
            Form form = Ui.Show(grid);
            try
            {
                // The generated columns take the table's column names, which the rules' column
                // parts name.
                grid.DataSource = t;
                Dictionary<string, object> ctrls = new Dictionary<string, object> { { "grid", grid } };
                Assert.True(v.Validate(ctrls));
                // Writing to the table is seen through the binding: stock -1 breaks the
                // zero-or-more rule.
                t.Rows[1]["stock"] = -1m;
                Assert.False(v.Validate(ctrls));
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void Validator_ExtendsListedControlsWithControlValidate()
        {
            Validator v = new Validator();
            TextBox box = new TextBox();
            // Adding the box to a Container sites it as "tbName", and the asserts show that the
            // name becomes CtrlName.
            new Container().Add(box, "tbName");
            Assert.True(v.CanExtend(box));
            // A TextBox can be extended and a Label cannot.
            Assert.False(v.CanExtend(new Label()));
            ValidateInfo info = v.GetControlValidate(box);
            Assert.Equal("tbName", info.CtrlName);
            // A second lookup returns the same object, and the list holds a single entry.
            Assert.Same(info, v.GetControlValidate(box));
            Assert.Same(info, v.ListValidatorInfo.Single());
        }
    }
}
