/*
 * Carries a checked flag as event data; the constructor fixes the value, and the read-only Checked
 * property exposes it.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Imaging;


namespace talraLin
{
    public class DataGridViewCheckBoxHeaderCellEventArgs : EventArgs
    {
        private bool _bChecked = false;

        public DataGridViewCheckBoxHeaderCellEventArgs(bool bChecked)
        {
            _bChecked = bChecked;
        }

        public bool Checked
        {
            get
            {
                return _bChecked;
            }
        }
    }
}
