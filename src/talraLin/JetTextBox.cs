/*
 * A TextBox that paints its own border, shows prompt text while empty and unfocused, and can
 * restrict its content to one numeric type. WndProc lets the base control handle each message,
 * then draws a rectangle over the whole window whose color and width follow HotTrack, focus and
 * mouse-over state. A _drawPrompt flag, cleared on focus and set on focus loss, decides whether
 * DrawTextPrompt paints PromptText in the empty box. InputType selects the parse IsValid applies
 * to the would-be text from key presses, pastes and Text assignments; OnLeave then clears invalid
 * text and normalises zero.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace talraLin
{
    [ToolboxItem(true),
    ToolboxBitmap(typeof(System.Windows.Forms.TextBox))]
    public class JetTextBox : System.Windows.Forms.TextBox
    {
        #region 初始化设置
        const int WM_SETFOCUS = 0x07;
        const int WM_KILLFOCUS = 0x08;
        const int WM_ERASEBKGND = 14;
        const int WM_PAINT = 0x0f;
      
        /// <summary>
        /// When true, the border reacts to focus and mouse-over; when false it is always one pixel
        /// in BorderColor.
        /// </summary>
        private bool _HotTrack = true;
        [DefaultValue(true),
        System.ComponentModel.Description("获得或设置一个值，指示当鼠标经过控件时控件边框是否发生变化。只在控件的BorderStyle为FixedSingle时有效"),
        System.ComponentModel.Category("平台属性"),]
        public bool HotTrack
        {
            get
            {
                return this._HotTrack;
            }
            set
            {
                this._HotTrack = value;
                this.Invalidate();
            }
        }

        private Color _BorderColor = Color.FromArgb(100, 202, 216);
        [    System.ComponentModel.Description("获得或设置控件的边框颜色"),
            DefaultValue(typeof(Color), "100, 202, 216"),
        System.ComponentModel.Category("平台属性"),]
        public Color BorderColor
        {
            get
            {
                return this._BorderColor;
            }
            set
            {
                this._BorderColor = value;
                this.Invalidate();
            }
        }

        private Color _HotColor = Color.Coral;
        [
        System.ComponentModel.Description("获得或设置控件得到焦点时控件的边框颜色。只在控件的BorderStyle为FixedSingle时有效"),
        System.ComponentModel.Category("平台属性"), DefaultValue(typeof(Color), "255,127,80"),]
        public Color HotColor
        {
            get
            {
                return this._HotColor;
            }
            set
            {
                this._HotColor = value;
                this.Invalidate();
            }
        }


        private Color _MouseOverColor = Color.CornflowerBlue;
        [
        DefaultValue(typeof(Color), "100,149,237"),

        System.ComponentModel.Description("获得或设置当鼠标经过控件时控件的边框颜色。只在控件的BorderStyle为FixedSingle时有效"),
        System.ComponentModel.Category("平台属性")]
        public Color MouseOverColor
        {
            get
            {
                return this._MouseOverColor;
            }
            // Unlike the other color setters this one does not repaint; the new color shows at the
            // next border redraw.
            set
            {
                this._MouseOverColor = value;
            }
        }

        //是否鼠标经过控件
        private bool _IsMouseOver = false;
        public JetTextBox()
        {
            // The custom border is drawn only for FixedSingle, so it is set here.
            this.BorderStyle = BorderStyle.FixedSingle;
           
            InputType = EditType.Text;

        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // No repaint here: the hover color appears at the next paint or border redraw.
            this._IsMouseOver = true;
            base.OnMouseMove(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            // Clears the hover flag and repaints so the border returns to its normal color.
            _IsMouseOver = false;
            if (this._HotTrack)
            {
                this.Invalidate();
            }
            base.OnMouseLeave(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            if (this._HotTrack)
            {
                this.Invalidate();
            }
            base.OnGotFocus(e);
        }
        protected override void OnLostFocus(EventArgs e)
        {
            if (this._HotTrack)
            {
                this.Invalidate();
            }
            base.OnLostFocus(e);
        }
        #endregion
        #region 控件重画
        //获取控件设备句柄
        [DllImport("user32.dll", EntryPoint = "GetWindowDC")]
        private static extern IntPtr GetWindowDC(IntPtr hWnd);
        //释放控件设备句柄
        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        protected override void WndProc(ref Message m)
        {
            //先让控件处理消息
            base.WndProc(ref m);
            // Focus messages toggle the prompt: it hides while the box has focus and returns when
            // focus leaves.
            switch (m.Msg)
            {
                case WM_SETFOCUS:
                    _drawPrompt = false;
                    break;
                case WM_KILLFOCUS:
                    _drawPrompt = true;
                    break;
            }
            // With UserPaint off the prompt is drawn here after the native paint; with UserPaint
            // on, OnPaint draws it instead.
            if (m.Msg == WM_PAINT && _drawPrompt && this.Text.Length == 0
               && !this.GetStyle(ControlStyles.UserPaint))
                DrawTextPrompt();
            //如果是重画消息 
            if (m.Msg == WM_PAINT || m.Msg == 0x133)
            {
                // GetWindowDC covers the whole window, border included, so the rectangle can be
                // drawn over the native edge; on failure the method returns with nothing to
                // release.
                IntPtr windowDC = GetWindowDC(m.HWnd);
                if (windowDC.ToInt32() == 0)
                {
                    return;
                }

                //如果控件是用FixedSingle边框
                if (this.BorderStyle == BorderStyle.FixedSingle)
                {
                    Pen pen = null;
                    Color color;
                    float f;
                    // HotTrack on: focused gives HotColor at width 2, unfocused gives
                    // MouseOverColor or BorderColor at width 1. HotTrack off: BorderColor at width
                    // 1.
                    if (this._HotTrack)
                    {
                        f = 2;
                        if (this.Focused)
                        {
                            color = this._HotColor;
                        }
                        else
                        {
                            f = 1;
                            if (this._IsMouseOver)
                            {
                                color = this._MouseOverColor;
                            }
                            else
                            {
                                color = this._BorderColor;
                            }
                        }
                        pen = new Pen(color, f);
                    }
                    else pen = new Pen(this._BorderColor, 1);
                    Graphics g = Graphics.FromHdc(windowDC);
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    // Width - 1 and Height - 1 keep the right and bottom edges inside the window;
                    // a 100x20 box draws from (0,0) to (99,19).
                    g.DrawRectangle(pen, 0, 0, this.Width - 1, this.Height - 1);
                    pen.Dispose();
                    g.Dispose();
                }
                m.Result = IntPtr.Zero;
                // Released on every path after a successful GetWindowDC, including non-FixedSingle
                // borders where nothing is drawn.
                ReleaseDC(m.HWnd, windowDC);
            }
        }

        protected override void OnEnter(EventArgs e)
        {
            // With FocusSelect on, entering a non-empty box selects all its text so typing
            // replaces it.
            if (this.Text.Length > 0 && _focusSelect) this.SelectAll();
            base.OnEnter(e);
        }

        protected override void OnTextAlignChanged(EventArgs e)
        {
            base.OnTextAlignChanged(e);
            // Repaints so the prompt follows the new alignment.
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_drawPrompt && this.Text.Length == 0)
                DrawTextPrompt(e.Graphics);
        }

        protected virtual void DrawTextPrompt()
        {
            // Used from WndProc, which has no PaintEventArgs, so a Graphics is created for the
            // control and disposed after drawing.
            using (Graphics g = this.CreateGraphics())
            {
                DrawTextPrompt(g);
            }
        }

        protected virtual void DrawTextPrompt(Graphics g)
        {
            TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding;
            Rectangle rect = this.ClientRectangle;
            // Alignment flags mirror TextAlign; the rectangle moves one pixel down, and also one
            // right for left alignment.
            switch (TextAlign)
            {
                case HorizontalAlignment.Center:
                    flags |= TextFormatFlags.HorizontalCenter;
                    rect.Offset(0, 1);
                    break;
                case HorizontalAlignment.Left:
                    flags |= TextFormatFlags.Left;
                    rect.Offset(1, 1);
                    break;
                case HorizontalAlignment.Right:
                    flags |= TextFormatFlags.Right;
                    rect.Offset(0, 1);
                    break;
            }
            string spCaption = _promptText;
            // In the designer an empty prompt falls back to the control's Name, so the empty box
            // still shows some text.
            if (this.DesignMode && string.IsNullOrEmpty(_promptText))
                spCaption = this.Name;
            TextRenderer.DrawText(g, spCaption, _promptFont, rect, _promptColor, this.BackColor, flags);
        }
        #endregion
        #region Private variables

        /// <summary>
        /// Selects the parse IsValid applies; Text accepts anything.
        /// </summary>
        public enum EditType { Text, Currency, Decimal, Single, Double, SmallInteger, Integer, LargeInteger };

        private EditType m_inpType;

        #endregion

        #region Property

        [Category("平台属性")]
        [DefaultValue(EditType.Text)]
        [Description("Sets the numeric type allowed")]
        public EditType InputType
        {
            get
            {
                return this.m_inpType;
            }
            set
            {
                this.m_inpType = value;
            }
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // An assignment that fails IsValid is dropped and the old text stays.
                if (IsValid(value, true))
                    base.Text = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns whether val is acceptable for InputType. user is true while editing, where a
        /// lone "-" must pass so a negative number can be typed; OnLeave passes false so a lone "-"
        /// is rejected there. Empty text is always valid.
        /// </summary>
        private bool IsValid(string val, bool user)
        {
            bool bRes = true;

            if (this.m_inpType == EditType.Text)
                return true;

            if (val.Equals("") || val.Equals(string.Empty))
                return bRes;

            if (user)
            {
                if (val.Equals("-"))
                    return bRes;
            }

            // Each case parses with the current culture and lets any format or overflow exception
            // fall to the catch, so "40000" fails SmallInteger because it exceeds the Int16 range.
            try
            {
                switch (this.m_inpType)
                {
                    case EditType.Currency:
                        decimal cur = decimal.Parse(val);
                        int dec = val.IndexOf(".");
                        // Substring from the dot includes the dot, so at most two decimals pass:
                        // "12.34" leaves ".34" (3, valid), "12.345" leaves ".345" (4, invalid).
                        if (dec != -1)
                            bRes = (val.Substring(dec).Length <= 3);
                        break;

                    case EditType.Single:
                        float flt = float.Parse(val);
                        break;

                    case EditType.Double:
                        double dbl = double.Parse(val);
                        break;

                    case EditType.Decimal:
                        decimal dml = decimal.Parse(val);
                        break;

                    case EditType.SmallInteger:
                        short sml = Int16.Parse(val);
                        break;

                    case EditType.Integer:
                        int inl = Int32.Parse(val);
                        break;

                    case EditType.LargeInteger:
                        long gnl = Int64.Parse(val);
                        break;
                    default:
                        // Reached only for a value outside the enum; the catch turns it into
                        // false.
                        throw new ApplicationException();

                }
            }
            catch
            {
                bRes = false;
            }
            return bRes;
        }


        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            // Ctrl+V and Shift+Insert: the clipboard text is spliced in place of the current
            // selection, and returning true swallows the paste when the result fails IsValid.
            if (keyData == (Keys.V | Keys.Control) ||
                keyData == (Keys.Insert | Keys.Shift))
            {
                IDataObject dataObj;

                dataObj = Clipboard.GetDataObject();
                string val = this.Text.Substring(0, this.SelectionStart) + (string)dataObj.GetData(DataFormats.Text) +
                            this.Text.Substring(this.SelectionStart + this.SelectionLength);
                if (!this.IsValid(val, true))
                    return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnLeave(System.EventArgs e)
        {
            // On leaving, invalid text (a lone "-" included) is cleared and any zero value, such
            // as "-0" or "0.00", becomes "0". Double.Parse with NumberStyles.Any accepts any text
            // that passed IsValid here, a trailing sign ("5-") included.
            if (this.m_inpType != EditType.Text && this.Text != "")
            {
                string val = this.Text;
                if (!this.IsValid(val, false))
                    this.Text = "";
                else if (Double.Parse(val, System.Globalization.NumberStyles.Any) == 0)
                    this.Text = "0";
            }

            base.OnLeave(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            char chr = e.KeyChar;

            // Control characters such as Backspace skip the check and pass straight through.
            if (!char.IsControl(chr))
            {
                // Spaces are refused in numeric modes because the numeric parses accept leading
                // and trailing white space, so " 5" would otherwise pass.
                if (this.m_inpType != EditType.Text && chr.ToString() == " ")
                {
                    e.Handled = true;
                    return;
                }

                // Builds the text as it would be after the key replaces the selection; Handled
                // drops the key if that text is invalid.
                string val = this.Text.Substring(0, this.SelectionStart) + chr.ToString() +
                    this.Text.Substring(this.SelectionStart + this.SelectionLength);

                if (!IsValid(val, true))
                {
                    e.Handled = true;
                }
            }

            base.OnKeyPress(e);
        }
        #endregion

        #region Textbox prompt

        private bool _focusSelect = true;
        /// <summary>
        /// Starts true so the prompt shows before the box first gets focus.
        /// </summary>
        private bool _drawPrompt = true;
        private string _promptText = string.Empty;
        private Color _promptColor = SystemColors.GrayText;
        private Font _promptFont = null;

        [DefaultValue(true)]
        [Category("平台属性")]
        [Browsable(true)]
        [Description("Automatically select the text when control receives the focus.")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public bool FocusSelect
        {
            get { return _focusSelect; }
            set { _focusSelect = value; }
        }

        [Category("平台属性")]
        [Browsable(true)]
        [Description("The prompt text to display when there is nothing in the Text property.")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public string PromptText
        {
            get
            {
                return _promptText;
            }
            set
            {
                // Stored trimmed, so a whitespace-only prompt counts as empty and in design mode
                // then shows the Name.
                _promptText = value.Trim();
                this.Invalidate();
            }
        }

        [DefaultValue(typeof(Color), "172,168,153")]
        [Category("平台属性")]
        [Browsable(true)]
        [Description("The ForeColor to use when displaying the PromptText.")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public Color PromptForeColor
        {
            get
            {
                return _promptColor;
            }
            set
            {
                _promptColor = value;
                this.Invalidate();
            }
        }

        [DefaultValue(null)]
        [Category("平台属性")]
        [Browsable(true)]
        [Description("The Font to use when displaying the PromptText.")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public Font PromptFont
        {
            get
            {
                return _promptFont;
            }
            set
            {
                _promptFont = value;
                this.Invalidate();
            }
        }


        #endregion

    }

}
