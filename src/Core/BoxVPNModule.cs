/*
 * Builds the VPN page: a sheet panel with filter, refresh and async-connect panels. The filter
 * panel gets access-cache and drop-cache buttons. The refresh panel gets a Show CRL button and a
 * static text slot. Applying a filter simply refreshes the page.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

namespace melleVan.Core
{
    class BoxVPNModule : StdModulWithSheetEx
    {
        protected PhionaRibbonButton m_btnShowAccessCache;
        protected PhionaRibbonButton m_btnShowDropCache;
        protected PhionaRibbonButton m_btnShowClientDownloads;

        public BoxVPNModule(ISessionCommunication sessionComm)
            : base(sessionComm, BoxModules.VPN, "VPN")
        {
            m_sheetExIcons_Name = "idb_BoxVPN.png";
            m_sheetExIcons_Size = DefaultIconTileSize;
            m_sheetExRibbonPanelName = "VPN";
            m_panelRefreshFlags = 142u;

            m_panelFilterFlags = 768u;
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

        /// <summary>
        /// Both buttons are added as custom filter items 3 and 4 with the same true flag, and hide
        /// their text when shown small.
        /// </summary>
        protected override void createCustomFilterControls()
        {
            Assembly assm = Assembly.GetExecutingAssembly();

            m_btnShowAccessCache = new PhionaRibbonButton("Access Cache");
            m_btnShowAccessCache.HideTextWhenSmall = true;
            m_btnShowAccessCache.CalcIndividualWidth = true;
            m_btnShowAccessCache.Image = new Bitmap(assm.GetManifestResourceStream("melleVan.Resources.icons_RibbonTabs.idb_VPN_AccessCache.png"));
            m_panelFilter.addCustomItem(m_btnShowAccessCache, 3u, true);

            m_btnShowDropCache = new PhionaRibbonButton("Drop Cache");
            m_btnShowDropCache.HideTextWhenSmall = true;
            m_btnShowDropCache.CalcIndividualWidth = true;
            m_btnShowDropCache.Image = new Bitmap(assm.GetManifestResourceStream("melleVan.Resources.icons_RibbonTabs.idb_VPN_DropCache.png"));
            m_panelFilter.addCustomItem(m_btnShowDropCache, 4u, true);
        }

        /// <summary>
        /// Show CRL becomes custom refresh item 1. Item 2 is a static, west-aligned button that
        /// starts with no text or image and is added with the flag false.
        /// </summary>
        protected override void createCustomRefreshControls()
        {
            Assembly assm = Assembly.GetExecutingAssembly();
            Bitmap bmp = new Bitmap(assm.GetManifestResourceStream("melleVan.Resources.icons_RibbonTabs.idb_vpnCustomButton.png"));

            PhionaRibbonButton btnGetCRL = new PhionaRibbonButton("Show CRL...", (Image)bmp);
            btnGetCRL.HideTextWhenSmall = true;
            btnGetCRL.CalcIndividualWidth = true;
            m_panelRefresh.addCustomItem(btnGetCRL, 1u, true);

            PhionaRibbonButton btnVirtIpAddr = new PhionaRibbonButton();
            btnVirtIpAddr.Static = true;
            btnVirtIpAddr.TextAlignment = TextAlignment.West;
            
            m_panelRefresh.addCustomItem(btnVirtIpAddr, 2u, false);
        }

        /// <summary>
        /// The filter is applied by a full Refresh; nothing else happens here.
        /// </summary>
        public override void ApplyFilter()
        {
            Refresh();
        }
    }
}
