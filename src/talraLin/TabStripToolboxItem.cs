using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace talraLin
{
    /// <summary>
    /// Represents a TabPageSwitcher and its template TabPage on a toolbox.
    /// </summary>
    [Serializable]
    class TabStripToolboxItem : ToolboxItem
    {

        /// <summary>
        /// default constructor.
        /// </summary>
        public TabStripToolboxItem()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public TabStripToolboxItem(Type toolType)
            : base(toolType)
        {
            }

        /// <summary>
        /// deserialization constructor.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        private TabStripToolboxItem(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Toolbox items are serialized by the designer toolbox. This constructor restores the
            // item's state through the base Deserialize.
            Deserialize(info, context);
        }

        //create a TabPageSwitcher on a form’s designer design surface
        protected override IComponent[] CreateComponentsCore(IDesignerHost host)
        {
            //here we call the base, the base will actually create a TabStrip on the design surface
            //we need to return everything the base gives us, as well as whatever else..
            IComponent[] baseComponents = base.CreateComponentsCore(host);

            //here we need to get a handle to the parent of the TabStrip the base class just created
            //we need to get to the designer for the specific host, and tell it that it needs to create
            //a control that we want parented there, since it has no idea.

            //get to the parent as a control
            Control parentControl = null;

            //get to the designer as a base control designer
            ControlDesigner parentDesigner = null;

            //get a handle to the tabstrip on the host
            TabStrip strip = null;

            //change the host to inform him that the parent control designer's component is being changed!
            IComponentChangeService changeService = host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;

            // The strip and its parent are only looked up when the base created a TabStrip as the
            // first component.
            if ((baseComponents.Length > 0) && (baseComponents[0] is TabStrip))
            {
                strip = baseComponents[0] as TabStrip;

                //get a handle to the tabstrip's designer, and check to see what his parent designer is.
                ITreeDesigner td = host.GetDesigner(strip) as ITreeDesigner;

                // The strip designer's parent designer owns the container control that the
                // switcher will join.
                parentDesigner = td.Parent as ControlDesigner;

                if (parentDesigner != null)
                {
                    parentControl = parentDesigner.Control;
                }
            }

            //now create the tabpageswitcher and parent it on the parent's designer
            if (host != null)
            {
                TabPageSwitcher tabSwitcher = null;
                DesignerTransaction trans = null;

                try
                {
                    // The transaction groups everything created here into one undo unit. If the
                    // user cancels the check-out, only the base components are returned. Any other
                    // checkout failure is rethrown.
                    trans = host.CreateTransaction("add tabswitcher");
                }
                catch (CheckoutException ce)
                {
                    if (ce == CheckoutException.Canceled)
                    {
                        return baseComponents;
                    }
                    throw ce;
                }

                try
                {
                    #region Update parent's designer to Controls is being changed
                    System.ComponentModel.MemberDescriptor changingPropertyDescriptor = TypeDescriptor.GetProperties(parentDesigner)["Controls"];
                    tabSwitcher = host.CreateComponent(typeof(TabPageSwitcher)) as TabPageSwitcher;

                    //now we want to update the change service to let it know that we're going to create a tab
                    if (changeService != null)
                    {
                        // Raising the changing and changed pair on the parent's Controls property
                        // tells the designer that its child list changed, so the new child is
                        // serialized.
                        changeService.OnComponentChanging(parentControl, changingPropertyDescriptor);
                        changeService.OnComponentChanged(parentControl, changingPropertyDescriptor, null, null);
                    }
                    #endregion

                    #region Setting tabstrip properties
                    //specify new properties for the tabstrip
                    Dictionary<string, object> tsproperties = new Dictionary<string, object>();
                    // The switcher is placed 3 pixels below the strip; a strip whose bottom is at
                    // 40 gives a Y of 43.
                    tsproperties["Location"] = new Point(strip.Left, strip.Bottom + 3);
                    tsproperties["TabStrip"] = strip;

                    //set properties (we fake specifying the tabstrip's location, since it is, in fact, docked filling)
                    SetProperties(tabSwitcher, tsproperties, host);
                    #endregion
                }
                finally
                {
                    // The commit runs in finally, so the transaction is closed even when a step
                    // throws.
                    if (trans != null)
                        trans.Commit();
                }

                if (tabSwitcher != null)
                {
                    //now we need to return a list of instantiated items that will be inflicted on the host
                    //this list will contain both the tabstrip and our newly created tabswitcher
                    IComponent[] components = new IComponent[baseComponents.Length + 1];
                    // Base components keep their order and the switcher goes last; one base
                    // component gives an array of two.
                    Array.Copy(baseComponents, components, baseComponents.Length);
                    //set last position of the list to item's 'component'
                    components[components.Length - 1] = tabSwitcher;

                    return components;
                }
            }

            return baseComponents;
        }

        /// <summary>
        /// Set a bunch of properties at once.
        /// </summary>
        /// <param name="component">component to set properties on</param>
        /// <param name="properties">set of properties and values to set</param>
        /// <param name="host">design host</param>
        private void SetProperties(System.ComponentModel.Component component, Dictionary<string, object> properties, IDesignerHost host)
        {
            IComponentChangeService changeService = host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            //start going thru our property values hashtable...
            PropertyDescriptor prop;

            // Each property is wrapped in a changing and changed notification so the designer
            // records it. A name with no matching property is not set, but the notifications are
            // still raised with a null descriptor.
            foreach (string propStr in properties.Keys)
            {
                prop = TypeDescriptor.GetProperties(component)[propStr];

                if (changeService != null)
                {
                    changeService.OnComponentChanging(component, prop);
                }

                if (prop != null)
                {
                    prop.SetValue(component, properties[propStr]);
                }

                if (changeService != null)
                {
                    changeService.OnComponentChanged(component, prop, null, null);
                }
            }
        }
    }
}
