/*
 * Extends DataGridView so the column header area can show several stacked, merged header levels
 * described by a tree of TreeNodes, plus an optional totals strip under the headers and optional
 * row numbers. The leaves of the tree are cached in left-to-right order and paired by position
 * with Columns. The CellPainting handler draws each header cell from its leaf, then climbs to
 * paint that leaf's ancestors, up to ColumnDeep levels, from the cell of each ancestor's leftmost
 * leaf, with widths summed from the visible leaf columns below. ColumnDeep, ColumnHeight and
 * EachColumnHeigt together set ColumnHeadersHeight and the vertical offset of each level.
 * IsShowAggLine adds one more ColumnHeight strip that shows per-column sums from a bound
 * DataTable. A designer verb and a modal property editor open a settings form seeded with a
 * default one-level tree built from the current columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Windows.Forms.Design;


namespace talraLin
{
    /// <summary>
    /// Shown with the DataGridView toolbox icon; MyDesigner supplies the verb that edits the header
    /// tree.
    /// </summary>
    [ToolboxBitmap(typeof(DataGridView))]
    [Designer(typeof(MyDesigner))]
    public class MutilColumnDGV : DataGridView
    {
        #region//树型结构
        private TreeNodeCollection _columnTree;
        #endregion
        #region//属性定义
        /// <summary>
        /// Cache of the tree's leaf nodes in left-to-right order; position i is paired with
        /// Columns[i] both when widths are measured and when a header cell picks its leaf.
        /// NadirColumnList fills it lazily, and only the ColumnTree setter empties it.
        /// </summary>
        ArrayList _columnList = new ArrayList();
        /// <summary>
        /// Height of one header level that has no usable per-level height, and of the totals strip.
        /// Setting it only repaints; ColumnHeadersHeight is recomputed the next time ColumnDeep is
        /// read or assigned.
        /// </summary>
        public int ColumnHeight
        {
            get{return _columnHeight;}
            set
            {
                _columnHeight = value;
                this.Invalidate();
            }
        }
        
        /// <summary>
        /// Turning the totals strip on or off reassigns ColumnDeep, so ColumnHeadersHeight gains or
        /// loses one ColumnHeight.
        /// </summary>
        public bool IsShowAggLine
        {
            get{return _isShowAggLine; }
            set
            {
                _isShowAggLine = value;
                ColumnDeep = _columnDeep;
            }
        }
        int _columnHeight = 17;
        int _columnDeep = 1;
        bool _isShowLineNum = false;
        bool _isShowAggLine = false;
        /// <summary>
        /// Owner of the header tree. ColumnTree exposes its Nodes collection directly, so changes
        /// made through the getter edit this tree in place.
        /// </summary>
        TreeView _treeNode = new TreeView();

        /// <summary>
        /// Optional heights indexed by tree Level. Null or empty means every level uses
        /// ColumnHeight; an entry of 8 or less also falls back to ColumnHeight, and so do levels
        /// past the end of the list.
        /// </summary>
        List<int> _eachColumnHeigt = null;   
        SolidBrush _lineNumBrush = new SolidBrush(Color.Black);
        #endregion
        #region 公开属性
        /// <summary>
        /// The brushes and pen are created before BackgroundColor and GridColor are assigned,
        /// because the change handlers dispose the old objects. OnGridColorChanged does this
        /// without a null check, so assigning GridColor before they exist would throw.
        /// </summary>
        public MutilColumnDGV()
        {
            _BackgroundColorBrush = new SolidBrush(BackgroundColor);
            _gridBrush = new SolidBrush(GridColor);
            _gridLinePen = new Pen(GridColor);
            BackgroundColor = Color.WhiteSmoke;
            EnableHeadersVisualStyles = false;
            GridColor = Color.FromArgb(212, 220, 233);
            RowHeadersDefaultCellStyle.BackColor=Color.FromArgb(212, 220, 233);
            ColumnHeadersHeightChanged += new EventHandler(HeaderUnitView_ColumnHeadersHeightChanged);
            // The handler is attached to the base event because CellPainting is redeclared below
            // as a separate event that this class raises itself.
            base.CellPainting += new DataGridViewCellPaintingEventHandler(MutilColumnDGV_CellPainting);
        }
        /// <summary>
        /// When the grid has no columns yet, binding generates them from the source; when columns
        /// exist, they are kept as designed. AutoGenerateColumns is left false afterwards, so a
        /// later rebind onto existing columns adds none.
        /// </summary>
        public new object DataSource
        {
            get { return base.DataSource; }
            set
            {
                if (Columns.Count == 0)
                {
                    AutoGenerateColumns = true;
                }
                else
                    AutoGenerateColumns = false;
                base.DataSource = value;
                AutoGenerateColumns = false;
            }        
        }
        /// <summary>
        /// Edited in the designer through MutilColumnEditor, and serialised as content, so the
        /// designer writes out the nodes held in the collection.
        /// </summary>
        [Editor(typeof(MutilColumnEditor), typeof(UITypeEditor))]
        [Localizable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DisplayName("表头层级节点集合")]
        [MergableProperty(false)]
        public TreeNodeCollection ColumnTree
        {
            get
            {
                return _treeNode.Nodes;
            }
            set
            {
                // Incoming nodes are cloned with their subtrees, since a TreeNode that already
                // belongs to another tree cannot be added to this one; later edits to the source
                // nodes therefore do not reach the grid.
                _treeNode.Nodes.Clear();
                foreach (TreeNode tn in value)
                {
                    _treeNode.Nodes.Add(tn.Clone() as TreeNode);
                }
                _columnTree = value;
                // Emptying the leaf cache makes NadirColumnList rebuild it from the new tree on
                // its next read.
                _columnList.Clear();
                this.Invalidate();
          
            }
        }
        [DisplayName("表头层级高度")]
        public List<int> EachColumnHeigt
        {
            get 
            {
                return _eachColumnHeigt;
            }
            set 
            {
                _eachColumnHeigt = value;
                // Reassigning the depth reruns the header height calculation for the new heights.
                ColumnDeep = _columnDeep;
            }
        }
        /// <summary>
        /// Returns the grid's own node collection and seeds it first when it is empty. Example:
        /// columns bound to "Qty", "Qty" and "" give two nodes. The second "Qty" column finds the
        /// first node, and if that node's Text still equals its Name, the node takes the second
        /// column's HeaderText.
        /// </summary>
        internal TreeNodeCollection GetDefaulSetting()
        {
            // A default flat tree, one node per column named by DataPropertyName, is built only
            // when no tree exists yet. Unbound columns all have an empty name, so each gets its
            // own node.
            if (_treeNode.Nodes.Count == 0)
            {
                TreeNode tn;
                foreach (DataGridViewColumn col in this.Columns)
                {
                     tn = col.DataPropertyName == "" ? null : GetNode(_treeNode.Nodes, col.DataPropertyName);
                     if (tn == null)
                     {
                         tn = new TreeNode();
                         tn.Text = col.HeaderText;
                         tn.Name = col.DataPropertyName;
                         _treeNode.Nodes.Add(tn);
                     }
                     else
                     {
                         if (tn.Text == tn.Name)
                         {
                             tn.Text = col.HeaderText;
                         }
                     }
                }
            }
            return _treeNode.Nodes;
   
        }
        /// <summary>
        /// Compares Name on each node in turn; on reaching a node that has children, it returns the
        /// result of searching those children.
        /// </summary>
        TreeNode GetNode(TreeNodeCollection nodes, string name)
        {
            foreach (TreeNode tn in nodes)
            {
                if (tn.Name == name)
                { return tn; }
                else
                {
                    if (tn.Nodes.Count > 0)
                        return GetNode(tn.Nodes, name);
                }
               
            }
            return null;
        }

        #endregion
        #region 画刷相关
        /// <summary>
        /// 背景刷子
        /// </summary>
        SolidBrush _BackgroundColorBrush;
        /// <summary>
        /// Rebuilds the brush that fills the totals strip so that it follows the new
        /// BackgroundColor.
        /// </summary>
        protected override void OnBackgroundColorChanged(EventArgs e)
        {
            if (_BackgroundColorBrush != null)
                _BackgroundColorBrush.Dispose();
            _BackgroundColorBrush = new SolidBrush(this.BackgroundColor);
            base.OnBackgroundColorChanged(e);
        }
        SolidBrush _gridBrush;
        Pen _gridLinePen;
        /// <summary>
        /// Replaces the brush and pen that follow GridColor; the pen draws the grid lines of the
        /// totals strip and of single-level headers.
        /// </summary>
        protected override void OnGridColorChanged(EventArgs e)
        {
            _gridBrush.Dispose();
            _gridBrush = new SolidBrush(GridColor);
            _gridLinePen.Dispose();
            _gridLinePen = new Pen(GridColor);
            base.OnGridColorChanged(e);
        }
        /// <summary>
        /// 背景画刷
        /// </summary>
        private SolidBrush _BackColorBrush;
        protected override void OnBackColorChanged(EventArgs e)
        {
            if (_BackColorBrush != null)
                _BackColorBrush.Dispose();
            _BackColorBrush = new SolidBrush(BackgroundColor);
            base.OnBackColorChanged(e);
        }
        #endregion 

        protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
        {
            base.OnColumnAdded(e);
        }
        protected override void OnColumnRemoved(DataGridViewColumnEventArgs e)
        {
            base.OnColumnRemoved(e);
        }
   
        private void HeaderUnitView_ColumnHeadersHeightChanged(object sender, EventArgs e)
        {
        }
        #region 公共属性
        /// <summary>
        ///  物件的行数
        /// </summary>
        [Description("设置或获得合并表头树的深度")]
        [DisplayName("合并表头层数")]
        public int ColumnDeep
        {
            // Reading this property has a side effect: the getter recomputes and assigns
            // ColumnHeadersHeight the same way the setter does, but leaves the resize mode alone.
            get
            {
                // Uniform case: depth 3 with ColumnHeight 17 gives 51 pixels.
                if (_eachColumnHeigt == null || _eachColumnHeigt.Count == 0)
                {
                    ColumnHeadersHeight = _columnHeight * _columnDeep;
                }
                else {
                    int _height = 0;
                    foreach(int h in _eachColumnHeigt)
                    {
                        if (h <= 8)
                            _height += _columnHeight;
                        else
                            _height += h;
                    }
                    // Each level past the end of the list adds ColumnHeight; a list longer than
                    // the depth is still summed in full.
                    if (_columnDeep - _eachColumnHeigt.Count > 0)
                    {
                        _height += (_columnDeep - _eachColumnHeigt.Count) * _columnHeight;
                    }
                    ColumnHeadersHeight = _height;
                }
                if (_isShowAggLine)
                {
                    ColumnHeadersHeight += _columnHeight;
                }
                return _columnDeep;
            }
            set
            {
                // Depth is clamped to at least 1, so 0 or a negative value gives a one-level
                // header.
                if (value < 1)
                    _columnDeep = 1;
                else
                    _columnDeep = value;
                if (_eachColumnHeigt == null || _eachColumnHeigt.Count == 0)
                {
                    ColumnHeadersHeight = _columnHeight * _columnDeep;
                }
                else
                {
                    // Example: heights {20, 5}, depth 3 and ColumnHeight 17 give 20 + 17 + 17 =
                    // 54, since 5 counts as ColumnHeight; the totals strip raises this to 71.
                    int _height = 0;
                    foreach (int h in _eachColumnHeigt)
                    {
                        if (h <= 8)
                            _height += _columnHeight;
                        else
                            _height += h;
                    }
                    if (_columnDeep - _eachColumnHeigt.Count > 0)
                    {
                        _height += (_columnDeep - _eachColumnHeigt.Count) * _columnHeight;
                    }
                    ColumnHeadersHeight = _height;
                }
                // The totals strip sits below the last level and adds one ColumnHeight.
                if (_isShowAggLine)
                {
                    ColumnHeadersHeight += _columnHeight;
                }
                // With more than one level, users can no longer drag the header height, so the
                // computed bands keep their sizes. A depth of 1 leaves the size mode as it was.
                if (_columnDeep > 1)
                {
                    ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                }
            }
        }
        
        /// <summary>
        /// 是否显示行号
        /// </summary>
        [DisplayName("是否显示行号")]
        public bool IsShowLineNum
        {
            // Changing this does not repaint; row numbers appear or vanish the next time each row
            // is painted.
            get{return _isShowLineNum; }
            set{_isShowLineNum=value;}
        }
        #endregion
        #region//公共属性
        /// <summary>
        /// 所有的最低一层的子节点集合
        /// </summary>
       [Browsable(false)]
        public ArrayList NadirColumnList
        {
            // Returns null when no tree exists, and the CellPainting handler takes that as the
            // plain single-level case.
            get
            {
                if (_treeNode.Nodes.Count == 0)
                    return null;
                else
                {
                    // The cache is built only when it is empty. The walk starts at the first root
                    // and moves through every root in sibling order.
                    if(_columnList.Count == 0)
                    GetNadirColumnNodes(_columnList, _treeNode.Nodes[0], false);
                    return _columnList;
                }
            }
        }  
        #endregion
        #region//绘制
        #region 画表头
        /// <summary>
        /// 画出本单元格头
        /// </summary>
        /// <param name="e"></param>
        public void PaintUnitHeader(TreeNode node, DataGridViewCellPaintingEventArgs e,int level)
        {
            // level is the number of header levels still to draw. The handler passes ColumnDeep,
            // each step up to a parent passes one less, and zero stops the climb. A leaf at tree
            // Level 3 under ColumnDeep 2 draws itself and its parent only.
            if (level == 0)
                return;
            //绘制的矩形位置坐标
            RectangleF rf;
            int width;


            //初始化点和刷子对象
            SolidBrush drawBrush = new SolidBrush(GridColor);
            Pen drawPen = new Pen(drawBrush);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;

            //得到本单元的宽度
            width = GetUnitHeaderWidth(node);
            int height = _columnHeight;
            int start = 0;
            if (_eachColumnHeigt != null)
            {
                // The vertical offset of this node is the sum of the heights of all levels above
                // it. A node at level 2 with heights {20, 30} starts 50 pixels below the cell top.
                // Levels beyond the list take ColumnHeight, as in ColumnDeep.
                for (int i = 0; i <= node.Level - 1; i++)
                {
                    if (i >= _eachColumnHeigt.Count || _eachColumnHeigt[i] <= 8)
                    {
                        start += _columnHeight;
                    }
                    else
                        start += _eachColumnHeigt[i];
                }
            }
            else
            {
                // Without per-level heights every level is ColumnHeight tall, so with ColumnHeight
                // 17, Level 2 starts 34 pixels down.
                start = node.Level * _columnHeight;
            }
            // Only a listed level whose entry is above 8 changes the height of this band; other
            // levels keep ColumnHeight.
            if (_eachColumnHeigt != null && node.Level <= _eachColumnHeigt.Count -1)
            {
                if (_eachColumnHeigt[node.Level] <= 8)
                {
                    height = _columnHeight;
                }
                else
                    height = _eachColumnHeigt[node.Level];
            }
            //设置矩形边界
            //set when the node is leaf
            if (node.Nodes.Count == 0)
            {//最终层高度容错
                // A leaf stretches from its own level to the bottom of the header, so a leaf at
                // Level 0 in a three-level header fills all three bands instead of leaving empty
                // space below it.
                rf = new RectangleF(e.CellBounds.Left, e.CellBounds.Top + start, width - 1, GetLastColumnHeight(node.Level) - 1);
            }
            else
            {
                rf = new RectangleF(e.CellBounds.Left, e.CellBounds.Top + start, width - 1, height - 1);
            }
            //背景刷子
            Color backgrouncolor=e.CellStyle.BackColor;
            // A node's own BackColor, and below its ForeColor, override the cell style when set.
            if (node.BackColor != Color.Empty)
            {
                backgrouncolor = node.BackColor;
            }
            SolidBrush backgroundBrush = new SolidBrush(backgrouncolor);
            try
            {
            e.Graphics.FillRectangle(backgroundBrush, rf);
            }
            finally
            {
                if (backgroundBrush != null) backgroundBrush.Dispose();
            }
            // The gradient is painted over the filled rectangle, and then the bottom and right
            // grid lines are drawn on its edges.
            DrawColumnHeader(e.Graphics, Rectangle.Ceiling(rf));
            e.Graphics.DrawLine(drawPen, rf.Left, rf.Bottom, rf.Right, rf.Bottom);
            e.Graphics.DrawLine(drawPen, rf.Right, rf.Top, rf.Right, rf.Bottom);
            drawBrush.Dispose();
            drawPen.Dispose();
            // Text is centred both ways and cut with an ellipsis when the span is too narrow.
            sf.Trimming = StringTrimming.EllipsisCharacter;
            sf.LineAlignment = StringAlignment.Center;
            string headTxt = node.Text;
            Color forecolor = Color.Black;
            if (node.ForeColor != Color.Empty)
            {
                forecolor = node.ForeColor;
            }
            Brush frecolorBrush = new SolidBrush(forecolor);
            try
            {
                e.Graphics.DrawString(headTxt, Font, frecolorBrush, rf, sf);
            }
            finally
            {
                if (frecolorBrush != null) frecolorBrush.Dispose();
            }
            // Example: parent A over leaves B (80 px) and C (60 px), depth 2, ColumnHeight 17.
            // Column 0 paints B at offset 17 as 79 by 16, then A at offset 0 as 139 by 16 across
            // both columns; column 1 paints only C.
            if (node.Level == 0)
            {

            }
            else
            {
                try
                {
                    // A parent is painted only from the cell of its first child. Each merged
                    // header is therefore drawn from the cell of its leftmost leaf, starting at
                    // that cell's left edge and reaching across the sibling columns. Exceptions
                    // thrown while drawing ancestors are discarded.
                    if (node.PrevNode == null)
                        if(node.Parent!=null)
                     PaintUnitHeader(node.Parent,e,level-1);
                }
                catch { }
            }
        }
        /// <summary>
        /// start is a leaf's tree Level, and the result is the height from that level down to the
        /// bottom of the header, not counting the totals strip. Uniform example: depth 3,
        /// ColumnHeight 17 and start 1 give 34; heights {20, 5} with start 0 give 54, matching
        /// ColumnDeep.
        /// </summary>
        private int GetLastColumnHeight( int start)
        {
            if (_eachColumnHeigt == null || _eachColumnHeigt.Count == 0)
            {
                return (_columnDeep - start) * _columnHeight;
            }
            else
            {
                int _height = 0;
                // With per-level heights, the listed levels from start onward are summed, and the
                // levels beyond the list take ColumnHeight, as in ColumnDeep.
                for (int i = start; i < _eachColumnHeigt.Count; i++)
                {
                    if (_eachColumnHeigt[i] <= 8)
                        _height += _columnHeight;
                    else
                        _height += _eachColumnHeigt[i];
                }
                // Counting of unlisted levels resumes after the list end or after start, whichever
                // is further. Example: start 3 with two entries and depth 4 gives one
                // ColumnHeight, because the loop adds nothing.
                int listed = Math.Max(start, _eachColumnHeigt.Count);
                if (_columnDeep > listed)
                    _height += (_columnDeep - listed) * _columnHeight;
                return _height;
            }

        }
        /// <summary>
        /// 得到第C列的合并宽度
        /// </summary>
        /// <returns></returns>
        private int GetUnitHeaderWidth(TreeNode node)
        {
            // Leaves are found by their position in the cached leaf list, and that position
            // indexes Columns directly. The leaf order must therefore follow the order of Columns,
            // not their display order. Non-leaf nodes give -1 and are summed from their children.
            int width = 0;
            int i = GetColumnListNodeIndex(node);

            if (node.Nodes == null)
                return Columns[i].Width;
            if (node.Nodes.Count == 0)
            {
                // A hidden column contributes 0, so a parent narrows when one of its columns is
                // hidden. A leaf positioned past the last column falls through to the empty loop
                // and also gives 0.
                if (i < Columns.Count)
                {
                    if (Columns[i].Visible)
                        return Columns[i].Width;
                    else
                        return 0;
                }
            }
            //得到所有子节点的宽度
            for (int j = 0; j <= node.Nodes.Count - 1; j++)
            {
                width += GetUnitHeaderWidth(node.Nodes[j]);
            }
            return width;
        }
        /// <summary>
        /// 得到节点在列表中的列表索引号
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private int GetColumnListNodeIndex(TreeNode node)
        {
            // Linear search with Equals over the cache; returns -1 when the node is not a cached
            // leaf.
            for (int i = 0; i <= _columnList.Count - 1; i++)
            {
                if (((TreeNode)_columnList[i]).Equals(node))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// 得到最低一层的表头节点
        /// </summary>
        /// <param name="alList"></param>
        /// <param name="node"></param>
        private void GetNadirColumnNodes(ArrayList alList, TreeNode node, bool isChecked)
        {
            // Walks the tree without a stack. isChecked false means the node is being entered, and
            // true means its children are finished. A leaf is recorded, then the walk moves to its
            // next sibling or, after the last sibling, back to the parent as finished. A finished
            // node moves on the same way, and the walk ends after the last root. Example: roots
            // A{B, C} and D give B, C, D.
            if (isChecked == false)
            {
                if (node.FirstNode == null)
                {
                    alList.Add(node);
                    if (node.NextNode != null)
                    {
                        GetNadirColumnNodes(alList, node.NextNode, false);
                    }
                    else if (node.Parent != null)
                    {
                        GetNadirColumnNodes(alList, node.Parent, true);
                    }
                    else
                    {

                    }
                }
                else
                {
                    if (node.FirstNode != null)
                    {
                        GetNadirColumnNodes(alList, node.FirstNode, false);
                    }
                    else
                    {

                    }
                }
            }
            else
            {
                if (node == null || node.FirstNode == null)
                {
                    return;
                }
                if (node.NextNode != null)
                {
                    GetNadirColumnNodes(alList, node.NextNode, false);
                }
                else if (node.Parent != null)
                {
                    GetNadirColumnNodes(alList, node.Parent, true);
                }
                else
                {
                }
            }
        }
        /// <summary>
        /// Paints the top-left corner cell: a gradient over the whole cell and a border. With the
        /// totals strip shown, the border covers only the header part and the total label is
        /// centred in the bottom strip. Marking the event handled stops default painting of the
        /// corner.
        /// </summary>
        private void DrawAggColumn(DataGridViewCellPaintingEventArgs e)
        {
            Rectangle rf;
            SolidBrush drawBrush = new SolidBrush(GridColor);
            SolidBrush backgroundBrush = new SolidBrush(e.CellStyle.BackColor);
            Pen drawPen = new Pen(drawBrush);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            // Without the strip, rf is the full cell, so the two lines below retrace the bottom
            // and right edges of the border.
            rf = new Rectangle(e.CellBounds.Left, e.CellBounds.Top, e.CellBounds.Width - 1, e.CellBounds.Height - 1);
            DrawColumnHeader(e.Graphics, e.CellBounds);
            if (!_isShowAggLine)
            {
                e.Graphics.DrawRectangle(drawPen, e.CellBounds.Left, e.CellBounds.Top, e.CellBounds.Width - 1, e.CellBounds.Height - 1);
            }
            else
            {
                e.Graphics.DrawRectangle(drawPen, e.CellBounds.Left, e.CellBounds.Top, e.CellBounds.Width - 1, e.CellBounds.Height - 1 - _columnHeight);
                // The label takes the bottom ColumnHeight pixels, beside the totals of each column.
                rf = new Rectangle(e.CellBounds.Left, e.CellBounds.Bottom - _columnHeight, e.CellBounds.Width - 1, _columnHeight - 1);
            }
            e.Graphics.DrawLine(drawPen, rf.Left, rf.Bottom, rf.Right, rf.Bottom);
            e.Graphics.DrawLine(drawPen, rf.Right, rf.Top, rf.Right, rf.Bottom);
            if(_isShowAggLine)
            e.Graphics.DrawString("合计", this.Font, Brushes.Black, rf.Left + rf.Width / 2 - e.Graphics.MeasureString("合计", this.Font).Width / 2 - 1f, rf.Top + rf.Height / 2 - e.Graphics.MeasureString("合计", this.Font).Height / 2);
            drawBrush.Dispose();
            backgroundBrush.Dispose();
            drawPen.Dispose();
            sf.Dispose();
            e.Handled = true;
        }
        /// <summary>
        /// Paints the bottom ColumnHeight strip of a column header with the sum of the bound column
        /// named by the column's DataPropertyName. The sum is recomputed each time the cell is
        /// painted.
        /// </summary>
        private void DrawAggRow(DataGridViewCellPaintingEventArgs e)
        {
            Rectangle rf = new Rectangle(e.CellBounds.Left, e.CellBounds.Bottom - _columnHeight, e.CellBounds.Width - 1, _columnHeight - 1);
            string agg = Computer(Columns[e.ColumnIndex].DataPropertyName);
            e.Graphics.FillRectangle(_BackgroundColorBrush, rf);
            e.Graphics.DrawLine(_gridLinePen, rf.Left, rf.Bottom, rf.Right, rf.Bottom);
            e.Graphics.DrawLine(_gridLinePen, rf.Right, rf.Top, rf.Right, rf.Bottom);
            // An empty result leaves the strip blank. This happens when there is no table, the
            // column is unknown or the sum fails.
            if (agg != "")
            {
                e.Graphics.DrawString(agg, this.Font, Brushes.Black,rf.Left-1, rf.Top);
            }
        }

        /// <summary>
        /// Plain header: a gradient, the bottom and right grid lines, and HeaderText centred by
        /// measuring the text. With the totals strip shown, the box stops ColumnHeight short of the
        /// bottom so that DrawAggRow can fill the rest.
        /// </summary>
        private void DrawOneColumnCell(DataGridViewCellPaintingEventArgs e)
        {
            Rectangle rf = new Rectangle(e.CellBounds.Left, e.CellBounds.Top, e.CellBounds.Width-1, e.CellBounds.Height-1);

            if (_isShowAggLine)
                rf.Height -= _columnHeight;
            SolidBrush backgroundBrush = new SolidBrush(e.CellStyle.BackColor);
            try
            {
            }
            finally
            {
                if (backgroundBrush != null) backgroundBrush.Dispose();
            }
            DrawColumnHeader(e.Graphics, rf);
            e.Graphics.DrawLine(_gridLinePen, rf.Left, rf.Bottom, rf.Right, rf.Bottom);
            e.Graphics.DrawLine(_gridLinePen, rf.Right, rf.Top, rf.Right, rf.Bottom);
            string headTxt = Columns[e.ColumnIndex].HeaderText;
            e.Graphics.DrawString(headTxt, this.Font, Brushes.Black, rf.Left + rf.Width / 2 - e.Graphics.MeasureString(headTxt, this.Font).Width / 2 - 1f, rf.Top + rf.Height / 2 - e.Graphics.MeasureString(headTxt, this.Font).Height / 2);
        }
        #endregion
        #region//自定义事件定义
        /// <summary>
        /// Only the corner cell and column-header cells (RowIndex -1) are custom painted; row
        /// headers and data cells keep default painting.
        /// </summary>
        private void MutilColumnDGV_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex < 0)
            {
                if (e.ColumnIndex == -1 && e.RowIndex == -1)
                {
                    DrawAggColumn(e);
                }
            }
            else
            {
                if (_columnDeep == 1)
                {//单表头
                    // A single-level header without a tree is drawn here, with the totals line.
                    if (e.RowIndex == -1 && NadirColumnList == null)
                    {
                        DrawOneColumnCell(e);
                        if (_isShowAggLine)
                            DrawAggRow(e);
                        e.Handled = true;
                        return;
                    }
                }

                // Columns with no matching leaf in the tree fall back to the plain header.
                if (e.RowIndex == -1 && NadirColumnList != null)
                {//多表头且为最底层表头
                    if (NadirColumnList.Count > e.ColumnIndex)
                    {
                        PaintUnitHeader((TreeNode)NadirColumnList[e.ColumnIndex], e, _columnDeep);
                    }
                    else
                    {
                        DrawOneColumnCell(e);
                    }
                    if (_isShowAggLine)
                        DrawAggRow(e);
                    e.Handled = true;
                    // Handlers on this class's CellPainting are raised only here, after a
                    // tree-drawn header cell has been painted and marked handled, so they can draw
                    // over it.
                    if (CellPainting != null)
                    {
                        CellPainting(this, e);
                    }
                }
            }
        }
        public new event DataGridViewCellPaintingEventHandler CellPainting;
        #endregion
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            
            base.OnCellPainting(e);
        }

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            // The whole column is invalidated so that the sum in its header's totals strip follows
            // edited values.
            InvalidateColumn(e.ColumnIndex);
            base.OnCellValueChanged(e);
        }
        protected override void Dispose(bool disposing)
        {
            // The row-number brush is released on both the Dispose and finalizer paths; the other
            // brushes, the pen and the hidden TreeView are released only when disposing.
            _lineNumBrush.Dispose();
            if (disposing)
            {
                _BackgroundColorBrush.Dispose();
                _gridBrush.Dispose();
                _gridLinePen.Dispose();
                if (_BackColorBrush != null)
                    _BackColorBrush.Dispose();
                _treeNode.Dispose();
            }
            base.Dispose(disposing);
        }
        protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
        {
            // A merged header is drawn from its leftmost leaf's cell, which may lie left of the
            // resized column, so every header cell from the first column up to this one is
            // repainted.
            for (int i = 0; i <= e.Column.Index; i++)
                InvalidateCell(i, -1);
            base.OnColumnWidthChanged(e);
        }

        protected override void OnScroll(ScrollEventArgs e)
        {
            // Horizontal scrolling repaints every column, since a header that spans several
            // columns is drawn only from its leftmost leaf's cell.
            if (e.ScrollOrientation ==ScrollOrientation.HorizontalScroll)
            {
                for (int i = 0; i < Columns.Count; i++)
                {
                   
                    InvalidateColumn(i);
                }
            }
            base.OnScroll(e);
        }
        protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
        {
            // Numbers are skipped for the new-row placeholder and when IsShowLineNum is off.
            if (!_isShowLineNum||Rows[e.RowIndex].IsNewRow)
            {
                base.OnRowPostPaint(e);
                return;
            }
            Rectangle rectangle = new Rectangle(e.RowBounds.X, e.RowBounds.Y, this.RowHeadersWidth,e.RowBounds.Height);
            // The row header is repainted with the header gradient, then the number is drawn 10
            // and 4 pixels in from the row's corner, counting rows from 1.
            DrawColumnHeader(e.Graphics, rectangle);
            e.PaintCellsContent(rectangle);
            StringFormat sf = new StringFormat();
            sf.Trimming = StringTrimming.EllipsisCharacter;
            e.Graphics.DrawString(Convert.ToString(e.RowIndex + 1,
              CultureInfo.CurrentUICulture),
              e.InheritedRowStyle.Font, _lineNumBrush, e.RowBounds.Location.X+10, e.RowBounds.Location.Y + 4,sf);         
            base.OnRowPostPaint(e);
        }
        #region//内部方法
        /// <summary>
        /// 计算出当前洲的汇总
        /// </summary>
        /// <returns></returns>
        private string Computer(string ColumnName)
        {
            DataTable _DataSource = GetDataSourceTable();
            string ret;
            if (_DataSource == null)
            {
                return "";
            }
          
            else
            {
                if (_DataSource.Columns.Contains(ColumnName))
                {
                    try
                    {
                        string sum = string.Format("sum({0})", ColumnName);
                        // The filter "true" keeps every row. A non-numeric column, or a name the
                        // expression parser rejects, throws, and the catch turns that into an
                        // empty string. A table with no rows gives DBNull, whose text is empty.
                        ret = _DataSource.Compute(sum, "true").ToString();
                        return ret;
                    }
                    catch
                    {
                        return "";
                    }
                }
                return "";
            }
        }
        /// <summary>
        /// 得到当前绑定对象
        /// </summary>
        /// <returns></returns>
        private DataTable GetDataSourceTable()
        {
            // Resolves the table behind a DataTable, a DataView, or a BindingSource over either of
            // them; any other source gives null, which turns off the sums.
            if (DataSource is DataTable)
                return DataSource as DataTable;
            else if(DataSource is DataView)
                return (DataSource as DataView).Table;
            else if(DataSource is BindingSource)
            {
                object inner = (DataSource as BindingSource).DataSource;
                if (inner is DataTable)
                    return inner as DataTable;
                return inner is DataView ? (inner as DataView).Table : null;
            }
            else
                return null;

        }
        #endregion



        /// <summary>
        /// Fills the rectangle with a two-part vertical gradient using colours from
        /// OfficeColorTable: the top 40 percent, then the rest. Example: height 17 gives a 6-pixel
        /// top part and a 12-pixel lower part starting at 6. A height under 3 makes the top part 0,
        /// and nothing is painted.
        /// </summary>
        protected void DrawColumnHeader(Graphics g, Rectangle CellBounds)
        {
            int y, height, width;
            float hg;
            height = CellBounds.Height;
            width = CellBounds.Width;
            y = (int)(height * 0.4);
            hg = height - y - 1;
            OfficeColorTable _colorTable = new OfficeColorTable();
            Rectangle topRect = new Rectangle(CellBounds.X, CellBounds.Y, width, y);
            Rectangle bottomRect = new Rectangle(CellBounds.X, CellBounds.Y + y, width, height - y+1);
            if (topRect.Height == 0 || bottomRect.Height == 0)
            {
                return;
            }
            using (LinearGradientBrush topBrush = new LinearGradientBrush(topRect, _colorTable.ColumnHeaderStartColor,_colorTable.ColumnHeaderMidColor1, LinearGradientMode.Vertical))
            {
                using (LinearGradientBrush bottBrush = new LinearGradientBrush(bottomRect, _colorTable.ColumnHeaderMidColor2, _colorTable.ColumnHeaderEndColor, LinearGradientMode.Vertical))
                {
                    Pen pen = new Pen(_colorTable.GridColor,1f);
                    StringFormat sf = new StringFormat();
                    sf.Alignment = StringAlignment.Center;
                    sf.FormatFlags = StringFormatFlags.DisplayFormatControl;
                    sf.LineAlignment = StringAlignment.Center;
                    g.FillRectangle(topBrush, topRect);
                    g.FillRectangle(bottBrush, bottomRect);
                    pen.Dispose();
                }
            }

        }
        #endregion
    }

    /// <summary>
    /// Adds a designer verb that opens the header settings form for the selected grid and writes
    /// the results back.
    /// </summary>
    class MyDesigner : System.Windows.Forms.Design.ControlDesigner
    {
        DesignerVerbCollection m_Verbs;

        public override DesignerVerbCollection Verbs
        {
            get
            {
                if (m_Verbs == null)
                {
                    m_Verbs = new DesignerVerbCollection();
                    m_Verbs.Add(new DesignerVerb("编辑标题列", new EventHandler(OnEdit)));
                }
                return m_Verbs;
            }
        }

        public MyDesigner() {}

        private void OnEdit(object sender, EventArgs args)
        {
            MutilColumnDGV dgv= base.Control as MutilColumnDGV;
            MutilColumnSetForm _Frm = new MutilColumnSetForm();           
            _Frm.DataGridView = dgv;
            // Both assignments pass the grid's own node collection; GetDefaulSetting first seeds
            // it with one node per column if the tree is empty.
            _Frm.ColumnTreeNodes = dgv.ColumnTree;
            TreeNodeCollection treeNode = dgv.GetDefaulSetting();
            _Frm.EachColumnHeigt = dgv.EachColumnHeigt;
            _Frm.ColumnTreeNodes = treeNode;
            if (_Frm.ShowDialog() != DialogResult.OK)
                return;
            // ColumnTree clones the returned nodes and clears the leaf cache, and EachColumnHeigt
            // then recomputes the header height.
            dgv.ColumnTree = _Frm.ColumnTreeNodes;
            dgv.EachColumnHeigt = _Frm.EachColumnHeigt;
        }

    }

    /// <summary>
    /// Modal property editor for ColumnTree, built on the same settings form as the designer verb.
    /// </summary>
    public class MutilColumnEditor : UITypeEditor
    {

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            MutilColumnSetForm _Frm = new MutilColumnSetForm();
            // The property value is the grid's own node collection, the same one GetDefaulSetting
            // returns after seeding it when empty.
            _Frm.ColumnTreeNodes = (TreeNodeCollection)value; 
            MutilColumnDGV dgv = context.Instance as MutilColumnDGV;
            TreeNodeCollection treeNode = dgv.GetDefaulSetting();
            _Frm.DataGridView = dgv;
            _Frm.ColumnTreeNodes = treeNode;
            if (_Frm.ShowDialog() != DialogResult.OK)
                return value;
            else
            {
                value = _Frm.ColumnTreeNodes;
                // base.EditValue hands the value back unchanged, so the form's collection becomes
                // the edited value; cancelling returns the original.
                return base.EditValue(context, provider, value);
            }
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override bool IsDropDownResizable
        {
            get { return true; }
        }
    }
}
