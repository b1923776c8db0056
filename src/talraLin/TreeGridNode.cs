using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace talraLin
{
    /// <summary>
    /// One row of a TreeGridView: the DataRow it shows and its place in the tree. Only the nodes
    /// whose ancestors are all expanded are rows of the grid.
    /// </summary>
    public class TreeGridNode : DataGridViewRow
    {
        private DataRow _dataRow;
        private int _level;
        private TreeGridNode _parent;
        private List<TreeGridNode> _nodes = new List<TreeGridNode>();
        private bool _isExpanded = true;
        internal TreeGridView _grid;

        public TreeGridNode()
        {
        }

        internal TreeGridNode(TreeGridView grid, DataRow dataRow)
        {
            _grid = grid;
            _dataRow = dataRow;
        }

        /// <summary>
        /// 节点对应的数据行
        /// </summary>
        public DataRow DataRow
        {
            get { return _dataRow; }
        }

        /// <summary>
        /// 层级，根节点为 0
        /// </summary>
        public int Level
        {
            get { return _level; }
            internal set { _level = value; }
        }

        /// <summary>
        /// 父节点，根节点为 null
        /// </summary>
        public TreeGridNode Parent
        {
            get { return _parent; }
            internal set { _parent = value; }
        }

        /// <summary>
        /// 子节点
        /// </summary>
        public List<TreeGridNode> Nodes
        {
            get { return _nodes; }
        }

        /// <summary>
        /// 是否展开
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            internal set { _isExpanded = value; }
        }

        /// <summary>
        /// 展开节点
        /// </summary>
        public void Expand()
        {
            if (_grid != null) _grid.ExpandNode(this);
        }

        /// <summary>
        /// 折叠节点
        /// </summary>
        public void Collapse()
        {
            if (_grid != null) _grid.CollapseNode(this);
        }

        /// <summary>
        /// A copy keeps the node's DataRow and place in the tree.
        /// </summary>
        public override object Clone()
        {
            TreeGridNode node = (TreeGridNode)base.Clone();
            node._grid = _grid;
            node._dataRow = _dataRow;
            node._level = _level;
            node._parent = _parent;
            node._nodes = _nodes;
            node._isExpanded = _isExpanded;
            return node;
        }
    }
}
