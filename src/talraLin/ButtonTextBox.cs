/*
 * A WinForms text box that hosts a small image button at its right edge, shown while the box has
 * focus; a click on it is raised as CmdClick. When a binding to Text appears, the control hooks
 * that binding's Format and Parse events and takes the bound field's type as DataType. Values are
 * turned into text, and text back into values, through Format, FormatInfo, a TypeConverter and a
 * static Parse(string, IFormatProvider) method found by reflection. Null and DBNull show as
 * NullText, and text equal to NullText is stored as DBNull.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace talraLin
{
	public class ButtonTextBox : System.Windows.Forms.TextBox
	{
		#region Members

		/// <summary>
		/// Command button click Eventhandler
		/// </summary>
		public event System.EventHandler CmdClick;
		/// <summary>
		/// Child control of the text box, created and placed in InitializeComponent, with its Click
		/// forwarded to CmdClick.
		/// </summary>
		private System.Windows.Forms.Button	_Button;
		private System.ComponentModel.Container components = null;
		private System.Type dataType;
		/// <summary>
		/// Static Parse(string, IFormatProvider) of DataType, or null when that type has none.
		/// </summary>
		private System.Reflection.MethodInfo parseMethod;
		/// <summary>
		/// The current binding on the Text property, kept so its handlers can be removed when the
		/// bindings change.
		/// </summary>
		private System.Windows.Forms.Binding	bd = null;
		private System.ComponentModel.TypeConverter typeConverter	= null;//类型转换
		private System.IFormatProvider formatInfo = null;
		private string nullText	= "";
		private string _Format = string.Empty;
		#endregion
	

		#region	Constructor
		public ButtonTextBox()
		{
			InitializeComponent();
			// Re-runs the binding lookup on every change to DataBindings, so conversion follows
			// whichever Text binding is current.
			this.DataBindings.CollectionChanged += new CollectionChangeEventHandler(DataBindings_CollectionChanged);
			this.SizeChanged += new EventHandler(ButtonTextBox_SizeChanged);
			this.Enter += new EventHandler(ButtonTextBox_Enter);
			this.Leave += new EventHandler(ButtonTextBox_Leave);
			this.PreviewKeyDown+=new PreviewKeyDownEventHandler(ButtonTextBox_PreviewKeyDown);
			this.KeyDown+=new KeyEventHandler(ButtonTextBox_KeyDown);
		}

		private void ButtonTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			
		}
		private void ButtonTextBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
		}
		private void ButtonTextBox_Leave(object sender, EventArgs e)
		{
			Button.Visible = false;
		}

		private void ButtonTextBox_Enter(object sender, EventArgs e)
		{
			Button.Visible = true;
		}

		private void ButtonTextBox_SizeChanged(object sender, EventArgs e)
		{
			// With a Fixed3D border the button sits 22 px from the right edge, otherwise 18 px;
			// for example, a width of 100 with Fixed3D gives x = 78.
			if(this.BorderStyle == BorderStyle.Fixed3D)
				_Button.Location = new Point(this.Width - 22, -1);
			else
				_Button.Location = new Point(this.Width - 18, -1);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			_Button = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _Button
			// 
			this._Button.BackColor = System.Drawing.Color.Transparent;
			this._Button.Cursor = System.Windows.Forms.Cursors.Default;
			this._Button.Dock = System.Windows.Forms.DockStyle.None;
			this._Button.Name = "_Button";
			this.Multiline = true;
			this.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.Height = 17;
			_Button.Size = new Size(19,19);
			_Button.Location = new Point(this.Width - 18, -1);	
			this._Button.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this._Button.TabIndex = 0;
			this._Button.Text = "";
			this._Button.Visible = false;
			this._Button.BackgroundImage = talraLin.Properties.Resources.detail;
			this._Button.BackgroundImageLayout =  ImageLayout.Zoom;
			this._Button.Click += new EventHandler(btnCommand_Click);
			// 
			// ButtonTextBox
			// 
			this.Controls.Add(this._Button);
			this.ResumeLayout(false);

		}

		#endregion
		#endregion

		#region	属性

		#region 数据绑定相关属性
		private void DataBindings_CollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			try
			{
				dataType = null;
				if(bd != null)
				{	
					// Detaches from the previous binding first, so a binding that is still present
					// is not handled twice after re-hooking.
					bd.Parse -= new ConvertEventHandler( this.bd_Parse );
					bd.Format -= new ConvertEventHandler( this.bd_Format );
				}

				bd = this.DataBindings["Text"];
				
				if( bd != null )
				{
					bd.Parse += new ConvertEventHandler( this.bd_Parse );
					bd.Format += new ConvertEventHandler( this.bd_Format );

					// Looks up the bound field's type by its field name among the binding
					// manager's item properties. Assigning through the DataType setter rebuilds
					// the converter and the parse method.
					if(bd.BindingManagerBase != null)
						DataType = bd.BindingManagerBase.GetItemProperties()[bd.BindingMemberInfo.BindingField].PropertyType;
				}
			}
			catch
			{
				throw;
			}
		}
		/// <summary>
		/// Gets and sets the Type of validation to use.
		/// </summary>
		[System.ComponentModel.DefaultValue(typeof(string))]
		[System.ComponentModel.Category("格式")]
		[System.ComponentModel.Description("文本框的数据类型")]
		public Type DataType {
			get {
				return dataType;
			}
			set {
				dataType = value;
				// For null or object no converter or parse method is built, and any earlier ones
				// are kept.
				if (dataType != null && dataType != typeof(object)) 
				{					
					typeConverter = TypeDescriptor.GetConverter(dataType);
					Type[] types = new Type[] {typeof(String), typeof(IFormatProvider)};
					// GetMethod returns null when the type has no public Parse(String,
					// IFormatProvider), and ParseValue then uses the converter.
					parseMethod = dataType.GetMethod("Parse", types);
				}
			}
		}
		/// <summary>
		/// The string that should be displayed and parsed for Null values.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("格式")]
		[System.ComponentModel.Description("值为Null要显示的值")]
		public string NullText {
			get {
				return nullText;
			}
			set {
				nullText = value;
			}
		}
		/// <summary>
		/// The format string that should be used for formatting and parsing.
		/// </summary>
		[Description("格式字符串"),
		DefaultValue(""),
		Category("格式")]
		public string Format {
			get {
			return _Format;
			}
			set {
				if (value == null) {
					value = string.Empty;
				}
            
				// Acts only when the value changes, so setting the same format again does not
				// invalidate.
				if (_Format == null || !_Format.Equals(value)) {
					_Format = value;
					// With no format string and a converter that cannot read strings, typed text
					// could not be turned back into a value, so the box becomes read-only.
					if (_Format.Length == 0 && typeConverter != null && !typeConverter.CanConvertFrom(typeof(string))) {
						this.ReadOnly = true;
					}
					this.Invalidate();
				}
			}
		}
		/// <summary>
		/// Returns or sets an object that controls
		/// formatting.  Normally left null.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
			public IFormatProvider FormatInfo {
			get {
				return formatInfo;
			}
			set {
				if (formatInfo == null || !formatInfo.Equals(value)) {
					formatInfo = value;
				}
			}
		}
		#endregion

		#region 数据转换实现
			
		private void bd_Format(object sender, ConvertEventArgs e)
		{
			try
			{
				// While the binding is inactive, e.Value is left as it came in.
				if(!bd.IsBinding)return;
				e.Value = FormatValue(e.Value);
			}
			catch( Exception ex )
			{
				throw ex;
			}
		}
		private void bd_Parse(object sender, ConvertEventArgs e)
		{
			try
			{
				if(!bd.IsBinding)return;

				e.Value = ParseValue(e.Value);
			}
			catch( Exception ex )
			{
				throw ex;
			}
		}
		/// <summary>
		/// Tries, in order, IFormattable.ToString with the format string, then the type converter,
		/// then a plain ToString through the catch. For example, 3.5m with Format "N2" gives "3.50"
		/// in a culture that uses a dot.
		/// </summary>
		private string FormatValue(object value)
		{			
			if(value is System.DBNull || value == null)
			{
				return NullText;
			}
			else
			{
				try
				{
					if(_Format != null && _Format.Length > 0 && value is IFormattable) 
						return ((IFormattable)value).ToString(_Format, formatInfo);
					else if(typeConverter != null && typeConverter.CanConvertTo(typeof(String)))
						return (String)typeConverter.ConvertTo(value, typeof(System.String));
					else
						throw new Exception();

				}
				catch
				{
					// Any failure above ends here; the null case has already returned, so
					// value.ToString() is what the user sees.
					if(value == null)
						return string.Empty;
					else
						return value.ToString();
				}
			}
		}			
		
		private object ParseValue( object value)
		{	
			try
			{
				if(NullText.Equals(value))
				return System.Convert.DBNull;
			
				// The reflected Parse is used only when a format string, a parse method and
				// FormatInfo are all present. For example, DataType decimal with a culture in
				// FormatInfo calls decimal.Parse(text, culture).
				if((_Format != null && _Format.Length > 0) && parseMethod != null && FormatInfo != null) 
				{
					object[] args = new Object[] {value, FormatInfo};
					// Static method, so the target is null; failures come wrapped in
					// TargetInvocationException.
					return parseMethod.Invoke(null, args);
				}
				else if(typeConverter != null && typeConverter.CanConvertFrom(typeof(String)))
					return typeConverter.ConvertFrom(value);
				else
					throw new Exception();
			}
			// Text that cannot be converted is not stored: the exception reaches the binding,
			// which keeps the stored value.
			catch(Exception)
			{
				throw;
			}
		}		
		#endregion	
		#region 按钮相关属性	
		/// <summary>
		/// Exposes the inner button so callers can change its image, size or style.
		/// </summary>
		public Button Button
		{
			get{return this._Button;}
		}
		public bool ShowButton
		{
			get{return Button.Visible;}
			// Sets visibility directly; the Enter and Leave handlers overwrite it on the next
			// focus change.
			set{Button.Visible = value;}
		}
		#endregion
		#endregion

		#region Method
		private void btnCommand_Click(object Sender, EventArgs e)
		{
			// Re-raises with the text box as sender, so subscribers see the text box rather than
			// the inner button.
			OnCmdClick(this, e);
		}
		protected void OnCmdClick(object Sender, EventArgs e)
		{
			if ( CmdClick != null)
				CmdClick(Sender, e);
		}
		protected override void OnBorderStyleChanged(EventArgs e)
		{
			base.OnBorderStyleChanged (e);
			switch (this.BorderStyle)
			{
				// Fixed3D changes only the flat style and leaves size and position to the
				// SizeChanged handler.
				case BorderStyle.Fixed3D:
					Button.FlatStyle = FlatStyle.Standard;
					break;
				case BorderStyle.FixedSingle:
					Button.Size = new Size(19,19);
					_Button.Location = new Point(this.Width - 18, -1);	
					break;
				case BorderStyle.None:
					Button.Size = new Size(19,19);
					_Button.Location = new Point(this.Width - 18, -1);	
					break;
			}
		}
		protected override void  OnMultilineChanged(EventArgs e)
		{
			base.OnMultilineChanged(e);
			// A single-line box is shorter, so the button drops to 16 px high; multiline keeps 19.
			if(this.Multiline == false)
			{
				Button.Size = new Size(19,16);
				
			}
			else
			{
				Button.Size = new Size(19,19);
			}
		}

		private void upTextBox_Enter(object Sender, EventArgs e)
		{
			if (ShowButton && !Button.Visible)
			{
				Button.Visible = true;
			}
		}

		private void upTextBox_Leave(object Sender, EventArgs e)
		{
			if (Button.Visible)
			{
				Button.Visible = false;
			}
		}
		#endregion
		
	}
}
