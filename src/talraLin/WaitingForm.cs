using System.Windows.Forms;

namespace talraLin
{
    /// <summary>
    /// The small borderless window that WaitProcess shows over a control while work goes on.
    /// </summary>
    public partial class WaitingForm : Form
    {
        public WaitingForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 等待提示信息
        /// </summary>
        public string Msg
        {
            get { return lblMsg.Text; }
            set { lblMsg.Text = value; }
        }
    }
}
