/*
 * Builds the DHCP page's ribbon: a panel with a static range-info button and buttons to delete a
 * lease and open the DHCP configuration, then filter, refresh and async-connect panels. Clicks are
 * reported to native code by enum ID. Native code updates captions, images and flags through the
 * DLL wrapper's ribbon button event, which maps the same IDs back to these buttons.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;

namespace melleVan.Core
{
    class BoxDHCPModule : nativeModule
    {
        /// <summary>
        /// Values are implicit, 0 to 2, and travel to and from native code as uints, so reordering
        /// members changes which button native code addresses.
        /// </summary>
        private enum DHCPButtonIDs
        {
            DHCP_DELETE,
            DHCP_RANGEINFO,
            DHCP_GOTOCONFIG

        }

        protected RibbonPanel m_panelCommonButtons;
        protected PhionaRibbonButton m_btnDelete;
        protected PhionaRibbonButton m_btnRangeInfo;
        protected PhionaRibbonButton m_btnGtoConfig;

        public BoxDHCPModule(ISessionCommunication sessionComm)
            : base(sessionComm, BoxModules.DHCP, "DHCP")
        {
            m_panelRefreshFlags = 128u;
            m_panelFilterFlags = 256u;
        }

        /// <summary>
        /// Left empty, so this page adds no controls of its own to the refresh panel.
        /// </summary>
        protected override void createCustomRefreshControls()
        {
            
        }

        protected override void createAllRibbonPanels()
        {
            Assembly ownAssembly = Assembly.GetExecutingAssembly();
            

            m_panelCommonButtons = new RibbonPanel("DHCP");
            m_btnRangeInfo = new PhionaRibbonButton();
            // Static and without text or image here; its caption arrives through the ribbon button
            // event with ID DHCP_RANGEINFO.
            m_btnRangeInfo.Static = true;
            m_btnRangeInfo.Tag = DHCPButtonIDs.DHCP_RANGEINFO;
            m_panelCommonButtons.Items.Add(m_btnRangeInfo);
            
            
            m_btnDelete = new PhionaRibbonButton("Delete Lease");
            // If the resource name does not match exactly, GetManifestResourceStream returns null
            // and the Bitmap constructor throws.
            m_btnDelete.Image = new Bitmap(ownAssembly.GetManifestResourceStream("melleVan.Resources.icons_RibbonTabs.idb_BoxDHCP.png"));
            m_btnDelete.Click += new EventHandler(m_btnDelete_Click);
            m_panelCommonButtons.Items.Add(m_btnDelete);
            

            m_btnGtoConfig = new PhionaRibbonButton("Open DHCP Config");
            m_btnGtoConfig.Image = new Bitmap(ownAssembly.GetManifestResourceStream("melleVan.Resources.icons_RibbonTabs.idb_OpenConfig.png"));
            m_btnGtoConfig.Click += m_btnGtoConfig_Click;
            m_panelCommonButtons.Items.Add(m_btnGtoConfig);
            createRefreshFilterPanel();
            createAsyncConnectPanel();

            // Align panels in this C/C++ page
            m_rtModuleTab.AlignPanelsRight = 3;
            m_rtModuleTab.Panels.Add(m_panelCommonButtons);
            m_rtModuleTab.Panels.Add(m_panelFilter);
            m_rtModuleTab.Panels.Add(m_panelRefresh);
            m_rtModuleTab.Panels.Add(m_panelAsyncConnect);

        }

        /// <summary>
        /// The handler passes only the native window handle and the enum ID; nothing else happens
        /// on this side.
        /// </summary>
        private void m_btnDelete_Click(object sender, EventArgs e)
        {
            nativeModuleInterface.ribbonButtonPressed(m_ctrlNative.HWnd, (uint)DHCPButtonIDs.DHCP_DELETE);
        }

        private void m_btnGtoConfig_Click(object sender, EventArgs e)
        {
            nativeModuleInterface.ribbonButtonPressed(m_ctrlNative.HWnd, (uint)DHCPButtonIDs.DHCP_GOTOCONFIG);
        }

        #region Overridden stuff

        protected override void createDllCallbackWrapper()
        {
            base.createDllCallbackWrapper();
            m_ctrlDLLWrapper.OnRibbonButtonEvent += new CaldanorDllCallbackWrapper.OnRibbonButtonEventHandler(m_ctrlDLLWrapper_OnRibbonButtonEvent);
        }
        /// <summary>
        /// IDs outside the enum leave btn null and are ignored. The caption pointer is read as an
        /// ANSI string and passed with the image index and flags to the shared button callback.
        /// </summary>
        private void m_ctrlDLLWrapper_OnRibbonButtonEvent(object source, uint idButton, IntPtr strCaption, Int32 imageIndex, uint flags)
        {
            PhionaRibbonButton btn = null;
            switch (idButton)
            {
                case (uint)DHCPButtonIDs.DHCP_DELETE: btn = m_btnDelete; break;
                case (uint)DHCPButtonIDs.DHCP_RANGEINFO: btn = m_btnRangeInfo; break;
                case (uint)DHCPButtonIDs.DHCP_GOTOCONFIG: btn = m_btnGtoConfig; break;
                default: break;
            }

            if (btn != null)
            {
                String newText = Marshal.PtrToStringAnsi(strCaption);
                nativeModuleBase.OnRibbonButtonCallback(btn, null, newText, imageIndex, flags);
            }
        }

        #endregion
    }
}
