/*
 * A PictureBox with a right-click menu to pick, save or delete the image and to choose its size
 * mode. Picked images can be limited by height, width and file size, and a left-button drag pans
 * an image larger than the control. OnMouseDown records the drag anchor and the negative pan
 * limits, OnMouseMove adds up and clamps the offsets M_int_mx and M_int_my, and OnPaint draws the
 * shifted image in Normal and CenterImage modes. Each path that sets a new image pushes it to an
 * Image data binding with WriteValue when one exists. ReadOnly and CanDownLoad enable menu items,
 * and the menu's Opening handler recomputes the save item each time it is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;
namespace talraLin
{
    [ToolboxBitmap(typeof(PictureBox))]	
	public class ExPictureBox : System.Windows.Forms.PictureBox
	{
		//画布宽
		int M_int_maxX;
		//画布高
		int M_int_maxY;
		//记录位置
        Point M_pot_p = new Point();
		//记录鼠标移动横向距离
		int M_int_mx = 0;
		//纪录鼠标移动纵向距离
		int M_int_my = 0;

        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem openMenu;
        private ToolStripMenuItem saveMenu;
        private ToolStripMenuItem delMenu;
        private IContainer components;
        private OpenFileDialog openFileDialog;
        private SaveFileDialog saveFileDialog;
        private ToolStripMenuItem sizemodeMenu;
        private ToolStripMenuItem normal;
        private ToolStripMenuItem zoom;
        private ToolStripMenuItem centerimage;
        private ToolStripMenuItem stretchimage;
        /// <summary>
        /// _readonly only sets the Enabled state of menu items; nothing else in the control reads
        /// it.
        /// </summary>
        bool _readonly = false;
        /// <summary>
        /// _candownload starts false, so Save As is disabled until CanDownLoad is set.
        /// </summary>
        bool _candownload = false;
		public ExPictureBox()
		{
			InitializeComponent();
			// With UserPaint and double buffering, each Invalidate during a drag is repainted from
			// an off-screen buffer.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            // ResizeRedraw repaints the whole control on every resize, which matters because
            // OnPaint's CenterImage check depends on the control's size. Selectable lets the
            // control take focus.
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.Selectable , true);
		}

        #region Initialize

        /// <summary>
        /// Builds the context menu: open, save and delete items, plus a submenu of four size-mode
        /// items. Each size-mode item has CheckOnClick set and routes MouseDown and Click to shared
        /// handlers. sizemode_Click switches on the Name strings set here, so renaming an item
        /// means changing that switch as well.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.sizemodeMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.normal = new System.Windows.Forms.ToolStripMenuItem();
            this.zoom = new System.Windows.Forms.ToolStripMenuItem();
            this.centerimage = new System.Windows.Forms.ToolStripMenuItem();
            this.stretchimage = new System.Windows.Forms.ToolStripMenuItem();
            this.saveMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.delMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.contextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openMenu,
            this.sizemodeMenu,
            this.saveMenu,
            this.delMenu});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(123, 92);
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
            // 
            // openMenu
            // 
            this.openMenu.Name = "openMenu";
            this.openMenu.Size = new System.Drawing.Size(122, 22);
            this.openMenu.Text = "选择...";
            this.openMenu.Click += new System.EventHandler(this.openMenu_Click);
            // 
            // sizemodeMenu
            // 
            this.sizemodeMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.normal,
            this.zoom,
            this.centerimage,
            this.stretchimage});
            this.sizemodeMenu.Name = "sizemodeMenu";
            this.sizemodeMenu.Size = new System.Drawing.Size(122, 22);
            this.sizemodeMenu.Text = "缩放模式";
            // 
            // normal
            // 
            this.normal.CheckOnClick = true;
            this.normal.Name = "normal";
            this.normal.Size = new System.Drawing.Size(122, 22);
            this.normal.Text = "原始大小";
            this.normal.MouseDown += new System.Windows.Forms.MouseEventHandler(this.sizemode_MouseDown);
            this.normal.Click += new System.EventHandler(this.sizemode_Click);
            //
            // zoom
            // 
            this.zoom.CheckOnClick = true;
            this.zoom.Name = "zoom";
            this.zoom.Size = new System.Drawing.Size(122, 22);
            this.zoom.Text = "缩放";
            this.zoom.MouseDown += new System.Windows.Forms.MouseEventHandler(this.sizemode_MouseDown);
            this.zoom.Click += new System.EventHandler(this.sizemode_Click);
            // 
            // centerimage
            // 
            this.centerimage.CheckOnClick = true;
            this.centerimage.Name = "centerimage";
            this.centerimage.Size = new System.Drawing.Size(122, 22);
            this.centerimage.Text = "居中";
            this.centerimage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.sizemode_MouseDown);
            this.centerimage.Click += new System.EventHandler(this.sizemode_Click);
            // 
            // stretchimage
            // 
            this.stretchimage.CheckOnClick = true;
            this.stretchimage.Name = "stretchimage";
            this.stretchimage.Size = new System.Drawing.Size(122, 22);
            this.stretchimage.Text = "拉伸";
            this.stretchimage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.sizemode_MouseDown);
            this.stretchimage.Click += new System.EventHandler(this.sizemode_Click);
            // 
            // saveMenu
            // 
            this.saveMenu.Name = "saveMenu";
            this.saveMenu.Size = new System.Drawing.Size(122, 22);
            this.saveMenu.Text = "另存为...";
            this.saveMenu.Click += new System.EventHandler(this.saveMenu_Click);
            // 
            // delMenu
            // 
            this.delMenu.Name = "delMenu";
            this.delMenu.Size = new System.Drawing.Size(122, 22);
            this.delMenu.Text = "删除";
            this.delMenu.Click += new System.EventHandler(this.delMenu_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "图像文件(*.gif;*.jpg;*.jpeg;*.bmp;*.wmf;*.png)|*.gif;*.jpg;*.jpeg;*.bmp;*.wmf;*.png" +
                "";
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Filter = "*.jpg|*.jpg|*.gif|*.gif|*.jpeg|*.jpeg|*.bmp|*.bmp|*.wmf|*.wmf|*.png|*.png";
            // 
            // ExPictureBox
            // 
            this.ContextMenuStrip = this.contextMenu;
            this.contextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        #region Events

        private void contextMenu_Opening(object sender, CancelEventArgs e)
        {
            // With no image, Save As is disabled; otherwise it follows CanDownLoad. This runs each
            // time the menu opens and overrides whatever the CanDownLoad setter last set.
            if (Image == null)
                saveMenu.Enabled = false;
            else
            {
                saveMenu.Enabled = _candownload;
            }
        }
        #endregion

        #endregion

        #region Properties
        /// <summary>
        /// 是否只读
        /// </summary>
        [Category("平台属性"), Description("获取或设置控件是否只读")]
        public bool ReadOnly
        {
            get { return _readonly; }
            set
            {
                _readonly = value;
                // ReadOnly blocks picking and deleting from the menu only. Open and Clear still
                // work from code, and the size-mode items stay enabled.
                openMenu.Enabled = !_readonly;
                delMenu.Enabled = !_readonly;
            }
            
        }
        /// <summary>
        /// 是否允许下载
        /// </summary>
        [Category("平台属性"), Description("是否允许用户下载图片")]
        public bool CanDownLoad 
        {
            get { return _candownload; }
            set
            {
                _candownload = value;
                // This can enable Save As while there is no image, but contextMenu_Opening
                // disables it again before the menu is shown.
                saveMenu.Enabled = _candownload;
            }
        }
        /// <summary>
        /// A value of 0 means no width limit; a positive value rejects picked images wider than
        /// that many pixels.
        /// </summary>
        int _maxwidth = 0;
        [Category("平台属性"), Description("图片的最大宽度，0为不限制")]
        public int MaxWidth
        {
            get { return _maxwidth; }
            set { _maxwidth = value; }
        }
        int _maxheight = 0;
        [Category("平台属性"), Description("图片的最大高度，0为不限制")]
        public int MaxHeight
        {
            get { return _maxheight; }
            set { _maxheight = value; }
        }
        /// <summary>
        /// Compared with the file's length in bytes after multiplying by 1024, so 200 rejects files
        /// over 204800 bytes; 0 means no size limit.
        /// </summary>
        long _maxSize = 0L;
        [Category("平台属性"), Description("图片的大小上限，单位为KB")]
        public long MaxSize
        {
            get { return _maxSize; }
            set { _maxSize = value; }
        }
        #endregion

        #region Method

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Only left-button drags pan. M_pot_p holds the last pointer position and is first set
            // in OnMouseDown.
            if (e.Button == MouseButtons.Left)
            {
                //移动图像
                M_int_mx = M_int_mx - M_pot_p.X + e.X;
                M_int_my = M_int_my - M_pot_p.Y + e.Y;
                // Clamping keeps the offset between the negative limit from OnMouseDown and 0.
                // With a 300-pixel-wide control and a 500-pixel image the limit is -200, so a pull
                // to -250 stops at -200 and a push to 10 stops at 0. An image narrower than the
                // control gives a positive limit, so the offset stays 0.
                M_int_mx = Math.Min(0, Math.Max(M_int_maxX, M_int_mx));
                M_int_my = Math.Min(0, Math.Max(M_int_maxY, M_int_my));
                this.Invalidate();
                // The anchor moves to the current point after each step, so the next move adds
                // only the new distance.
                M_pot_p = e.Location;
            }
        }

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint (pe);
            // Zoom and StretchImage are left to the base drawing; panning is drawn only in Normal
            // and CenterImage.
            if ((SizeMode != PictureBoxSizeMode.Normal) && (SizeMode != PictureBoxSizeMode.CenterImage))
                return;
			if(Image != null)
			{
                if (SizeMode == PictureBoxSizeMode.CenterImage)
                {
                    // In CenterImage mode, an image narrower or shorter than the control is left
                    // to the base centred drawing and is not panned.
                    if (Image.Size.Width < Width || Image.Size.Height < Height)
                        return;
                }
				// Source rectangle origin is the negated offset. For example, an offset of -120
				// shows the image from pixel 120 onward. Only the clip rectangle is drawn, from the
				// same part of the panned image, so a partial repaint keeps the scale.
				pe.Graphics.DrawImage(Image, pe.ClipRectangle, new Rectangle(pe.ClipRectangle.X - M_int_mx, pe.ClipRectangle.Y - M_int_my, pe.ClipRectangle.Width, pe.ClipRectangle.Height), GraphicsUnit.Pixel);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			if (Image == null)
				return;
			M_pot_p = e.Location;
            // The limits are taken at mouse down from the current control and image sizes. A
            // negative value is how far the image can be pulled left or up.
            M_int_maxX = this.Width - Image.Width;
            M_int_maxY = this.Height - Image.Height;
			// The move cursor appears for any button and any size mode, even where OnPaint draws
			// no panning.
			this.Cursor = Cursors.SizeAll;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			this.Cursor = Cursors.Default;
		}

        private void sizemode_MouseDown(object sender, MouseEventArgs e)
        {
            // All four items are cleared on MouseDown, which comes before Click. CheckOnClick then
            // checks only the clicked item, so the submenu acts as a single choice.
            stretchimage.Checked = false;
            zoom.Checked = false;
            centerimage.Checked = false;
            normal.Checked = false;
        }

        private void sizemode_Click(object sender, EventArgs e)
        {
            // A name that matches no case leaves SizeMode unchanged.
            switch (((ToolStripMenuItem)sender).Name)
            {
                case "stretchimage":
                    this.SizeMode = PictureBoxSizeMode.StretchImage;
                    break;
                case "centerimage":
                    this.SizeMode = PictureBoxSizeMode.CenterImage;
                    break;
                case "zoom":
                    this.SizeMode = PictureBoxSizeMode.Zoom;
                    break;
                case "normal":
                    this.SizeMode = PictureBoxSizeMode.Normal;
                    break;
                default:
                    break;
            }
        }


        private void delMenu_Click(object sender, EventArgs e)
        {
            this.Image = null;
            // When the Image property is bound, WriteValue pushes the null image to the data
            // source at once. Without a binding the indexer returns null and the write is skipped.
            if (this.DataBindings["Image"] != null)
                this.DataBindings["Image"].WriteValue();
        }        

        private void saveMenu_Click(object sender, EventArgs e)
        {
            SaveAs();
        }

        private void openMenu_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // A file that is not a readable image is reported, and the current image and
                // binding are left unchanged.
                try
                {
                    // With no limits set, the file is loaded directly and ImageLocation stays as
                    // it was; only the limited path below records the file name in ImageLocation.
                    if (_maxheight == 0 && _maxwidth == 0 && _maxSize == 0)
                    {
                        this.Image = new Bitmap(openFileDialog.FileName);
                        if (this.DataBindings["Image"] != null)
                            this.DataBindings["Image"].WriteValue();
                    }
                    else
                    {
                        // The image is decoded before any limit check because height and width
                        // come from the bitmap, so a file that is too large is still read in full
                        // once.
                        Bitmap pic = new Bitmap(openFileDialog.FileName);
                        FileInfo file = new FileInfo(openFileDialog.FileName);
                        // The checks run in order height, width, size, and only the first failure is
                        // reported. On failure the loaded bitmap is released and the current image
                        // and binding are left unchanged.
                        if (_maxheight != 0 && pic.Height > _maxheight)
                        {
                            MessageBox.Show("所选图片超出了高度限制（" + _maxheight + "），请重新选择。", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            pic.Dispose();
                            return;
                        }
                        if (_maxwidth != 0 && pic.Width > _maxwidth)
                        {
                            MessageBox.Show("所选图片超出了宽度限制（" + _maxwidth + "），请重新选择。", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            pic.Dispose();
                            return;
                        }
                        if (_maxSize != 0 && file.Length > _maxSize * 1024)
                        {
                            MessageBox.Show("所选图片超出了大小限制（" + _maxSize + "KB），请重新选择。", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            pic.Dispose();
                            return;
                        }
                        this.Image = pic;
                        this.ImageLocation = openFileDialog.FileName;
                        if (this.DataBindings["Image"] != null)
                            this.DataBindings["Image"].WriteValue();
                        file = null;
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("所选文件不是有效的图片，请重新选择。", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }
        /// <summary>
        /// 用打开文件对话框方式设置图片
        /// </summary>
        /// <returns></returns>
        public bool Open()
        {
            // This mirrors openMenu_Click but returns true when an image is applied and false on
            // cancel, a failed limit or a file that is not a readable image.
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // A file that is not a readable image is reported, and the current image and
                // binding are left unchanged.
                try
                {
                    if (_maxheight == 0 && _maxwidth == 0 && _maxSize == 0)
                    {
                        this.Image = new Bitmap(openFileDialog.FileName);
                        if (this.DataBindings["Image"] != null)
                            this.DataBindings["Image"].WriteValue();
                    }
                    else
                    {
                        Bitmap pic = new Bitmap(openFileDialog.FileName);
                        FileInfo file = new FileInfo(openFileDialog.FileName);
                        if (_maxheight != 0 && pic.Height > _maxheight)
                        {
                            MessageBox.Show("所选图片超出了高度限制（" + _maxheight + "），请重新选择。", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            pic.Dispose();
                            return false;
                        }
                        if (_maxwidth != 0 && pic.Width > _maxwidth)
                        {
                            MessageBox.Show("所选图片超出了宽度限制（" + _maxwidth + "），请重新选择。", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            pic.Dispose();
                            return false;
                        }
                        if (_maxSize != 0 && file.Length > _maxSize * 1024)
                        {
                            MessageBox.Show("所选图片超出了大小限制（" + _maxSize + "KB），请重新选择。", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            pic.Dispose();
                            return false;
                        }
                        this.Image = pic;
                        this.ImageLocation = openFileDialog.FileName;
                        if (this.DataBindings["Image"] != null)
                            this.DataBindings["Image"].WriteValue();
                        file = null;
                    }
                    return true;
                }
                catch (Exception)
                {
                    MessageBox.Show("所选文件不是有效的图片，请重新选择。", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }
            }
            else
                return false;
        }
        /// <summary>
        /// 指定文件名设置当前图片
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns></returns>
        public bool Open(string fileName)
        {
            // Unlike the dialog version, a missing file returns false with no message, and a file
            // that is not a readable image is caught and returns false silently. Limit failures
            // still show a message box.
            if (System.IO.File.Exists(fileName))
            {
                try
                {
                    if (_maxheight == 0 && _maxwidth == 0 && _maxSize == 0)
                    {
                        this.Image = new Bitmap(fileName);
                        if (this.DataBindings["Image"] != null)
                            this.DataBindings["Image"].WriteValue();
                    }
                    else
                    {
                        Bitmap pic = new Bitmap(fileName);
                        FileInfo file = new FileInfo(fileName);
                        if (_maxheight != 0 && pic.Height > _maxheight)
                        {
                            MessageBox.Show("所选图片超出了高度限制（" + _maxheight + "），请重新选择。", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            pic.Dispose();
                            return false;
                        }
                        if (_maxwidth != 0 && pic.Width > _maxwidth)
                        {
                            MessageBox.Show("所选图片超出了宽度限制（" + _maxwidth + "），请重新选择。", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            pic.Dispose();
                            return false;
                        }
                        if (_maxSize != 0 && file.Length > _maxSize * 1024)
                        {
                            MessageBox.Show("所选图片超出了大小限制（" + _maxSize + "KB），请重新选择。", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            pic.Dispose();
                            return false;
                        }
                        this.Image = pic;
                        this.ImageLocation = fileName;
                        if (this.DataBindings["Image"] != null)
                            this.DataBindings["Image"].WriteValue();
                        file = null;
                    }
                    return true;
                }
                catch { return false; }
            }
            else
                return false;
        }
        /// <summary>
        /// 清空当前图片
        /// </summary>
        public void Clear()
        {
            // Does the same as the delete menu item but can be called from code whatever ReadOnly
            // is set to.
            this.Image = null;
            if (this.DataBindings["Image"] != null)
                this.DataBindings["Image"].WriteValue();
        }
        /// <summary>
        /// 设置当前图片的另存为
        /// </summary>
        /// <returns></returns>
        public bool SaveAs()
        {
            // Cancelling the dialog returns false without saving anything.
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                return SaveAs(saveFileDialog.FileName);
            }
            else
                return false;
        }
        /// <summary>
        /// 指定文件名保存当前图片
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool SaveAs(string fileName)
        {
            if (Image == null)
                return false;
            // The format is chosen only from the extension, compared without regard to case: .JPG
            // and .jpeg both save as JPEG. Any other extension, or none, returns false and writes
            // nothing.
            string type = System.IO.Path.GetExtension(fileName);
            // The image is drawn onto a new bitmap of the same width and height and that copy is
            // saved, so the displayed Image object itself is not written.
            Bitmap bitmap = new Bitmap(Image.Width, Image.Height);
            Graphics gb = Graphics.FromImage(bitmap);
            gb.DrawImage(Image, 0, 0);
            gb.Dispose();
            // The temporary bitmap is released once it is saved.
            using (Image img = bitmap)
            {
                if (img == null)
                    return false;
                switch (type.ToLower())
                {
                    case ".bmp":
                        img.Save(fileName, ImageFormat.Bmp);
                        return true;
                    case ".jpg":
                    case ".jpeg":
                        img.Save(fileName, ImageFormat.Jpeg);
                        return true;
                    case ".png":
                        img.Save(fileName, ImageFormat.Png);
                        return true;
                    case ".gif":
                        img.Save(fileName, ImageFormat.Gif);
                        return true;
                    case ".wmf":
                        img.Save(fileName, ImageFormat.Wmf);
                        return true;
                    default:
                        return false;
                }
            }
        }
        #endregion
    }
}
