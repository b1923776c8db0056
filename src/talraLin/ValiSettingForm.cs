/*
 * Lets a user edit per-control validation settings in a grid and writes them back into the
 * caller's list. On load, the ValidateInfo list is matched against two dictionaries keyed by
 * control name: one holds controls or DataGridViewColumns, the other holds display descriptions.
 * Each match becomes a row in a DataTable bound to the grid, and controls of listed types with no
 * setting get default rows. ValiInfoToDataRow and DataRowToValiInfo convert between the two forms,
 * mapping the validation type enum to the combo-box strings and back. OK clears the caller's list
 * and refills it from the table, while Cancel only sets the dialog result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace talraLin
{
    public partial class ValiSettingForm : Form
    {
        /// <summary>
        /// Maps a control name to a control object or a DataGridViewColumn; the load handler reads
        /// a copy and never changes this dictionary.
        /// </summary>
        private Dictionary<string, object> ctrlDic;
        private Dictionary<string, string> ctrlDescDic;
        /// <summary>
        /// Created by the first load and cleared, not rebuilt, on later loads; its column names
        /// match the grid columns' DataPropertyName values.
        /// </summary>
        private DataTable _settingTable = null;
        private List<ValidateInfo> listValiInfo;
        /// <summary>
        /// Full type names, as GetType().ToString() returns them, of controls that get rows;
        /// matching is exact, so a subclass of a listed type does not match. DataGridViewColumn
        /// values are let through separately by "is" checks.
        /// </summary>
        private List<string> propctrltype = new List<string>();

        private void Initpropctrltype()
        {
            propctrltype.Add("altaTecSelPeople.SelPeople");
            propctrltype.Add("System.Windows.Forms.TextBox");
            propctrltype.Add("System.Windows.Forms.DataGridView");
            propctrltype.Add("talraLin.MutilColumnDGV");
            propctrltype.Add("talraLin.TreeGridView");
            propctrltype.Add("System.Windows.Forms.DateTimePicker");
            propctrltype.Add("System.Windows.Forms.RadioButton");
            propctrltype.Add("System.Windows.Forms.CheckBox");
            propctrltype.Add("System.Windows.Forms.ComboBox");
            propctrltype.Add("talraLin.altaTecDateTimePicker");
            propctrltype.Add("talraLin.JetTextBox");
            propctrltype.Add("altaTecControl.editTextControl");
            propctrltype.Add("altaTecControl.IdeaControl");
            propctrltype.Add("altaTecControl.IdeaControl2");
            propctrltype.Add("altaTecAttFile.Accessories");
            propctrltype.Add("altaTecSelOtherData.SelOtherData");
            propctrltype.Add("System.Windows.Forms.NumericUpDown");
        }

        public ValiSettingForm()
        {
            InitializeComponent();
            Initpropctrltype();
        }

        /// <summary>
        /// Sets the list and descriptions but not CtrlDic; the load handler copies CtrlDic, so it
        /// must be assigned before the form is shown.
        /// </summary>
        public ValiSettingForm(List<ValidateInfo> lv,Dictionary<string, string> cdic)
        {
            InitializeComponent();
            Initpropctrltype();
            listValiInfo = lv;
            ctrlDescDic = cdic;
        }


        /// <summary>
        /// Applies the new state of a clicked check box to every selected check-box cell in grid
        /// columns 2 to 6, so one click can set a flag on many rows. In the designer order, index 2
        /// is the text column ctrlDesc and fails the type check, leaving canWrite, notEmpty,
        /// notVisible and notEnable; the notvalidate box at index 0 is never copied.
        /// </summary>
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
                return;
            if (e.ColumnIndex >= 2 && e.ColumnIndex <= 6
                && dataGridView1.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn)
            {
                // EditedFormattedValue holds the box's state as it will be after this click,
                // before the edit is committed; e.g. clicking an unchecked box gives true, and
                // true is then written to all selected boxes.
                bool b=bool.Parse(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].EditedFormattedValue.ToString());
                foreach (DataGridViewCell c in dataGridView1.SelectedCells)
                {
                    if (c.ColumnIndex >= 2 && c.ColumnIndex <= 6
                        && c.OwningColumn is DataGridViewCheckBoxColumn)
                    {
                       c.Value=b;
                    }
                }
            }
        }
        public Dictionary<string, object> CtrlDic
        {
            set { ctrlDic = value; }
        }

        public Dictionary<string, string> CtrlDescDic
        {
            set { ctrlDescDic = value; }
        }

        /// <summary>
        /// 验证设置
        /// </summary>
        public List<ValidateInfo> ListValiInfo
        {
            get { return listValiInfo; }
            set { listValiInfo = value; }
        }

        /// <summary>
        /// Description lookup uses the form's fields, not the load handler's copies, so it still
        /// finds names already removed from those copies. A CtrlDescDic entry wins; otherwise a
        /// DataGridViewColumn shows as "gridName(headerText)"; otherwise the raw name is shown.
        /// </summary>
        private DataRow ValiInfoToDataRow(ValidateInfo vi)
        {
            DataRow dr = _settingTable.NewRow();

            dr["ctrlname"] = vi.CtrlName;
            if (ctrlDescDic.ContainsKey(vi.CtrlName))
                dr["ctrlDesc"] = ctrlDescDic[vi.CtrlName];
            else if (ctrlDic.ContainsKey(vi.CtrlName)
                && ctrlDic[vi.CtrlName] is DataGridViewColumn)
                dr["ctrlDesc"] = ((DataGridViewColumn)ctrlDic[vi.CtrlName]).DataGridView.Name
                    + "(" + ((DataGridViewColumn)ctrlDic[vi.CtrlName]).HeaderText + ")";
            else
                dr["ctrlDesc"] = vi.CtrlName;
            dr["canWrite"] = vi.CanWrite;
            dr["notEmpty"] = vi.NotEmpty;
            // ValidateTypes.MustNotEmpty has no combo entry: it is shown as a checked notEmpty
            // box, and the switch below sends it to the default "无". E.g. a MustNotEmpty entry
            // with NotEmpty false comes back from the grid as NotEmpty true with type None.
            if (vi.ValidateType == ValidateTypes.MustNotEmpty)
                dr["notEmpty"] = true;
            dr["notVisible"] = vi.NotVisible;
            dr["notEnable"] = vi.NotEnable;
            dr["notValidate"] = vi.NotValidate;
            switch (vi.ValidateType)
            {
                case ValidateTypes.None:
                    dr["valiType"] = "无";
                    break;
                case ValidateTypes.MustRightZero:
                    dr["valiType"] = "大于0";
                    break;
                case ValidateTypes.MustRightOrEqualZero:
                    dr["valiType"] = "大于等于0";
                    break;
                case ValidateTypes.MustNotEqualZero:
                    dr["valiType"] = "不等于0";
                    break;
                case ValidateTypes.Regex:
                    dr["valiType"] = "正则表达式";
                    break;
                default:
                    dr["valiType"] = "无";
                    break;
            }
            dr["regexText"] = vi.RegexValidateText;
            dr["errorMsg"] = vi.ValidateErrorMsg;
            return dr;
        }

        /// <summary>
        /// Reverses ValiInfoToDataRow; a valiType string that is not one of the five combo items
        /// maps to None. bool.Parse reads the "True"/"False" text of the boolean cells.
        /// </summary>
        private ValidateInfo DataRowToValiInfo(DataRow dr)
        {
            ValidateInfo vi = new ValidateInfo();
            vi.CtrlName = dr["ctrlname"].ToString();
            vi.CanWrite = bool.Parse(dr["canWrite"].ToString());
            vi.NotVisible = bool.Parse(dr["notVisible"].ToString());
            vi.NotEnable = bool.Parse(dr["notEnable"].ToString());
            vi.NotValidate = bool.Parse(dr["notValidate"].ToString());
            // NotEmpty is only assigned when the box is checked; an unchecked box leaves whatever
            // a new ValidateInfo starts with.
            if (bool.Parse(dr["notEmpty"].ToString()))
            {
                vi.NotEmpty = bool.Parse(dr["notEmpty"].ToString());
            }
            if (dr["valiType"].ToString() == "无")
                vi.ValidateType = ValidateTypes.None;
            else if (dr["valiType"].ToString() == "大于0")
                vi.ValidateType = ValidateTypes.MustRightZero;
            else if (dr["valiType"].ToString() == "大于等于0")
                vi.ValidateType = ValidateTypes.MustRightOrEqualZero;
            else if (dr["valiType"].ToString() == "不等于0")
                vi.ValidateType = ValidateTypes.MustNotEqualZero;
            else if (dr["valiType"].ToString() == "正则表达式")
                vi.ValidateType = ValidateTypes.Regex;
            else
                vi.ValidateType = ValidateTypes.None;
            vi.RegexValidateText = dr["regexText"].ToString();
            vi.ValidateErrorMsg = dr["errorMsg"].ToString();
            return vi;
        }


        private void SetupColumns()
        {
            _settingTable = new DataTable();
            _settingTable.Columns.Add("ctrlname", typeof(string));
            _settingTable.Columns.Add("ctrlDesc", typeof(string));
            _settingTable.Columns.Add("canWrite", typeof(bool));
            _settingTable.Columns.Add("notEmpty", typeof(bool));
            _settingTable.Columns.Add("notVisible", typeof(bool));
            _settingTable.Columns.Add("notEnable", typeof(bool));
            _settingTable.Columns.Add("notValidate", typeof(bool));
            _settingTable.Columns.Add("valiType", typeof(string));
            _settingTable.Columns.Add("regexText", typeof(string));
            _settingTable.Columns.Add("errorMsg", typeof(string));
        }

        /// <summary>
        /// Rows are added in three passes: stored settings first, then default rows for described
        /// controls, then default rows for the remaining controls.
        /// </summary>
        private void ValiSettingForm_Load(object sender, EventArgs e)
        {
            // The loops below take entries out as they give them rows, so they work on copies:
            // the caller's dictionaries stay whole for a later load.
            Dictionary<string, object> ctrlDic = new Dictionary<string, object>(this.ctrlDic);
            Dictionary<string, string> ctrlDescDic = new Dictionary<string, string>(this.ctrlDescDic);
            if (_settingTable == null)
                SetupColumns();
            else
                _settingTable.Clear();
            DataRow dr = null;
            foreach (ValidateInfo vi in listValiInfo)
            {
                // A name found in neither dictionary gets a row only if it contains '|'; other
                // unmatched settings get no row and so are absent from the list after OK.
                if (!ctrlDescDic.ContainsKey(vi.CtrlName) 
                    && !ctrlDic.ContainsKey(vi.CtrlName))
                {
                    // The name is split on '|' and parts 0 and 2 are used, so a name with fewer
                    // than three parts throws IndexOutOfRangeException. The first ctrlDic key
                    // containing both parts replaces vi.CtrlName on the caller's object; with no
                    // match, the row keeps the original name.
                    if (vi.CtrlName.Contains("|"))
                    {
                        var names=vi.CtrlName.Split('|');
                        var maincol = names[0];
                        var ctrlname = names[2];
                        foreach (var kvp in ctrlDic)
                        {
                            if (kvp.Key.Contains(maincol) && kvp.Key.Contains(ctrlname))
                            {
                                vi.CtrlName = kvp.Key;
                                break;
                            }
                        }
                        dr = ValiInfoToDataRow(vi);
                        _settingTable.Rows.Add(dr);
                        // Entries are removed from the copies once they have a row.
                        // This stops the two default-row loops below from adding the same control
                        // again.
                        ctrlDescDic.Remove(vi.CtrlName);
                        ctrlDic.Remove(vi.CtrlName);
                    }
                }
                else
                {
                    // Names known only from the description dictionary always get a row; names in
                    // ctrlDic also need a listed type or a DataGridViewColumn.
                    if (ctrlDic.ContainsKey(vi.CtrlName))
                    {
                        if (!propctrltype.Contains(ctrlDic[vi.CtrlName].GetType().ToString()) 
                            && !(ctrlDic[vi.CtrlName] is DataGridViewColumn))
                        {
                            continue;  //由于特殊原因，取消了不是表单中组件的行
                        }
                    }
                    dr = ValiInfoToDataRow(vi);
                    _settingTable.Rows.Add(dr);
                    ctrlDescDic.Remove(vi.CtrlName);
                    ctrlDic.Remove(vi.CtrlName);
                }

            }
            // Only descriptions whose control is still in the copy and has a listed type get a
            // default row, with every flag off except canWrite.
            foreach (var ctrl in ctrlDescDic)
            {
                if (!ctrlDic.ContainsKey(ctrl.Key))
                    continue;
                else if (!propctrltype.Contains(ctrlDic[ctrl.Key].GetType().ToString()))
                    continue;
                dr = _settingTable.NewRow();
                dr["ctrlname"] = ctrl.Key;
                dr["ctrlDesc"] = ctrl.Value;
                dr["canWrite"] = true;
                dr["notEmpty"] = false;
                dr["notVisible"] = false;
                dr["notEnable"] = false;
                dr["notValidate"] = false;
                dr["valiType"] = "无";
                dr["regexText"] = "";
                dr["errorMsg"] = "";
                _settingTable.Rows.Add(dr);
            }
            // Keys skipped here already got a row in the previous loop or were rejected there. The
            // rest use the name as description, or "gridName(headerText)" for columns.
            foreach (var ctrl in ctrlDic)
            {
                if (ctrlDescDic.ContainsKey(ctrl.Key))
                    continue;
                if (propctrltype.Contains(ctrl.Value.GetType().ToString()))
                {
                    dr = _settingTable.NewRow();
                    dr["ctrlname"] = ctrl.Key;
                    dr["ctrlDesc"] = ctrl.Key;
                    dr["canWrite"] = true;
                    dr["notEmpty"] = false;
                    dr["notVisible"] = false;
                    dr["notEnable"] = false;
                    dr["notValidate"] = false;
                    dr["valiType"] = "无";
                    dr["regexText"] = "";
                    dr["errorMsg"] = "";
                    _settingTable.Rows.Add(dr);
                }
                else if (ctrl.Value is DataGridViewColumn)
                {
                    dr = _settingTable.NewRow();
                    dr["ctrlname"] = ctrl.Key;
                    dr["ctrlDesc"] = ((DataGridViewColumn)ctrl.Value).DataGridView.Name
                    + "(" + ((DataGridViewColumn)ctrl.Value).HeaderText + ")";
                    dr["canWrite"] = true;
                    dr["notEmpty"] = false;
                    dr["notVisible"] = false;
                    dr["notEnable"] = false;
                    dr["notValidate"] = false;
                    dr["valiType"] = "无";
                    dr["regexText"] = "";
                    dr["errorMsg"] = "";
                    _settingTable.Rows.Add(dr);
                }

            }
            dataGridView1.DataSource = _settingTable;
            dataGridView1.CellContentClick += new DataGridViewCellEventHandler(dataGridView1_CellContentClick);
        }

        /// <summary>
        /// EndEdit commits the cell being edited so that a last change reaches _settingTable before
        /// it is read. The caller's list is cleared and refilled in place, so a caller holding the
        /// same reference sees the new settings in table row order.
        /// </summary>
        private void btn_ok_Click(object sender, EventArgs e)
        {
            dataGridView1.EndEdit();
            listValiInfo.Clear();
            ValidateInfo vi = null;
            foreach (DataRow dr in _settingTable.Rows)
            {
                vi = DataRowToValiInfo(dr);
                listValiInfo.Add(vi);
            }
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// listValiInfo is left as it was, apart from any names the load handler rewrote while
        /// matching '|' names.
        /// </summary>
        private void btn_cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }
    }
}
