/*
 * Controls how a FuncContextMenu shows in a property grid: it can be expanded, its collapsed row
 * shows an empty string, and its six options appear in a fixed order.
 */
using System;
using System.ComponentModel;

namespace DataGridViewHelper
{
    /// <summary>
    /// 定义 FuncContextMenu 的类型转换器
    /// </summary>
    public class FuncContextMenuConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Shows an empty summary for the collapsed object in the property grid, not the type name.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Only the string form of a FuncContextMenu is replaced; every other conversion goes
            // to the base converter.
            if (destinationType == typeof(string) && value is FuncContextMenu)
            {
                return "";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// 对象的属性排序
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Properties are read from the type rather than from value, so the list is the same
            // for every instance.
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(typeof(FuncContextMenu), attributes);
            string[] propertyNames ={//成员按指定的顺序排列
                                        "AllowShowPaste",
                                        "AllowShowDelete",
                                        "AllowMulColumnSort",
                                        "AllowColumnFilter",
                                        "AllowCellFormat",
                                        "ReturnToTab"
                                    };
            // Sort puts the listed names first in this order, and any other properties follow
            // sorted by name.
            return pdc.Sort(propertyNames);
        }
    }
}
