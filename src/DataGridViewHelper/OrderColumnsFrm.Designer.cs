namespace DataGridViewHelper
{
	partial class OrderColumnsFrm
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
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.tsb_Up = new System.Windows.Forms.ToolStripButton();
			this.tsb_Down = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsb_Reset = new System.Windows.Forms.ToolStripButton();
			this.tsb_OK = new System.Windows.Forms.ToolStripButton();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// listBox1
			// 
			this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBox1.FormattingEnabled = true;
			this.listBox1.ItemHeight = 12;
			this.listBox1.Location = new System.Drawing.Point(0, 25);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(203, 376);
			this.listBox1.TabIndex = 0;
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsb_Up,
			this.tsb_Down,
			this.toolStripSeparator1,
			this.tsb_Reset,
			this.tsb_OK});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(203, 25);
			this.toolStrip1.TabIndex = 1;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// tsb_Up
			// 
			this.tsb_Up.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsb_Up.Image = global::talraLin.Properties.Resources.up;
			this.tsb_Up.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsb_Up.Name = "tsb_Up";
			this.tsb_Up.Size = new System.Drawing.Size(23, 22);
			this.tsb_Up.Text = "上移";
			this.tsb_Up.Click += new System.EventHandler(this.tsb_Up_Click);
			// 
			// tsb_Down
			// 
			this.tsb_Down.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsb_Down.Image = global::talraLin.Properties.Resources.down;
			this.tsb_Down.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsb_Down.Name = "tsb_Down";
			this.tsb_Down.Size = new System.Drawing.Size(23, 22);
			this.tsb_Down.Text = "下移";
			this.tsb_Down.Click += new System.EventHandler(this.tsb_Down_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// tsb_Reset
			// 
			this.tsb_Reset.Image = global::talraLin.Properties.Resources.undo;
			this.tsb_Reset.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsb_Reset.Name = "tsb_Reset";
			this.tsb_Reset.Size = new System.Drawing.Size(52, 22);
			this.tsb_Reset.Text = "重置";
			this.tsb_Reset.Click += new System.EventHandler(this.tsb_Reset_Click);
			// 
			// tsb_OK
			// 
			this.tsb_OK.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.tsb_OK.Image = global::talraLin.Properties.Resources.ball_green;
			this.tsb_OK.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsb_OK.Name = "tsb_OK";
			this.tsb_OK.Size = new System.Drawing.Size(52, 22);
			this.tsb_OK.Text = "确定";
			this.tsb_OK.Click += new System.EventHandler(this.tsb_OK_Click);
			// 
			// OrderColumnsFrm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(203, 403);
			this.Controls.Add(this.listBox1);
			this.Controls.Add(this.toolStrip1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "OrderColumnsFrm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "调整顺序";
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton tsb_Up;
		private System.Windows.Forms.ToolStripButton tsb_Down;
		private System.Windows.Forms.ToolStripButton tsb_Reset;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton tsb_OK;
	}
}
