using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace talraLin
{
    /// <summary>
    /// Holds one page per tab of its TabStrip: its child controls, in order. Tab i shows page i,
    /// docked to fill, and hides the others.
    /// </summary>
    public class TabPageSwitcher : ContainerControl
    {
        private TabStrip _tabStrip = null;

        /// <summary>
        /// 关联的标签条
        /// </summary>
        [DefaultValue(null)]
        public TabStrip TabStrip
        {
            get { return _tabStrip; }
            set
            {
                if (_tabStrip != null)
                    _tabStrip.SelectedTabChanged -= new EventHandler(_tabStrip_SelectedTabChanged);
                _tabStrip = value;
                if (_tabStrip != null)
                    _tabStrip.SelectedTabChanged += new EventHandler(_tabStrip_SelectedTabChanged);
                ShowSelectedPage();
            }
        }

        private void _tabStrip_SelectedTabChanged(object sender, EventArgs e)
        {
            ShowSelectedPage();
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            e.Control.Dock = DockStyle.Fill;
            base.OnControlAdded(e);
            ShowSelectedPage();
        }

        /// <summary>
        /// The selected tab's position among the strip's buttons picks the page.
        /// </summary>
        private void ShowSelectedPage()
        {
            int selected = -1;
            if (_tabStrip != null && _tabStrip.SelectedTab != null)
            {
                int i = 0;
                foreach (ToolStripItem item in _tabStrip.Items)
                {
                    if (!(item is ToolStripButton)) continue;
                    if (item == _tabStrip.SelectedTab) { selected = i; break; }
                    i++;
                }
            }
            for (int i = 0; i < Controls.Count; i++)
                Controls[i].Visible = (i == selected);
        }
    }
}
