namespace DataGridViewHelper
{
	partial class ComputeColumnSetForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.dgvSet = new System.Windows.Forms.DataGridView();
			this.GridColName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.DataColName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColExpression = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.GridColReadOnly = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dgvSet)).BeginInit();
			this.SuspendLayout();
			// 
			// dgvSet
			// 
			this.dgvSet.AllowUserToAddRows = false;
			this.dgvSet.AllowUserToDeleteRows = false;
			this.dgvSet.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.dgvSet.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvSet.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.GridColName,
			this.DataColName,
			this.ColExpression,
			this.GridColReadOnly});
			this.dgvSet.Location = new System.Drawing.Point(12, 12);
			this.dgvSet.Name = "dgvSet";
			this.dgvSet.RowTemplate.Height = 23;
			this.dgvSet.Size = new System.Drawing.Size(560, 300);
			this.dgvSet.TabIndex = 0;
			// 
			// GridColName
			// 
			this.GridColName.HeaderText = "表格列名";
			this.GridColName.Name = "GridColName";
			this.GridColName.ReadOnly = true;
			// 
			// DataColName
			// 
			this.DataColName.HeaderText = "数据列名";
			this.DataColName.Name = "DataColName";
			this.DataColName.ReadOnly = true;
			// 
			// ColExpression
			// 
			this.ColExpression.HeaderText = "公式";
			this.ColExpression.Name = "ColExpression";
			this.ColExpression.Width = 200;
			// 
			// GridColReadOnly
			// 
			this.GridColReadOnly.HeaderText = "只读";
			this.GridColReadOnly.Name = "GridColReadOnly";
			this.GridColReadOnly.Width = 60;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(416, 322);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 25);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "确定";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.Location = new System.Drawing.Point(497, 322);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 25);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "取消";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// ComputeColumnSetForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(584, 359);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.dgvSet);
			this.Name = "ComputeColumnSetForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "表格行公式";
			((System.ComponentModel.ISupportInitialize)(this.dgvSet)).EndInit();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.DataGridView dgvSet;
		private System.Windows.Forms.DataGridViewTextBoxColumn GridColName;
		private System.Windows.Forms.DataGridViewTextBoxColumn DataColName;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColExpression;
		private System.Windows.Forms.DataGridViewCheckBoxColumn GridColReadOnly;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
	}
}
