/*
 * Builds the firewall page's ribbon: a sheet panel on the left and, aligned right, an IPS
 * Overrides panel plus filter, refresh and async-connect panels. Audit controls are added to the
 * refresh panel. Two DLL wrapper events drive the rest. The ribbon button event lets native code
 * update the IPS override button. The ribbon message event shows, relabels or removes a Message
 * panel at the front of the tab, whose button pops up the latest text. Clicks go back to native
 * code as uint IDs through ribbonButtonPressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Timers;

namespace melleVan.Core
{
    class BoxFirewallModul : StdModulWithSheetEx
    {
        /// <summary>
        /// Shares its ID space with native code, so 21 must match the ID native code uses for this
        /// button, both for presses and for updates.
        /// </summary>
        public enum FWGUI_ButtonIDs : uint
        {
            FWGUI_IPS_ADD_FP = 21
        };

        protected string m_message;
        protected Bitmap m_messageImage;
        protected RibbonButton m_messageButton;
        protected RibbonPanel m_messagePanel;
        protected RibbonPanel m_panelIPSfpToConf;

        private ImageList m_ilPlay;
        public const uint m_RefreshItemIdBase = 4096;
        private Size m_iconsBigSize;
        private PhionaRibbonButton m_btnPlayForw;
        private PhionaRibbonButton m_btnPlayFastForw;
        private PhionaRibbonButton m_btnPlayFastBack;
        private PhionaRibbonButton m_btnPlayEnd;
        private PhionaRibbonButton m_btnIPSEntryToFP;
        protected ImageList m_ilIPSToConfig;
        protected FWAuditControls m_fwAuditControls;
        /// <summary>
        /// Sheet index of the audit view; IsFWAudit compares the active page index with it.
        /// </summary>
        protected const int m_idxFWAudit = 4;

        #region Construction
        public BoxFirewallModul(ISessionCommunication sessionComm)
            : base(sessionComm, BoxModules.Firewall7, "Firewall")
        {
            m_sheetExIcons_Name = "idb_BoxFirewall.png";
            m_sheetExIcons_Size = DefaultIconTileSize;
            m_sheetExRibbonPanelName = "Firewall";
            m_messageButton = null;
            m_messagePanel = null;
            m_panelRefreshFlags = 190u;

            m_panelFilterFlags = 3904u;

            Assembly assm = Assembly.GetExecutingAssembly();
            // Loaded once here and reused by every Message button created later, because the
            // message panel can be removed and rebuilt many times.
            m_messageImage = new Bitmap( assm.GetManifestResourceStream("melleVan.Resources.icons_RibbonTabs.idb_exclamationmark.png") );
        }
        #endregion

        #region Overridden stuff

        protected override void createDllCallbackWrapper()
        {
            base.createDllCallbackWrapper();
            m_ctrlDLLWrapper.OnRibbonMessageEvent += new CaldanorDllCallbackWrapper.OnRibbonMessageEventHandler(m_ctrlDLLWrapper_OnRibbonMessageEvent);
            m_ctrlDLLWrapper.OnRibbonButtonEvent += new CaldanorDllCallbackWrapper.OnRibbonButtonEventHandler(m_ctrlDLLWrapper_OnRibbonButtonEvent);
        }
        public bool IsFWAudit { get { return m_activePageIndex == m_idxFWAudit; } }

        public RibbonPanel PanelSheetEx { get { return m_panelPhionSheetEx; } }
        public RibbonPanel PanelFilter { get { return m_panelFilter; } }
        public RibbonPanel PanelRefresh { get { return m_panelRefresh; } }
        public RibbonPanel PanelConnet { get { return m_panelAsyncConnect; } }
        public RibbonPanel PanelIPSToConf { get { return m_panelIPSfpToConf; } }


        protected override void createAllRibbonPanels()
        {
            createSheetExPanel();
            createRefreshFilterPanel();
            createAsyncConnectPanel();
            // Panel for IPS Overrides
            createIPSToConfPanel();
            
            //Align panels in this C/C++ page
            m_rtModuleTab.Panels.Add(m_panelPhionSheetEx);

            // Align panels on the right from here
            m_rtModuleTab.AlignPanelsRight = 4;
            // The sheet panel was added before AlignPanelsRight was set, and these four panels
            // follow it as the right-aligned group.
            m_rtModuleTab.Panels.Add(m_panelIPSfpToConf);
            m_rtModuleTab.Panels.Add(m_panelFilter);
            m_rtModuleTab.Panels.Add(m_panelRefresh);
            m_rtModuleTab.Panels.Add(m_panelAsyncConnect);
        }
        /// <summary>
        /// Cuts the embedded strip image left to right into tiles of DefaultIconTileSize. A strip
        /// three tiles wide gives images 0, 1 and 2. The button takes image 1, so the strip must
        /// hold at least two tiles. Clone copies each tile into its own bitmap, so the stream and
        /// source bitmap can be disposed when the using blocks end.
        /// </summary>
        protected void createIPSToConfPanel()
        {
            // Extract IPS Images
            m_ilIPSToConfig = new ImageList();
            m_ilIPSToConfig.ColorDepth = ColorDepth.Depth32Bit;
            m_ilIPSToConfig.ImageSize = DefaultIconTileSize;

            Assembly assembly = Assembly.GetExecutingAssembly();
            using (System.IO.Stream bmpStream = assembly.GetManifestResourceStream("melleVan.Resources.icons_RibbonTabs.idb_fw_ipsToConf.png"))
            using (Bitmap bmp = new Bitmap(bmpStream))
            {
                for (int x = 0; x < bmp.Width; x += DefaultIconTileSize.Width)
                {
                    m_ilIPSToConfig.Images.Add((Image)bmp.Clone(new Rectangle(x, 0, DefaultIconTileSize.Width, DefaultIconTileSize.Height), bmp.PixelFormat));
                }
            }

            // Button
            m_btnIPSEntryToFP = new PhionaRibbonButton("Add IPS Overrides", m_ilIPSToConfig.Images[1]);
            m_btnIPSEntryToFP.Click += m_btnIPSEntryToFP_Click;
            m_btnIPSEntryToFP.ToolTip = "Add selected entries to IPS Override List";

            // Create the Panel itself
            m_panelIPSfpToConf = new RibbonPanel("IPS Overrides");
            m_panelIPSfpToConf.Items.Add(m_btnIPSEntryToFP);
        }
        private void m_btnIPSEntryToFP_Click(object sender, EventArgs e)
        {
            nativeModuleInterface.ribbonButtonPressed(m_ctrlNative.HWnd, (uint)FWGUI_ButtonIDs.FWGUI_IPS_ADD_FP);
        }

        /// <summary>
        /// Only FWGUI_IPS_ADD_FP maps to a button; any other ID leaves btn null and the event is
        /// dropped.
        /// </summary>
        private void m_ctrlDLLWrapper_OnRibbonButtonEvent(object source, uint idButton, IntPtr strCaption, Int32 imageIndex, uint flags)
        {
            PhionaRibbonButton btn = null;
            switch ((FWGUI_ButtonIDs)idButton)
            {
                case FWGUI_ButtonIDs.FWGUI_IPS_ADD_FP: btn = m_btnIPSEntryToFP; break;
            }

            if (btn != null)
            {
                String newText = Marshal.PtrToStringAnsi(strCaption);
                nativeModuleBase.OnRibbonButtonCallback(btn, null, newText, imageIndex, flags);
            }
        }
        protected override void createCustomRefreshControls()
        {
            // Audit controls are placed in the refresh panel, as FWAuditModule also does.
            m_fwAuditControls = new FWAuditControls(m_panelRefresh);
            m_fwAuditControls.create();
        }

        public void m_btn_Click(object sender, EventArgs e)
        {

            // Handler for buttons whose Tag holds their native ID. Convert.ToUInt32 accepts an
            // enum value or a number; a null Tag becomes 0, and a value that can't be converted
            // throws.
            nativeModuleInterface.ribbonButtonPressed(m_ctrlNative.HWnd, Convert.ToUInt32(((PhionaRibbonButton)sender).Tag));
        }

        public override void SendSpaceKeyEvent()
        {
            base.SendSpaceKeyEvent();

            //simulate a click to the long running query button
            if (m_panelRefresh != null)
            {
                // Space also presses the refresh panel's pause control, when that panel exists.
                m_panelRefresh.EmulatePauseClick();
            }
        }

        /// <summary>
        /// Native code sends the whole message state as one string. An empty string removes the
        /// Message panel and forgets its button. A non-empty one is stored for the click, then
        /// either relabels the existing button "New" or creates the panel at index 0 with a large
        /// button. Only the new-panel path calls UpdatePanelsRegions and refreshes the owner.
        /// </summary>
        private void m_ctrlDLLWrapper_OnRibbonMessageEvent(object source, IntPtr msg)
        {
            String newMsg = Marshal.PtrToStringAnsi(msg);
            if (newMsg.Length == 0)
            {
                if (m_messagePanel != null)
                {
                    m_rtModuleTab.Panels.Remove(m_messagePanel);
                    // Clearing both fields makes the next non-empty message build a fresh panel.
                    m_messagePanel = null;
                    m_messageButton = null;
                }
            }
            else
            {
                m_message = newMsg;
                if (m_messageButton != null)
                {
                    m_messageButton.Text = "New";
                }
                else
                {
                    m_messagePanel = new RibbonPanel();
                    m_messagePanel.Text = "Message";
                    m_rtModuleTab.Panels.Insert(0, m_messagePanel);
                    m_messageButton = new RibbonButton("New");
                    m_messageButton.MaxSizeMode = RibbonElementSizeMode.Large;
                    m_messageButton.MinSizeMode = RibbonElementSizeMode.Large;
                    m_messageButton.Image = m_messageImage;
                    m_messageButton.Click += new EventHandler(m_messageButton_Click);
                    m_messagePanel.Items.Add(m_messageButton);
                    m_rtModuleTab.UpdatePanelsRegions();
                    m_rtModuleTab.Owner.Refresh();
                }
            }
        }
        private void m_messageButton_Click(object sender, EventArgs e)
        {
            App.MessageBox(m_message);
            // Blank text marks the message as read until the next message sets it back to "New".
            m_messageButton.Text = "";
        }
        #endregion
    }
}
