/*
 * Orders DataGridView rows by several columns for a multi-column sort. Each dictionary entry maps
 * a cell column key to a direction: 0 skips the column, 1 sorts ascending and any other value
 * sorts descending. Columns are compared in the dictionary's enumeration order, and the first one
 * that differs decides the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DataGridViewHelper
{
    public class RowComparer : IComparer
    {
        /// <summary>
        /// Must be assigned through DicColumnSorted before any Compare call, because Compare
        /// enumerates it without a null check.
        /// </summary>
        private Dictionary<string, int> _dicColumnSorted;

        public Dictionary<string, int> DicColumnSorted
        {
            set { _dicColumnSorted = value; }
        }

        int IComparer.Compare(object x, object y)
        {
            DataGridViewRow DataGridViewRow1 = (DataGridViewRow)x;
            DataGridViewRow DataGridViewRow2 = (DataGridViewRow)y;
            int compareResult;
            foreach (var item in _dicColumnSorted)
            {
                if (item.Value == 0)
                {
                    continue;
                }
                // Cell values are compared as text, so numbers sort by character: "10" comes
                // before "9".
                compareResult = string.Compare(Convert.ToString(DataGridViewRow1.Cells[item.Key].Value),
                    Convert.ToString(DataGridViewRow2.Cells[item.Key].Value));
                // Inverting the sign turns an ascending result into a descending one, for example
                // 1 into -1.
                if (item.Value != 1)
                {
                    compareResult *= -1;
                }
                if (compareResult != 0)
                    return compareResult;//当升、降序比较结果不为0时.
            }
            return 0;//全部比较为0时,即所选择的行模值相同时.
        }
    }
}
