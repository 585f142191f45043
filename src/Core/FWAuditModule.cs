/*
 * Firewall audit page for either a management or a box module ID, with the same flags either way.
 * It has filter, refresh and async-connect panels aligned right, and audit controls placed in the
 * refresh panel. A filter is applied by refreshing.
 */
using System.Windows.Forms;
using System.Timers;

namespace melleVan.Core
{
    class FWAuditModule : nativeModule
    {
        #region Construction
        protected FWAuditControls m_fwAuditControls;

        public FWAuditModule(ISessionCommunication sessionComm, MCModules idMCModul)
            : base(sessionComm, idMCModul, "Firewall Audit")
        {
            m_panelRefreshFlags = 144u;

            m_panelFilterFlags = 1792u;
        }

        public FWAuditModule(ISessionCommunication sessionComm, BoxModules idBoxModul)
            : base(sessionComm, idBoxModul, "Firewall Audit")
        {
            m_panelRefreshFlags = 144u;

            m_panelFilterFlags = 1792u;
        }

        public override void ApplyFilter()
        {
            //simply do a Refresh - this will processing the filters.
            Refresh();
        }
        #endregion

        #region Overridden stuff

        protected override void createAllRibbonPanels()
        {
            createRefreshFilterPanel();
            createAsyncConnectPanel();

            // Align panels in this C/C++ page
            m_rtModuleTab.AlignPanelsRight = 3;
            // Only when a filter panel exists is the refresh panel's More button set not to use
            // its drop-down window.
            if (m_panelFilter != null)
            {
                m_rtModuleTab.Panels.Add(m_panelFilter);
                m_panelRefresh.BtnMore.UseDDWindow = false;
            }
            ((PhionaRibbonButton)m_panelAsyncConnect.Items[0]).DisplayText = false;
            // The async-connect panel's first item is cast to PhionaRibbonButton to hide its text,
            // so that panel must start with such a button.
            m_panelFilter.MinElementsVisible = 1;
            m_rtModuleTab.Panels.Add(m_panelRefresh);
            m_panelAsyncConnect.MinElementsVisible = 1;
            m_rtModuleTab.Panels.Add(m_panelAsyncConnect);
        }

        protected override void createCustomRefreshControls()
        {
            m_fwAuditControls = new FWAuditControls( m_panelRefresh);
            m_fwAuditControls.create();
        }
        #endregion
    }
}
