/*
 * Draws a caption bar control: either the background image or a vertical gradient, then an
 * optional image at the left, the caption text and a one-pixel border. Setters that change the
 * picture call Invalidate so the bar repaints, while IsSetCursor only affects mouse handling.
 * ImageRectangle is shared by painting, cursor changes and click hit-testing, so the clickable
 * area is exactly where the image is drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace priviLia.RibbonTabStrip
{
    /// <summary>
    /// The caption bar of a CaptionPanel: background image or a light gradient, the caption image
    /// at the left, the caption text and a border. A click on the image raises OnImageClick.
    /// </summary>
    public class CaptionLable : Control
    {
        private string _caption = "";
        private Color _activeTextColor = Color.Black;
        private Color _borderColor = Color.FromArgb(165, 165, 165);
        private bool _allowActive = false;
        private bool _active = false;
        private Image _captionImage = null;
        private bool _isSetCursor = false;

        /// <summary>
        /// 点击标题栏图片
        /// </summary>
        public event EventHandler OnImageClick;

        public CaptionLable()
        {
            // Painting all in WM_PAINT with double buffering avoids flicker, and ResizeRedraw
            // repaints the whole bar on resize because the gradient and the centred image depend
            // on its size.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            this.Font = new Font("Tahoma", 9F, FontStyle.Bold);
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Caption
        {
            get { return _caption; }
            set { _caption = value; Invalidate(); }
        }

        /// <summary>
        /// 激活时的标题颜色
        /// </summary>
        public Color ActiveTextColor
        {
            get { return _activeTextColor; }
            set { _activeTextColor = value; Invalidate(); }
        }

        /// <summary>
        /// 边框颜色
        /// </summary>
        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; Invalidate(); }
        }

        /// <summary>
        /// 是否允许激活
        /// </summary>
        public bool AllowActive
        {
            get { return _allowActive; }
            set { _allowActive = value; Invalidate(); }
        }

        /// <summary>
        /// 是否激活
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set { _active = value; Invalidate(); }
        }

        /// <summary>
        /// 标题栏图片
        /// </summary>
        public Image CaptionImage
        {
            get { return _captionImage; }
            set { _captionImage = value; Invalidate(); }
        }

        /// <summary>
        /// 鼠标在图片上时是否显示手形
        /// </summary>
        public bool IsSetCursor
        {
            get { return _isSetCursor; }
            set { _isSetCursor = value; }
        }

        /// <summary>
        /// The image sits at the left, centred vertically.
        /// </summary>
        private Rectangle ImageRectangle
        {
            get
            {
                if (_captionImage == null) return Rectangle.Empty;
                // Integer division centres the image; for a bar 25 high and a 16-pixel image, y =
                // (25 - 16) / 2 = 4. An image taller than the bar gets a negative y.
                return new Rectangle(2, (Height - _captionImage.Height) / 2, _captionImage.Width, _captionImage.Height);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rc = ClientRectangle;
            // A zero-size bar is skipped, since a gradient brush cannot be built on an empty
            // rectangle.
            if (rc.Width <= 0 || rc.Height <= 0) return;
            if (BackgroundImage != null)
                e.Graphics.DrawImage(BackgroundImage, rc);
            else
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(rc, Color.FromArgb(252, 253, 254), Color.FromArgb(221, 231, 245), LinearGradientMode.Vertical))
                {
                    e.Graphics.FillRectangle(brush, rc);
                }
            }
            int textLeft = 4;
            if (_captionImage != null)
            {
                e.Graphics.DrawImage(_captionImage, ImageRectangle);
                // The text starts 4 pixels past the image; a 16-wide image at x 2 gives textLeft
                // 22.
                textLeft = ImageRectangle.Right + 4;
            }
            // Text is grey only when activation is allowed and the bar is inactive; with
            // AllowActive false it always uses ActiveTextColor.
            Color textColor = (!_allowActive || _active) ? _activeTextColor : Color.Gray;
            // Text too long for the remaining width is cut with an ellipsis.
            TextRenderer.DrawText(e.Graphics, _caption, Font, new Rectangle(textLeft, 0, rc.Width - textLeft, rc.Height), textColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            using (Pen pen = new Pen(_borderColor))
            {
                // Width and height are reduced by 1 because DrawRectangle covers one pixel more
                // than its size in each direction.
                e.Graphics.DrawRectangle(pen, 0, 0, rc.Width - 1, rc.Height - 1);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_isSetCursor)
                Cursor = ImageRectangle.Contains(e.Location) ? Cursors.Hand : Cursors.Default;
            base.OnMouseMove(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // With no image ImageRectangle is empty and contains no point, so OnImageClick is
            // never raised.
            if (ImageRectangle.Contains(e.Location) && OnImageClick != null)
                OnImageClick(this, EventArgs.Empty);
            base.OnMouseClick(e);
        }
    }
}
