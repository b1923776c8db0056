/*
 * Declares a ComboBox subclass that adds no behaviour of its own.
 */
using System.Windows.Forms;

namespace talraLin
{
    class JetComboBox: ComboBox
    {
        public JetComboBox()
        {

        }
    }
}
