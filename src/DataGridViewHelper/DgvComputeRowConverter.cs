/*
 * Controls how a DgvComputeRow appears as an expandable entry in the property grid. Its collapsed
 * text is empty, and its sub-properties are listed with the two grid properties first.
 */
using System;
using System.ComponentModel;

namespace DataGridViewHelper
{
    /// <summary>
    /// 定义 DgvComputeRow 的类型转换器
    /// </summary>
    public class DgvComputeRowConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is DgvComputeRow)
            {
                // An empty string leaves the collapsed row blank instead of showing the type's
                // name.
                return "";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// 对象的属性排序
        /// </summary>
        /// <param name="context"></param>
        /// <param name="value"></param>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection pdc = System.ComponentModel.TypeDescriptor.GetProperties(typeof(DgvComputeRow), attributes);
            string[] propertyNames ={//成员按指定的顺序排列
                                        "DataGridViewDetail",
                                        "DataGridViewCompute"
                                    };
            // Sort places the named properties first, in that order, and the remaining public ones
            // after them.
            return pdc.Sort(propertyNames);
        }
    }
}
