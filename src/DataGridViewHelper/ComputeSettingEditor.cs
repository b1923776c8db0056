using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace DataGridViewHelper
{
    /// <summary>
    /// 自定义设计控件
    /// </summary>
    public class ComputeSettingEditor : UITypeEditor
    {
        /// <summary>
        /// Modal表示通过对话框修改值
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Opens as a dialog, not a drop-down.
            return UITypeEditorEditStyle.Modal;
        }

        //点击选择值时调用的方法
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            DataGridViewExHelper dgvEx = context.Instance as DataGridViewExHelper;
            // Any other instance, such as several selected components, keeps the value.
            if (dgvEx == null)
                return value;
            // The dialog is released on every path.
            using (ComputeColumnSetForm form = new ComputeColumnSetForm(value as List<ComputeSetInfo>, dgvEx.DataGridView))
            {
                // When the grid is unset or has no columns, the value comes back unchanged and no
                // dialog is shown.
                if (dgvEx.DataGridView == null || dgvEx.DataGridView.Columns.Count <= 0)
                    return value;

                IWindowsFormsEditorService service =
                    (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                service.ShowDialog(form);
                // Return the value from the property form
                return form.ListCSI;
            }
        }
    }
}
