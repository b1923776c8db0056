using System;
using System.Windows.Forms;

namespace DataGridViewHelper
{
    /// <summary>
    /// Lets the user show or hide columns: a right click on the grid's top-left corner cell pops up
    /// a checked list of the selectable columns, checked while visible.
    /// </summary>
    public class DataGridViewColumnSelector
    {
        private DataGridView _dataGridView = null;
        private string[] _canSelectColumns = null;
        private CheckedListBox _checkedList = new CheckedListBox();
        private ToolStripDropDown _popup = new ToolStripDropDown();

        public DataGridViewColumnSelector()
        {
            _checkedList.CheckOnClick = true;
            _checkedList.BorderStyle = BorderStyle.None;
            _checkedList.ItemCheck += new ItemCheckEventHandler(_checkedList_ItemCheck);
            _popup.Padding = Padding.Empty;
            _popup.Items.Add(new ToolStripControlHost(_checkedList));
        }

        /// <summary>
        /// 关联的表格
        /// </summary>
        public DataGridView DataGridView
        {
            get { return _dataGridView; }
            set
            {
                if (_dataGridView != null)
                    _dataGridView.MouseUp -= new MouseEventHandler(_dataGridView_MouseUp);
                _dataGridView = value;
                if (_dataGridView != null)
                    _dataGridView.MouseUp += new MouseEventHandler(_dataGridView_MouseUp);
            }
        }

        /// <summary>
        /// 可选择显示或隐藏的列（DataPropertyName），null 表示全部列
        /// </summary>
        public string[] CanSelectColumns
        {
            get { return _canSelectColumns; }
            set { _canSelectColumns = value; }
        }

        private void _dataGridView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || _dataGridView.HitTest(e.X, e.Y).Type != DataGridViewHitTestType.TopLeftHeader)
                return;
            _checkedList.Items.Clear();
            foreach (DataGridViewColumn col in _dataGridView.Columns)
            {
                if (_canSelectColumns != null && Array.IndexOf(_canSelectColumns, col.DataPropertyName) < 0)
                    continue;
                _checkedList.Items.Add(new ColumnItem(col), col.Visible);
            }
            _checkedList.Height = Math.Min(_checkedList.Items.Count, 15) * (_checkedList.ItemHeight + 6) + 4;
            _popup.Show(_dataGridView, e.Location);
        }

        /// <summary>
        /// Checking or unchecking an item shows or hides its column at once.
        /// </summary>
        private void _checkedList_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            (_checkedList.Items[e.Index] as ColumnItem).Column.Visible = (e.NewValue == CheckState.Checked);
        }

        /// <summary>
        /// One entry of the list, shown by the column's header text.
        /// </summary>
        private class ColumnItem
        {
            public readonly DataGridViewColumn Column;

            public ColumnItem(DataGridViewColumn column)
            {
                Column = column;
            }

            public override string ToString()
            {
                return Column.HeaderText;
            }
        }
    }
}
