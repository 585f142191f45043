/*
 * Builds the ribbon tab for the Mail Gateway module from a sheet panel, a filter panel, a refresh
 * panel and an async-connect panel, and handles a filter change with a plain refresh.
 */
using System.Windows.Forms;

namespace melleVan.Core
{
    class BoxMailGWModule : StdModulWithSheetEx
    {
        public BoxMailGWModule(ISessionCommunication sessionComm)
            : base(sessionComm, BoxModules.MailGW, "Mail Gateway")
        {
            m_sheetExIcons_Name = "idb_BoxMailGW.png";
            m_sheetExIcons_Size = phionaModule.DefaultIconTileSize;
            m_sheetExRibbonPanelName = "Mail Gateway";
            m_panelRefreshFlags = 142u;

            m_panelFilterFlags = 256u;

        }

        protected override void createAllRibbonPanels()
        {
            // These create calls must run before the Add calls, because they fill the panel fields
            // that are added to the tab below.
            createSheetExPanel();
            createRefreshFilterPanel();
            createAsyncConnectPanel();
            m_rtModuleTab.AlignPanelsRight = 3;
            m_rtModuleTab.Panels.Add(m_panelPhionSheetEx);
            m_rtModuleTab.Panels.Add(m_panelFilter);
            m_rtModuleTab.Panels.Add(m_panelRefresh);
            m_rtModuleTab.Panels.Add(m_panelAsyncConnect);
        }

        public override void ApplyFilter()
        {
            // Filtering needs no separate step here: a filter change just reloads the view.
            Refresh();
        }

    }
}
