using System.Windows.Forms;

namespace priviLia.RibbonTabStrip
{
    /// <summary>
    /// The type that CaptionPanel's ToolboxBitmap attribute names.
    /// </summary>
    public class RibbonMenuButton : Button
    {
    }
}
