/*
 * Configures a sheet-based module for the network access client, built for either an MC or a box
 * module id. Both constructors set the same icon strip, ribbon panel name and refresh/filter
 * flags. The ribbon tab gets sheet, filter, refresh and connect-state panels in that order, and
 * applying a filter simply reloads through Refresh.
 */
using System.Windows.Forms;

namespace melleVan.Core
{
    class EntegraModule : StdModulWithSheetEx
    {
        //constructor
        public EntegraModule(ISessionCommunication sessionComm, MCModules idMCModul) : base(sessionComm, idMCModul, "Network Access Client")
        {
            m_sheetExIcons_Name = "idb_Entegra.png";
            m_sheetExIcons_Size = DefaultIconTileSize;
            m_sheetExRibbonPanelName = "Network Access Control";

            setFilterRefreshPanel();
        }

        public EntegraModule(ISessionCommunication sessionComm, BoxModules idBoxModul) : base(sessionComm, idBoxModul, "Network Access Client")
        {
            m_sheetExIcons_Name = "idb_Entegra.png";
            m_sheetExIcons_Size = DefaultIconTileSize;
            m_sheetExRibbonPanelName = "Network Access Control";

            setFilterRefreshPanel();
        }


        protected void setFilterRefreshPanel()
        {
            // Nonzero values make createRefreshFilterPanel build both the refresh and the filter
            // panel, so they must be set before that call runs.
            m_panelRefreshFlags = 190;
            m_panelFilterFlags = 768;

        }


        //override to make the root tab, create additional ribbon panels and add them to the root tab to this function
        protected override void createAllRibbonPanels()
        {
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
            Refresh();

        }

    }
}
