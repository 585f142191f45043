/*
 * Design-time support for a ribbon panel: supplies the panel's owning Ribbon and its item
 * collection to the base item-collection designer, and null for both when the component is not a
 * RibbonPanel.
 */
using System.Drawing.Design;
using System.ComponentModel.Design;

namespace System.Windows.Forms
{
    internal class RibbonPanelDesigner: RibbonElementWithItemCollectionDesigner
    {
        public override Ribbon Ribbon
        {
            get
            {
                if (this.Component is RibbonPanel) return (this.Component as RibbonPanel).Owner;
                return null;
            }
        }

        public override RibbonItemCollection Collection
        {
            get
            {
                if (this.Component is RibbonPanel) return (this.Component as RibbonPanel).Items;
                return null;
            }
        }        
    }
}
