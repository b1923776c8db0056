/*
 * Runs one of two jobs, chosen by the single command-line argument, and prints what came back to
 * the console. Each job builds a control, hosts it on a shown form through Show, drives it, and
 * then reads its state back. The SampleChart job fakes a double-click on a chart bound to a
 * byte-array column, then prints the bound value's length and the chart's image size. The Layout
 * job clears the saved-settings folder and changes the columns of one grid. It then binds a second
 * grid, set up the same way by Grid, and prints each of its columns.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DataGridViewHelper;
using talraLin;

namespace AppHost
{
    /// <summary>
    /// A program for the tests of the jobs that work in the program's own folder
    /// (Application.StartupPath): "SampleChart" double-clicks a SampleChart bound to a row,
    /// "Layout" saves a grid's column layout and binds a new grid that restores it. Each prints
    /// what came back.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 1 && args[0] == "SampleChart") return SampleChart();
            if (args.Length == 1 && args[0] == "Layout") return Layout();
            // No argument, several arguments or an unknown one exit with code 2.
            return 2;
        }

        static int SampleChart()
        {
            DataTable t = new DataTable();
            t.Columns.Add("desc", typeof(byte[]));
            // The row starts as DBNull, so a printed "desc null" means the double-click wrote no
            // bytes back into the bound cell.
            t.Rows.Add(DBNull.Value);
            SampleChart chart = new SampleChart { Size = new Size(120, 80) };
            chart.DataBindings.Add("SampleDesc", t, "desc", true);
            chart.OnSampleDescChanged += (s, e) => Console.WriteLine("changed");
            chart.OnEndEdite += (s, e) => Console.WriteLine("ended");
            Form form = Show(chart);
            // OnMouseDoubleClick is protected, so it is reached through reflection; the event args
            // stand for a left double-click at (5, 5).
            typeof(SampleChart).GetMethod("OnMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0) });
            object desc = t.Rows[0]["desc"];
            Console.WriteLine("desc " + (desc is byte[] ? ((byte[])desc).Length.ToString() : "null") + ", image " + (chart.Image == null ? "null" : chart.Image.Size.ToString()));
            form.Dispose();
            return 0;
        }

        static int Layout()
        {
            // This folder takes its last part from SettingDir "apphost" in Grid; deleting it first
            // means the second grid can only pick up what the first grid saved in this run.
            string dir = string.Format("{0}\\datacache\\YWSETTING\\{1}", Application.StartupPath, "apphost");
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            DataGridView first = Grid();
            Form form = Show(first);
            first.DataSource = Table();
            // Mono's grid raises no ColumnStateChanged for Visible or Frozen, so the width change,
            // which saves, comes last.
            first.Columns[1].DefaultCellStyle.Format = "N2";
            first.Columns[0].Frozen = true;
            first.Columns[2].Visible = false;
            first.Columns[0].Width = 123;
            form.Dispose();

            DataGridView second = Grid();
            form = Show(second);
            second.DataSource = Table();
            // Against the first grid's changes, the lines to look for are name with width 123 and
            // frozen, qty with format N2, and price hidden.
            foreach (DataGridViewColumn c in second.Columns)
                Console.WriteLine("{0} width {1}, display {2}, visible {3}, frozen {4}, format {5}", c.Name, c.Width, c.DisplayIndex, c.Visible, c.Frozen, c.DefaultCellStyle.Format);
            form.Dispose();
            return 0;
        }

        /// <summary>
        /// A grid with its helper, set up as designer code sets it up.
        /// </summary>
        static DataGridView Grid()
        {
            // With AutoGenerateColumns off, binding Table adds no columns, so the three named
            // columns stay the only ones.
            DataGridView grid = new DataGridView { AutoGenerateColumns = false, Size = new Size(400, 200) };
            foreach (string name in new[] { "name", "qty", "price" })
                grid.Columns.Add(new DataGridViewTextBoxColumn { Name = name, DataPropertyName = name, HeaderText = name });
            DataGridViewExHelper helper = new DataGridViewExHelper();
            // The helper's properties are set between BeginInit and EndInit, in the order designer
            // code uses.
            helper.BeginInit();
            helper.DataGridView = grid;
            helper.DgvFuncContextMenu = new FuncContextMenu { AllowCellFormat = true };
            helper.DgvUI.IsSaveGridLayout = true;
            helper.DgvUI.SettingDir = "apphost";
            helper.DgvUI.SettingName = "grid";
            helper.EndInit();
            return grid;
        }

        static DataTable Table()
        {
            DataTable t = new DataTable();
            t.Columns.Add("name");
            t.Columns.Add("qty", typeof(decimal));
            t.Columns.Add("price", typeof(decimal));
            t.Rows.Add("a", 1m, 2m);
            return t;
        }

        static Form Show(Control c)
        {
            Form form = new Form();
            form.Controls.Add(c);
            form.Show();
            // DoEvents lets the new form handle its pending messages before the caller starts
            // driving the control.
            Application.DoEvents();
            return form;
        }
    }
}
