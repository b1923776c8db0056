using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DataGridViewHelper
{
    /// <summary>
    /// Edits the formula columns (ListCSI): one row per bound column of the grid, with its
    /// DataTable expression and whether the grid column is read-only.
    /// </summary>
    public partial class ComputeColumnSetForm : Form
    {
        private List<ComputeSetInfo> _listCsi;

        /// <summary>
        /// Either argument may be null: the list is then empty, and no column is listed.
        /// </summary>
        public ComputeColumnSetForm(List<ComputeSetInfo> listCsi, DataGridView dgv)
        {
            InitializeComponent();
            _listCsi = listCsi;
            if (dgv == null) return;
            foreach (DataGridViewColumn col in dgv.Columns)
            {
                if (string.IsNullOrEmpty(col.DataPropertyName)) continue;
                ComputeSetInfo set = null;
                if (listCsi != null)
                    set = listCsi.Find(delegate(ComputeSetInfo c) { return c.DataColName == col.DataPropertyName; });
                dgvSet.Rows.Add(col.Name, col.DataPropertyName,
                    set == null ? "" : set.ColExpression,
                    set == null ? true : set.GridColReadOnly);
            }
        }

        /// <summary>
        /// 公式列设置
        /// </summary>
        public List<ComputeSetInfo> ListCSI
        {
            get { return _listCsi; }
        }

        /// <summary>
        /// Keeps the rows that have an expression.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            dgvSet.EndEdit();
            List<ComputeSetInfo> ls = new List<ComputeSetInfo>();
            foreach (DataGridViewRow row in dgvSet.Rows)
            {
                string exp = Convert.ToString(row.Cells[ColExpression.Index].Value).Trim();
                if (exp == "") continue;
                ComputeSetInfo set = new ComputeSetInfo();
                set.GridColName = Convert.ToString(row.Cells[GridColName.Index].Value);
                set.DataColName = Convert.ToString(row.Cells[DataColName.Index].Value);
                set.ColExpression = exp;
                set.GridColReadOnly = Convert.ToBoolean(row.Cells[GridColReadOnly.Index].Value);
                ls.Add(set);
            }
            _listCsi = ls;
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
