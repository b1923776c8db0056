/*
 * Builds a demo window that places the library's grids, Gantt view, input boxes, validator and
 * panels on in-memory DataTables. The constructor fills the tables through BuildData first, then
 * configures each control and adds them all to the form. Data sources are attached only in the
 * Load handler, after which the Validator is given the named controls. CtrlDictionary supplies the
 * same name-to-control map both to the Validator setup and to the Validate button, so the names in
 * the ValidateInfo entries must match its keys. Main runs the form on an STA thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DataGridViewHelper;
using priviLia.RibbonTabStrip;
using talraLin;

namespace Example
{
    /// <summary>
    /// One form that hosts the library's controls on small tables it builds itself, set up the way
    /// designer code would set them up.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// components is the container passed to DataGridViewExHelper, so disposing the form
        /// through Dispose also disposes the helper.
        /// </summary>
        private IContainer components = new Container();
        private DataGridView grid1 = new DataGridView();
        private DataGridView gridSum = new DataGridView();
        private DataGridViewExHelper helper;
        private TreeGridView tgv = new TreeGridView();
        private GanttView gantt = new GanttView();
        private MutilColumnDGV mdgv = new MutilColumnDGV();
        private RibbonGrid ribbon = new RibbonGrid();
        private ButtonTextBox btbPrice = new ButtonTextBox();
        private JetTextBox jtbQty = new JetTextBox();
        private altaTecDateTimePicker dtpDate = new altaTecDateTimePicker();
        private ExPictureBox picture = new ExPictureBox();
        private SampleChart sample = new SampleChart();
        private CaptionPanel caption = new CaptionPanel();
        private TabStrip tabStrip = new TabStrip();
        private TabPageSwitcher switcher = new TabPageSwitcher();
        private Validator validator = new Validator();
        private Button btnValidate = new Button();
        private Button btnWait = new Button();
        private Label lblStatus = new Label();
        /// <summary>
        /// Filled by BuildData; relations and header are read while the constructor is still
        /// running, so they must exist before the controls are set up.
        /// </summary>
        private DataTable products, tasks, relations, header;

        public MainForm()
        {
            // Must run before any setup below: the Gantt view is given relations and btbPrice is
            // bound to header during construction, and both would get null if the tables were
            // built later.
            BuildData();
            Text = "talraLin 示例";
            ClientSize = new Size(1460, 780);
            Font = new Font(FontFamily.GenericSansSerif, 9f);

            // grid1 with its DataGridViewExHelper and totals grid
            grid1.Name = "grid1";
            grid1.Location = new Point(10, 10);
            grid1.Size = new Size(560, 230);
            // With AutoGenerateColumns off, grid1 shows only the six columns added here, each tied
            // to a products field through its DataPropertyName.
            grid1.AutoGenerateColumns = false;
            grid1.AllowUserToOrderColumns = true;
            AddColumn(grid1, "colName", "name", "名称", typeof(string), "");
            AddColumn(grid1, "colCategory", "category", "类别", typeof(string), "");
            AddColumn(grid1, "colQty", "qty", "数量", typeof(int), "");
            AddColumn(grid1, "colPrice", "price", "单价", typeof(decimal), "N2");
            AddColumn(grid1, "colAmount", "amount", "金额", typeof(decimal), "N2");
            AddColumn(grid1, "colDate", "date", "日期", typeof(DateTime), "yyyy-MM-dd");
            gridSum.Name = "gridSum";
            gridSum.Height = 45;
            // The helper is added to components, so it is disposed with the form; its settings sit
            // between BeginInit and EndInit, following the ISupportInitialize contract of applying
            // a batch of properties before initialization ends.
            helper = new DataGridViewExHelper(components);
            ((ISupportInitialize)helper).BeginInit();
            helper.DataGridView = grid1;
            helper.AllowDropCopy = true;
            helper.AllowShowHideColumn = true;
            // These are data field names, not the colX grid column names used elsewhere.
            helper.CanSelectColumns = new string[] { "category", "qty", "price", "date" };
            helper.IsAddComputeRow = true;
            helper.DataGridViewComputer = gridSum;
            FuncContextMenu menu = new FuncContextMenu();
            menu.AllowCellFormat = true;
            helper.DgvFuncContextMenu = menu;
            helper.DgvUI.IsSaveGridLayout = true;
            helper.DgvUI.SettingDir = "example";
            helper.DgvUI.SettingName = "grid1";
            // Ties grid column colAmount and field amount to the expression qty * price; BuildData
            // leaves amount null, and for the first product the expression gives 10 * 3.5 = 35.0.
            ComputeSetInfo formula = new ComputeSetInfo();
            formula.GridColName = "colAmount";
            formula.DataColName = "amount";
            formula.ColExpression = "qty * price";
            helper.ListCSI.Add(formula);
            ((ISupportInitialize)helper).EndInit();

            // a TreeGridView with a GanttView beside it
            tgv.Name = "tgv";
            tgv.Location = new Point(10, 260);
            tgv.Size = new Size(430, 260);
            // The tree is built from key columns: each row's parent_id names another row's
            // task_id, and a null parent_id marks a root, as with task "1" in BuildData.
            tgv.TreeMode = TreeMode.ParentChildKey;
            tgv.KeyFieldName = "task_id";
            tgv.ParentKeyFieldName = "parent_id";
            tgv.RowHeadersWidth = 30;
            gantt.Location = new Point(440, 260);
            gantt.Size = new Size(540, 260);
            // Starts the time axis a week back, two days before the earliest task, which begins at
            // today minus 5.
            gantt.BeginTime = DateTime.Today.AddDays(-7);
            gantt.TaskTypeFieldName = "task_type";
            gantt.TaskStateFieldName = "state";
            gantt.TaskPctFieldName = "pct";
            // Marks days 12 to 14 from today as a hatched band; the development task in BuildData
            // runs from day 3 to day 12, so its end touches the band.
            GanttView.CurtainConfig curtain = new GanttView.CurtainConfig();
            curtain.Title = "假期";
            curtain.StartDate = DateTime.Today.AddDays(12);
            curtain.EndDate = DateTime.Today.AddDays(14);
            curtain.BgColor = Color.LightGray;
            curtain.HatchStyle = System.Drawing.Drawing2D.HatchStyle.BackwardDiagonal;
            gantt.CurtainConfigs.Add(curtain);
            // The Gantt view is linked to the tree grid and to the relations table, whose task_id
            // and pre_task_id values are the task_id values of tasks.
            gantt.TreeGridView = tgv;
            gantt.TaskRelationDataSource = relations;

            // a MutilColumnDGV with a two-level header
            mdgv.Name = "mdgv";
            mdgv.Location = new Point(580, 10);
            mdgv.Size = new Size(420, 230);
            // Leaf node Names match products field names; the group node has no Name and holds qty
            // and price as its two children, which is why ColumnDeep is 2.
            mdgv.ColumnTree.AddRange(new TreeNode[] {
                new TreeNode("名称") { Name = "name" },
                new TreeNode("类别") { Name = "category" },
                new TreeNode("数值", new TreeNode[] { new TreeNode("数量") { Name = "qty" }, new TreeNode("单价") { Name = "price" } }),
                new TreeNode("金额") { Name = "amount" },
                new TreeNode("日期") { Name = "date" } });
            mdgv.ColumnDeep = 2;
            mdgv.IsShowAggLine = true;
            mdgv.IsShowLineNum = true;

            ribbon.Name = "ribbon";
            ribbon.Location = new Point(1010, 10);
            ribbon.Size = new Size(360, 230);
            ribbon.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            // the small controls, the Validator and WaitProcess
            int x = 1090, y = 260;
            AddLabel("ButtonTextBox (单价):", x, y);
            btbPrice.Name = "btbPrice";
            btbPrice.Location = new Point(x + 150, y);
            btbPrice.Size = new Size(200, 19);
            btbPrice.BorderStyle = BorderStyle.FixedSingle;
            // N2 is the standard two-decimal numeric format, e.g. 12.5 formats as 12.50.
            btbPrice.DataType = typeof(decimal);
            btbPrice.Format = "N2";
            btbPrice.NullText = "无";
            // Binds Text to the price field of header's single row.
            btbPrice.DataBindings.Add("Text", header, "price");
            // The sender is cast to Control to show its Name; only btbPrice is wired to this
            // handler.
            btbPrice.CmdClick += delegate(object s, EventArgs e) { lblStatus.Text = "CmdClick: " + ((Control)s).Name; };
            AddLabel("JetTextBox (数量):", x, y + 30);
            jtbQty.Name = "jtbQty";
            jtbQty.Location = new Point(x + 150, y + 30);
            jtbQty.Size = new Size(200, 21);
            jtbQty.InputType = JetTextBox.EditType.Integer;
            jtbQty.PromptText = "请输入数量";
            // .NET draws a null PromptFont in the DC's font; Mono's TextRenderer needs a font.
            jtbQty.PromptFont = Font;
            AddLabel("altaTecDateTimePicker:", x, y + 60);
            dtpDate.Name = "dtpDate";
            dtpDate.Location = new Point(x + 150, y + 60);
            dtpDate.Size = new Size(200, 21);
            dtpDate.Format = DateTimePickerFormat.Custom;
            dtpDate.CustomFormat = "yyyy-MM-dd";
            dtpDate.NullValue = "请选择时间";
            // Starts with no date; NullValue is set just before.
            dtpDate.Value = null;
            btnValidate.Text = "校验";
            btnValidate.Location = new Point(x, y + 95);
            btnValidate.Size = new Size(90, 30);
            btnValidate.Click += new EventHandler(btnValidate_Click);
            btnWait.Text = "等待";
            btnWait.Location = new Point(x + 100, y + 95);
            btnWait.Size = new Size(90, 30);
            btnWait.Click += new EventHandler(btnWait_Click);
            lblStatus.Location = new Point(x, y + 130);
            lblStatus.Size = new Size(360, 60);
            // Each CtrlName is either a key of CtrlDictionary or, for grid cells, the grid name
            // joined by | with a column name and a field name as created by AddColumn.
            validator.ListValidatorInfo.Add(new ValidateInfo(ValidateTypes.MustRightZero, "数量必须大于0", "") { CtrlName = "jtbQty" });
            validator.ListValidatorInfo.Add(new ValidateInfo(ValidateTypes.MustNotEmpty, "单价不能为空", "") { CtrlName = "btbPrice" });
            validator.ListValidatorInfo.Add(new ValidateInfo(ValidateTypes.MustNotEmpty, "名称不能为空", "") { CtrlName = "grid1|colName|name" });
            // The pattern accepts only a whole string of ASCII letters: fruit and vegetable pass,
            // while a category such as "fruit2" or an empty one fails.
            validator.ListValidatorInfo.Add(new ValidateInfo(ValidateTypes.Regex, "类别须为字母", "^[A-Za-z]+$") { CtrlName = "grid1|colCategory|category" });

            // pictures, the caption panel and the tab strip
            picture.Location = new Point(10, 540);
            picture.Size = new Size(200, 160);
            picture.BorderStyle = BorderStyle.FixedSingle;
            picture.CanDownLoad = true;
            sample.Location = new Point(220, 540);
            sample.Size = new Size(200, 160);
            sample.BorderStyle = BorderStyle.FixedSingle;
            sample.OnEndEdite += delegate { lblStatus.Text = "SampleChart 编辑完成"; };
            ((ISupportInitialize)caption).BeginInit();
            caption.Location = new Point(440, 540);
            caption.Size = new Size(300, 200);
            caption.Caption = "CaptionPanel";
            caption.CanCollapse = true;
            caption.Controls.Add(new Label() { Text = "点击标题栏左侧图片折叠/展开", Dock = DockStyle.Fill });
            caption.CollaspeChanged += delegate(CaptionPanel cp, bool collapsed) { lblStatus.Text = collapsed ? "已折叠" : "已展开"; };
            ((ISupportInitialize)caption).EndInit();
            // Dock is cleared so Location and Size take effect; a docked control ignores its
            // Location.
            tabStrip.Dock = DockStyle.None;
            tabStrip.Location = new Point(760, 540);
            tabStrip.Size = new Size(300, 25);
            tabStrip.Items.AddRange(new ToolStripItem[] { new ToolStripButton("页一"), new ToolStripButton("页二"), new ToolStripButton("页三") });
            switcher.Location = new Point(760, 568);
            switcher.Size = new Size(300, 170);
            // The three pages are added in the same order as the three buttons of tabStrip, and
            // the strip is assigned only after the pages exist.
            switcher.Controls.Add(new Label() { Text = "第一页", BackColor = Color.AliceBlue });
            switcher.Controls.Add(new Label() { Text = "第二页", BackColor = Color.Honeydew });
            switcher.Controls.Add(new Label() { Text = "第三页", BackColor = Color.MistyRose });
            switcher.TabStrip = tabStrip;

            // Under Mono a row's InheritedStyle is only its own DefaultCellStyle, copied from the
            // row template; the code that numbers rows draws in its font.
            foreach (DataGridView grid in new DataGridView[] { grid1, gridSum, mdgv })
                grid.RowTemplate.DefaultCellStyle.Font = Font;
            // All controls are added in one call after they are configured.
            Controls.AddRange(new Control[] { gridSum, grid1, tgv, gantt, mdgv, ribbon, btbPrice, jtbQty, dtpDate,
                btnValidate, btnWait, lblStatus, picture, sample, caption, tabStrip, switcher });
            // Data sources are attached on Load rather than in the constructor.
            Load += new EventHandler(MainForm_Load);
        }

        /// <summary>
        /// Binding happens here, once the form is about to show. grid1 goes through a
        /// BindingSource, mdgv through DefaultView and ribbon straight to the table, yet all three
        /// read the same rows of products. The task_id and parent_id columns are looked up only
        /// after tgv.DataSource is set, since they are named after fields of tasks. The Validator
        /// is set up last, once every named control holds its data.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            grid1.DataSource = new BindingSource(products, null);
            tgv.DataSource = tasks;
            tgv.Columns["task_id"].Visible = false;
            tgv.Columns["parent_id"].Visible = false;
            mdgv.DataSource = products.DefaultView;
            ribbon.DataSource = products;
            Dictionary<string, object> ctrls = CtrlDictionary();
            validator.SetCtrlProperty(ctrls);
        }

        /// <summary>
        /// Builds a new map from the names used in the ValidateInfo entries to their controls on
        /// every call; only jtbQty, btbPrice and grid1 are in it, so any other CtrlName would find
        /// no control.
        /// </summary>
        private Dictionary<string, object> CtrlDictionary()
        {
            Dictionary<string, object> ctrls = new Dictionary<string, object>();
            ctrls["jtbQty"] = jtbQty;
            ctrls["btbPrice"] = btbPrice;
            ctrls["grid1"] = grid1;
            return ctrls;
        }

        private void btnValidate_Click(object sender, EventArgs e)
        {
            // Validate's bool result picks one of the two status texts.
            lblStatus.Text = validator.Validate(CtrlDictionary()) ? "校验通过" : "校验未通过";
        }

        private void btnWait_Click(object sender, EventArgs e)
        {
            // Shows a wait display over grid1 and closes it two seconds later from a WinForms
            // Timer, whose Tick runs on the UI thread; the timer is stopped first so Tick runs
            // only once. Each click builds its own WaitProcess and Timer.
            WaitProcess wp = new WaitProcess(grid1);
            wp.WaitShow("导出中...");
            Timer timer = new Timer();
            timer.Interval = 2000;
            timer.Tick += delegate { timer.Stop(); wp.WaitClose(); };
            timer.Start();
        }

        /// <summary>
        /// Makes a text box column bound to a field; type sets the cell value type and format the
        /// display format, and an empty format leaves values unformatted. Width is fixed at 80, so
        /// six columns take 480 of grid1's 560 pixels.
        /// </summary>
        private static void AddColumn(DataGridView grid, string name, string field, string header, Type type, string format)
        {
            DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
            col.Name = name;
            col.DataPropertyName = field;
            col.HeaderText = header;
            col.ValueType = type;
            col.DefaultCellStyle.Format = format;
            col.Width = 80;
            grid.Columns.Add(col);
        }

        private void AddLabel(string text, int x, int y)
        {
            // The label is placed 2 pixels below y, relative to the control that shares the same
            // y.
            Controls.Add(new Label() { Text = text, Location = new Point(x, y + 2), AutoSize = true });
        }

        private void BuildData()
        {
            // Five product rows; amount is null in each.
            products = new DataTable("products");
            products.Columns.Add("name", typeof(string));
            products.Columns.Add("category", typeof(string));
            products.Columns.Add("qty", typeof(int));
            products.Columns.Add("price", typeof(decimal));
            products.Columns.Add("amount", typeof(decimal));
            products.Columns.Add("date", typeof(DateTime));
            products.Rows.Add("苹果", "fruit", 10, 3.5m, null, DateTime.Today);
            products.Rows.Add("香蕉", "fruit", 20, 2.25m, null, DateTime.Today.AddDays(1));
            products.Rows.Add("白菜", "vegetable", 5, 1.8m, null, DateTime.Today.AddDays(2));
            products.Rows.Add("牛奶", "drink", 12, 4.6m, null, DateTime.Today.AddDays(3));
            products.Rows.Add("面包", "food", 8, 6m, null, DateTime.Today.AddDays(4));
            // AcceptChanges marks the loaded rows as Unchanged, so they do not count as added
            // rows.
            products.AcceptChanges();

            tasks = new DataTable("tasks");
            tasks.Columns.Add("task_id", typeof(string));
            tasks.Columns.Add("parent_id", typeof(string));
            tasks.Columns.Add("Task_Name", typeof(string));
            tasks.Columns.Add("StartDate", typeof(DateTime));
            tasks.Columns.Add("EndDate", typeof(DateTime));
            tasks.Columns.Add("actStartDate", typeof(DateTime));
            tasks.Columns.Add("actEndDate", typeof(DateTime));
            tasks.Columns.Add("isKeyTask", typeof(bool));
            tasks.Columns.Add("task_type", typeof(string));
            tasks.Columns.Add("state", typeof(string));
            tasks.Columns.Add("pct", typeof(decimal));
            // All dates count from today; task "1" spans day -5 to day 20, and tasks "2" and "8"
            // start and end on the same day.
            DateTime t = DateTime.Today;
            tasks.Rows.Add("1", null, "项目", t.AddDays(-5), t.AddDays(20), null, null, false, "WBS", null, null);
            tasks.Rows.Add("2", "1", "开工", t.AddDays(-5), t.AddDays(-5), null, null, false, "开工里程碑", null, null);
            tasks.Rows.Add("3", "1", "设计", t.AddDays(-4), t.AddDays(2), t.AddDays(-4), t.AddDays(1), true, null, "已完成", null);
            tasks.Rows.Add("4", "1", "开发", t.AddDays(3), t.AddDays(12), t.AddDays(3), null, true, null, "已开始", 40m);
            tasks.Rows.Add("5", "4", "界面", t.AddDays(3), t.AddDays(7), null, null, false, null, null, null);
            tasks.Rows.Add("6", "4", "接口", t.AddDays(6), t.AddDays(12), null, null, false, null, null, null);
            tasks.Rows.Add("7", "1", "测试", t.AddDays(13), t.AddDays(18), null, null, true, null, null, null);
            tasks.Rows.Add("8", "1", "完工", t.AddDays(20), t.AddDays(20), null, null, false, "完工里程碑", null, null);
            tasks.AcceptChanges();

            relations = new DataTable("relations");
            relations.Columns.Add("task_id", typeof(string));
            relations.Columns.Add("pre_task_id", typeof(string));
            relations.Columns.Add("relation_type", typeof(string));
            // Each row says task_id depends on pre_task_id: 4 on 3 and 7 on 4 with FS, 6 on 5 with
            // SS.
            relations.Rows.Add("4", "3", "FS");
            relations.Rows.Add("6", "5", "SS");
            relations.Rows.Add("7", "4", "FS");

            header = new DataTable("header");
            header.Columns.Add("price", typeof(decimal));
            // One row, so bindings to header show price 12.5.
            header.Rows.Add(12.5m);
        }

        protected override void Dispose(bool disposing)
        {
            // components is created with the field, so it is not null here, and disposing it
            // disposes the helper too.
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }
    }

    static class Program
    {
        /// <summary>
        /// WinForms needs a single-threaded apartment on the UI thread, for example for clipboard
        /// and drag-and-drop.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before any window is created, so it comes before MainForm is constructed;
            // calling it later throws InvalidOperationException.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
