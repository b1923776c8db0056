// Stand-in for altaTecSurface, the design surface of the host program that loads talraLin's
// designers. ValidateSettingEditor looks for it by its type name in the design container and asks
// it for the controls' descriptions. It is no design surface: it answers, for each named control
// of the components it is given, the control's AccessibleDescription, or its name when it has none.
// The tests compile it in.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Stubs
{
    public class altaTecSurface : Control
    {
        public Dictionary<string, string> GetCtrlDescDicForVali(ComponentCollection components)
        {
            Dictionary<string, string> descs = new Dictionary<string, string>();
            foreach (IComponent component in components)
            {
                Control control = component as Control;
                if (control == null || control == this || component.Site == null) continue;
                descs[component.Site.Name] = string.IsNullOrEmpty(control.AccessibleDescription) ? component.Site.Name : control.AccessibleDescription;
            }
            return descs;
        }
    }
}
