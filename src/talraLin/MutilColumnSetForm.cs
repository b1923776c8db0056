using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace talraLin
{
    /// <summary>
    /// Edits a MutilColumnDGV's header tree: captions, merged parent headers and the per-level
    /// heights. Leaf i of the tree stands over Columns[i], so the leaves keep their order. The form
    /// keeps clones of the nodes it is given.
    /// </summary>
    public partial class MutilColumnSetForm : Form
    {
        private DataGridView _dataGridView;

        public MutilColumnSetForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 编辑的表格
        /// </summary>
        public DataGridView DataGridView
        {
            get { return _dataGridView; }
            set { _dataGridView = value; }
        }

        /// <summary>
        /// 表头节点
        /// </summary>
        public TreeNodeCollection ColumnTreeNodes
        {
            get { return tvColumns.Nodes; }
            set
            {
                if (value == tvColumns.Nodes) return;
                tvColumns.Nodes.Clear();
                if (value == null) return;
                foreach (TreeNode tn in value)
                    tvColumns.Nodes.Add(tn.Clone() as TreeNode);
                tvColumns.ExpandAll();
            }
        }

        /// <summary>
        /// 各层高度，如 "20,17"
        /// </summary>
        public List<int> EachColumnHeigt
        {
            get
            {
                List<int> heights = new List<int>();
                foreach (string s in txtHeights.Text.Split(new char[] { ',', '，' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int h;
                    if (int.TryParse(s.Trim(), out h)) heights.Add(h);
                }
                return heights.Count == 0 ? null : heights;
            }
            set
            {
                txtHeights.Text = value == null ? "" : string.Join(",", value.ConvertAll(delegate(int h) { return h.ToString(); }).ToArray());
            }
        }

        private TreeNodeCollection SiblingsOf(TreeNode node)
        {
            return node.Parent == null ? tvColumns.Nodes : node.Parent.Nodes;
        }

        private void tvColumns_AfterSelect(object sender, TreeViewEventArgs e)
        {
            txtCaption.Text = e.Node.Text;
        }

        private void btnRename_Click(object sender, EventArgs e)
        {
            if (tvColumns.SelectedNode != null)
                tvColumns.SelectedNode.Text = txtCaption.Text;
        }

        /// <summary>
        /// Puts the checked nodes that are siblings of the first one (or the selected node when none
        /// is checked) under a new parent node placed where the first of them stood. They must stand
        /// next to each other, so the leaves keep their order; with a gap nothing is grouped.
        /// </summary>
        private void btnGroup_Click(object sender, EventArgs e)
        {
            List<TreeNode> nodes = new List<TreeNode>();
            CollectChecked(tvColumns.Nodes, nodes);
            if (nodes.Count == 0 && tvColumns.SelectedNode != null)
                nodes.Add(tvColumns.SelectedNode);
            if (nodes.Count == 0) return;
            TreeNodeCollection siblings = SiblingsOf(nodes[0]);
            nodes.RemoveAll(delegate(TreeNode n) { return SiblingsOf(n) != siblings; });
            for (int i = 1; i < nodes.Count; i++)
                if (nodes[i].Index != nodes[i - 1].Index + 1) return;
            TreeNode group = new TreeNode(txtCaption.Text.Trim() == "" ? "分组" : txtCaption.Text.Trim());
            siblings.Insert(nodes[0].Index, group);
            foreach (TreeNode n in nodes)
            {
                n.Remove();
                n.Checked = false;
                group.Nodes.Add(n);
            }
            group.Expand();
            tvColumns.SelectedNode = group;
        }

        private void CollectChecked(TreeNodeCollection nodes, List<TreeNode> found)
        {
            foreach (TreeNode n in nodes)
            {
                if (n.Checked) found.Add(n);
                CollectChecked(n.Nodes, found);
            }
        }

        /// <summary>
        /// Removes the selected parent node and puts its children in its place.
        /// </summary>
        private void btnUngroup_Click(object sender, EventArgs e)
        {
            TreeNode group = tvColumns.SelectedNode;
            if (group == null || group.Nodes.Count == 0) return;
            TreeNodeCollection siblings = SiblingsOf(group);
            int index = group.Index;
            List<TreeNode> children = new List<TreeNode>();
            foreach (TreeNode n in group.Nodes) children.Add(n);
            group.Remove();
            foreach (TreeNode n in children)
            {
                n.Remove();
                siblings.Insert(index++, n);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
