/*
 * Adds a fill-handle drag to a DataGridView: a small black box sits at the bottom-right corner of
 * the current cell, and dragging it up or down the column copies the current row's selected cell
 * values into the rows passed over. CellDropCopy hooks grid events in Init and unhooks them in
 * Dispose. It moves or hides the handle whenever layout or the current cell changes, and widens
 * the selection while the handle is dragged. Once the mouse is released on the handle, it copies
 * on the next grid mouse move over a cell. ColRelation entries limit which columns may be copied
 * and name extra columns whose values follow along. RelationColEditor lets a designer pick those
 * extra columns from a checked drop-down, and CellDropCopyConverter shapes how the object shows in
 * a property grid.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;

namespace DataGridViewHelper
{
    /// <summary>
    /// 行选定单元格拖拽复制类，该类事实上是一个绑定到DataGridView的控件
    /// </summary>
    [Serializable()]
    public class CellDropCopy
    {
        /// <summary>
        /// Column filter: when non-empty, only columns matching an entry by Name or
        /// DataPropertyName, ignoring case, show the handle and receive copies; null or empty lets
        /// every column qualify. It is serialized, unlike the grid and handle fields below.
        /// </summary>
        private List<ColRelation> _lsColRelation;

        /// <summary>
        /// When true, Init attaches nothing, so the object can exist in a designer without hooking
        /// a grid.
        /// </summary>
        [NonSerialized()]
        private bool _designMode = false;
        [NonSerialized()]
        private DataGridView _dataGridView = null;
        /// <summary>
        /// The drag handle: a 6x6 black box added as a child of the grid and moved onto the current
        /// cell's lower-right corner.
        /// </summary>
        [NonSerialized()]
        private PictureBox _pictureBox = null;
        /// <summary>
        /// Holds the column in X and the row in Y of the cell the handle was last placed on.
        /// </summary>
        [NonSerialized()]
        private Point _curCellPos = new Point(0, 0);
        /// <summary>
        /// When false, the handle stays hidden and grid mouse moves never copy.
        /// </summary>
        private bool _allowDropCopy = true;
        #region 构造函数

        /// <summary>
        /// Leaves the grid unset; nothing is hooked until the DataGridView property is set, which
        /// calls Init.
        /// </summary>
        public CellDropCopy()
        {
            _pictureBox = new PictureBox();
        }
        public CellDropCopy(bool designMode)
        {
            _pictureBox = new PictureBox();
            _designMode = designMode;
        }
        /// <summary>
        /// Stores the grid without hooking its events; Init must still be called before the handle
        /// appears.
        /// </summary>
        public CellDropCopy(DataGridView dgv)
        {
            _pictureBox = new PictureBox();
            _dataGridView = dgv;
        }
        #endregion

        #region 属性

        public bool AllowDropCopy
        {
            get
            {
                return _allowDropCopy;
            }
            set
            {
                _allowDropCopy = value;
            }
        }

        [Browsable(false)]
        [Description("需要进行单元格拖拽复制时请设置相对应的DataGridView控件")]
        [Category("控件")]
        [DisplayName("绑定的DataGridView控件")]
        public DataGridView DataGridView
        {

            get
            {
                return _dataGridView;
            }
            // Unhooks the previous grid before switching, then hooks the new one through Init;
            // setting null only unhooks, because Init returns at once without a grid.
            set
            {
                if (_dataGridView != null)
                {
                    Dispose();
                }
                _dataGridView = value;
                Init();

            }
        }
        /// <summary>
        /// On a read with a grid attached and a null or empty list, builds one entry per grid
        /// column from its Name, DataPropertyName and HeaderText, which makes every column
        /// eligible. Every read also points each entry's CellDropCopyInst back to this object. That
        /// field is not serialized, and RelationColEditor needs it to reach the grid.
        /// </summary>
        public List<ColRelation> ColRelation
        {
            get
            {
                if (_dataGridView != null && (_lsColRelation == null || _lsColRelation.Count == 0))
                {
                    _lsColRelation = new List<ColRelation>();
                    
                    foreach (DataGridViewColumn dgvc in _dataGridView.Columns)
                    {
                        ColRelation cr = new ColRelation();
                        cr.ColName = dgvc.Name;
                        cr.ColDataName = dgvc.DataPropertyName;
                        cr.ColTitle = dgvc.HeaderText;
                        cr.CellDropCopyInst = this;
                        _lsColRelation.Add(cr);
                    }
                }
                if (_lsColRelation != null)
                {
                    foreach (ColRelation cr in _lsColRelation)
                    {
                        cr.CellDropCopyInst = this;
                    }
                }
                else
                { }
                return _lsColRelation;
            }
            set
            {
                _lsColRelation = value;
            }
        }
        #endregion
        #region 方法

        /// <summary>
        /// Each call adds the handlers again, so a rebind needs Dispose first, as the DataGridView
        /// setter does.
        /// </summary>
        public void Init()
        {
            if (_designMode) return;
            if (_dataGridView == null) return;
            _dataGridView.MouseMove += new MouseEventHandler(_dataGridView_MouseMove);
            _dataGridView.Scroll += new ScrollEventHandler(_dataGridView_Scroll);
            _dataGridView.CurrentCellChanged += new EventHandler(_dataGridView_CurrentCellChanged);
            _dataGridView.ColumnWidthChanged += new DataGridViewColumnEventHandler(_dataGridView_ColumnWidthChanged);
            _dataGridView.RowHeightChanged += new DataGridViewRowEventHandler(_dataGridView_RowHeightChanged);
            _dataGridView.RowHeadersWidthChanged += new EventHandler(_dataGridView_RowHeadersWidthChanged);
            // The handle field is NonSerialized, so after deserialization it is null and is
            // recreated here.
            if (_pictureBox == null) _pictureBox = new PictureBox();
            _pictureBox.Size = new Size(6, 6);
            _pictureBox.BackColor = Color.Black;
            _pictureBox.Cursor = Cursors.Cross;
            _pictureBox.Visible = false;
            // As a child of the grid, the handle's Left and Top are grid-client coordinates, the
            // same space GetCellDisplayRectangle returns.
            _dataGridView.Controls.Add(_pictureBox);
            ResetPictrueLocation();

            _pictureBox.MouseMove += new MouseEventHandler(_pictureBox_MouseMove);
            _pictureBox.MouseUp += new MouseEventHandler(_pictureBox_MouseUp);
        }
        /// <summary>
        /// Detaches what Init attached and hides the handle. Removing a newly created delegate
        /// works because delegates to the same method and target compare equal. The handle stays in
        /// the grid's Controls.
        /// </summary>
        public void Dispose()
        {
            if (_dataGridView == null) return;
            _dataGridView.MouseMove -= new MouseEventHandler(_dataGridView_MouseMove);
            _dataGridView.Scroll -= new ScrollEventHandler(_dataGridView_Scroll);
            _dataGridView.CurrentCellChanged -= new EventHandler(_dataGridView_CurrentCellChanged);
            _dataGridView.ColumnWidthChanged -= new DataGridViewColumnEventHandler(_dataGridView_ColumnWidthChanged);
            _dataGridView.RowHeightChanged -= new DataGridViewRowEventHandler(_dataGridView_RowHeightChanged);
            _dataGridView.RowHeadersWidthChanged -= new EventHandler(_dataGridView_RowHeadersWidthChanged);
            if (_pictureBox == null) return;
            _pictureBox.MouseMove -= new MouseEventHandler(_pictureBox_MouseMove);
            _pictureBox.MouseUp -= new MouseEventHandler(_pictureBox_MouseUp);
            _pictureBox.Visible = false;
        }
        #endregion
        #region 事件定义

        #region DataGridView事件
        /// <summary>
        /// Row header width, row height and column width changes shift cell rectangles, so the
        /// handle's position is recomputed.
        /// </summary>
        void _dataGridView_RowHeadersWidthChanged(object sender, EventArgs e)
        {
            ResetPictrueLocation();
        }

        void _dataGridView_RowHeightChanged(object sender, DataGridViewRowEventArgs e)
        {
            ResetPictrueLocation();
        }

        void _dataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            ResetPictrueLocation();
        }
        /// <summary>
        /// Set when the mouse button is released on the handle; the next grid MouseMove over a cell
        /// consumes it and clears it, on success or on an exception.
        /// </summary>
        bool isCopy = false;
        void _pictureBox_MouseUp(object sender, MouseEventArgs e)
        {
            isCopy = true;
        }
        /// <summary>
        /// 移动改变选中的单元格范围
        /// </summary>
        void _pictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            // Widens or trims the selection while the pointer moves over the handle, mirroring the
            // rows the copy will later fill.
            DataGridView dgv = _dataGridView;
            try
            {
                int oldSelectCount = dgv.GetCellCount(DataGridViewElementStates.Selected);
                // The cells selected at the start; the collection itself changes while cells are
                // selected and deselected below.
                DataGridViewCell[] oldSelected = new DataGridViewCell[oldSelectCount];
                dgv.SelectedCells.CopyTo(oldSelected, 0);
                // The mouse position arrives in the handle's own coordinates; passing it through
                // screen coordinates converts it to the grid's client area for HitTest.
                int screeX = dgv.PointToClient(_pictureBox.PointToScreen(new Point(e.X, e.Y))).X;
                int screeY = dgv.PointToClient(_pictureBox.PointToScreen(new Point(e.X, e.Y))).Y;
                DataGridView.HitTestInfo hti = dgv.HitTest(screeX, screeY);
                // Moves over headers or empty grid space change nothing.
                if (hti.Type != DataGridViewHitTestType.Cell) return;

                int curRow = dgv.CurrentCell.RowIndex;
                int curCol = dgv.CurrentCell.ColumnIndex;
                int targetRow = hti.RowIndex;
                int targetCol = hti.ColumnIndex;
                // When the pointer is within one row height of the grid's bottom edge, the grid
                // scrolls down one row so the drag can reach rows below the view. Example: grid
                // height 300 and row height 22 scroll once Y reaches 278.
                if (screeY >= dgv.Height - dgv.GetRowDisplayRectangle(targetRow, true).Height)
                {
                    dgv.FirstDisplayedScrollingRowIndex += 1;
                }
                // Only a move to another row in the current column extends the selection; any
                // other position falls to the else branch, which trims it back.
                if (curRow != targetRow
                    && curCol == targetCol)
                {
                    if (curRow < targetRow)
                    {
                        // For each column selected in the current row, selects that column from
                        // the row after the current one through the target row, skipping the
                        // new-row placeholder. Example: current row 2, target row 5, columns 1 and
                        // 3 selected selects rows 3 to 5 in both.
                        for (int i = 0; i < dgv.Columns.Count; i++)
                        {
                            if (!dgv.CurrentRow.Cells[i].Selected)
                                continue;
                            for (int j = curRow + 1; j <= targetRow; j++)
                            {
                                if (dgv.Rows[j].IsNewRow)
                                    continue;
                                dgv.Rows[j].Cells[i].Selected = true;
                            }
                            // Cells selected earlier that lie below the target are deselected, so
                            // dragging back up shrinks the selection; the current cell itself is
                            // always kept.
                            if (oldSelectCount > 0)
                            {
                                for (int j = 0; j < oldSelectCount; j++)
                                {
                                    if (oldSelected[j].RowIndex == dgv.CurrentCell.RowIndex
                                        && oldSelected[j].ColumnIndex == dgv.CurrentCell.ColumnIndex)
                                        continue;
                                    if (oldSelected[j].RowIndex > targetRow)
                                        oldSelected[j].Selected = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Upward drag: selects from the target row to the row just above the
                        // current one, and deselects earlier cells above the target.
                        for (int i = 0; i < dgv.Columns.Count; i++)
                        {
                            if (!dgv.CurrentRow.Cells[i].Selected)
                                continue;
                            for (int j = targetRow; j <= curRow - 1; j++)
                            {
                                if (dgv.Rows[j].IsNewRow)
                                    continue;
                                dgv.Rows[j].Cells[i].Selected = true;
                            }
                            if (oldSelectCount > 0)
                            {
                                for (int j = 0; j < oldSelectCount; j++)
                                {
                                    if (oldSelected[j].RowIndex == dgv.CurrentCell.RowIndex
                                        && oldSelected[j].ColumnIndex == dgv.CurrentCell.ColumnIndex)
                                        continue;
                                    if (oldSelected[j].RowIndex < targetRow)
                                        oldSelected[j].Selected = false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Pointer is on the current row or in another column: deselects every earlier
                    // selected cell except the current cell and cells in the target row.
                    if (oldSelectCount > 0)
                    {
                        for (int i = 0; i < oldSelectCount; i++)
                        {
                            if (oldSelected[i].RowIndex == dgv.CurrentCell.RowIndex
                                && oldSelected[i].ColumnIndex == dgv.CurrentCell.ColumnIndex)
                                continue;
                            if (oldSelected[i].RowIndex == targetRow)
                                continue;
                            oldSelected[i].Selected = false;

                        }
                    }
                }
            }
            catch
            { }
        }
        /// <summary>
        /// 滚动条滚动时隐藏拖拽按钮，否则会造成与原来不在同一位置
        /// </summary>
        void _dataGridView_Scroll(object sender, ScrollEventArgs e)
        {
            // A scroll moves cells under the handle, so it is hidden until the next reposition.
            _pictureBox.Visible = false;
        }
        /// <summary>
        /// 单元格改变时重置拖拽按钮的位置
        /// </summary>
        void _dataGridView_CurrentCellChanged(object sender, EventArgs e)
        {
            ResetPictrueLocation();
        }
        /// <summary>
        /// 重置拖拽按钮位置
        /// </summary>
        private void ResetPictrueLocation()
        {
            // True while the copy moves CurrentCell from target to target; returning here keeps
            // the handle from jumping with each one.
            if (_isSetValueing)
            {
                return;
            }
            // The handle shows only when all selected cells lie in one row.
            if (!IsCanShowDragFalg())
            {
                _pictureBox.Visible = false;
                return;
            }
            _pictureBox.Visible = false;
            DataGridView dgv = _dataGridView;
            if (!_allowDropCopy) return;
            if (dgv.CurrentCell == null) return;
            string colname = _dataGridView.Columns[dgv.CurrentCell.ColumnIndex].Name;
            string dataName = _dataGridView.Columns[dgv.CurrentCell.ColumnIndex].DataPropertyName;
            // With a non-empty relation list, the current column must match an entry by name or
            // bound field, ignoring case, or the handle stays hidden.
            if (_lsColRelation != null && _lsColRelation.Count > 0)
            {
                bool b= _lsColRelation.Exists(c => { return string.Compare(c.ColName, colname, true) == 0 || string.Compare(c.ColDataName, dataName, true) == 0; });
                if (!b) return;
            }
            // A read-only grid or column and the new-row placeholder get no handle.
            if (dgv.ReadOnly || dgv.Columns[dgv.CurrentCell.ColumnIndex].ReadOnly) return;
            if (dgv.CurrentRow.IsNewRow) return;
            try
            {
                // Places the handle flush with the cell's visible lower-right corner. Example: a
                // rectangle at left 100, width 80, top 40, height 22 puts the 6x6 handle at (174,
                // 56). If this lookup throws, the handle stays hidden.
                Rectangle rt = dgv.GetCellDisplayRectangle(dgv.CurrentCell.ColumnIndex, dgv.CurrentCell.RowIndex, false);
                _pictureBox.Left = rt.Left + rt.Width - _pictureBox.Width;
                _pictureBox.Top = rt.Top + rt.Height - _pictureBox.Height;
                _pictureBox.Visible = true;
                _curCellPos.X = dgv.CurrentCell.ColumnIndex;
                _curCellPos.Y = dgv.CurrentCell.RowIndex;
            }
            catch
            { }
        }
        /// <summary>
        /// 应用相应的单元格值
        /// </summary>
        void _dataGridView_MouseMove(object sender, MouseEventArgs e)
        {
            // Performs the copy. Moves over non-cell areas leave a pending copy in place; a move
            // over any cell consumes it, copying only when the pointer is on another row in the
            // current column.
            if (!_allowDropCopy) return;
            DataGridView dgv = _dataGridView;
            try
            {
                if (!isCopy) return;
                DataGridView.HitTestInfo hti = dgv.HitTest(e.X, e.Y);
                if (hti.Type != DataGridViewHitTestType.Cell) return;
                int curRow = dgv.CurrentCell.RowIndex;
                int curCol = dgv.CurrentCell.ColumnIndex;
                int targetRow = hti.RowIndex;
                int targetCol = hti.ColumnIndex;
                Debug.Print(string.Format("列{0}行{1}", targetCol, targetRow));
                if (curRow != targetRow
                    && curCol == targetCol)
                {
                    // Moves the handle onto the target cell but keeps it hidden; the CurrentCell
                    // reset at the end puts it back in place.
                    Rectangle rt = dgv.GetCellDisplayRectangle(hti.ColumnIndex, hti.RowIndex, false);
                    _pictureBox.Left = rt.Left + rt.Width - _pictureBox.Width;
                    _pictureBox.Top = rt.Top + rt.Height - _pictureBox.Height;
                    _pictureBox.Visible = false;
                    // Commits any open edit so the current row's values read below are final.
                    dgv.EndEdit();
                    // The columns selected in the current row are the columns copied.
                    List<int> lsColSelected = new List<int>();
                    for (int i = 0; i < dgv.Columns.Count; i++)
                    {
                        if (!dgv.CurrentRow.Cells[i].Selected)
                            continue;
                        lsColSelected.Add(i);
                    }

                    for (int i = 0; i < dgv.Columns.Count; i++)
                    {
                        
                        if (!lsColSelected.Contains(i))
                            continue;
                        string colname = _dataGridView.Columns[i].Name;
                        string dataName = _dataGridView.Columns[i].DataPropertyName;
                        // Same column filter as ResetPictrueLocation: unmatched columns are
                        // skipped.
                        if (_lsColRelation != null && _lsColRelation.Count > 0)
                        {
                            bool b = _lsColRelation.Exists(c => { return string.Compare(c.ColName, colname, true) == 0 || string.Compare(c.ColDataName, dataName, true) == 0; });
                            if (!b) continue;
                        }
                        if (curRow < targetRow)
                        {


                            // The downward copy covers the rows after the current one through the
                            // target. Example: current row 2, target 5 writes rows 3, 4 and 5.
                            for (int j = curRow + 1; j <= targetRow; j++)
                            {
                                if (dgv.Rows[j].IsNewRow)
                                    continue;
                                if (dgv.Rows[j].Cells[i].ReadOnly)
                                    continue;
                                // This compares boxed object references, so equal values held in
                                // separate boxes are still rewritten.
                                if (dgv.Rows[j].Cells[i].Value != dgv.Rows[curRow].Cells[i].Value)
                                {
                                    // Visible cells are made current, written and committed with
                                    // CommitEdit, while _isSetValueing keeps the handle still. A
                                    // DBNull source is written as null.
                                    if (dgv.Rows[j].Cells[i].Visible)
                                    {
                                        _isSetValueing = true;
                                        dgv.CurrentCell = dgv.Rows[j].Cells[i];
                                        if (dgv.Rows[curRow].Cells[i].Value == DBNull.Value)
                                            dgv.Rows[j].Cells[i].Value = null;
                                        else
                                            dgv.Rows[j].Cells[i].Value = dgv.Rows[curRow].Cells[i].Value;
                                        dgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
                                        _isSetValueing = false;

                                    }
                                    else
                                    {
                                        // A cell in a hidden column cannot become the current
                                        // cell, so the value is assigned directly, DBNull
                                        // included.
                                        dgv.Rows[j].Cells[i].Value = dgv.Rows[curRow].Cells[i].Value;
                                    }

                                }
                                // Runs for every visited row, even when the value already matched,
                                // so related columns are copied too.
                                CopyRelationValue(curRow, j, i);
                            }
                        }
                        else
                        {
                            // The upward copy covers the target row through the row before the
                            // current one. It needs no new-row check: that row is always last, and
                            // these rows lie above the current one.
                            for (int j = targetRow; j <= curRow - 1; j++)
                            {
                                if (dgv.Rows[j].Cells[i].ReadOnly)
                                    continue;
                                if (dgv.Rows[j].Cells[i].Value != dgv.Rows[curRow].Cells[i].Value)
                                {
                                    if (dgv.Rows[j].Cells[i].Visible)
                                    {
                                        _isSetValueing = true;
                                        dgv.CurrentCell = dgv.Rows[j].Cells[i];
                                        if (dgv.Rows[curRow].Cells[i].Value == DBNull.Value)
                                            dgv.Rows[j].Cells[i].Value = null;
                                        else
                                            dgv.Rows[j].Cells[i].Value = dgv.Rows[curRow].Cells[i].Value;
                                        dgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
                                        _isSetValueing = false;
                                    }
                                    else
                                    {
                                        dgv.Rows[j].Cells[i].Value = dgv.Rows[curRow].Cells[i].Value;
                                    }

                                }
                                CopyRelationValue(curRow, j, i);
                            }
                        }
                    }
                }
                // Clears the pending copy, then sets CurrentCell to null and back, with DoEvents
                // between. This raises CurrentCellChanged, which places the handle. After visible
                // writes, defaultCell is the last cell written, so the handle ends there.
                isCopy = false;
                DataGridViewCell defaultCell = dgv.CurrentCell;
                dgv.CurrentCell = null;
                System.Windows.Forms.Application.DoEvents();
                dgv.CurrentCell = defaultCell;
                //刷新表格
                Color color = _dataGridView.RowHeadersDefaultCellStyle.BackColor;
                // The two assignments leave the color as it was, but each style change makes the
                // grid repaint.
                _dataGridView.RowHeadersDefaultCellStyle.BackColor = Color.Blue;
                _dataGridView.RowHeadersDefaultCellStyle.BackColor = color;

            }
            catch
            {
                // On any exception, both flags are cleared, so the handle can move again and a
                // later release starts a fresh copy.
                _isSetValueing = false;
                isCopy = false;
            }
        }
        /// <summary>
        /// 拷贝关系列的值
        /// </summary>
        /// <param name="rowSrc"></param>
        /// <param name="rowTaget"></param>
        /// <param name="CurCol"></param>
        private void CopyRelationValue(int rowSrc, int rowTaget, int CurCol)
        {
            // Uses the first relation entry whose non-empty bound field matches column CurCol's,
            // ignoring case. It copies each related column's value from rowSrc to rowTaget, so
            // unbound columns never carry related copies.
            if (_lsColRelation==null)
            {
                return;
            }
            string colname = _dataGridView.Columns[CurCol].Name;
            string dataName = _dataGridView.Columns[CurCol].DataPropertyName;
            foreach (ColRelation item in _lsColRelation)
            {
                if (!string.IsNullOrEmpty(item.ColDataName) && item.ColDataName.ToLower() == dataName.ToLower())
                {
                    if (item.OtherRelationCol==null)
                    {
                        // An entry without related columns ends the search; later entries for the
                        // same field are never read.
                        break;
                    }
                    foreach (var other in item.OtherRelationCol)
                    {
                        // Related columns are found by name first, then by bound field; any that
                        // match no grid column are skipped.
                        int col = GetColIndexFormCr(other);
                        if (col == -1)
                        {
                            continue;
                        }
                        // Same visible and hidden split as the main copy: only visible cells can
                        // be made current before committing.
                        if(_dataGridView.Columns[col].Visible)
                        {
                            _isSetValueing = true;
                            _dataGridView.CurrentCell = _dataGridView.Rows[rowTaget].Cells[col];

                            _dataGridView.Rows[rowTaget].Cells[col].Value = _dataGridView.Rows[rowSrc].Cells[col].Value;
                            _dataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                            _isSetValueing = false;
                        }
                        else
                            _dataGridView.Rows[rowTaget].Cells[col].Value = _dataGridView.Rows[rowSrc].Cells[col].Value;
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Returns the index of the column with the entry's ColName, or else the first column whose
        /// DataPropertyName matches ColDataName ignoring case, or else -1.
        /// </summary>
        private int GetColIndexFormCr(ColRelation cr)
        {
            if (_dataGridView.Columns.Contains(cr.ColName))
            {
                return _dataGridView.Columns[cr.ColName].Index;
            }
            else
            {
                foreach (DataGridViewColumn item in _dataGridView.Columns)
                {
                    if (string.Compare(item.DataPropertyName, cr.ColDataName, true) == 0)
                        return item.Index;
                }
                return -1;
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// True only while values are set through CurrentCell; ResetPictrueLocation checks it to
        /// leave the handle alone.
        /// </summary>
        private bool _isSetValueing = false;
        #region 函数
        /// <summary>
        /// 判断是否可用显示拖拽按钮
        /// </summary>
        /// <returns></returns>
        private bool IsCanShowDragFalg()
        {
            // Returns true when no cells or only cells of one row are selected. Example: cells in
            // rows 3 and 3 pass; cells in rows 3 and 4 fail.
            int row = -1;
            foreach (DataGridViewCell item in _dataGridView.SelectedCells)
            {
                if (row == -1) row = item.RowIndex;
                else if (item.RowIndex != row) return false;
            }
            return true;
        }
        #endregion
    }
    /// <summary>
    /// Makes CellDropCopy expandable in a property grid and lists its properties sorted by name.
    /// Its string form is a fixed text instead of the type name.
    /// </summary>
    public class CellDropCopyConverter : System.ComponentModel.ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is CellDropCopy)
            {
                return "";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        public override System.ComponentModel.PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(typeof(CellDropCopy), attributes);
            string[] order = { "" };
            return pdc.Sort();
        }
    }
    /// <summary>
    /// One grid column, identified by Name and bound field, plus the columns whose values are
    /// copied along with it.
    /// </summary>
    [Serializable]
    public class ColRelation
    {
        private string _colName;
        /// <summary>
        /// 列名
        /// </summary>
       [DisplayName("列名")]
        public string ColName
        {
            get { return _colName; }
            set { _colName = value; }
        }
        private string _colDataName;
        /// <summary>
        /// 列绑定的字段名
        /// </summary>
        [DisplayName("列数据绑定")]
        public string ColDataName
        {
            get { return _colDataName; }
            set { _colDataName = value; }
        }
        private List<ColRelation> _otherRelationCol;
        /// <summary>
        /// 关键列 当单元格值默认原值拷贝之外 需要把关联单元格的值也拷贝过去
        /// </summary>
        [Editor(typeof(RelationColEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayName("关系列")]
        public List<ColRelation> OtherRelationCol
        {
            get { return _otherRelationCol; }
            set { _otherRelationCol = value; }
        }
        private string _colTitle;
        /// <summary>
        /// 从DataGridView控件中读取的列
        /// </summary>
        [DisplayName("列标题")]
        public string ColTitle
        {
            get { return _colTitle; }
            set { _colTitle = value; }
        }
        /// <summary>
        /// 显示控标题与列名
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Shows the header text with the column name in brackets, for example
            // "Price(colPrice)".
            return string.Format("{0}({1})",_colTitle,_colName);
        }
        /// <summary>
        /// 绑定的CellDropCopyd对象
        /// </summary>
        [NonSerialized()]
        internal CellDropCopy CellDropCopyInst;
    }

    /// <summary>
    /// Drop-down editor for OtherRelationCol: lists every other grid column as a new ColRelation in
    /// a checked list and pre-checks those already related. It returns the checked items as a new
    /// list.
    /// </summary>
    public class RelationColEditor : System.Drawing.Design.UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            CheckedListBox clb = new CheckedListBox();
            clb.CheckOnClick = true;
            List<ColRelation> temp = new List<ColRelation>();
            ColRelation crInst = context.Instance as ColRelation;
            // Without a back reference to the owning CellDropCopy and its grid there is no column
            // list, so the value is returned unchanged.
            if (crInst == null || crInst.CellDropCopyInst == null)
                return value;
            clb.DisplayMember = "ColTitle";
            DataGridView DataGridView = crInst.CellDropCopyInst.DataGridView;
            if (DataGridView == null) return value;
            List<ColRelation> lsColRelation = new List<ColRelation>();

            foreach (DataGridViewColumn dgvc in DataGridView.Columns)
            {
                ColRelation cr = new ColRelation();
                cr.ColName = dgvc.Name;
                cr.ColDataName = dgvc.DataPropertyName;
                cr.ColTitle = dgvc.HeaderText;
                cr.CellDropCopyInst = crInst.CellDropCopyInst;
                lsColRelation.Add(cr);
            }

            {//添加数据说明
                int i = 0;
                foreach (ColRelation ite in lsColRelation)
                {
                    // Items are newly built, so the column being edited is recognised by its name.
                    if (ite.ColName == crInst.ColName)
                        continue;
                    i = clb.Items.Add(ite);
                    if (crInst.OtherRelationCol == null)
                        continue;
                    foreach (ColRelation item1 in crInst.OtherRelationCol)
                    {
                        // Previous picks are re-checked by bound field, ignoring case; a null
                        // ColDataName on either side throws. Unbound columns all have an empty
                        // bound field, so they are matched by name.
                        if (ite.ColDataName == "" ? ite.ColName == item1.ColName : ite.ColDataName.ToLower() == item1.ColDataName.ToLower())
                        {
                            clb.SetItemChecked(i, true);
                        }
                    }
                }
            }
            // DropDownControl returns only after the drop-down closes, so the checked items are
            // read afterwards.
            System.Windows.Forms.Design.IWindowsFormsEditorService edSvc = (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
            edSvc.DropDownControl(clb);
            temp = new List<ColRelation>();
            foreach (object item in clb.CheckedItems)
            {
                if (item is ColRelation)
                {
                    temp.Add(item as ColRelation);
                }
            }
            // The result is always a new list, so closing with nothing checked gives an empty list
            // rather than null.
            value = temp;
            return base.EditValue(context, provider, value);
        }

        /// <summary>
        /// Opens the editor as a drop-down under the property, resizable by the user.
        /// </summary>
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
        }
        public override bool IsDropDownResizable
        {
            get
            {
                return true;
            }
        }

    }
}
