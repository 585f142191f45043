/*
 * Proxy page: a sheet panel, then filter, refresh and async-connect panels. The last three are
 * aligned right.
 */
using System.Windows.Forms;

namespace melleVan.Core
{
    public class BoxProxyModule : StdModulWithSheetEx
    {
        public BoxProxyModule(ISessionCommunication sessionComm)
     : base(sessionComm, BoxModules.Proxy, "Proxy")
        {
            m_panelRefreshFlags = 144u;
            m_panelFilterFlags = 256u;

            // Reuses the control page's wide icon strip and size instead of an image of its own.
            m_sheetExIcons_Name = "idb_BoxControl.png";
            m_sheetExIcons_Size = WiderIconSize;
            m_sheetExRibbonPanelName = "Proxy";
        }

        protected override void createAllRibbonPanels()
        {
            createSheetExPanel();
            createRefreshFilterPanel();
            createAsyncConnectPanel();

            // Align panels in this C/C++ page
            m_rtModuleTab.AlignPanelsRight = 3;
            m_rtModuleTab.Panels.Add(m_panelPhionSheetEx);
            m_rtModuleTab.Panels.Add(m_panelFilter);
            m_rtModuleTab.Panels.Add(m_panelRefresh);
            m_rtModuleTab.Panels.Add(m_panelAsyncConnect);
        }
    }
}
