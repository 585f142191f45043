/*
 * Sets up the box control page: a sheet panel of wide icon buttons, a refresh panel and an
 * async-connect panel on the module's ribbon tab. It also lets callers jump to a sheet by name.
 * ShowPage turns a page name into a sheet button index and replays that button's click. Before the
 * native window is created it only stores the name, and WindowCreated calls ShowPage again with
 * it.
 */
using System;
using System.Windows.Forms;

namespace melleVan.Core
{
    public class BoxControlModule : StdModulWithSheetEx
    {
        #region Construction
        public BoxControlModule( ISessionCommunication sessionComm )
            : base( sessionComm, BoxModules.Control, "Control" )
        {
            m_sheetExIcons_Name = "idb_BoxControl.png";
            m_sheetExIcons_Size = WiderIconSize;
            m_sheetExRibbonPanelName = "Box Control";
            m_panelRefreshFlags = 142u;
        }

        private bool IsBoxserver
		{
			get { return (m_sessionCom as SessionCommunication).IsBoxserver; }
		}

        #endregion

        protected override void createAllRibbonPanels()
        {
            createSheetExPanel();
            createRefreshFilterPanel();
            createAsyncConnectPanel();

            // Align panels in this C/C++ page
            m_rtModuleTab.AlignPanelsRight = 2;
            m_rtModuleTab.Panels.Add(m_panelPhionSheetEx);
            m_rtModuleTab.Panels.Add(m_panelRefresh);
            m_rtModuleTab.Panels.Add(m_panelAsyncConnect);
        }

        /// <summary>
        /// Several names share a button: "proc", "ram" and "disk" all press button 2, and "net"
        /// presses 1. A name not listed leaves idxButton at -1, so nothing is clicked, but the
        /// stored name is still cleared. "box" needs at least five sheet buttons.
        /// </summary>
        public override void ShowPage(String page)
        {
            if (m_creationState == nativeCreationState.Created)
            {
                int idxButton = -1;
                m_switchOnStartTo = "";

                if (page == "server") idxButton = 0;
                else
                if (page == "proc") idxButton = 2;
                else
                if (page == "ram") idxButton = 2;
                else
                if (page == "disk") idxButton = 2;
                else
                if (page == "net") idxButton = 1;
                else
                if (page == "lic") idxButton = 3;
                else
                if (page == "box") idxButton = 4;

                if (idxButton != -1)
                {
                    sheetEx_button_Click(m_sheetExRibbonButtons[idxButton], EventArgs.Empty);
                }
            }
            else
                m_switchOnStartTo = page;
        }

        public override void WindowCreated(IntPtr hWnd)
        {
            base.WindowCreated(hWnd);
            // An empty string means no page was requested before the window existed; a stored name
            // is replayed here.
            if (m_switchOnStartTo != "") ShowPage(m_switchOnStartTo);
        }
    }
}
