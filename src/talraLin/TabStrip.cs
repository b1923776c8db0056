using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace talraLin
{
    /// <summary>
    /// A ToolStrip whose buttons are tabs: clicking one checks it and unchecks the others. From the
    /// toolbox it comes with a TabPageSwitcher bound to it (TabStripToolboxItem).
    /// </summary>
    [ToolboxItem(typeof(TabStripToolboxItem))]
    public class TabStrip : ToolStrip
    {
        private ToolStripButton _selectedTab = null;

        /// <summary>
        /// 选中的标签改变
        /// </summary>
        public event EventHandler SelectedTabChanged;

        /// <summary>
        /// 选中的标签
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ToolStripButton SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                foreach (ToolStripItem item in Items)
                {
                    if (item is ToolStripButton)
                        (item as ToolStripButton).Checked = (item == value);
                }
                if (_selectedTab != value)
                {
                    _selectedTab = value;
                    if (SelectedTabChanged != null)
                        SelectedTabChanged(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnItemAdded(ToolStripItemEventArgs e)
        {
            base.OnItemAdded(e);
            // The first tab added is selected, so a page shows from the start.
            if (_selectedTab == null && e.Item is ToolStripButton)
                SelectedTab = e.Item as ToolStripButton;
        }

        protected override void OnItemClicked(ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem is ToolStripButton)
                SelectedTab = e.ClickedItem as ToolStripButton;
            base.OnItemClicked(e);
        }
    }
}
