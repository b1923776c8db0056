/*
 * Extends the date picker so it can hold a null value: Value returns null while _isNull is set,
 * and the control shows the NullValue text instead of a date. The base picker is kept on its
 * Custom format, and every visible layout is pushed into base.CustomFormat, either as a culture
 * date pattern chosen by Format or as the quoted null text. Assigning null or DBNull, or pressing
 * Delete, enters the null state. Assigning a date, or opening or closing the calendar while null,
 * leaves it and reapplies the format. While null, a click or focus entry opens the calendar by
 * simulating Alt+Down.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.VisualStyles;

namespace talraLin
{
    [ToolboxBitmap(typeof(DateTimePicker))]
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class altaTecDateTimePicker : System.Windows.Forms.DateTimePicker
    {
        /// <summary>
        /// True while the control is in the null state; Value, Format, CustomFormat and WndProc all
        /// branch on it.
        /// </summary>
        private bool _isNull;
        private string _customFormat;
        private String _nullValue = "请选择时间";
        private string _formatAsString;
        private DateTimePickerFormat _format = DateTimePickerFormat.Long;

        /// <summary>
        /// Mirrors the layout of the Win32 NMHDR header so WndProc can read the notification code
        /// from a WM_NOTIFY lParam.
        /// </summary>
        struct NMHDR
        {
            public IntPtr HwndFrom;
            public int IdFrom;
            public int Code;
        }

        public altaTecDateTimePicker()
        {
            // The base stays on Custom for the control's whole life and is set before Format, so
            // the pattern pushed through FormatAsString is what gets displayed. _isNull starts
            // false, so the Long assignment below applies the culture's long date pattern at once.
            base.Format = DateTimePickerFormat.Custom;
            NullValue = " ";            // the default
            Format = DateTimePickerFormat.Long; //default
        }

        #region External Methods

        [DllImport("user32.dll")]
        static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, uint dwExtraInfo);

        #endregion

        #region Public Properties
        [Bindable(true)]
        [Browsable(false)]      // this is overridden
        public Object Value
        {
            get
            {
                // While null, the date still held by the base is hidden and null is returned.
                if (_isNull) return null;
                else return base.Value;
            }
            set
            {
                if (value == null || value == System.DBNull.Value)
                {
                    SetToNullValue();
                }
                else
                {
                    // Leaves the null state first so the date pattern is restored, then writes the
                    // date only when it differs; a non-DateTime object makes the cast throw
                    // InvalidCastException.
                    SetToDateTimeValue();
                    if (base.Value != (DateTime)value) base.Value = (DateTime)value;
                }
            }
        }

        [
        Browsable(true),
        DefaultValue(DateTimePickerFormat.Long),
        TypeConverter(typeof(Enum))
        ]
        public new DateTimePickerFormat Format
        {
            get { return _format; }
            set
            {
                _format = value;
                // In the null state the new format is only stored; SetToDateTimeValue applies it
                // later, so the null text stays on screen until then.
                if (!_isNull) SetFormat();
                OnFormatChanged(EventArgs.Empty);
            }
        }

        public new string CustomFormat
        {
            get { return _customFormat; }
            set
            {
                _customFormat = value;
                if (!_isNull) SetFormat();
            }
        }

        /// <summary>
        /// The string to display when the control is in a NULL state
        /// </summary>
        [DefaultValue(" ")]
        [Category("Behavior")]
        [Description("The string used to display null values in the control")]
        [Browsable(true)]
        public string NullValue
        {
            get { return _nullValue; }
            set { _nullValue = value; }
        }
        #endregion

        #region Private Properties
        //this is the internally stored format string
        private string FormatAsString
        {
            get { return _formatAsString; }
            set
            {
                _formatAsString = value;
                // Every write also goes to the base so the chosen pattern is displayed
                // immediately.
                base.CustomFormat = value;
            }
        }
        #endregion

        #region Private Methods
        private void SetFormat()
        {
            // first, get current culture
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            DateTimeFormatInfo dateTimeFormatInfo = currentCulture.DateTimeFormat;

            switch (_format)
            {
                case DateTimePickerFormat.Long:         // uses the current culture's long date format
                    FormatAsString = dateTimeFormatInfo.LongDatePattern;
                    break;
                case DateTimePickerFormat.Short:        // uses the current culture's short date format
                    FormatAsString = dateTimeFormatInfo.ShortDatePattern;
                    break;
                case DateTimePickerFormat.Time:         // uses the current culture's time format
                    FormatAsString = dateTimeFormatInfo.ShortTimePattern;
                    break;
                case DateTimePickerFormat.Custom:
                    // Uses this class's CustomFormat rather than the base one, which holds
                    // whatever is currently displayed.
                    FormatAsString = CustomFormat;
                    break;
                         
                default:
                    break;
            }
        }
        private void SetToNullValue()
        {
            _isNull = true;
            // Single quotes make the base treat the null text as a literal rather than as format
            // specifiers; a null or empty NullValue shows a single space instead.
            base.CustomFormat = ((_nullValue != null) && (_nullValue != string.Empty)) ? "'" + _nullValue + "'" : " ";

        }
        private void SetToDateTimeValue()
        {
            // Only a change from null to a date reapplies the format and raises ValueChanged, so
            // repeated date assignments do not raise it here.
            if (_isNull) // only change the format if needed
            {
                SetFormat();
                _isNull = false;
                OnValueChanged(new EventArgs());
            }
        }
        #endregion

        #region Overrides
        // intercept messages destined for the drop-down calendar and determine if they're a DTNs_DROPDOWN message
        // if it is a DTN_DROPDOWN message, then the calendar is showing and we can set the date accordingly (i.e. today)
        protected override void WndProc(ref Message m)
        {
            const int WM_NOTIFY = 0x4E;
            const int DTN_DROPDOWN2 = -746;
            const int DTN_CLOSEUP2 = -722;

            const int WM_LBUTTONDOWN = 0x0201;

            const int WM_ERASEBKGND = 0x0014;

            // While null, opening or closing the calendar turns the control back into a date, and
            // a left click opens the calendar.
            if (_isNull)
            {
                if (m.Msg == WM_NOTIFY)
                {
                    NMHDR nmhdr = (NMHDR)m.GetLParam(typeof(NMHDR));
                    if ((nmhdr.Code == DTN_DROPDOWN2) || (nmhdr.Code == DTN_CLOSEUP2))
                        SetToDateTimeValue();
                }
                else if (m.Msg == WM_LBUTTONDOWN)
                    ShowDropup();
            }
            // Background erasing is done here by filling the client area with BackColor, and the
            // message is not passed to the base.
            if (m.Msg == WM_ERASEBKGND)
            {
                Graphics g = Graphics.FromHdc(m.WParam);
                using (SolidBrush brush = new SolidBrush(base.BackColor))
                    g.FillRectangle(brush, this.ClientRectangle);
                g.Dispose();
            }
            else
                base.WndProc(ref m);

        }


        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Delete clears the value through the Value setter, which switches the display to
                // the null text.
                Value = null;       //this will internally indicate the control is null
                OnValueChanged(EventArgs.Empty);
            }

            base.OnKeyUp(e);
        }

        protected override void OnValueChanged(EventArgs eventargs)
        {
            base.OnValueChanged(eventargs);
        }

        void ShowDropup()
        {
            const byte VK_LMENU = 164;
            const byte VK_DOWN = 0x28;
            const uint KEYEVENTF_KEYUP = 0x0002;

            // Presses and releases Alt+Down in that order, the keystroke that opens the picker's
            // drop-down calendar.
            keybd_event(VK_LMENU, 0, 0, 0);
            keybd_event(VK_DOWN, 0, 0, 0);
            keybd_event(VK_DOWN, 0, KEYEVENTF_KEYUP, 0);
            keybd_event(VK_LMENU, 0, KEYEVENTF_KEYUP, 0);
        }

        protected override void OnEnter(EventArgs e)
        {
            // Entering a null control opens the calendar so the user can pick a date straight
            // away.
            if (_isNull) ShowDropup();
            base.OnEnter(e);
        }
        #endregion      // overrides
    }
}
