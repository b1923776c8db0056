/*
 * Holds settings for one column: a grid column name, a data column name, an expression string and
 * a read-only flag. Setters store values unchecked, so any of the strings may be null.
 */
using System;

namespace DataGridViewHelper
{
    /// <summary>
    /// Serialization works on the private fields, so renaming them alters the serialized form.
    /// </summary>
    [Serializable]
    public class ComputeSetInfo
    {
        private string _gridcolName;

        public string GridColName
        {
            get { return _gridcolName; }
            set { _gridcolName = value; }
        }
        private string _datacolName;

        public string DataColName
        {
            get { return _datacolName; }
            set { _datacolName = value; }
        }
        private string  _colexpression;

        public string ColExpression
        {
            get { return _colexpression; }
            set { _colexpression = value; }
        }
        /// <summary>
        /// Starts true, so a new instance reports a read-only column until set otherwise.
        /// </summary>
        bool _gridcolReadonly = true;
        public bool GridColReadOnly
        {
            get { return _gridcolReadonly; }
            set { _gridcolReadonly = value; }
        }
    }
}
