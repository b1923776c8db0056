/*
 * Configures and checks form controls and grid columns from a list of ValidateInfo entries. Each
 * entry is keyed either by a control's site name or by a composite "grid|column|dataProperty"
 * name. SetCtrlProperty applies each entry's writable, required, disabled and hidden state.
 * Validate then runs each entry's empty, numeric or regular-expression check, marking failures
 * with an ErrorProvider icon or a cell's ErrorText. Both read the name-to-object dictionary stored
 * in _ctrls, which must be supplied first through SetCtrlProperty, Validate(dictionary) or the
 * talraLin setter. At design time ValidateSettingEditor builds that same kind of dictionary from
 * the container's components and edits the entry list in a modal dialog.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Reflection;
using System.Text.RegularExpressions; 

namespace talraLin
{
    #region 控件验证扩展
    /// <summary>
    /// 页面主控件验证类扩展，用于扩展验证类型
    /// </summary>
    [ProvideProperty("ControlValidate",typeof(Control))]
    public class Validator : Component, IExtenderProvider
    {   

        /// <summary>
        /// Stores the dictionary for later parameterless Validate calls, then walks every entry not
        /// flagged NotValidate. For each one it resolves the target object and applies its flags in
        /// a fixed order: writable, then required, then disabled, then hidden. Styling errors from
        /// grid columns do not stop the loop; they are collected and reported together in one
        /// message box at the end.
        /// </summary>
        public void SetCtrlProperty(Dictionary<string,object> ctrls)
        {
            _ctrls = ctrls;
            // Gets one line per column whose styling threw, in the form grid name, header text in
            // parentheses, then the exception message.
            string colorerrorinfo="";
            foreach (ValidateInfo info in this._listValidatorInfo)
            {
                if (info.NotValidate) continue;
                string ctrlname = info.CtrlName;
                object ctrl = null;
                // 主要考虑dgvcol
                if (ctrlname.Contains("|"))
                {
                    // A composite name must have at least three '|'-separated parts, or the
                    // indexing below throws; an entry "dgvMain|colAmt|Amount" gives grid dgvMain,
                    // column colAmt and bound property Amount.
                    string[] ctlnames = ctrlname.Split('|');
                    string dgvname = ctlnames[0];
                    string colname = ctlnames[1];
                    string colpropname = ctlnames[2]; 
                    // Entries whose grid is not in the dictionary are skipped without any message.
                    if (!_ctrls.ContainsKey(dgvname)) 
                    {
                        continue;
                    }
                    else
                    {
                        DataGridView dgv = _ctrls[dgvname] as DataGridView;
                        // Lookup is by column Name first; only if that fails is the first column
                        // whose DataPropertyName equals the third part used. For
                        // "dgvMain|colX|Amount" with no column named colX, the first column bound
                        // to Amount is taken.
                        if (dgv.Columns.Contains(colname)) 
                            ctrl = dgv.Columns[colname];
                        else
                        {
                            foreach (DataGridViewColumn ctlCol in dgv.Columns)
                            {
                                // An empty third part never matches, so a column with no binding
                                // cannot be picked through the fallback.
                                if (ctlCol.DataPropertyName == colpropname && colpropname != "")
                                {
                                    ctrl = ctlCol;
                                    break;
                                }
                            }
                            
                        }
                    }
                }
                else
                {                   
                    // A plain name needs both a dictionary key and a non-null value, otherwise the
                    // entry is skipped.
                    if (!this._ctrls.ContainsKey(ctrlname))
                    {
                        continue;
                    }                     
                    ctrl = _ctrls[ctrlname];
                    if (ctrl == null) 
                    {
                        continue;
                    }
                }

                // Catches composite names where neither the column name nor the bound property
                // found a column.
                if (ctrl==null) 
                {
                    continue;
                }
                if (ctrl is Control)
                {
                    Control control = ctrl as Control;
                    
                    // For controls, CanWrite false leaves the current editable state untouched; it
                    // does not make the control read-only.
                    if (info.CanWrite)
                    {
                        SetCtrlCanWrite(control);
                    }
                        

                    // Either the MustNotEmpty type or the NotEmpty flag marks a field as required.
                    // A required control is made writable even when CanWrite is false, and its
                    // background is then overwritten with the required-field color.
                    if (info.ValidateType == ValidateTypes.MustNotEmpty || info.NotEmpty)
                    {
                        SetCtrlCanWrite(control);
                        control.BackColor = Color.FromArgb(251, 223, 160);
                    }

                    // These run after the writable steps, so NotEnable wins over CanWrite and
                    // required: a required but NotEnable control ends disabled.
                    if (info.NotEnable)
                        control.Enabled = false;
                    if (info.NotVisible)
                        control.Visible = false;
                    
                }
                else if (ctrl is DataGridViewColumn)
                {
                    // Only the column branch is guarded; a failure here is recorded and the next
                    // entry is still processed.
                    try
                    {
                        DataGridViewColumn dgvcol = ctrl as DataGridViewColumn;
                        // Unlike controls, columns are made ReadOnly when CanWrite is false.
                        if (info.CanWrite)
                        {
                            dgvcol.DefaultCellStyle.BackColor = Color.FromArgb(231, 250, 254);
                            dgvcol.ReadOnly = false;
                        }
                        else
                            dgvcol.ReadOnly = true;
                        // A required column becomes editable even if CanWrite is false, unless
                        // NotEnable below sets ReadOnly again.
                        if (info.ValidateType == ValidateTypes.MustNotEmpty || info.NotEmpty)
                        {
                            dgvcol.DefaultCellStyle.BackColor = Color.FromArgb(251, 223, 160);
                            dgvcol.ReadOnly = false;
                        }
                        if (info.NotEnable)
                        {
                            dgvcol.ReadOnly = true;
                        }
                        if (info.NotVisible)
                            dgvcol.Visible = false;
                    }
                    catch(Exception ce)
                    {
                        // The message uses the column's owning grid name and header text, so the
                        // user can tell which column failed.
                        colorerrorinfo = colorerrorinfo + (ctrl as DataGridViewColumn).DataGridView.Name + "("+(ctrl as DataGridViewColumn).HeaderText+")："+ce.Message+"\n";
                    }
                }
            }
            // The message box appears only when at least one column threw.
            if (colorerrorinfo != "") MessageBox.Show(colorerrorinfo, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Gives the control the writable-field background, then picks how to make it editable.
        /// Text boxes and both grid types have ReadOnly cleared. A few types, matched by exact full
        /// type name, get a property set by reflection. Anything else is simply enabled.
        /// </summary>
        private void SetCtrlCanWrite(Control control)
        {
            control.BackColor = Color.FromArgb(231, 250, 254);
            if (control is TextBoxBase)//为了修复emistextbox.ReadOnly = fase造成的异常,之前测试成功
                (control as TextBoxBase).ReadOnly = false;
            else if(control is DataGridView)
                (control as DataGridView).ReadOnly= false;
            else if(control is DataGrid)
                (control as DataGrid).ReadOnly = false;
            else
            {
                // The comparison is on the exact full type name, so a subclass of one of these
                // types falls through to Enabled = true.
                if (control.GetType().ToString() == "altaTecSelPeople.SelPeople")
                {
                    // Setting a property by name through InvokeMember throws if the type has no
                    // such settable public property.
                    control.GetType().InvokeMember("OnlyLook", BindingFlags.SetProperty, null, control, new object[] { false });
                }
                else if (control.GetType().ToString() == "altaTecAttFile.Accessories")
                {//附件
                    control.GetType().InvokeMember("ReadOnly", BindingFlags.SetProperty, null, control, new object[] { false });
                }
                else if (control.GetType().ToString() == "altaTecControl.editTextControl")
                {//文本控件
                    // For this type, being writable means showing its tool area (ToolVisible true)
                    // rather than clearing a ReadOnly flag.
                    control.GetType().InvokeMember("ToolVisible", BindingFlags.SetProperty, null, control, new object[] { true });
                }
                else if (control.GetType().ToString() == "altaTecControl.IdeaControl")
                {
                    control.GetType().InvokeMember("ReadOnly", BindingFlags.SetProperty, null, control, new object[] { false });
                }
                else
                    control.Enabled = true;
            }
        }
        /// <summary>
        /// 页面主控件验证类扩展，用于扩展验证类型
        /// </summary>
        /// <param name="ctrls">{CtrlName,ctrls},dgv("名字|列名|绑定名",col)</param>
        /// <returns>验证成功返回true,失败返回false</returns>
        public bool Validate(Dictionary<string, object> ctrls)
        {
            // Replaces the stored dictionary, so later parameterless Validate calls use this one.
            _ctrls = ctrls;
            return Validate();            
        }

        /// <summary>
        /// Clears every ErrorProvider icon, then checks every entry without stopping at the first
        /// failure, so all failing controls get marked. Each failing control check also calls
        /// Focus, so focus ends on the last failing control in list order. The result is true only
        /// if every entry passed both its NotEmpty check and its type check.
        /// </summary>
        public bool Validate()
        {
            errorProvider1.Clear();
            bool validatepassed = true;
            // With no dictionary set yet, validation passes without checking anything.
            if (_ctrls == null) return true;
            foreach (ValidateInfo info in _listValidatorInfo)
            {
                if (info.NotValidate) continue;
                string ctrlname = info.CtrlName;
                object ctrl = null;
                // 主要考虑dgvcol
                if (ctrlname.Contains("|"))
                {
                    string[] ctlnames = ctrlname.Split('|');
                    string dgvname = ctlnames[0];
                    string colname = ctlnames[1];
                    string colpropname = ctlnames[2];
                    if (!_ctrls.ContainsKey(dgvname))
                    {
                        continue;
                    }
                    else
                    {
                        DataGridView dgv = _ctrls[dgvname] as DataGridView;
                        if (dgv.Columns.Contains(colname))
                            ctrl = dgv.Columns[colname];
                        else
                        {
                            foreach (DataGridViewColumn ctlCol in dgv.Columns)
                            {
                                if (ctlCol.DataPropertyName == colpropname && colpropname != "")
                                {
                                    ctrl = ctlCol;
                                    break;
                                }
                            }

                        }
                    }
                }
                else
                {
                    if (!this._ctrls.ContainsKey(ctrlname))
                    {
                        continue;
                    }
                    ctrl = _ctrls[ctrlname];
                    if (ctrl == null)
                    {
                        continue;
                    }
                }
                if (ctrl == null)
                    continue;

                // Each entry is judged on two results: the optional NotEmpty flag check and the
                // check chosen by ValidateType. Both must pass.
                bool controlvalidateresult = false;//验证非空
                bool ncontrolvalidateresult = true;//是否满足非空，验证非空和正则化
                // The NotEmpty check runs first, so a type check on the same control can replace
                // its error icon. With NotEmpty true, type MustRightZero and empty text, the empty
                // check fails, then decimal.Parse("") throws FormatException and the parse message
                // becomes the shown error.
                if (info.NotEmpty) ncontrolvalidateresult = ValidateMustNotEmpty(ctrl, info.ValidateErrorMsg);
                switch (info.ValidateType)//这里的验证类型分为三类，第一类用于非空验证，第二类数值型，第三类正则化验证（字符型）
                {
                    // When NotEmpty is also set, an entry of this type is checked twice, and a
                    // failing control flashes twice.
                    case ValidateTypes.MustNotEmpty:
                        controlvalidateresult = ValidateMustNotEmpty(ctrl, info.ValidateErrorMsg);
                        break;
                    case ValidateTypes.MustNotEqualZero:
                        controlvalidateresult = ValidateMustNotEqualZero(ctrl, info.ValidateErrorMsg);
                        break;
                    case ValidateTypes.MustRightOrEqualZero:
                        controlvalidateresult = ValidateMustRightOrEqualZero(ctrl, info.ValidateErrorMsg);
                        break;
                    case ValidateTypes.MustRightZero:
                        controlvalidateresult = ValidateMustRightZero(ctrl, info.ValidateErrorMsg);
                        break;
                    case ValidateTypes.Regex:
                        controlvalidateresult = ValidateRegex(ctrl, info);
                        break;
                    // None, and any value not listed, always pass.
                    case ValidateTypes.None:
                        controlvalidateresult = true;
                        break;
                    default:
                        controlvalidateresult = true;
                        break;
                }
                // Once validatepassed turns false it stays false for the rest of the loop.
                validatepassed = validatepassed && controlvalidateresult != false && ncontrolvalidateresult;
            }
            return validatepassed;
        }

        /// <summary>
        /// Draws directly on the parent window: a 3-pixel rectangle over the control's bounds,
        /// alternating red and yellow, then repainted in the parent's BackColor. Only after that is
        /// the ErrorProvider message attached. The drawing is not part of normal painting, so a
        /// repaint erases it. The control must have a parent.
        /// </summary>
        private void SetErrorMsg(Control control, string strErrorMsg)
        {
            //用gdi+更加显眼标志具体错误信息框
            penBgColor = new Pen(control.Parent.BackColor, 3);
            gParent = Graphics.FromHwnd(control.Parent.Handle);
            // i = 0, 2, 4 draw red and i = 1, 3 draw yellow. With a 100 ms sleep after each, the
            // calling thread pauses about 500 ms per flagged control.
            for (int i = 0; i < 5; i++)
            {
                if (i % 2 == 0)
                    gParent.DrawRectangle(penRed, control.Left, control.Top, control.Width - 1, control.Height - 1);
                else
                    gParent.DrawRectangle(penYellow, control.Left, control.Top, control.Width - 1, control.Height - 1);
                System.Threading.Thread.Sleep(100);
            }
            // The final rectangle in the parent's back color covers the flashing border and
            // anything the parent had drawn under it.
            gParent.DrawRectangle(penBgColor, control.Left, control.Top, control.Width - 1, control.Height - 1);
            // The Graphics object and the background pen are created and released on each call;
            // the red and yellow pens are fields reused across calls.
            gParent.Dispose();
            penBgColor.Dispose();
            errorProvider1.SetError(control, strErrorMsg);
        }


        #region 验证方法
        /// <summary>
        /// 非空验证
        /// </summary>
        /// <param name="ctl"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        private bool ValidateMustNotEmpty(object ctl, string strErrorMsg)
        {
            // A control fails when its Text is empty or only whitespace.
            if (ctl is Control)
            {
                Control control = ctl as Control;
                if (string.IsNullOrEmpty(control.Text) || control.Text.Trim().Length == 0)
                {
                    // The fallback message changes only this call's copy of the parameter; the
                    // entry's own ValidateErrorMsg stays blank.
                    if (strErrorMsg == null || strErrorMsg.Trim().Length == 0)
                    {
                        strErrorMsg = "不能为空！";
                    }
                    SetErrorMsg(control, strErrorMsg);
                    // Moves focus to the failing control.
                    control.Focus();
                    return false;
                }
                return true;
            }
            else if (ctl is DataGridViewColumn)
            {
                // Rows are scanned in order, skipping the new-row placeholder. The scan stops at
                // the first empty cell and returns false. Rows before it have their ErrorText
                // cleared; rows after it keep any ErrorText from earlier runs.
                DataGridView dgv = (ctl as DataGridViewColumn).DataGridView;
                foreach (DataGridViewRow row in dgv.Rows)
                {
                    if (row.IsNewRow) continue;
                    // A DBNull cell turns into an empty string through ToString, so empty bound
                    // cells fail here as well as null ones.
                    if (row.Cells[(ctl as DataGridViewColumn).Name].Value == null || string.IsNullOrEmpty(row.Cells[(ctl as DataGridViewColumn).Name].Value.ToString()))
                    {
                        if (strErrorMsg == null || strErrorMsg.Trim().Length == 0)
                        {
                            strErrorMsg = "不能为空！";
                        }
                        row.Cells[(ctl as DataGridViewColumn).Name].ErrorText = strErrorMsg;
                        return false;
                    }
                    row.Cells[(ctl as DataGridViewColumn).Name].ErrorText = "";
                }
                return true;
            }
            else
                return true;
        }

        /// <summary>
        /// 数值不能等于0
        /// </summary>
        /// <param name="ctl"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        private bool ValidateMustNotEqualZero(object ctl, string strErrorMsg)
        {
            // The control branch parses Text as a decimal using the current culture. A non-number,
            // including empty text, gives FormatException, whose message is shown as the error.
            // Other exceptions from Parse are not caught here.
            if (ctl is Control)
            {
                Control control = ctl as Control;
                try
                {
                    // "0", "0.00" and "-0" all parse to zero and fail; "-3" passes.
                    if (decimal.Parse(control.Text) == 0)
                    {
                        if (strErrorMsg == null || strErrorMsg.Trim().Length == 0)
                        {
                            strErrorMsg = "不能等于0！";
                        }
                        SetErrorMsg(control, strErrorMsg);
                        control.Focus();
                        return false;
                    }
                }
                catch (FormatException fe)
                {
                    SetErrorMsg(control, fe.Message);
                    control.Focus();
                    return false;
                }
                return true;
            }
            else if (ctl is DataGridViewColumn)
            {
                // Same row scan as the empty check: the first failing row ends the loop, and only
                // the rows before it get their ErrorText cleared.
                DataGridView dgv = (ctl as DataGridViewColumn).DataGridView;
                foreach (DataGridViewRow row in dgv.Rows)
                {
                    if (row.IsNewRow) continue;
                    // Null and DBNull (empty bound) cells are skipped. The parse has no catch here,
                    // so a non-numeric cell value throws to the caller of Validate.
                    if (row.Cells[(ctl as DataGridViewColumn).Name].Value != null && row.Cells[(ctl as DataGridViewColumn).Name].Value != DBNull.Value && decimal.Parse(row.Cells[(ctl as DataGridViewColumn).Name].Value.ToString()) == 0)
                    {
                        if (strErrorMsg == null || strErrorMsg.Trim().Length == 0)
                        {
                            strErrorMsg = "不能等于0！";
                        }
                        row.Cells[(ctl as DataGridViewColumn).Name].ErrorText = strErrorMsg;
                        return false;
                    }
                    // Only rows that passed reach this line, so each checked cell loses any
                    // earlier error.
                    row.Cells[(ctl as DataGridViewColumn).Name].ErrorText = "";
                }
                return true;
            }
            else
                return true;
        }

        /// <summary>
        /// 数值必须大于或者等于0
        /// </summary>
        /// <param name="ctl"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        private bool ValidateMustRightOrEqualZero(object ctl, string strErrorMsg)
        {
            // Same structure as the not-zero check, with the condition value < 0.
            if (ctl is Control)
            {
                Control control = ctl as Control;
                try
                {
                    // "-0.5" fails, while "0" and "12" pass.
                    if (decimal.Parse(control.Text) < 0)
                    {
                        if (strErrorMsg == null || strErrorMsg.Trim().Length == 0)
                        {
                            strErrorMsg = "必须大于等于0！";
                        }
                        SetErrorMsg(control, strErrorMsg);
                        control.Focus();
                        return false;
                    }
                }
                catch (FormatException fe)
                {
                    SetErrorMsg(control, fe.Message);
                    control.Focus();
                    return false;
                }
                return true;
            }
            else if (ctl is DataGridViewColumn)
            {
                // Rows are scanned in order, and the first negative cell stops the loop.
                DataGridView dgv = (ctl as DataGridViewColumn).DataGridView;
                foreach (DataGridViewRow row in dgv.Rows)
                {
                    if (row.IsNewRow) continue;
                    // Null and DBNull cells are skipped, and a non-numeric cell value throws to the
                    // caller, as in the not-zero check.
                    if (row.Cells[(ctl as DataGridViewColumn).Name].Value != null && row.Cells[(ctl as DataGridViewColumn).Name].Value != DBNull.Value && decimal.Parse(row.Cells[(ctl as DataGridViewColumn).Name].Value.ToString()) < 0)
                    {
                        if (strErrorMsg == null || strErrorMsg.Trim().Length == 0)
                        {
                            strErrorMsg = "必须大于等于0！";
                        }
                        row.Cells[(ctl as DataGridViewColumn).Name].ErrorText = strErrorMsg;
                        return false;
                    }
                    row.Cells[(ctl as DataGridViewColumn).Name].ErrorText = "";
                }
                return true;
            }
            else
                return true;
        }

        /// <summary>
        /// 数值必须大于零
        /// </summary>
        /// <param name="ctl"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        private bool ValidateMustRightZero(object ctl, string strErrorMsg)
        {
            // Same structure again, with the condition value <= 0: "0" fails and "0.01" passes.
            if (ctl is Control)
            {
                Control control = ctl as Control;
                try
                {
                    if (decimal.Parse(control.Text) <= 0)
                    {
                        if (strErrorMsg == null || strErrorMsg.Trim().Length == 0)
                        {
                            strErrorMsg = "必须大于0！";
                        }
                        SetErrorMsg(control, strErrorMsg);
                        control.Focus();
                        return false;
                    }
                }
                catch (FormatException fe)
                {
                    SetErrorMsg(control, fe.Message);
                    control.Focus();
                    return false;
                }
                return true;
            }
            else if (ctl is DataGridViewColumn)
            {
                DataGridView dgv = (ctl as DataGridViewColumn).DataGridView;
                foreach (DataGridViewRow row in dgv.Rows)
                {
                    if (row.IsNewRow) continue;
                    // Unlike the other two numeric column checks, any exception from a cell is
                    // caught here and reported as a format error on that cell. A DBNull cell is
                    // not null, its string form "" fails to parse, so an empty bound cell fails
                    // this check while the two checks above skip it.
                    try
                    {
                        if (row.Cells[(ctl as DataGridViewColumn).Name].Value != null && decimal.Parse(row.Cells[(ctl as DataGridViewColumn).Name].Value.ToString()) <= 0)
                        {
                            if (strErrorMsg == null || strErrorMsg.Trim().Length == 0)
                            {
                                strErrorMsg = "必须大于0！";
                            }
                            row.Cells[(ctl as DataGridViewColumn).Name].ErrorText = strErrorMsg;
                            return false;
                        }
                        row.Cells[(ctl as DataGridViewColumn).Name].ErrorText = "";
                    }
                    catch (Exception)
                    {
                        // The fixed format message is used in place of the entry's configured
                        // message.
                        row.Cells[(ctl as DataGridViewColumn).Name].ErrorText = "格式不正确,必须为数值类型。";
                        return false;
                    }
                }
                return true;
            }
            else
                return true;
        }

        /// <summary>
        /// 正则化验证
        /// </summary>
        /// <param name="ctl"></param>
        /// <param name="validateInfo"></param>
        /// <returns></returns>
        private bool ValidateRegex(object ctl, ValidateInfo validateInfo)
        {
            // A blank pattern always passes. An optional writable control left empty is not
            // tested. Regex.IsMatch finds a match anywhere in the text, so the pattern must carry
            // ^ and $ to test the whole value; "\d+" accepts "ab1".
            if (ctl is Control)
            {
                Control control = ctl as Control;
                if (string.IsNullOrEmpty(validateInfo.RegexValidateText)) return true;
                // The skip needs CanWrite true and NotEmpty false; an empty control whose entry
                // has CanWrite false is still tested against the pattern.
                if (validateInfo.CanWrite && validateInfo.NotEmpty == false && control.Text == "") return true;//不为空可填并为空不验证

                // Only ValidateRegex takes the whole entry instead of just its message, because it
                // also needs the pattern and the CanWrite and NotEmpty flags.
                if (!Regex.IsMatch(control.Text, validateInfo.RegexValidateText))
                {
                    if (string.IsNullOrEmpty(validateInfo.ValidateErrorMsg))
                        SetErrorMsg(control, "输入格式不正确");
                    else
                        SetErrorMsg(control, validateInfo.ValidateErrorMsg);
                    control.Focus();
                    return false;
                }
                return true;
            }
            else if (ctl is DataGridViewColumn)
            {
                // The column branch has no blank-pattern shortcut, but an empty pattern matches
                // every string, so blank patterns still pass.
                DataGridView dgv = (ctl as DataGridViewColumn).DataGridView;
                foreach (DataGridViewRow row in dgv.Rows)
                {
                    if (row.IsNewRow) continue;
                    // Optional writable cells that are null or render as "" are skipped, mirroring
                    // the control rule above.
                    if (validateInfo.CanWrite && validateInfo.NotEmpty == false && (row.Cells[(ctl as DataGridViewColumn).Name].Value == null || row.Cells[(ctl as DataGridViewColumn).Name].Value.ToString() == "")) continue;//不为空可填并为空不验证
                    // Null cells are never tested. For entries that are not skipped above, a
                    // DBNull cell is tested as the empty string.
                    if (row.Cells[(ctl as DataGridViewColumn).Name].Value != null && !Regex.IsMatch(row.Cells[(ctl as DataGridViewColumn).Name].Value.ToString(), validateInfo.RegexValidateText))
                    {
                        if (string.IsNullOrEmpty(validateInfo.ValidateErrorMsg))
                        {
                            row.Cells[(ctl as DataGridViewColumn).Name].ErrorText = "输入格式不正确！";
                        }
                        else
                            row.Cells[(ctl as DataGridViewColumn).Name].ErrorText = validateInfo.ValidateErrorMsg;
                        // As in the other column checks, the first mismatching row ends the scan.
                        return false;
                    }
                    row.Cells[(ctl as DataGridViewColumn).Name].ErrorText = "";
                }
                return true;
            }
            else
                return true;
        }
        #endregion
        #region 变量定义及相关属性
        /// <summary>
        /// Write-only way to supply the dictionary without running SetCtrlProperty or Validate.
        /// </summary>
        public Dictionary<string, object> talraLin { set { _ctrls = value; } }

        /// <summary>
        /// 获取控件值代理
        /// </summary>
        /// <param name="CtrlName"></param>
        /// <returns></returns>
        public delegate object GetCtrlValueHandle(string CtrlName);
        public GetCtrlValueHandle GetCtrlValue;
        /// <summary>
        /// Holds one entry per control or column name, in the order SetCtrlProperty and Validate
        /// process them. It is filled by the designer through GetControlValidate or by the list
        /// editor.
        /// </summary>
        private List<ValidateInfo> _listValidatorInfo = new List<ValidateInfo>();
        /// <summary>
        /// Keys are site names for controls and "grid|column|dataProperty" for columns, matching
        /// ValidateInfo.CtrlName.
        /// </summary>
        private Dictionary<string, object> _ctrls; //控件集合
        /// <summary>
        /// Holds a Graphics only for the duration of one SetErrorMsg call.
        /// </summary>
        private Graphics gParent;//控件的容器
        Pen penRed = new Pen(Color.Red, 3);//笔的宽度
        Pen penYellow = new Pen(Color.Yellow, 3);//笔的宽度
        Pen penBgColor;//边框的原始颜色

        private string _actorid = "";//角色ID

        private ErrorProvider errorProvider1;
        private System.ComponentModel.IContainer components;

        #endregion     
        #region IExtenderProvider 成员
        // 绑定可扩展属性
        private List<string> propctrltype = new List<string>();
        /// <summary>
        /// Fills the list of full type names that get the ControlValidate designer property.
        /// Matching is by exact string, so derived types such as a RichTextBox are not offered the
        /// property unless listed. typeof(TextBox).ToString() gives "System.Windows.Forms.TextBox".
        /// </summary>
        void Initpropctrltype()
        {
            propctrltype.Add("altaTecSelPeople.SelPeople");
            propctrltype.Add(typeof(TextBox).ToString());            
            propctrltype.Add(typeof(System.Windows.Forms.DataGridView).ToString());
            propctrltype.Add("talraLin.MutilColumnDGV");
            propctrltype.Add("talraLin.TreeGridView");
            propctrltype.Add(typeof(System.Windows.Forms.DateTimePicker).ToString());
            propctrltype.Add(typeof(System.Windows.Forms.RadioButton).ToString());
            propctrltype.Add(typeof(System.Windows.Forms.CheckBox).ToString());
            propctrltype.Add(typeof(System.Windows.Forms.ComboBox).ToString());
            propctrltype.Add("talraLin.altaTecDateTimePicker");
            propctrltype.Add("talraLin.JetTextBox");
            propctrltype.Add("altaTecControl.editTextControl");
            propctrltype.Add("altaTecControl.IdeaControl");
            propctrltype.Add("altaTecControl.IdeaControl2");
            propctrltype.Add("altaTecAttFile.Accessories");    
            propctrltype.Add("altaTecSelOtherData.SelOtherData");
            propctrltype.Add(typeof(NumericUpDown).ToString());       
        }
        /// <summary>
        /// 扩展控件
        /// </summary>
        /// <param name="extendee"></param>
        /// <returns></returns>
        public bool CanExtend(object extendee)
        {  
            // Compares the extendee's exact full type name against propctrltype.
            return propctrltype.Contains(extendee.GetType().ToString());
        }

        /// <summary>
        /// The explicit interface implementation gives the same answer as the public method.
        /// </summary>
        bool IExtenderProvider.CanExtend(object extendee)
        {
            return propctrltype.Contains(extendee.GetType().ToString());
        }

        /// <summary>
        /// Designer getter for the extended ControlValidate property. It looks up the entry by the
        /// control's site name and, if there is none, creates and appends one. Merely reading the
        /// property in the designer therefore adds an entry to the list. The control must be sited.
        /// </summary>
        [DisplayName("控件验证"), Description("获取/设置控件验证类型"), Category("平台属性"), TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]//控件属性,验证
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        public ValidateInfo GetControlValidate(Control control)
        {
            ValidateInfo info = FindCtlValidateInfo(control.Site.Name);
            if (info == null)
            {
                info = new ValidateInfo();
                info.CtrlName = control.Site.Name;
                this._listValidatorInfo.Add(info);
            }
            return info;
        }
        
        /// <summary>
        /// 根据控件名称查找验证型List中是否已经包含，如果包含返回此ValiateInfo实例，如果不包含则返回null
        /// </summary>
        /// <param name="CtrlName"></param>
        /// <returns></returns>
        private ValidateInfo FindCtlValidateInfo(string CtrlName)
        {
            // Linear search; with duplicate names the first matching entry wins.
            foreach (ValidateInfo info in _listValidatorInfo)
            {
                if (info.CtrlName == CtrlName)
                    return info;
            }
            return null;
        }
        /// <summary>
        /// Assignments are ignored; designer edits take effect because the object returned by
        /// GetControlValidate is changed in place.
        /// </summary>
        public void SetControlValidate(Control control, ValidateInfo value)
        {

        }


        /// <summary>
        /// 控件验证信息列表
        /// </summary>
        [Editor(typeof(ValidateSettingEditor), typeof(UITypeEditor))]
        public List<ValidateInfo> ListValidatorInfo
        {
            // The list is edited through ValidateSettingEditor.
            get { return _listValidatorInfo; }
            set
            {
                // Replaces the whole list; SetCtrlProperty and Validate read whichever list is
                // current when they are called.
                _listValidatorInfo = value;
            }
        }

        /// <summary>
        /// 绑定角色ID
        /// </summary>
        [DisplayName("绑定角色ID"), Description("绑定角色ID"), Category("平台属性")]
        public string Actorid
        {
            get { return this._actorid; }
            set
            {
                this._actorid = value;

            }
        }
        #endregion
        #region 构造函数，释放函数
        
        /// <summary>
        /// Builds the type-name list during construction, so CanExtend works as soon as the
        /// component exists.
        /// </summary>
        public Validator()
        {            
            errorProvider1 = new ErrorProvider();
            Initpropctrltype();
        }

        /// <summary>
        /// Empties and drops the entry list and releases the ErrorProvider, removing its icons.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._listValidatorInfo.Clear();
                this._listValidatorInfo = null;               //清除控件的验证信息                 
                errorProvider1.Clear();
                errorProvider1.Dispose();           
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer-style setup that creates the ErrorProvider inside the components container.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
        }
        #endregion
    }
    #endregion
    /// <summary>
    /// 验证信息类
    /// </summary>
    [Serializable]
    public class ValidateInfo
    {
        /// <summary>
        /// Joins type, pattern and message with commas; CtrlName and the flags are left out.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0},{1},{2}", this._ValidateType, this._RegexValidateText, this._ValidateErrorMsg);
        }

        /// <summary>
        /// Two entries are equal when type, pattern, message and CtrlName match; the NotEmpty,
        /// CanWrite, NotVisible, NotEnable and NotValidate flags are not compared. For any other
        /// object it falls back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ValidateInfo)
            {
                ValidateInfo temp = obj as ValidateInfo;
                if (temp.ValidateType == this.ValidateType &&
                    temp.RegexValidateText == this.RegexValidateText
                    && temp.ValidateErrorMsg == this.ValidateErrorMsg
                    && temp.CtrlName == this.CtrlName)
                    return true;
            }
            return base.Equals(obj);

        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        


        #region 属性
        private ValidateTypes _ValidateType;
        private string _ValidateErrorMsg;
        private string _RegexValidateText;        
        private string _CtrlName;

        /// <summary>
        /// 获取验证报错类型
        /// </summary>
        [DefaultValue(ValidateTypes.None), RefreshProperties(RefreshProperties.All), Description("获取/设置控件验证类型"), DisplayName("控件验证类型")]
        public ValidateTypes ValidateType
        {
            get { return _ValidateType; }
            set
            {
                _ValidateType = value;
            }
        }

        /// <summary>
        /// 获取/设置验证错误提示信息
        /// </summary>
        [DefaultValue(""), DisplayName("验证错误提示信息"), RefreshProperties(RefreshProperties.All), Description("获取/设置验证错误提示信息")]
        public string ValidateErrorMsg
        {
            get { return _ValidateErrorMsg; }
            set
            {
                _ValidateErrorMsg = value;
            }
        }

        [DisplayName("正则表达式校验文本"), DefaultValue(""), Description("正则表达式校验文本"), RefreshProperties(RefreshProperties.All)]
        public string RegexValidateText
        {
            get { return _RegexValidateText; }
            set { _RegexValidateText = value; }
        }

        [System.ComponentModel.Browsable(false)]
        public string CtrlName
        {
            get { return this._CtrlName; }
            set { this._CtrlName = value; }
        }

        /// <summary>
        /// Adds an empty check on top of whatever ValidateType selects, and also marks the field as
        /// required when properties are applied.
        /// </summary>
        private bool _notEmpty = false;

        public bool NotEmpty
        {
            get { return _notEmpty; }
            set { _notEmpty = value; }
        }

        /// <summary>
        /// Defaults to true, so a new entry makes its control writable in SetCtrlProperty unless
        /// this is cleared.
        /// </summary>
        private bool _canWrite = true;

        public bool CanWrite
        {
            get { return _canWrite; }
            set { _canWrite = value; }
        }
        /// <summary>
        /// Hides the control or column in SetCtrlProperty; it does not stop validation.
        /// </summary>
        private bool _notVisible = false;

        public bool NotVisible
        {
            get { return _notVisible; }
            set { _notVisible = value; }
        }
        /// <summary>
        /// Disables a control, or makes a column ReadOnly; this is applied after the writable and
        /// required steps.
        /// </summary>
        private bool _notEnable = false;

        public bool NotEnable
        {
            get { return _notEnable; }
            set { _notEnable = value; }
        }
        /// <summary>
        /// When set, the entry is skipped by both SetCtrlProperty and Validate.
        /// </summary>
        private bool _notvalidate = false;

        public bool NotValidate
        {
            get { return _notvalidate; }
            set { _notvalidate = value; }
        }

        #endregion 属性
        #region 构造函数
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public ValidateInfo()
        {

            // Empty strings make the regex check treat the entry as having no pattern and make the
            // checks use their built-in messages.
            ValidateType = ValidateTypes.None;
            ValidateErrorMsg = "";
            RegexValidateText = "";
        }

        /// <summary>
        /// 验证信息构造函数，设置验证类型的时候现实调用这个构造函数。
        /// </summary>
        /// <param name="vt">错误类型</param>
        /// <param name="vermsg">错误提示信息</param>
        /// <param name="regrx">正则表达式验证文本</param>
        public ValidateInfo(ValidateTypes vt, string vermsg, string regrx)
        {
            // CtrlName stays null here and must be set before the entry reaches SetCtrlProperty or
            // Validate, which call Contains on it.
            ValidateType = vt;
            ValidateErrorMsg = vermsg;
            RegexValidateText = regrx;
        }
        #endregion

    }
    #region 验证设置编辑器
    /// <summary>
    /// Modal property editor for ListValidatorInfo.
    /// </summary>
    public class ValidateSettingEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }


        /// <summary>
        /// Collects every component in the validator's container into a name-to-object dictionary,
        /// using the same keys Validate looks up. Grid columns are added under
        /// "gridName|columnName|dataProperty". It also looks for a component whose simple type name
        /// equals a fixed string and treats it as the root surface. The dialog receives the entry
        /// list, that dictionary and descriptions obtained from the root surface.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            Validator validator = context.Instance as Validator;
            Control rooform = null;
            Dictionary<string, object> ctls = new Dictionary<string, object>();
            foreach (object item in validator.Container.Components)
            {
                if (item is Component)
                {
                    // Keys are site names and are added with Add, which throws ArgumentException
                    // if a key is already present.
                    ctls.Add((item as Component).Site.Name, item);
                    if (item is DataGridView)
                    {
                        foreach (DataGridViewColumn col in (item as DataGridView).Columns)
                        {
                            // A column is skipped only when both its name and binding are blank; a
                            // column with only a binding gets a key such as "dgvMain||Amount".
                            if (col.Name == "" && col.DataPropertyName == "") continue;
                            ctls.Add(col.DataGridView.Name + "|" + col.Name + "|" + col.DataPropertyName, col);
                        }
                    }
                }
                else if (item is DataGridViewColumn)
                {
                    DataGridViewColumn col = item as DataGridViewColumn;
                    if (col.Name == "" && col.DataPropertyName == "") continue;
                    string key = col.DataGridView.Name + "|" + col.Name + "|" + col.DataPropertyName;
                    // Stand-alone column components are added only when their key is new, so a
                    // column already added through its grid is not added twice.
                    if (!ctls.ContainsKey(key))
                        ctls.Add(key, item);
                }
                else
                    continue;
                // Reached only for components and columns; the match is on the simple type Name,
                // not the full name.
                if (item.GetType().Name == "altaTecSurface")
                {
                    rooform = item as Control;
                }
            }

            ValiSettingForm form = new ValiSettingForm();
            form.ListValiInfo = value as List<ValidateInfo>;
            // Without that root surface, the dialog is not shown and the list stays as it was.
            if (rooform != null)
            {
                // The root surface's method is called by reflection with the designer's
                // components. If it returns anything other than a string-to-string dictionary, the
                // as cast leaves the descriptions null.
                form.CtrlDescDic = rooform.GetType().InvokeMember("GetCtrlDescDicForVali", System.Reflection.BindingFlags.InvokeMethod, null, rooform, new object[] { context.Container.Components }) as Dictionary<string, string>;
                form.CtrlDic = ctls;
            }
            else
                return value;
            // The dialog result is not inspected; whatever list the form holds once the dialog
            // closes is returned as the new value.
            IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)
                        provider.GetService(typeof(IWindowsFormsEditorService));
            editorService.ShowDialog(form);
            return form.ListValiInfo;
        }
    }
    /// <summary>
    /// Collection editor for ValidateInfo lists. Most overrides simply call the base
    /// implementation. The ones that change behavior allow resizing, allow a single selection only,
    /// and label items by CtrlName.
    /// </summary>
    public class ValidataInfoListEditor : CollectionEditor
    {

        public ValidataInfoListEditor(Type type)
            : base(type)
        {
        }

        public override bool IsDropDownResizable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Only one ValidateInfo can be selected at a time in the editor.
        /// </summary>
        protected override bool CanSelectMultipleInstances()
        {
            return false;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return base.EditValue(context, provider, value);
        }

        protected override object[] GetItems(object editValue)
        {
            return base.GetItems(editValue);
        }

        protected override string GetDisplayText(object value)
        {
            
            // Items are labelled by the control or composite column name rather than by ToString,
            // which leaves the name out.
            if (value is ValidateInfo)
                return (value as ValidateInfo).CtrlName;
            return base.GetDisplayText(value);
        }
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return base.GetPaintValueSupported(context);
        }

        protected override object SetItems(object editValue, object[] value)
        {
            return base.SetItems(editValue, value);
        }

        protected override IList GetObjectsFromInstance(object instance)
        {
            return base.GetObjectsFromInstance(instance);
        }
        protected override bool CanRemoveInstance(object value)
        {
            return base.CanRemoveInstance(value);
        }

        protected override CollectionEditor.CollectionForm CreateCollectionForm()
        {
            return base.CreateCollectionForm();
        }

        protected override Type CreateCollectionItemType()
        {
            return base.CreateCollectionItemType();
        }

    }
    #endregion 验证设置编辑器
}
