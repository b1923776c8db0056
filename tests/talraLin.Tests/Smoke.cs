using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace talraLin.Tests
{
    public class Smoke
    {
        [Fact]
        public void TreeGrid()
        {
            var t = new System.Data.DataTable();
            t.Columns.Add("id"); t.Columns.Add("pid"); t.Columns.Add("name");
            t.Rows.Add("1", null, "a"); t.Rows.Add("2", "1", "b");
            var f = new Form();
            var g = new TreeGridView { KeyFieldName = "id", ParentKeyFieldName = "pid", Dock = DockStyle.Fill };
            f.Controls.Add(g);
            g.DataSource = t;
            int painted = 0;
            g.CellPainting += (s, e) => painted++;
            f.Show();
            Application.DoEvents();
            f.Refresh();
            Application.DoEvents();
            Assert.Equal(2, g.Rows.Count);
            
            Assert.True(painted > 0, "painted " + painted);
        }
    }
}
