/*
 * Provides a panel that paints its own gradient body, border and drop shadow and hosts a
 * CaptionLable title bar, which it keeps laid out across the top. When CanCollapse is on, clicking
 * the caption image collapses the panel to the caption height plus 6 or restores the stored
 * expanded height. OnResize works out the collapsed state again from the current height, and
 * records the height whenever the panel is expanded. Whenever a child's Dock changes, the
 * DockPadding is applied again, so docked children stay below the caption and clear of the shadow.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.ComponentModel.Design;
using talraLin.Properties;
using talraLin;

namespace priviLia.RibbonTabStrip
{
    [ToolboxBitmapAttribute(typeof(RibbonMenuButton), "RibbonTabStrip.Images.Title.png")]
    public class CaptionPanel : System.Windows.Forms.Panel,ISupportInitialize
    {
        #region 委托声明
        /// <summary>
        /// The bool passed is the value just assigned to Collapsed.
        /// </summary>
        public delegate void OnCollaspeChanged(CaptionPanel cp, bool collasped);
        #endregion

        #region 事件
        /// <summary>
        /// Panel隐藏触发事件
        /// </summary>
        public event OnCollaspeChanged CollaspeChanged;
        #endregion

        #region 属性

        /// <summary>
        /// The start and end colours are equal by default, so the gradient body first paints as one
        /// solid colour.
        /// </summary>
        private Color _panelColorS = Color.FromArgb(244, 247, 252);
        private Color _panelColorE = Color.FromArgb(244, 247, 252);
        private Color _borderColor = Color.FromArgb(165, 165, 165);

		/// <summary>
		/// Panel起始颜色
		/// </summary>
		[DisplayName("Panel起始颜色")]
        [DefaultValue(typeof(Color), "244, 247, 252")]
		public Color PanelColorS
		{
			get
			{
                return _panelColorS;
			}
			set
			{
                _panelColorS = value;
				// Invalidate makes OnPaint repaint the gradient with the new colour.
				this.Invalidate();
			}
		}

		/// <summary>
		/// Panel结束颜色
		/// </summary>
		[DisplayName("Panel结束颜色")]
        [DefaultValue(typeof(Color), "244, 247, 252")]

        public Color PanelColorE
		{
			get
			{
                return _panelColorE;
			}
			set
			{
                _panelColorE = value;
				this.Invalidate();
			}
		}

        
        [DefaultValue(typeof(Color), "165, 165, 165")]
        public Color BorderColor
        {
            get { return _borderColor; }
            // The caption is given the same border colour, so the title bar and the body outline
            // match.
            set { _borderColor = value; _caption.BorderColor = value; this.Invalidate(); }
        }

        #region Cap属性
        /// <summary>
        /// Sets the caption height, the top DockPadding and, through the caption's Height, the
        /// collapsed height.
        /// </summary>
        private int _iCaptionHeigh = 20;
        /// <summary>
        /// 标题栏
        /// </summary>
        [DisplayName("标题"), DefaultValue("")]
        public string Caption
        {
            get { return _caption.Caption; }
            set { _caption.Caption = value; }
        }

        /// <summary>
        /// 标题栏的颜色
        /// </summary>
        [DisplayName("标题栏颜色"), DefaultValue(typeof(Color), "Black")]
        public Color CaptionColor
        {
            get { return this._caption.ActiveTextColor; }
            set { this._caption.ActiveTextColor = value; }
        }

        /// <summary>
        /// 标题栏的字体
        /// </summary>
        [DisplayName("标题栏字体"), DefaultValue(typeof(Font), "Tahoma, 9pt, style=Bold")]
        public Font CaptionFont
        {
            get { return this._caption.Font; }
            set { this._caption.Font = value; }
        }



        /// <summary>
        /// 标题栏高度
        /// </summary>
        [DefaultValue(20), DisplayName("标题栏高度")]
        public int CaptionHeigh
        {
            get { return _iCaptionHeigh; }
            set
            {
                _iCaptionHeigh = value;
                // The caption sits at y = 2, so a top padding of height + 2 keeps docked children
                // below it; right and bottom padding of 6 leave room for the 5-pixel shadow.
                this.DockPadding.Top = _iCaptionHeigh + 2;
                this.DockPadding.Left = 2;
                this.DockPadding.Right = 6;
                this.DockPadding.Bottom = 6;
                _caption.Location = new Point(2, 2);
                // The caption runs from x = 2 to Width - 6, keeping clear of the right shadow
                // strip; a 315-pixel-wide panel gives a 307-pixel caption.
                _caption.Size = new Size(this.Width - 8, _iCaptionHeigh);
                _caption.AllowActive = true;
                _caption.Active = true;
            }

        }

        /// <summary>
        /// 标题栏背景
        /// </summary>
        [DisplayName("标题栏背景")]
        public Image CaptionBackGround
        {
            get { return _caption.BackgroundImage; }
            set { _caption.BackgroundImage = value; }
        }


        /// <summary>
        /// 标题栏图片
        /// </summary>
        [DisplayName("标题栏图片")]
        public Image CaptionImage
        {
            get { return _caption.CaptionImage; }
            set { _caption.CaptionImage = value; }
        }

        /// <summary>
        /// The designer uses this ShouldSerialize/Reset pair to decide whether to persist
        /// CaptionImage and what to restore it to.
        /// </summary>
        public bool ShouldSerializeCaptionImage()
        {
            return _caption.CaptionImage != Resources.TopLeft;
        }

        public void ResetCaptionImage()
        {
            _caption.CaptionImage = Resources.TopLeft;
        }
        #endregion

        #region 图片属性
        private Image _InerImage = null;
        /// <summary>
        /// 背景图像
        /// </summary>
        [DefaultValue(null), DisplayName("背景图像")]
        public Image InerImage
        {
            get { return _InerImage; }
            set { _InerImage = value; }
        }

        private Padding _imagePadding = new Padding(0);
        /// <summary>
        /// 背景图像边距
        /// </summary>
        [DefaultValue(typeof(Padding), "0,0,0,0"), DisplayName("背景图像边距")]
        public Padding ImagePadding
        {
            get { return _imagePadding; }
            set { _imagePadding = value; }
        }
        #endregion 

        #region 属性变更
        private bool canCollapse = false;
        /// <summary>
        /// 是否可以折叠
        /// </summary>
        [DefaultValue(false), DisplayName("是否可以折叠")]
        public bool CanCollapse
        {
            get
            {
                return canCollapse;
            }
            set
            {
                canCollapse = value;
                // The caption only changes its cursor when collapsing is allowed.
                _caption.IsSetCursor = canCollapse;
                if (!canCollapse)
                {
                    // TopLeft_E is the image for a panel that cannot collapse, and TopLeft is the
                    // one for a panel that can.
                    _caption.CaptionImage = Resources.TopLeft_E;
                    _caption.Invalidate();
                }
                else
                {
                    _caption.CaptionImage = Resources.TopLeft;
                    _caption.Invalidate();
                }
            }
        }
        #endregion


        #region 折叠属性
        /// <summary>
        /// Kept in step with the height by OnResize as well as by the Collapsed setter.
        /// </summary>
        private bool _collapsed = false;
        /// <summary>
        /// 是否折叠
        /// </summary>
        [DisplayName("是否折叠"), DefaultValue(false)]
        public bool Collapsed
        {
            get
            {
                return this._collapsed;
            }
            set
            {
                    if (value)
                    {
					_collapsed = value;
                    // With the default caption height of 20 the panel shrinks to 26; OnResize then
                    // finds a height no greater than 26, keeps _collapsed true and leaves
                    // oldHeight unchanged.
                    this.Height = _caption.Height + 6;
                    }
                    else
                    {
						_collapsed = value;
                        // Restores the last expanded height recorded by OnResize; OnResize then
                        // sees a height above caption + 6 and records it again.
                        this.Height = oldHeight;
                    }
                    // Raised on every assignment, even when the value is unchanged.
                    if (CollaspeChanged != null)
                        CollaspeChanged.Invoke(this, value);
            }
        }
        #endregion

        #region 控件阴影属性

        /// <summary>
        /// Static, so each shadow bitmap is created once and shared by every CaptionPanel instance.
        /// </summary>
        private static Image shadowDownRight = new Bitmap(Resources.tshadowdownright);
        private static Image shadowDownLeft = new Bitmap(Resources.tshadowdownleft);
        private static Image shadowDown = new Bitmap(Resources.tshadowdown);
        private static Image shadowRight = new Bitmap(Resources.tshadowright);
        private static Image shadowTopRight = new Bitmap(Resources.tshadowtopright);

        /// <summary>
        /// shadowSize is the thickness of the shadow strips and corners; shadowMargin offsets the
        /// shadow's start from the top and left edges.
        /// </summary>
        private int				shadowSize = 5;
        private int             shadowMargin = 2;
        #endregion

        /// <summary>
        /// 当前折叠状态时的高度
        /// </summary>
        [Browsable(false)]
        public int ExpendHeight
        {
            // Reads and writes the same oldHeight field as OldHeight.
            get { return oldHeight; }
            set { oldHeight = value; }
        }


        #endregion

        #region 字段变量

        private CaptionLable _caption = new CaptionLable();
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region 构造函数
        public CaptionPanel()
        {
			// These three styles together give flicker-free, fully owner-drawn painting through
			// OnPaint.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
            // Adding the caption triggers OnControlAdded, so the caption also gets the Dock and
            // Location handlers.
            this.Controls.Add(_caption);
            // Runs the setter so the caption and DockPadding are laid out at the default height of
            // 20.
            CaptionHeigh = _iCaptionHeigh;
            oldHeight = Height;
            _caption.OnImageClick += new EventHandler(_caption_OnImageClick);
            _caption.MouseDown += new MouseEventHandler(_caption_MouseDown);
            // canCollapse is still its initial false here, so a new panel always starts with the
            // TopLeft_E image.
            if (!canCollapse)
            {
                _caption.CaptionImage = Resources.TopLeft_E;
            }
        }

        private void _caption_MouseDown(object sender, MouseEventArgs e)
        {
            // The caption's event arguments are passed on unchanged, so the coordinates stay
            // relative to the caption, which sits at (2, 2).
            this.OnMouseDown(e);
        }

        int oldHeight = 0;

        /// <summary>
        /// 折叠前的高度
        /// </summary>
        [DisplayName("折叠前大小"), Browsable(false)]
        public int OldHeight
        {
            get { return oldHeight; }
            set { oldHeight = value; }
        }
        #endregion
        /// <summary>
        /// Clicks are ignored unless CanCollapse is true; Collapsed raises CollaspeChanged before
        /// the image is swapped.
        /// </summary>
        void _caption_OnImageClick(object Sender, EventArgs e)
        {
            if (canCollapse)
            {
                // A collapsed panel shows the expand image; an expanded one shows TopLeft, as
                // CanCollapse sets it.
                if (!_collapsed)
                {
                    Collapsed = true;
                    this.Height = _caption.Height + 6;
                    // treemenuleft_f2 marks the collapsed state.
                    _caption.CaptionImage = Resources.treemenuleft_f2;
                }
                else
                {
                    Collapsed = false;
                    this.Height = oldHeight;
                    _caption.CaptionImage = Resources.TopLeft;
                }
            }
        }
        /// <summary>
        /// Paints in layers: base panel, tiled shadow strips, shadow corners, gradient body, then
        /// border. For a 315 x 261 panel the body is 308 x 254 at (1, 1), which leaves the shadow
        /// at x 310 to 315 and y 256 to 261.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            System.Drawing.Graphics graphics = e.Graphics;
            TextureBrush rightBrush = new TextureBrush(shadowRight, System.Drawing.Drawing2D.WrapMode.Tile);
            TextureBrush downBrush = new TextureBrush(shadowDown, System.Drawing.Drawing2D.WrapMode.Tile);
            // Moving the brush origin to the strip's edge makes the tiles line up with the strip
            // rather than with the control origin.
            downBrush.TranslateTransform(0, this.Height - shadowSize);
            rightBrush.TranslateTransform(this.Width - shadowSize, 0);

            // Starts at x = 7, past the down-left corner at x 2 to 7, and is Width - 12 wide, so
            // at width 315 it ends at 310, where the down-right corner begins.
            Rectangle rcDown = new Rectangle(shadowSize + shadowMargin, Height - shadowSize,
                Width - (2 * shadowSize + shadowMargin), shadowSize);
            // Spans y = 7 to Height - 5, between the top-right corner (y 2 to 7) and the
            // down-right corner.
            Rectangle rcRight = new Rectangle(Width - shadowSize, shadowSize + shadowMargin,
                shadowSize, Height - (2 * shadowSize + shadowMargin));

            graphics.FillRectangle(downBrush, rcDown);
            graphics.FillRectangle(rightBrush, rcRight);

            graphics.DrawImage(shadowTopRight, new System.Drawing.Rectangle(Width - shadowSize, shadowMargin, shadowSize, shadowSize));
            graphics.DrawImage(shadowDownRight, new System.Drawing.Rectangle(Width - shadowSize, Height - shadowSize, shadowSize, shadowSize));
            graphics.DrawImage(shadowDownLeft, new System.Drawing.Rectangle(shadowMargin, Height - shadowSize, shadowSize, shadowSize));

            Rectangle rcBody = new Rectangle(1, 1, this.Width - (shadowSize + 2), this.Height - (shadowSize + 2));

            // LinearGradientBrush throws when the rectangle has zero width or height, which
            // happens when the panel is very small.
            if (rcBody.Height > 0 && rcBody.Width > 0)
            {
                using (System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(rcBody, PanelColorS, PanelColorE, 1.0F, true))
                {
                    graphics.FillRectangle(brush, rcBody);
                }
            }


            using (Pen pen = new Pen(BorderColor))
            {
                graphics.DrawRectangle(pen, rcBody);
            }
            // The texture brushes are not in using blocks, so they are disposed here once drawing
            // is finished.
            rightBrush.Dispose(); 
            downBrush.Dispose();
            rightBrush = null;
            downBrush = null;
        }

        /// <summary>
        /// Any height of caption + 6 or less counts as collapsed, even when set from outside; this
        /// path changes _collapsed without raising CollaspeChanged. Only expanded heights are
        /// stored, so expanding later returns to the last one.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            _caption.Location = new Point(2, 2);
            _caption.Size = new Size(this.Width - 8, _iCaptionHeigh);
            if (Height > _caption.Height + 6)
                _collapsed = false;
            else
                _collapsed = true;
            if (!_collapsed)
                oldHeight = Height;
            Invalidate();
            base.OnResize(e);
        }

        /// <summary>
        /// Each child control, the caption included, gets both handlers; OnControlRemoved detaches
        /// them.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            e.Control.DockChanged += new EventHandler(Control_DockChanged);
            e.Control.LocationChanged += new EventHandler(Control_LocationChanged);

        }

        void Control_LocationChanged(object sender, EventArgs e)
        {
            if (sender is Button)
            {
                // Debug.Print is conditional on DEBUG, so release builds drop this call.
                Debug.Print((sender as Button).Location.ToString());
            }
        }

        void Control_DockChanged(object sender, EventArgs e)
        {
            // Same padding values as the CaptionHeigh setter, applied again so a newly docked
            // child does not cover the caption or the shadow.
            DockPadding.Top = _iCaptionHeigh + 2;
            DockPadding.Right = 6;
            DockPadding.Left = 2;
            DockPadding.Bottom = 6;
        }
        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            // Removing a new delegate instance still detaches the handler, because delegates to
            // the same method and target compare equal.
            e.Control.DockChanged -= new EventHandler(Control_DockChanged);
            e.Control.LocationChanged -= new EventHandler(Control_LocationChanged);
        }

        #region ISupportInitialize 成员

        public void BeginInit()
        {

        }

        /// <summary>
        /// Runs after the designer has set the properties, so when CanCollapse is false it replaces
        /// any CaptionImage assigned during initialization with TopLeft_E.
        /// </summary>
        public void EndInit()
        {
            if (!canCollapse)
            {
                _caption.CaptionImage = Resources.TopLeft_E;
            }

        }

        #endregion

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // CaptionPanel
            //
            this.Size = new System.Drawing.Size(315, 261);
            this.ResumeLayout(false);

        }

    }

    #region 阴影属性
    /// <summary>
    /// A DefaultValueAttribute whose default is a resource image chosen by index: 0 gives TopLeft,
    /// 1 gives TopRight and any other index gives null. The (string)null cast picks one base
    /// constructor out of the overloads that would otherwise be ambiguous.
    /// </summary>
    internal class DefaultImageAttribute : DefaultValueAttribute
    {
        private	int		_ImageIndex = 0;

        public DefaultImageAttribute(int ImageIndex) : base((string)null)
        {
            _ImageIndex = ImageIndex;
        }

        public override object Value
        {
            get
            {
                switch (_ImageIndex)
                {
                    case 0:
                        return Resources.TopLeft;
                    case 1:
                        return Resources.TopRight;
                    default:
                        return null;
                }
            }
        }
    } 
    #endregion
}
