/*
 * Turns a DataTable-backed source into a tree of grid rows and keeps the two in step. Setting
 * DataSource runs BuildTree, which resolves the table, subscribes to its change events, creates
 * columns if none exist, makes one node per row, links each node to a parent found by FindParent,
 * and adds the nodes under expanded ancestors to Rows. Expanding and collapsing insert or remove
 * rows right below the node, while OnCellMouseDown and OnCellPainting handle and draw the glyph.
 * Edits flow from cells to DataRows in OnCellValueChanged and back through the table's events, and
 * the _loading and _writing flags stop each direction from echoing into the other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace talraLin
{
    /// <summary>
    /// Shows a DataTable as a tree: one TreeGridNode per DataRow, in tree order. The tree comes
    /// from TreeMode: a key field and a parent-key field, or a code field whose longest proper
    /// prefix names the parent. The first visible column is the tree column, indented by level with
    /// an expand/collapse glyph. Collapsing removes the node's descendants from Rows; expanding
    /// puts its children (and their expanded descendants) back.
    /// </summary>
    public class TreeGridView : DataGridView
    {
        /// <summary>
        /// Pixels of indent per tree level. GlyphRectangle puts a level-2 glyph at 2 * 16 + 4 = 36
        /// pixels from the cell's left edge, and the text follows 4 pixels after the 9-pixel glyph.
        /// </summary>
        private const int INDENT = 16;
        /// <summary>
        /// Kept exactly as assigned so the getter returns it; the table actually shown is resolved
        /// from it into _table on each rebuild.
        /// </summary>
        private object _dataSource = null;
        private DataTable _table = null;
        private TreeMode _treeMode = TreeMode.ParentChildKey;
        private string _keyFieldName = "";
        private string _parentKeyFieldName = "";
        private string _codeFieldName = "";
        /// <summary>
        /// Top-level nodes in the order of the source view, rebuilt from scratch by BuildTree.
        /// </summary>
        private List<TreeGridNode> _roots = new List<TreeGridNode>();
        /// <summary>
        /// Maps each DataRow to its node so a table ColumnChanged event can find the row to
        /// refresh. Rows added after the last build are absent until the next rebuild.
        /// </summary>
        private Dictionary<DataRow, TreeGridNode> _nodeOfRow = new Dictionary<DataRow, TreeGridNode>();
        /// <summary>
        /// True while cell values are copied from the DataRows, so they are not written back.
        /// </summary>
        private bool _loading = false;
        /// <summary>
        /// True while a grid edit is written into its DataRow, so the change is not copied back.
        /// </summary>
        private bool _writing = false;

        /// <summary>
        /// 节点展开后发生
        /// </summary>
        public event ExpandedEventHandler NodeExpanded;

        /// <summary>
        /// 节点折叠后发生
        /// </summary>
        public event CollapsedEventHandler NodeCollapsed;

        public TreeGridView()
        {
            // With no blank new-row line, every row in Rows is a node built from a DataRow.
            AllowUserToAddRows = false;
        }

        #region 属性
        /// <summary>
        /// 树的构成方式
        /// </summary>
        [DefaultValue(TreeMode.ParentChildKey), Category("树"), DisplayName("树模式")]
        public TreeMode TreeMode
        {
            get { return _treeMode; }
            // Changing the mode, or any of the field names below, does not rebuild. It takes
            // effect at the next BuildTree, which runs when DataSource is set or when a row is
            // added to or deleted from the table.
            set { _treeMode = value; }
        }

        /// <summary>
        /// ParentChildKey 模式下的主键字段
        /// </summary>
        [DefaultValue(""), Category("树"), DisplayName("主键字段")]
        public string KeyFieldName
        {
            get { return _keyFieldName; }
            set { _keyFieldName = value; }
        }

        /// <summary>
        /// ParentChildKey 模式下的父键字段
        /// </summary>
        [DefaultValue(""), Category("树"), DisplayName("父键字段")]
        public string ParentKeyFieldName
        {
            get { return _parentKeyFieldName; }
            set { _parentKeyFieldName = value; }
        }

        /// <summary>
        /// Code 模式下的编码字段
        /// </summary>
        [DefaultValue(""), Category("树"), DisplayName("编码字段")]
        public string CodeFieldName
        {
            get { return _codeFieldName; }
            set { _codeFieldName = value; }
        }

        /// <summary>
        /// 数据源：DataTable、DataView、BindingSource 或 DataSet（取第一个表）
        /// </summary>
        [AttributeProvider(typeof(IListSource))]
        public new object DataSource
        {
            get { return _dataSource; }
            // Hides the base DataSource, which stays unset, so the grid is unbound and its rows
            // are the nodes BuildTree creates. The tree is built before DataSourceChanged is
            // raised, so handlers already see the new rows.
            set
            {
                _dataSource = value;
                BuildTree();
                OnDataSourceChanged(EventArgs.Empty);
            }
        }
        #endregion

        /// <summary>
        /// 取得某行对应的数据行，没有时为 null
        /// </summary>
        public DataRow GetDataRowForNode(int rowIndex)
        {
            // Out-of-range indexes give null rather than throwing, and so does a row that is not a
            // TreeGridNode.
            if (rowIndex < 0 || rowIndex >= Rows.Count) return null;
            TreeGridNode node = Rows[rowIndex] as TreeGridNode;
            return node == null ? null : node.DataRow;
        }

        #region 构建树
        /// <summary>
        /// Resolves the source to a DataView. A DataSet gives its first table's DefaultView, or
        /// null when it has no tables. A BindingSource is resolved through its List. Any other type
        /// that is not a DataView gives null, which leaves the grid empty.
        /// </summary>
        private static DataView GetView(object datasource)
        {
            if (datasource is DataSet) return (datasource as DataSet).Tables.Count > 0 ? (datasource as DataSet).Tables[0].DefaultView : null;
            if (datasource is DataTable) return (datasource as DataTable).DefaultView;
            if (datasource is BindingSource) return GetView((datasource as BindingSource).List);
            return datasource as DataView;
        }

        private void BuildTree()
        {
            // Detaches from the previously bound table first, so its later changes no longer
            // rebuild this grid and rebinding the same table does not subscribe twice.
            if (_table != null)
            {
                _table.ColumnChanged -= new DataColumnChangeEventHandler(_table_ColumnChanged);
                _table.RowChanged -= new DataRowChangeEventHandler(_table_RowChanged);
                _table.RowDeleted -= new DataRowChangeEventHandler(_table_RowDeleted);
            }
            Rows.Clear();
            _roots.Clear();
            _nodeOfRow.Clear();
            // The view decides which rows become nodes and in what order; only its Table is kept
            // for events and column lookups.
            DataView view = GetView(_dataSource);
            _table = view == null ? null : view.Table;
            if (_table == null) return;
            _table.ColumnChanged += new DataColumnChangeEventHandler(_table_ColumnChanged);
            _table.RowChanged += new DataRowChangeEventHandler(_table_RowChanged);
            _table.RowDeleted += new DataRowChangeEventHandler(_table_RowDeleted);

            // Columns are generated only for an empty grid; columns defined beforehand are kept
            // and matched to fields by FieldOf. Sorting is turned off because a sort would reorder
            // rows out of tree order, which ExpandNode's inserts at node.Index + 1 depend on.
            if (Columns.Count == 0)
            {
                foreach (DataColumn dc in _table.Columns)
                {
                    DataGridViewColumn col = dc.DataType == typeof(bool) ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
                    col.Name = dc.ColumnName;
                    col.DataPropertyName = dc.ColumnName;
                    col.HeaderText = dc.Caption;
                    col.ValueType = dc.DataType;
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;
                    Columns.Add(col);
                }
            }

            // All nodes exist before any parent is looked up, since a parent may come later in the
            // view than its child.
            List<TreeGridNode> all = new List<TreeGridNode>();
            foreach (DataRowView drv in view)
            {
                TreeGridNode node = new TreeGridNode(this, drv.Row);
                all.Add(node);
                _nodeOfRow[drv.Row] = node;
            }
            foreach (TreeGridNode node in all)
            {
                // Walks up the parents already assigned; if the walk meets the node itself,
                // linking would make a cycle. Example: A's parent key names B and B's names A. A
                // is processed first and gets parent B. B's candidate A then leads back through
                // A.Parent to B, so B becomes a root with A as its child.
                TreeGridNode parent = FindParent(node, all);
                // A parent that would close a loop is refused, so the node becomes a root.
                for (TreeGridNode p = parent; p != null; p = p.Parent)
                {
                    if (p == node) { parent = null; break; }
                }
                node.Parent = parent;
                if (parent != null) parent.Nodes.Add(node);
            }
            // Roots keep view order, and each Nodes list keeps the view order of its children.
            foreach (TreeGridNode node in all)
            {
                if (node.Parent == null) _roots.Add(node);
            }
            // Only nodes whose ancestors are all expanded are listed, but CollectShown still sets
            // Level on the hidden ones.
            List<TreeGridNode> shown = new List<TreeGridNode>();
            foreach (TreeGridNode root in _roots)
                CollectShown(root, 0, shown);
            // Cells are filled while _loading is set, so OnCellValueChanged does not write the
            // same values back into the DataRows. The finally block clears the flag even if
            // filling throws.
            _loading = true;
            try
            {
                foreach (TreeGridNode node in shown)
                {
                    // Cells must exist before FillCells runs, because it skips columns beyond the
                    // node's cell count.
                    node.CreateCells(this);
                    FillCells(node);
                }
                Rows.AddRange(shown.ToArray());
            }
            finally
            {
                _loading = false;
            }
        }

        private TreeGridNode FindParent(TreeGridNode node, List<TreeGridNode> all)
        {
            // Code mode picks the node whose code is the longest proper prefix of this one.
            // Example: with codes 01, 0102 and 010203, the row 010203 first matches 01 (length 2)
            // and then 0102 (length 4), so 0102 becomes its parent. Equal codes never parent each
            // other because the candidate must be strictly shorter, and a zero-length code is
            // never chosen. Ordinal comparison matches characters exactly, regardless of culture.
            if (_treeMode == TreeMode.Code)
            {
                // Without the code column, every node becomes a root.
                if (!_table.Columns.Contains(_codeFieldName)) return null;
                string code = Convert.ToString(node.DataRow[_codeFieldName]);
                TreeGridNode best = null;
                int bestLength = 0;
                foreach (TreeGridNode other in all)
                {
                    string c = Convert.ToString(other.DataRow[_codeFieldName]);
                    if (c.Length > bestLength && c.Length < code.Length && code.StartsWith(c, StringComparison.Ordinal))
                    {
                        best = other;
                        bestLength = c.Length;
                    }
                }
                return best;
            }
            // Key mode needs both columns; if either is missing every node becomes a root, and a
            // DBNull parent key also makes its node a root.
            if (!_table.Columns.Contains(_keyFieldName) || !_table.Columns.Contains(_parentKeyFieldName)) return null;
            object parentKey = node.DataRow[_parentKeyFieldName];
            if (parentKey == DBNull.Value) return null;
            // When keys repeat, the first node in view order whose key equals the parent key wins.
            // Equals compares boxed values, so both columns must hold the same type: an int parent
            // key never matches a long key of the same number.
            foreach (TreeGridNode other in all)
            {
                if (other != node && parentKey.Equals(other.DataRow[_keyFieldName]))
                    return other;
            }
            return null;
        }

        /// <summary>
        /// Sets the levels below node and lists, in tree order, the nodes whose ancestors are all
        /// expanded.
        /// </summary>
        private void CollectShown(TreeGridNode node, int level, List<TreeGridNode> shown)
        {
            node.Level = level;
            shown.Add(node);
            // Recursion goes into the children only while this node is expanded. A collapsed
            // node's subtree gets its levels from SetLevels but adds nothing to shown, so Level is
            // correct for every node, whether it is in Rows or not.
            foreach (TreeGridNode child in node.Nodes)
            {
                if (node.IsExpanded)
                    CollectShown(child, level + 1, shown);
                else
                    SetLevels(child, level + 1);
            }
        }

        private void SetLevels(TreeGridNode node, int level)
        {
            node.Level = level;
            foreach (TreeGridNode child in node.Nodes)
                SetLevels(child, level + 1);
        }

        /// <summary>
        /// Copies the node's DataRow values into its cells, by each column's DataPropertyName.
        /// </summary>
        private void FillCells(TreeGridNode node)
        {
            // Saves and restores the previous flag instead of clearing it, so a call made inside
            // BuildTree leaves _loading set for the rest of the build. DBNull values are put into
            // cells unchanged.
            bool loading = _loading;
            _loading = true;
            try
            {
                foreach (DataGridViewColumn col in Columns)
                {
                    string field = FieldOf(col);
                    if (field != null && col.Index < node.Cells.Count)
                        node.Cells[col.Index].Value = node.DataRow[field];
                }
            }
            finally
            {
                _loading = loading;
            }
        }

        private string FieldOf(DataGridViewColumn col)
        {
            // A column with no DataPropertyName is matched by its Name. A result of null means the
            // column has no field in the table, so it is neither filled nor written back.
            string field = string.IsNullOrEmpty(col.DataPropertyName) ? col.Name : col.DataPropertyName;
            return _table != null && _table.Columns.Contains(field) ? field : null;
        }
        #endregion

        #region 展开与折叠
        internal void CollapseNode(TreeGridNode node)
        {
            // Collapsing an already collapsed node does nothing and raises no event.
            if (!node.IsExpanded) return;
            node.IsExpanded = false;
            // A negative Index means the node itself is not in Rows because an ancestor is
            // collapsed. In that case only its flag changes, and NodeCollapsed is still raised.
            if (node.Index >= 0)
            {
                // CollectShown over the children uses their own expanded flags, so it lists
                // exactly the descendant rows now in Rows, which are then removed. The Index check
                // skips any that are not there.
                List<TreeGridNode> shown = new List<TreeGridNode>();
                foreach (TreeGridNode child in node.Nodes)
                    CollectShown(child, node.Level + 1, shown);
                foreach (TreeGridNode n in shown)
                {
                    if (n.Index >= 0) Rows.Remove(n);
                }
                // Redraws the node's row so its glyph switches to the collapsed form.
                InvalidateRow(node.Index);
            }
            if (NodeCollapsed != null)
                NodeCollapsed(this, new CollapsedEventArgs(node));
        }

        internal void ExpandNode(TreeGridNode node)
        {
            if (node.IsExpanded) return;
            node.IsExpanded = true;
            if (node.Index >= 0)
            {
                // The children and their expanded descendants are inserted one after another
                // directly below the node, in tree order. Example: a node at index 4 whose
                // children are C1 (expanded, with one child D) and C2 puts C1 at 5, D at 6 and C2
                // at 7.
                List<TreeGridNode> shown = new List<TreeGridNode>();
                foreach (TreeGridNode child in node.Nodes)
                    CollectShown(child, node.Level + 1, shown);
                int index = node.Index + 1;
                foreach (TreeGridNode n in shown)
                {
                    // Nodes hidden at build time never got cells. Values are copied again because
                    // ColumnChanged skips nodes that are not in Rows, so the DataRow may have
                    // changed while the node was hidden.
                    if (n.Cells.Count == 0) n.CreateCells(this);
                    FillCells(n);
                    // Set so that inserting the row does not send cell values back to the DataRow.
                    _loading = true;
                    try
                    {
                        Rows.Insert(index++, n);
                    }
                    finally
                    {
                        _loading = false;
                    }
                }
                InvalidateRow(node.Index);
            }
            if (NodeExpanded != null)
                NodeExpanded(this, new ExpandedEventArgs(node));
        }

        /// <summary>
        /// The glyph's place in a tree-column cell of the given level.
        /// </summary>
        private Rectangle GlyphRectangle(Rectangle cellBounds, int level)
        {
            // Returns a 9 by 9 box, centred vertically. Example: level 1 in a cell at X 100 that
            // is 22 pixels high gives X 100 + 16 + 4 = 120 and a Y offset of (22 - 9) / 2 = 6.
            return new Rectangle(cellBounds.X + level * INDENT + 4, cellBounds.Y + (cellBounds.Height - 9) / 2, 9, 9);
        }

        /// <summary>
        /// The first visible column in display order.
        /// </summary>
        private DataGridViewColumn TreeColumn
        {
            get
            {
                // Chooses the visible column with the smallest DisplayIndex, so reordering columns
                // moves the tree. It is recomputed on every use, and null when no column is
                // visible, which turns off glyph handling and drawing.
                DataGridViewColumn first = null;
                foreach (DataGridViewColumn col in Columns)
                {
                    if (col.Visible && (first == null || col.DisplayIndex < first.DisplayIndex))
                        first = col;
                }
                return first;
            }
        }

        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            TreeGridNode node = e.RowIndex >= 0 ? Rows[e.RowIndex] as TreeGridNode : null;
            // Only a node with children, clicked in the tree column, can toggle.
            if (node != null && node.Nodes.Count > 0 && TreeColumn != null && e.ColumnIndex == TreeColumn.Index)
            {
                // Only the horizontal position is tested, so a click at any height of the row
                // within the band toggles. Example: at level 0 the glyph spans 4 to 13, and clicks
                // from 2 to 15 hit it.
                Rectangle glyph = GlyphRectangle(new Rectangle(0, 0, 0, Rows[e.RowIndex].Height), node.Level);
                // e.X is relative to the cell; the glyph's hot zone is widened a little.
                if (e.X >= glyph.Left - 2 && e.X <= glyph.Right + 2)
                {
                    if (node.IsExpanded) node.Collapse();
                    else node.Expand();
                    // Returning without the base call keeps the base handling, and the
                    // CellMouseDown event it raises, from seeing a glyph click.
                    return;
                }
            }
            base.OnCellMouseDown(e);
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            // The base runs first so that a CellPainting handler which set Handled keeps its own
            // drawing.
            base.OnCellPainting(e);
            if (e.Handled || e.RowIndex < 0 || TreeColumn == null || e.ColumnIndex != TreeColumn.Index) return;
            TreeGridNode node = Rows[e.RowIndex] as TreeGridNode;
            if (node == null) return;
            // Paints background, borders and selection but not the content, which is drawn below
            // with the indent.
            e.Paint(e.ClipBounds, DataGridViewPaintParts.All & ~DataGridViewPaintParts.ContentForeground);
            Rectangle glyph = GlyphRectangle(e.CellBounds, node.Level);
            // Leaves get no glyph, but their text still starts after the glyph's place, so it
            // lines up with siblings that have one. The horizontal bar is always drawn and the
            // vertical one only when collapsed, giving a plus when collapsed and a minus when
            // expanded.
            if (node.Nodes.Count > 0)
            {
                e.Graphics.FillRectangle(Brushes.White, glyph);
                e.Graphics.DrawRectangle(Pens.Gray, glyph);
                int midY = glyph.Y + glyph.Height / 2;
                e.Graphics.DrawLine(Pens.Black, glyph.X + 2, midY, glyph.Right - 2, midY);
                if (!node.IsExpanded)
                {
                    int midX = glyph.X + glyph.Width / 2;
                    e.Graphics.DrawLine(Pens.Black, midX, glyph.Y + 2, midX, glyph.Bottom - 2);
                }
            }
            // Width is clamped at zero for cells narrower than the indent; text that does not fit
            // ends in an ellipsis.
            Rectangle text = new Rectangle(glyph.Right + 4, e.CellBounds.Y, Math.Max(0, e.CellBounds.Right - glyph.Right - 4), e.CellBounds.Height);
            Color color = (e.State & DataGridViewElementStates.Selected) != 0 ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
            TextRenderer.DrawText(e.Graphics, Convert.ToString(e.FormattedValue), e.CellStyle.Font, text, color,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            // Handled stops the grid from drawing the cell again over the tree drawing.
            e.Handled = true;
        }
        #endregion

        #region 数据同步
        /// <summary>
        /// An edit in the grid is written into the node's DataRow.
        /// </summary>
        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            base.OnCellValueChanged(e);
            // Values set by the code itself are skipped through _loading; header cells give
            // negative indexes.
            if (_loading || e.RowIndex < 0 || e.ColumnIndex < 0) return;
            TreeGridNode node = Rows[e.RowIndex] as TreeGridNode;
            string field = FieldOf(Columns[e.ColumnIndex]);
            if (node == null || node.DataRow == null || field == null) return;
            object value = Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
            _writing = true;
            try
            {
                // A null cell value is stored as DBNull. _writing keeps _table_ColumnChanged from
                // copying the value straight back into the cells.
                node.DataRow[field] = value == null ? DBNull.Value : value;
                Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = "";
            }
            catch (Exception ex)
            {
                // A value the DataRow rejects shows the exception message as the cell's error; a
                // later successful write clears it.
                Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = ex.Message;
            }
            finally
            {
                _writing = false;
            }
        }

        /// <summary>
        /// A change made to a DataRow elsewhere shows in its node's cells.
        /// </summary>
        private void _table_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            TreeGridNode node;
            // Rows added after the last build are not in the map, and nodes not in Rows are
            // skipped; ExpandNode refreshes those when they are shown.
            if (_writing || !_nodeOfRow.TryGetValue(e.Row, out node) || node.Index < 0) return;
            FillCells(node);
        }

        /// <summary>
        /// A row added to the table shows in the tree: the tree is built again, expanded.
        /// </summary>
        private void _table_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Only additions rebuild; value changes arrive through ColumnChanged. A rebuild makes
            // new nodes, so the expand and collapse state from before is not carried over.
            if (e.Action == DataRowAction.Add) BuildTree();
        }

        /// <summary>
        /// A row deleted from the table leaves the tree: the tree is built again, expanded.
        /// </summary>
        private void _table_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            BuildTree();
        }
        #endregion
    }
}
