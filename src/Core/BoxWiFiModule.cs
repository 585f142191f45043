/*
 * WiFi page without a sheet panel: it adds filter, refresh and async-connect panels, then sets
 * AlignPanelsRight to 3 after they are in place.
 */
namespace melleVan.Core
{
    public class BoxWifiModule : nativeModule
    {
        public BoxWifiModule(ISessionCommunication sessionComm)
           : base(sessionComm, BoxModules.Wifi, "WiFi")
        {
            m_panelRefreshFlags = 144u;
            m_panelFilterFlags = 256u;
        }

        protected override void createAllRibbonPanels()
        {
            createRefreshFilterPanel();
            createAsyncConnectPanel();

            // Align panels in this C/C++ page
            m_rtModuleTab.Panels.Add(m_panelFilter);
            m_rtModuleTab.Panels.Add(m_panelRefresh);
            m_rtModuleTab.Panels.Add(m_panelAsyncConnect);
            m_rtModuleTab.AlignPanelsRight = 3;
        }
    }
}
