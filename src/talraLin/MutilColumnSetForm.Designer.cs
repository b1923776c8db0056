namespace talraLin
{
    partial class MutilColumnSetForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.tvColumns = new System.Windows.Forms.TreeView();
            this.lblCaption = new System.Windows.Forms.Label();
            this.txtCaption = new System.Windows.Forms.TextBox();
            this.btnRename = new System.Windows.Forms.Button();
            this.btnGroup = new System.Windows.Forms.Button();
            this.btnUngroup = new System.Windows.Forms.Button();
            this.lblHeights = new System.Windows.Forms.Label();
            this.txtHeights = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tvColumns
            // 
            this.tvColumns.CheckBoxes = true;
            this.tvColumns.HideSelection = false;
            this.tvColumns.Location = new System.Drawing.Point(12, 12);
            this.tvColumns.Name = "tvColumns";
            this.tvColumns.Size = new System.Drawing.Size(240, 330);
            this.tvColumns.TabIndex = 0;
            this.tvColumns.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvColumns_AfterSelect);
            // 
            // lblCaption
            // 
            this.lblCaption.AutoSize = true;
            this.lblCaption.Location = new System.Drawing.Point(264, 15);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Text = "标题:";
            // 
            // txtCaption
            // 
            this.txtCaption.Location = new System.Drawing.Point(264, 32);
            this.txtCaption.Name = "txtCaption";
            this.txtCaption.Size = new System.Drawing.Size(150, 21);
            this.txtCaption.TabIndex = 1;
            // 
            // btnRename
            // 
            this.btnRename.Location = new System.Drawing.Point(264, 60);
            this.btnRename.Name = "btnRename";
            this.btnRename.Size = new System.Drawing.Size(150, 25);
            this.btnRename.TabIndex = 2;
            this.btnRename.Text = "修改标题";
            this.btnRename.Click += new System.EventHandler(this.btnRename_Click);
            // 
            // btnGroup
            // 
            this.btnGroup.Location = new System.Drawing.Point(264, 95);
            this.btnGroup.Name = "btnGroup";
            this.btnGroup.Size = new System.Drawing.Size(150, 25);
            this.btnGroup.TabIndex = 3;
            this.btnGroup.Text = "合并到新父节点";
            this.btnGroup.Click += new System.EventHandler(this.btnGroup_Click);
            // 
            // btnUngroup
            // 
            this.btnUngroup.Location = new System.Drawing.Point(264, 126);
            this.btnUngroup.Name = "btnUngroup";
            this.btnUngroup.Size = new System.Drawing.Size(150, 25);
            this.btnUngroup.TabIndex = 4;
            this.btnUngroup.Text = "删除父节点";
            this.btnUngroup.Click += new System.EventHandler(this.btnUngroup_Click);
            // 
            // lblHeights
            // 
            this.lblHeights.AutoSize = true;
            this.lblHeights.Location = new System.Drawing.Point(264, 200);
            this.lblHeights.Name = "lblHeights";
            this.lblHeights.Text = "各层高度(如 20,17):";
            // 
            // txtHeights
            // 
            this.txtHeights.Location = new System.Drawing.Point(264, 217);
            this.txtHeights.Name = "txtHeights";
            this.txtHeights.Size = new System.Drawing.Size(150, 21);
            this.txtHeights.TabIndex = 7;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(264, 317);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(72, 25);
            this.btnOK.TabIndex = 8;
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(342, 317);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 25);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // MutilColumnSetForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(426, 354);
            this.Controls.Add(this.tvColumns);
            this.Controls.Add(this.lblCaption);
            this.Controls.Add(this.txtCaption);
            this.Controls.Add(this.btnRename);
            this.Controls.Add(this.btnGroup);
            this.Controls.Add(this.btnUngroup);
            this.Controls.Add(this.lblHeights);
            this.Controls.Add(this.txtHeights);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MutilColumnSetForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "编辑标题列";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TreeView tvColumns;
        private System.Windows.Forms.Label lblCaption;
        private System.Windows.Forms.TextBox txtCaption;
        private System.Windows.Forms.Button btnRename;
        private System.Windows.Forms.Button btnGroup;
        private System.Windows.Forms.Button btnUngroup;
        private System.Windows.Forms.Label lblHeights;
        private System.Windows.Forms.TextBox txtHeights;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
