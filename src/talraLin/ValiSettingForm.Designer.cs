namespace talraLin
{
    partial class ValiSettingForm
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.notvalidate = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ctrlname = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ctrlDesc = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.canWrite = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.notEmpty = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.notVisible = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.notEnable = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.valiType = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.regexText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.errorMsg = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btn_ok = new System.Windows.Forms.Button();
            this.btn_cancel = new System.Windows.Forms.Button();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewCheckBoxColumn2 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewCheckBoxColumn3 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewCheckBoxColumn4 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewComboBoxColumn1 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("微软雅黑", 9F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.ColumnHeadersHeight = 30;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.notvalidate,
            this.ctrlname,
            this.ctrlDesc,
            this.canWrite,
            this.notEmpty,
            this.notVisible,
            this.notEnable,
            this.valiType,
            this.regexText,
            this.errorMsg});
            this.dataGridView1.Location = new System.Drawing.Point(3, 4);
            this.dataGridView1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowTemplate.Height = 23;
            this.dataGridView1.Size = new System.Drawing.Size(930, 536);
            this.dataGridView1.TabIndex = 0;
            // 
            // notvalidate
            // 
            this.notvalidate.DataPropertyName = "notValidate";
            this.notvalidate.FillWeight = 10F;
            this.notvalidate.HeaderText = "不校验";
            this.notvalidate.Name = "notvalidate";
            // 
            // ctrlname
            // 
            this.ctrlname.DataPropertyName = "ctrlname";
            this.ctrlname.FillWeight = 25F;
            this.ctrlname.HeaderText = "对象名";
            this.ctrlname.Name = "ctrlname";
            this.ctrlname.ReadOnly = true;
            this.ctrlname.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            this.ctrlname.Visible = false;
            // 
            // ctrlDesc
            // 
            this.ctrlDesc.DataPropertyName = "ctrlDesc";
            this.ctrlDesc.FillWeight = 25F;
            this.ctrlDesc.HeaderText = "对象";
            this.ctrlDesc.Name = "ctrlDesc";
            this.ctrlDesc.ReadOnly = true;
            this.ctrlDesc.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // canWrite
            // 
            this.canWrite.DataPropertyName = "canWrite";
            this.canWrite.FillWeight = 8F;
            this.canWrite.HeaderText = "可写";
            this.canWrite.Name = "canWrite";
            this.canWrite.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // notEmpty
            // 
            this.notEmpty.DataPropertyName = "notEmpty";
            this.notEmpty.FillWeight = 8F;
            this.notEmpty.HeaderText = "必写";
            this.notEmpty.Name = "notEmpty";
            // 
            // notVisible
            // 
            this.notVisible.DataPropertyName = "notVisible";
            this.notVisible.FillWeight = 10F;
            this.notVisible.HeaderText = "不可见";
            this.notVisible.Name = "notVisible";
            // 
            // notEnable
            // 
            this.notEnable.DataPropertyName = "notEnable";
            this.notEnable.FillWeight = 10F;
            this.notEnable.HeaderText = "不可用";
            this.notEnable.Name = "notEnable";
            // 
            // valiType
            // 
            this.valiType.DataPropertyName = "valiType";
            this.valiType.FillWeight = 18F;
            this.valiType.HeaderText = "校验类型";
            this.valiType.Items.AddRange(new object[] {
            "无",
            "大于0",
            "大于等于0",
            "不等于0",
            "正则表达式"});
            this.valiType.Name = "valiType";
            this.valiType.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // regexText
            // 
            this.regexText.DataPropertyName = "regexText";
            this.regexText.FillWeight = 25F;
            this.regexText.HeaderText = "正则表达式校验文本";
            this.regexText.Name = "regexText";
            this.regexText.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.regexText.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // errorMsg
            // 
            this.errorMsg.DataPropertyName = "errorMsg";
            this.errorMsg.FillWeight = 20F;
            this.errorMsg.HeaderText = "验证错误提示信息";
            this.errorMsg.Name = "errorMsg";
            this.errorMsg.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // btn_ok
            // 
            this.btn_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_ok.Location = new System.Drawing.Point(706, 544);
            this.btn_ok.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(111, 34);
            this.btn_ok.TabIndex = 1;
            this.btn_ok.Text = "确定";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // btn_cancel
            // 
            this.btn_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_cancel.Location = new System.Drawing.Point(822, 544);
            this.btn_cancel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(111, 34);
            this.btn_cancel.TabIndex = 1;
            this.btn_cancel.Text = "取消";
            this.btn_cancel.UseVisualStyleBackColor = true;
            this.btn_cancel.Click += new System.EventHandler(this.btn_cancel_Click);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.DataPropertyName = "ctrlname";
            this.dataGridViewTextBoxColumn1.FillWeight = 25F;
            this.dataGridViewTextBoxColumn1.HeaderText = "对象名";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Visible = false;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.DataPropertyName = "ctrlDesc";
            this.dataGridViewTextBoxColumn2.FillWeight = 25F;
            this.dataGridViewTextBoxColumn2.HeaderText = "对象";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.Width = 138;
            // 
            // dataGridViewCheckBoxColumn1
            // 
            this.dataGridViewCheckBoxColumn1.DataPropertyName = "canWrite";
            this.dataGridViewCheckBoxColumn1.FillWeight = 5F;
            this.dataGridViewCheckBoxColumn1.HeaderText = "可写";
            this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            this.dataGridViewCheckBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewCheckBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.dataGridViewCheckBoxColumn1.Width = 28;
            // 
            // dataGridViewCheckBoxColumn2
            // 
            this.dataGridViewCheckBoxColumn2.DataPropertyName = "notEmpty";
            this.dataGridViewCheckBoxColumn2.FillWeight = 5F;
            this.dataGridViewCheckBoxColumn2.HeaderText = "必写";
            this.dataGridViewCheckBoxColumn2.Name = "dataGridViewCheckBoxColumn2";
            this.dataGridViewCheckBoxColumn2.Width = 28;
            // 
            // dataGridViewCheckBoxColumn3
            // 
            this.dataGridViewCheckBoxColumn3.DataPropertyName = "notVisible";
            this.dataGridViewCheckBoxColumn3.FillWeight = 7F;
            this.dataGridViewCheckBoxColumn3.HeaderText = "不可见";
            this.dataGridViewCheckBoxColumn3.Name = "dataGridViewCheckBoxColumn3";
            this.dataGridViewCheckBoxColumn3.Width = 38;
            // 
            // dataGridViewCheckBoxColumn4
            // 
            this.dataGridViewCheckBoxColumn4.DataPropertyName = "notEnable";
            this.dataGridViewCheckBoxColumn4.FillWeight = 7F;
            this.dataGridViewCheckBoxColumn4.HeaderText = "不可用";
            this.dataGridViewCheckBoxColumn4.Name = "dataGridViewCheckBoxColumn4";
            this.dataGridViewCheckBoxColumn4.Width = 39;
            // 
            // dataGridViewComboBoxColumn1
            // 
            this.dataGridViewComboBoxColumn1.DataPropertyName = "valiType";
            this.dataGridViewComboBoxColumn1.FillWeight = 20F;
            this.dataGridViewComboBoxColumn1.HeaderText = "校验类型";
            this.dataGridViewComboBoxColumn1.Items.AddRange(new object[] {
            "无",
            "大于0",
            "大于等于0",
            "不等于0",
            "正则表达式"});
            this.dataGridViewComboBoxColumn1.Name = "dataGridViewComboBoxColumn1";
            this.dataGridViewComboBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewComboBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.dataGridViewComboBoxColumn1.Width = 111;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.DataPropertyName = "regexText";
            this.dataGridViewTextBoxColumn3.FillWeight = 30F;
            this.dataGridViewTextBoxColumn3.HeaderText = "正则表达式校验文本";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewTextBoxColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dataGridViewTextBoxColumn3.Width = 166;
            // 
            // dataGridViewTextBoxColumn4
            // 
            this.dataGridViewTextBoxColumn4.DataPropertyName = "errorMsg";
            this.dataGridViewTextBoxColumn4.FillWeight = 30F;
            this.dataGridViewTextBoxColumn4.HeaderText = "验证错误提示信息";
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            this.dataGridViewTextBoxColumn4.Width = 166;
            // 
            // ValiSettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(937, 581);
            this.Controls.Add(this.btn_cancel);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.dataGridView1);
            this.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "ValiSettingForm";
            this.Text = "ValiSettingForm";
            this.Load += new System.EventHandler(this.ValiSettingForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button btn_ok;
        private System.Windows.Forms.Button btn_cancel;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn2;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn3;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn4;
        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.DataGridViewCheckBoxColumn notvalidate;
        private System.Windows.Forms.DataGridViewTextBoxColumn ctrlname;
        private System.Windows.Forms.DataGridViewTextBoxColumn ctrlDesc;
        private System.Windows.Forms.DataGridViewCheckBoxColumn canWrite;
        private System.Windows.Forms.DataGridViewCheckBoxColumn notEmpty;
        private System.Windows.Forms.DataGridViewCheckBoxColumn notVisible;
        private System.Windows.Forms.DataGridViewCheckBoxColumn notEnable;
        private System.Windows.Forms.DataGridViewComboBoxColumn valiType;
        private System.Windows.Forms.DataGridViewTextBoxColumn regexText;
        private System.Windows.Forms.DataGridViewTextBoxColumn errorMsg;
    }
}
