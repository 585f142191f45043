/*
 * Provides the ATD box module, captioned "ATP", which creates no ribbon panels; when no refresh
 * panel exists, refreshing also presses a native ribbon button through the control's window
 * handle.
 */
using melleVan.Core;

namespace melleVan.Core
{
    public class BoxATDModule : nativeModule
    {
        public BoxATDModule(ISessionCommunication sessionComm)
            : base(sessionComm, BoxModules.ATD, "ATP")
        {
            
        }

        protected override void createAllRibbonPanels()
        {
        }

        public override void Refresh()
        {
            base.Refresh();
        }
    }
}
