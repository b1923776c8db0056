/*
 * Checks the design-time side of the helper library without showing the designed form. The first
 * test reads DataGridViewExHelper through TypeDescriptor, so each part is seen through the
 * converter a property grid would use. The second builds a Container of named components and runs
 * ValidateSettingEditor over it; the callback passed to EditorHost edits the settings table and
 * presses OK, and the edits must come back in the same rule list. The last test creates TabStrip's
 * toolbox item on a DesignSurface and checks the two components it drops.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using DataGridViewHelper;
using Xunit;

namespace talraLin.Tests
{
    public class DesignerTests
    {
        [Fact]
        public void PropertyGrid_ShowsTheHelpersPartsAsExpandablePropertiesInTheirOrder()
        {
            DataGridViewExHelper helper = new DataGridViewExHelper();
            // GetProperties goes through the type's descriptors, so the converter on each part is
            // the one a property grid would use when it expands that part.
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(helper);
            var expected = new Dictionary<string, string[]>
            {
                { "DgvFuncContextMenu", new[] { "AllowShowPaste", "AllowShowDelete", "AllowMulColumnSort", "AllowColumnFilter", "AllowCellFormat", "ReturnToTab" } },
                { "DgvComputeRow", new[] { "DataGridViewDetail", "DataGridViewCompute" } },
                { "DgvUI", new[] { "DataGridView", "ShowRowNumber", "ShowRowState" } },
            };
            foreach (var part in expected)
            {
                // Each part must show as an empty string and be expandable. Only the leading names
                // are compared, so a part may list more properties after the expected ones, but it
                // may not reorder them.
                PropertyDescriptor p = props[part.Key];
                object value = p.GetValue(helper);
                Assert.Equal("", p.Converter.ConvertToString(value));
                Assert.True(p.Converter.GetPropertiesSupported());
                string[] names = p.Converter.GetProperties(null, value, null).Cast<PropertyDescriptor>().Select(d => d.Name).ToArray();
                Assert.Equal(part.Value, names.Take(part.Value.Length).ToArray());
            }
            // DgvCellDropCopy's converter is built directly. Its child list is compared to an
            // ordinally sorted copy of itself, so the converter must already return the names in
            // ordinal order.
            TypeConverter dropCopy = new CellDropCopyConverter();
            Assert.Equal("", dropCopy.ConvertToString(helper.DgvCellDropCopy));
            string[] sorted = dropCopy.GetProperties(null, helper.DgvCellDropCopy, null).Cast<PropertyDescriptor>().Select(d => d.Name).ToArray();
            Assert.Equal(sorted.OrderBy(n => n, StringComparer.Ordinal).ToArray(), sorted);
        }

        [Fact]
        public void ValidateSettingEditor_EditsTheRulesOfTheFormsControlsAndColumns()
        {
            // The container plays the designed form. Components are added under the names tbName,
            // grid and validator, and those names become the control names in the rule table.
            Container container = new Container();
            TextBox box = new TextBox { AccessibleDescription = "名称" };
            DataGridView grid = new DataGridView { Name = "grid" };
            grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "colQty", DataPropertyName = "qty", HeaderText = "数量" });
            Validator validator = new Validator();
            container.Add(box, "tbName");
            container.Add(grid, "grid");
            container.Add(new Stubs.altaTecSurface(), "surface");
            container.Add(validator, "validator");
            // One rule already exists for the grid column, with CtrlName in
            // grid|column|data-property form. It must keep its row and its type through the edit.
            List<ValidateInfo> rules = new List<ValidateInfo> { new ValidateInfo(ValidateTypes.MustRightZero, "", "") { CtrlName = "grid|colQty|qty" } };

            EditorHost host = new EditorHost(validator, f =>
            {
                DataGridView settings = Ui.Find<DataGridView>(f, "dataGridView1");
                DataTable table = (DataTable)settings.DataSource;
                // Existing rules come first, then the container's controls that have no rule yet.
                // A control's description is its AccessibleDescription, and the grid has none, so
                // it falls back to its name. The type column holds display text, so MustRightZero
                // shows as 大于0 and 正则表达式 is read back as Regex.
                Assert.Equal(new[] { "grid|colQty|qty", "tbName", "grid" }, table.Rows.Cast<DataRow>().Select(r => (string)r["ctrlname"]).ToArray());
                Assert.Equal("名称", table.Rows[1]["ctrlDesc"]);
                Assert.Equal("grid", table.Rows[2]["ctrlDesc"]);
                Assert.Equal("大于0", table.Rows[0]["valiType"]);
                table.Rows[1]["notEmpty"] = true;
                table.Rows[1]["valiType"] = "正则表达式";
                table.Rows[1]["regexText"] = "^a";
                Ui.Find<Button>(f, "btn_ok").PerformClick();
            }, container);
            // The editor returns the very list it was given, with the new tbName rule added to it
            // and the grid rule left as it was.
            object result = new ValidateSettingEditor().EditValue(host, host, rules);
            Assert.Same(rules, result);
            ValidateInfo name = rules.Single(r => r.CtrlName == "tbName");
            Assert.True(name.NotEmpty);
            Assert.Equal(ValidateTypes.Regex, name.ValidateType);
            Assert.Equal("^a", name.RegexValidateText);
            Assert.Equal(ValidateTypes.MustRightZero, rules.Single(r => r.CtrlName == "grid|colQty|qty").ValidateType);

            // a dialog shown twice with the same dictionaries keeps every saved rule
            ValiSettingForm again = new ValiSettingForm(rules, new Dictionary<string, string> { { "tbName", "名称" } });
            again.CtrlDic = new Dictionary<string, object> { { "tbName", box }, { "grid", grid } };
            // Pressing OK twice on the same form must not drop or reset the tbName rule saved the
            // first time.
            for (int i = 0; i < 2; i++)
                Ui.WhenOpen<ValiSettingForm>(f => Ui.Find<Button>(f, "btn_ok").PerformClick(), () => again.ShowDialog());
            Assert.Equal(ValidateTypes.Regex, rules.Single(r => r.CtrlName == "tbName").ValidateType);
            again.Dispose();

            // without the host's design surface no dialog opens and the rules stay as they are
            Container bare = new Container();
            Validator alone = new Validator();
            bare.Add(alone, "alone");
            EditorHost none = new EditorHost(alone, f => { }, bare);
            Assert.Same(rules, new ValidateSettingEditor().EditValue(none, none, rules));
        }

        [Fact]
        public void TabStripToolboxItem_DropsATabStripAndASwitcherBoundToItBelowIt()
        {
            DesignSurface surface = new DesignSurface();
            // BeginLoad with Form gives the surface a root component, so the IDesignerHost it
            // serves can site the components created below.
            surface.BeginLoad(typeof(Form));
            IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
            // The toolbox item type is read from TabStrip's ToolboxItemAttribute and constructed
            // with the TabStrip type, the same way a toolbox would create it.
            ToolboxItem item = (ToolboxItem)Activator.CreateInstance(
                ((ToolboxItemAttribute)TypeDescriptor.GetAttributes(typeof(TabStrip))[typeof(ToolboxItemAttribute)]).ToolboxItemType, typeof(TabStrip));
            IComponent[] made = item.CreateComponents(host);
            Assert.Equal(2, made.Length);
            TabStrip strip = Assert.IsType<TabStrip>(made[0]);
            TabPageSwitcher switcher = Assert.IsType<TabPageSwitcher>(made[1]);
            Assert.Same(strip, switcher.TabStrip);
            // The switcher is linked to the strip and placed three pixels under it at the same
            // left edge, so a strip with Left 10 and Bottom 40 puts it at (10, 43).
            Assert.Equal(new Point(strip.Left, strip.Bottom + 3), switcher.Location);
        }
    }
}
