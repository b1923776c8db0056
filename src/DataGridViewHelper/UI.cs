/*
 * Draws row numbers and added/modified markers in the row headers of an attached DataGridView, and
 * keeps each column's order, width, fill weight, visibility and frozen state in a per-grid file.
 * Assigning the DataGridView property, or calling Init, hooks the grid's paint and column events.
 * When layout saving is on and the directory and name are not blank, it first loads the saved
 * layout. After that, width, order and visibility changes make SaveColunmSettingInfo rewrite the
 * whole layout, and Dispose unhooks those handlers. The nested converter controls how a UI
 * instance appears in a property grid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using System.Data;
using talraLin;
namespace DataGridViewHelper
{
    /// <summary>
    /// 用来封装DataGridView的用户界面（UI）
    /// 序列化类型
    /// </summary>
    [Serializable]
    public class UI
    {

        /// <summary>
        /// 无参数构造函数
        /// </summary>
        public UI()
        {

        }
        /// <summary>
        /// 带参数的构造函数
        /// </summary>
        /// <param name="dgv">关联的数据视图</param>
        public UI(DataGridView dgv)
        {
            // Only stores the grid. Unlike the DataGridView setter, this does not call Init, so
            // nothing is painted or saved until Init is called.
            this._dataGridView = dgv;
        }

        /// <summary>
        /// 绑定属性
        /// </summary>
        [Browsable(false),
        DisplayName("绑定的DataGridView")]
        public DataGridView DataGridView
        {
            get { return _dataGridView; }
            set
            {
                // Detaching from the old grid first avoids double row painting and saving the
                // layout from a grid that is no longer bound.
                if (_dataGridView != null)
                {
                    Dispose();
                }
                _dataGridView = value;
                // Init reads IsSaveGridLayout, SettingDir and SettingName at this moment, so they
                // must be set before the grid is assigned if a saved layout is to be loaded.
                Init();
            }
        }

        private string _SettingName;
        /// <summary>
        /// Names the subfolder under datacache\YWSETTING that holds the layout file; SettingName
        /// gives the file name before the .setting extension.
        /// </summary>
        private string _SettingDir;
        [NonSerialized]
        private DataGridView _dataGridView = null;
        /// <summary>
        /// When _SaveFormat is true, each column's null-value text and format string are saved and
        /// restored along with the layout.
        /// </summary>
        [NonSerialized]
        private bool _SaveFormat = false;
        private bool _ShowRowNumber = true;
        private bool _ShowRowState = true;
        private bool _isSaveGridLayout = false;
        private Color _newRowColor = Color.Red;
        private Color _modifyRowColor = Color.Yellow;


        /// <summary>
        /// 显示行号属性
        /// </summary>
        [DefaultValue(true),
        DisplayName("显示行号"),
        Description("设置显示行号")]
        public bool ShowRowNumber
        {
            get { return _ShowRowNumber; }
            set { _ShowRowNumber = value; }
        }

        /// <summary>
        /// 显示记录新增、更新状态
        /// </summary>
        [DefaultValue(true),
        DisplayName("显示行状态"),
        Description("在行头设置显示行状态，绿色圆点表示新增行，黄色圆点表示修改行.")]
        public bool ShowRowState
        {
            get { return _ShowRowState; }
            set { _ShowRowState = value; }
        }
        /// <summary>
        /// 保存表格的布局状态，包括用户调整列宽，顺序，冻结等操作
        /// </summary>
        [DefaultValue(false),
        DisplayName("是否保存表格列布局状态"),
        Description("保存表格的布局状态，包括用户调整列宽，顺序，冻结等操作")]
        public bool IsSaveGridLayout
        {
            get { return _isSaveGridLayout; }
            set { _isSaveGridLayout = value; }
        }
        /// <summary>
        /// 表格的名称,以便把布局保存为配置文件
        /// </summary>
        [DisplayName("绑定表格名称"),
        Description("保存表格的布的局配置文件名称")]
        public string SettingName
        {
            get { return _SettingName; }
            set { _SettingName = value; }
        }
        /// <summary>
        /// 配置文件保存的目录名
        /// </summary>
        [DisplayName("所在业务ID"),
        Description("保存表格的布的局配置文件目录")]
        public string SettingDir
        {
            get { return _SettingDir; }
            set { _SettingDir = value; }
        }
        /// <summary>
        /// 是否加载或保存单元格的格式，保存的是单元格格式中的数据格式字符串和空值显示字符串
        /// </summary>
        [DefaultValue(true),
        Browsable(false),
        DisplayName("保存格式"),
        Description("是否保存加载单元格格式设置")]
        public bool SaveFormat
        {
            get { return _SaveFormat; }
            set { _SaveFormat = value; }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // With no grid Init does nothing, so it can be called before a grid is attached.
            if (_dataGridView == null) return;
            _dataGridView.RowPostPaint += new DataGridViewRowPostPaintEventHandler(_dataGridView_RowPostPaint);
            if (_isSaveGridLayout
                && _SettingDir != null
                && _SettingName != null
                && !String.IsNullOrEmpty(_SettingDir.Trim())
                && !String.IsNullOrEmpty(_SettingName.Trim())
                )
            {
                // The layout is applied before the column event handlers below are attached.
                // Setting DisplayIndex, Width and Visible here therefore triggers no saves that
                // would rewrite the file partway through the load.
                LoadColunmSettingInfo(_dataGridView, _SettingDir, _SettingName);
            }
            _dataGridView.ColumnDisplayIndexChanged += this._dataGridView_ColumnChanged;
            _dataGridView.ColumnWidthChanged += new DataGridViewColumnEventHandler(_dataGridView_ColumnChanged);
            // Frozen, visibility and other column state changes all arrive through this event; the
            // handler filters them.
            _dataGridView.ColumnStateChanged += new DataGridViewColumnStateChangedEventHandler(_dataGridView_ColumnStateChanged);
        }
        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            // Removing a handler that was never added has no effect, so Dispose does no harm on a
            // grid that Init did not hook.
            if (_dataGridView == null) return;
            _dataGridView.RowPostPaint -= _dataGridView_RowPostPaint;
            _dataGridView.ColumnDisplayIndexChanged -= this._dataGridView_ColumnChanged;
            // A new delegate built from the same method and target compares equal to the one added
            // in Init, so this removes it.
            _dataGridView.ColumnWidthChanged -= new DataGridViewColumnEventHandler(_dataGridView_ColumnChanged);
            _dataGridView.ColumnStateChanged -= new DataGridViewColumnStateChangedEventHandler(_dataGridView_ColumnStateChanged);
        }
        private void Displse()
        {
            if (_dataGridView == null) return;
            _dataGridView.RowPostPaint -= _dataGridView_RowPostPaint;
        }
        /// <summary>
        /// 在行头画行号和行状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _dataGridView_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            // Any exception while painting, such as a row index no longer in Rows, is swallowed so
            // grid painting goes on.
            try
            {
                if (_ShowRowState)
                {
                    // Unbound rows have no DataBoundItem. A TreeGridView is let through anyway so
                    // its rows can be looked up by index.
                    if (this._dataGridView.Rows[e.RowIndex].DataBoundItem != null || this._dataGridView is TreeGridView)
                    {
                        Image img = null;
                        DataRow oRow = null;
                        // A DataRowView yields its DataRow directly. Any other bound item on a
                        // grid that is not a tree gives no row and so no marker.
                        if (this._dataGridView.Rows[e.RowIndex].DataBoundItem is DataRowView)
                        {
                            DataRowView rowView = this._dataGridView.Rows[e.RowIndex].DataBoundItem as DataRowView;
                            oRow = rowView.Row;
                        }
                        else if (this._dataGridView is TreeGridView)
                        {
                            // For a TreeGridView the DataRow comes from GetDataRowForNode by row
                            // index; a null result draws no marker.
                            oRow = (this._dataGridView as TreeGridView).GetDataRowForNode(e.RowIndex);
                        }
                        if (oRow != null)
                        {
                            // Added rows get a green marker and Modified rows a yellow one;
                            // Unchanged, Deleted and Detached rows draw none.
                            if (oRow.RowState == DataRowState.Added)
                            {
                                img = talraLin.Properties.Resources.ball_green;
                            }
                            else if (oRow.RowState == DataRowState.Modified)
                            {
                                img = talraLin.Properties.Resources.ball_yellow;
                            }
                        }
                        // The marker is drawn 7 pixels right of and 2 pixels below the row's
                        // top-left corner, in the row header.
                        if (img != null)
                            e.Graphics.DrawImage(img, e.RowBounds.X + 7, e.RowBounds.Y + 2);
                    }
                }

                if (_ShowRowNumber)
                {
                    // The new-row placeholder gets no number. This return comes after the state
                    // marker, so it skips only the number.
                    if (this._dataGridView.Rows[e.RowIndex].IsNewRow) return;
                    StringFormat strFormat = new StringFormat();
                    strFormat.Trimming = StringTrimming.EllipsisCharacter;
                    // The number uses the row header's fore colour and the row's inherited font.
                    Brush oBrush = new SolidBrush(this._dataGridView.RowHeadersDefaultCellStyle.ForeColor);
                    try
                    {
                        // Numbers start at one, so RowIndex 0 shows 1. The x position moves one
                        // pixel left per digit: "9" is drawn at X+10 and "100" at X+8.
                        String strRowNumber = Convert.ToString(e.RowIndex + 1, System.Globalization.CultureInfo.CurrentUICulture);

                        //Draw with the built parameters.
                        e.Graphics.DrawString(strRowNumber, e.InheritedRowStyle.Font,
                                               oBrush, e.RowBounds.Location.X + 10 - strRowNumber.Length + 1, e.RowBounds.Location.Y + 4, strFormat);
                    }
                    finally
                    {
                        if (oBrush != null)
                            oBrush.Dispose();
                        strFormat.Dispose();
                    }
                }
            }
            catch
            { }
        }
        /// <summary>
        /// 当表格的布局发生变化时保存 列宽，位置，各列是否显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _dataGridView_ColumnChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Runs for both display-order and width changes. When layout saving is enabled, each
            // call rewrites the whole file.
            this.SaveColunmSettingInfo();
        }

        private void _dataGridView_ColumnStateChanged(object sender, DataGridViewColumnStateChangedEventArgs e)
        {
            // Only visibility changes trigger a save. A Frozen change alone does not, but the next
            // save still writes the current Frozen value.
            if (e.StateChanged == DataGridViewElementStates.Visible)
                this.SaveColunmSettingInfo();
        }
        /// <summary>
        /// 以关联的DataGridView和业务ID来保存表格布局
        /// </summary>
        public void SaveColunmSettingInfo()
        {
            // Same guard as in Init: nothing is saved when layout saving is off or either setting
            // is null, empty or whitespace.
            if (this._isSaveGridLayout
                && _SettingDir != null
                && _SettingName != null
                && !String.IsNullOrEmpty(_SettingDir.Trim())
                && !String.IsNullOrEmpty(_SettingName.Trim())
                )
                this.SaveColunmSettingInfo(this._dataGridView, _SettingDir, _SettingName);
        }
        /// <summary>
        /// 保存表格的布局到文件
        /// </summary>
        /// <param name="dgv"></param>
        /// <param name="ywid">业务ID</param>
        /// <param name="gridname">表格的名称</param>
        public void SaveColunmSettingInfo(DataGridView dgv, string ywid, string gridname)
        {
            // Any failure, such as a folder that cannot be written, is swallowed and nothing
            // reaches the caller.
            try
            {
                // Holds one entry per column, keyed by Index so that loading can find the same
                // column again.
                List<ColumnSettingInfo> ls = new List<ColumnSettingInfo>();
                ColumnSettingInfo newInfo;
                for (int i = 0; i < dgv.Columns.Count; i++)
                {
                    DataGridViewColumn col = dgv.Columns[i];
                    newInfo = new ColumnSettingInfo();
                    // Index is the column's position in the Columns collection and Displayindex is
                    // its on-screen position; the two differ once the user drags columns.
                    newInfo.Index = col.Index;
                    newInfo.Displayindex = col.DisplayIndex;
                    newInfo.Width = col.Width;
                    newInfo.FillWeight = col.FillWeight;
                    newInfo.Visible = col.Visible;
                    newInfo.Frozen = col.Frozen;
                    if (this._SaveFormat)
                    {
                        // NullValue is kept only when it is a string; any other type is stored as
                        // null.
                        newInfo.CellNullValueFormat = col.DefaultCellStyle.NullValue as String;
                        newInfo.CellNValueFormat = col.DefaultCellStyle.Format;
                    }
                    ls.Add(newInfo);
                }
                // Example: a startup path of C:\App with SettingDir A01 and SettingName Orders
                // gives C:\App\datacache\YWSETTING\A01\Orders.setting.
                string tempfile = String.Format("{0}\\datacache\\YWSETTING\\{1}", Application.StartupPath, ywid);
                // CreateDirectory builds every missing level and does nothing if the folder
                // already exists.
                System.IO.Directory.CreateDirectory(tempfile);
                tempfile = Path.Combine(tempfile, gridname + ".setting");
                CompressHelper.LocalizationHelper.Write(ls, tempfile);
            }
            catch
            { }
        }
        /// <summary>
        /// 以关联的DataGridView和业务ID加载表格布局
        /// </summary>
        /// <param name="dgv"></param>
        /// <param name="ywid"></param>
        /// <param name="gridname"></param>
        public void LoadColunmSettingInfo(DataGridView dgv, string ywid, string gridname)
        {
            try
            {
                // Builds the same path as the save method but does not create the folder. A
                // missing file leaves the grid unchanged.
                string tempfile = String.Format("{0}\\datacache\\YWSETTING\\{1}", Application.StartupPath, ywid);
                tempfile = Path.Combine(tempfile, gridname + ".setting");
                if (!File.Exists(tempfile)) return;
                // If the file's content is not a List of ColumnSettingInfo, the as cast gives null
                // and the file is ignored.
                List<ColumnSettingInfo> ls = CompressHelper.LocalizationHelper.Read(tempfile) as List<ColumnSettingInfo>;
                if (ls == null) return;
                foreach (ColumnSettingInfo info in ls)
                {
                    // Columns are matched by Index, so this assumes the same columns in the same
                    // order. An index past the current column count throws and the catch ends the
                    // loop. Entries already applied stay, and later entries are not applied.
                    DataGridViewColumn col = dgv.Columns[info.Index];
                    col.DisplayIndex = info.Displayindex;
                    col.Width = info.Width;
                    col.FillWeight = info.FillWeight;
                    col.Visible = info.Visible;
                    col.Frozen = info.Frozen;
                    // Formats are restored only if SaveFormat is true at load time. A file saved
                    // without formats restores null for both.
                    if (this._SaveFormat)
                    {
                        col.DefaultCellStyle.NullValue = info.CellNullValueFormat;
                        col.DefaultCellStyle.Format = info.CellNValueFormat;
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        ///  列布局信息
        /// </summary>
        [Serializable]
        internal class ColumnSettingInfo
        {
            /// <summary>
            /// The save path never fills Text, so ToString gives an empty string for saved entries.
            /// </summary>
            public string Text = "";
            public int Index = 0;
            public int Displayindex = 0;
            public int Width = 100;
            public float FillWeight = 100;
            public bool Visible = true;
            public bool Frozen = false;
            public string CellNullValueFormat = null;
            public string CellNValueFormat = null;
            public override string ToString()
            {
                return Text;
            }
        }
        /// <summary>
        /// 自定义属性显示类
        /// </summary>
        public class UIConverter : ExpandableObjectConverter
        {
            #region 类型转换
            public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                // Returning an empty string keeps the property grid from showing the type name
                // next to the expandable UI entry.
                if (destinationType == typeof(string) && value is UI)
                {
                    return "";
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
            #endregion
            public override PropertyDescriptorCollection GetProperties(System.ComponentModel.ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                // Properties are read from the UI type, not from value. Sort puts the three named
                // properties first, in this order, and the rest follow in the collection's default
                // order.
                PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(typeof(UI), attributes);
                string[] order = { "DataGridView", "ShowRowNumber", "ShowRowState" };
                pdc = pdc.Sort(order);
                return pdc;
            }
        }

    }
}
