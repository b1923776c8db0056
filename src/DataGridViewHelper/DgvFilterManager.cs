using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace DataGridViewHelper
{
    /// <summary>
    /// Column filters for a grid bound to a DataTable, a DataView or a BindingSource over one. Each
    /// column's filter keeps the values the user checked in its popup; all active filters are
    /// combined with AND into the RowFilter of the bound view.
    /// </summary>
    public class DgvFilterManager
    {
        private DataGridView _dataGridView;
        private Dictionary<DataGridViewColumn, DgvColumnFilter> _filters = new Dictionary<DataGridViewColumn, DgvColumnFilter>();
        private CheckedListBox _checkedList = null;
        private Button _btnOk = null;

        /// <summary>
        /// 第一次为某列创建过滤器时发生
        /// </summary>
        public event ColumnFilterEventHandler ColumnFilterAdding;

        public DgvFilterManager(DataGridView dgv)
        {
            _dataGridView = dgv;
        }

        /// <summary>
        /// 某列的过滤器，该列没有过滤器时为 null
        /// </summary>
        public DgvColumnFilter this[int columnIndex]
        {
            get
            {
                DgvColumnFilter filter;
                if (columnIndex < 0 || columnIndex >= _dataGridView.Columns.Count) return null;
                _filters.TryGetValue(_dataGridView.Columns[columnIndex], out filter);
                return filter;
            }
        }

        /// <summary>
        /// Opens a popup under the column's header listing its distinct texts, checked while the
        /// filter keeps any of their values. OK keeps every value of the checked texts; Cancel
        /// changes nothing.
        /// </summary>
        public void ShowPopup(int colIndex)
        {
            DataGridViewColumn col = _dataGridView.Columns[colIndex];
            DataTable dt = GetView() == null ? null : GetView().Table;
            if (dt == null || string.IsNullOrEmpty(col.DataPropertyName) || !dt.Columns.Contains(col.DataPropertyName))
                return;
            DgvColumnFilter filter = this[colIndex];
            if (filter == null)
            {
                filter = new DgvColumnFilter(col);
                _filters[col] = filter;
                if (ColumnFilterAdding != null)
                    ColumnFilterAdding(this, new ColumnFilterEventArgs(col, filter));
            }

            // Distinct texts of the whole table, so values hidden by any filter can be checked again.
            // Each text keeps every value that shows as it (1.001 and 1.004 both show as "1.00").
            List<List<object>> values = new List<List<object>>();
            List<string> texts = new List<string>();
            int count = 0;
            foreach (DataRow row in dt.Rows)
            {
                if (row.RowState == DataRowState.Deleted) continue;
                object value = row[col.DataPropertyName];
                string text = FormatValue(col, value);
                int i = texts.IndexOf(text);
                if (i < 0)
                {
                    i = 0;
                    while (i < texts.Count && string.Compare(texts[i], text, StringComparison.CurrentCulture) < 0) i++;
                    texts.Insert(i, text);
                    values.Insert(i, new List<object>());
                }
                if (values[i].Contains(value)) continue;
                values[i].Add(value);
                count++;
            }

            _checkedList = new CheckedListBox();
            _checkedList.CheckOnClick = true;
            _checkedList.Dock = DockStyle.Fill;
            for (int i = 0; i < texts.Count; i++)
                _checkedList.Items.Add(texts[i], !filter.Active || values[i].Exists(delegate(object v) { return filter.Values.Contains(v); }));
            _btnOk = new Button();
            _btnOk.Text = "确定";
            _btnOk.Dock = DockStyle.Right;
            Button btnCancel = new Button();
            btnCancel.Text = "取消";
            btnCancel.Dock = DockStyle.Right;
            Panel buttons = new Panel();
            buttons.Height = 26;
            buttons.Dock = DockStyle.Bottom;
            buttons.Controls.Add(_btnOk);
            buttons.Controls.Add(btnCancel);
            Panel panel = new Panel();
            // The popup shows in the grid's font rather than the drop-down's own.
            panel.Font = _dataGridView.Font;
            panel.Size = new Size(Math.Max(col.Width, 160), 220);
            panel.Controls.Add(_checkedList);
            panel.Controls.Add(buttons);

            ToolStripDropDown popup = new ToolStripDropDown();
            popup.Padding = Padding.Empty;
            // The host takes the panel's size: sized from the panel's docked children it can be empty.
            ToolStripControlHost host = new ToolStripControlHost(panel);
            host.AutoSize = false;
            host.Size = panel.Size;
            popup.Items.Add(host);
            CheckedListBox list = _checkedList;
            _btnOk.Click += delegate
            {
                List<object> kept = new List<object>();
                for (int i = 0; i < list.Items.Count; i++)
                    if (list.GetItemChecked(i)) kept.AddRange(values[i]);
                filter.Values = kept;
                filter.Active = kept.Count < count;
                popup.Close();
                ApplyFilters();
            };
            btnCancel.Click += delegate { popup.Close(); };

            Rectangle rc = _dataGridView.GetCellDisplayRectangle(colIndex, -1, false);
            popup.Show(_dataGridView, new Point(rc.Left, rc.Bottom));
        }

        /// <summary>
        /// Makes every filter active or inactive and rewrites the RowFilter.
        /// </summary>
        public void ActivateAllFilters(bool active)
        {
            foreach (DgvColumnFilter filter in _filters.Values)
                filter.Active = active;
            ApplyFilters();
        }

        /// <summary>
        /// Writes the AND of all active column filters into the bound view's RowFilter.
        /// </summary>
        private void ApplyFilters()
        {
            StringBuilder sb = new StringBuilder();
            foreach (DgvColumnFilter filter in _filters.Values)
            {
                if (!filter.Active) continue;
                if (sb.Length > 0) sb.Append(" AND ");
                sb.Append(filter.FilterExpression);
            }
            if (_dataGridView.DataSource is BindingSource)
                (_dataGridView.DataSource as BindingSource).Filter = sb.ToString();
            else if (GetView() != null)
                GetView().RowFilter = sb.ToString();
            _dataGridView.Invalidate();
        }

        private DataView GetView()
        {
            object ds = _dataGridView.DataSource;
            if (ds is BindingSource) ds = (ds as BindingSource).List;
            if (ds is DataTable) return (ds as DataTable).DefaultView;
            return ds as DataView;
        }

        /// <summary>
        /// The value as the column's cells show it.
        /// </summary>
        private static string FormatValue(DataGridViewColumn col, object value)
        {
            if (value == null || value == DBNull.Value)
                return Convert.ToString(col.DefaultCellStyle.NullValue);
            string format = col.DefaultCellStyle.Format;
            if (!string.IsNullOrEmpty(format) && value is IFormattable)
                return (value as IFormattable).ToString(format, CultureInfo.CurrentCulture);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// One column's filter: the values it keeps, and whether it is in force.
    /// </summary>
    public class DgvColumnFilter
    {
        private DataGridViewColumn _column;
        private List<object> _values = new List<object>();
        private bool _active = false;

        public DgvColumnFilter(DataGridViewColumn column)
        {
            _column = column;
        }

        /// <summary>
        /// 过滤的列
        /// </summary>
        public DataGridViewColumn Column
        {
            get { return _column; }
        }

        /// <summary>
        /// 保留的值
        /// </summary>
        public List<object> Values
        {
            get { return _values; }
            set { _values = value; }
        }

        /// <summary>
        /// 是否生效
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        /// <summary>
        /// The kept values as a DataView expression on the column's DataPropertyName: string values
        /// are quoted with their quotes doubled, dates written invariantly, numbers invariantly.
        /// </summary>
        public string FilterExpression
        {
            get
            {
                string field = "[" + _column.DataPropertyName.Replace("\\", "\\\\").Replace("]", "\\]") + "]";
                List<string> terms = new List<string>();
                foreach (object value in _values)
                {
                    if (value == null || value == DBNull.Value)
                        terms.Add(field + " IS NULL");
                    else if (value is DateTime)
                        terms.Add(field + " = #" + ((DateTime)value).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#");
                    else if (value is string || value is char || value is Guid)
                        terms.Add(field + " = '" + value.ToString().Replace("'", "''") + "'");
                    else
                        terms.Add(field + " = " + Convert.ToString(value, CultureInfo.InvariantCulture));
                }
                if (terms.Count == 0) return "1 = 0";
                return "(" + string.Join(" OR ", terms.ToArray()) + ")";
            }
        }
    }
}
