using System.Windows.Forms;

namespace priviLia.RibbonTabStrip
{
    /// <summary>
    /// The button type whose assembly holds the toolbox images named by CaptionPanel.
    /// </summary>
    public class RibbonMenuButton : Button
    {
    }
}
