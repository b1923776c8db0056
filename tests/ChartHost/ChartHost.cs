using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using talraLin;

namespace ChartHost
{
    /// <summary>
    /// Hosts a SampleChart bound to a row, double-clicks it as a user would, and prints what the
    /// edit raised and wrote back.
    /// </summary>
    static class Program
    {
        static int Main()
        {
            DataTable t = new DataTable();
            t.Columns.Add("desc", typeof(byte[]));
            t.Rows.Add(DBNull.Value);
            SampleChart chart = new SampleChart { Size = new Size(120, 80) };
            chart.DataBindings.Add("SampleDesc", t, "desc", true);
            chart.OnSampleDescChanged += (s, e) => Console.WriteLine("changed");
            chart.OnEndEdite += (s, e) => Console.WriteLine("ended");
            Form form = new Form();
            form.Controls.Add(chart);
            form.Show();
            Application.DoEvents();
            typeof(SampleChart).GetMethod("OnMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0) });
            object desc = t.Rows[0]["desc"];
            Console.WriteLine("desc " + (desc is byte[] ? ((byte[])desc).Length.ToString() : "null") + ", image " + (chart.Image == null ? "null" : chart.Image.Size.ToString()));
            form.Dispose();
            return 0;
        }
    }
}
