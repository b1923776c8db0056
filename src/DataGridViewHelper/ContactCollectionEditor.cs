/*
 * Lets the designer edit a DgvComputeRow's list of per-column compute settings in the standard
 * collection dialog. When the list is empty, it is first filled from the detail grid's bound
 * columns, each set to SUM. Where a bound column matches an item, the item is labelled with that
 * column's header text instead of its property name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;

namespace DataGridViewHelper
{
    /// <summary>
    /// 用于将Collection转换成字符串
    /// </summary>
    public class ContactCollectionEditor : CollectionEditor
    {
        public ContactCollectionEditor(Type type)
            : base(type)
        { }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            //-----如果绑定的表格为空，则直接返回
            DgvComputeRow drc = context.Instance as DgvComputeRow;
            if (drc == null) return base.EditValue(context, provider, value);
            List<DgvComputeRow.ColumnComputeModeSetting> t = drc.ComputeCols ;
            // A null list is replaced by a new one here, and it reaches the property only through
            // the returned value.
            if(t ==null) t = new List<DgvComputeRow.ColumnComputeModeSetting>();

            //-----如果绑定的被计算的表格为空，则直接返回
            if (drc.DataGridViewDetail == null) return base.EditValue(context, provider, value);

            //-----从绑定的表格中获取列属性，初次手动编辑时使用
            if (t.Count == 0)
            {
                foreach (DataGridViewColumn item in drc.DataGridViewDetail.Columns)
                {
                    // Unbound columns, such as button or link columns, have no data property and
                    // are skipped, so they never get a setting.
                    if (string.IsNullOrEmpty(item.DataPropertyName)) continue;
                    t.Add(new DgvComputeRow.ColumnComputeModeSetting(item.DataPropertyName, DgvComputeRow.ComputeMode.SUM));
                }
            }

            //-----将获取到的列传递给value
            value = t;
            object vvv = base.EditValue(context, provider, value);

            return value;
        }
        protected override string GetDisplayText(object value)
        {
            DgvComputeRow.ColumnComputeModeSetting drc = value as DgvComputeRow.ColumnComputeModeSetting;

            DgvComputeRow rowComputer = this.Context.Instance as DgvComputeRow;
            if (rowComputer == null) return base.GetDisplayText(value); //如果不是汇总行

            if (rowComputer.DataGridViewDetail == null) return base.GetDisplayText(value);//如果绑定的表格为空

            foreach (DataGridViewColumn col in rowComputer.DataGridViewDetail.Columns)
            {
                if (string.IsNullOrEmpty(col.DataPropertyName)) continue;//显示其他类型，如查看详细

                // Matching ignores case, as in DgvComputeRow's totalling. For a setting with Col
                // "price" and mode MAX, and a column headed "Unit Price", the text is {Unit
                // Price:MAX}.
                if(string.Compare(col.DataPropertyName,drc.Col,true) ==0)
                {
                    return string.Format("{{{0}:{1}}}",col.HeaderText, drc.CM);
                }
            }
            return base.GetDisplayText(value);
        }
    }
}
