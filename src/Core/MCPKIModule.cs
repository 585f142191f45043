/*
 * Builds the PKI module's ribbon tab: a "Certificates" panel with a static state icon and a Lock
 * button, plus refresh and async-connect panels. Both icon sets are cut from embedded horizontal
 * PNG strips into image lists. A Lock click sends its button ID to the native side with the native
 * control's window handle. The native side reports button updates back through the DLL wrapper's
 * ribbon-button event, which createDllCallbackWrapper subscribes. The handler maps the ID to a
 * button and its image list.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace melleVan.Core
{
    internal class MCPKIModule : nativeModule
    {

        protected ImageList m_ilPKILogo;
        protected PhionaRibbonButton m_btnPKILogo;

        protected ImageList m_ilLockState;
        protected PhionaRibbonButton m_btnLock;

		protected RibbonPanel m_panelCommonButtons;

        /// <summary>
        /// These values are sent to native code in ribbonButtonPressed and matched in the callback,
        /// so they must agree with the IDs the native side uses.
        /// </summary>
        private enum PKIButtonIDs
        {
            PKI_State = 0,
            PKI_Lock = 2
        }

        public MCPKIModule(ISessionCommunication sessionComm)
            : base(sessionComm, MCModules.PKI, "PKI")
        {
            m_panelRefreshFlags = 128u;

        }

        protected override void createAllRibbonPanels()
        {
            // This must run before the Add calls below, because m_panelCommonButtons is only
            // assigned inside createCommonButtonsPanel.
            createCommonButtonsPanel();
            createRefreshFilterPanel();
            createAsyncConnectPanel();
            m_rtModuleTab.AlignPanelsRight = 2;
			m_rtModuleTab.Panels.Add(m_panelCommonButtons);
            m_rtModuleTab.Panels.Add(m_panelRefresh);
            m_rtModuleTab.Panels.Add(m_panelAsyncConnect);

        }

        protected void createCommonButtonsPanel()
        {
            // Each list's ImageSize matches the tile size used to cut the strips, so every cloned
            // tile fills one slot.
            m_ilPKILogo = new ImageList();
            m_ilPKILogo.ColorDepth = ColorDepth.Depth32Bit;
            m_ilPKILogo.ImageSize = phionaModule.DefaultIconTileSize;

            m_ilLockState = new ImageList();
            m_ilLockState.ColorDepth = ColorDepth.Depth32Bit;
            m_ilLockState.ImageSize = phionaModule.DefaultIconTileSize;

            Assembly assembly = Assembly.GetExecutingAssembly();

            System.Drawing.Bitmap bmp;

            // The strip is sliced left to right in tile-width steps: with tile width w, a strip 3w
            // wide yields images at x = 0, w and 2w. Clone makes new bitmaps, so the tiles outlive
            // the disposed strip.
            using (System.IO.Stream stream = assembly.GetManifestResourceStream("melleVan.Resources.icons_RibbonTabs.idb_pki_state.png"))
            using (bmp = new System.Drawing.Bitmap(stream))
            {
                for (int i = 0; i < bmp.Width; i += phionaModule.DefaultIconTileSize.Width)
                {
                    m_ilPKILogo.Images.Add(bmp.Clone(new System.Drawing.Rectangle(i, 0, phionaModule.DefaultIconTileSize.Width, phionaModule.DefaultIconTileSize.Height), bmp.PixelFormat));
                }
            }

            using (System.IO.Stream stream = assembly.GetManifestResourceStream("melleVan.Resources.icons_RibbonTabs.idb_lock_state.png"))
            using (bmp = new System.Drawing.Bitmap(stream))
            {
                for (int i = 0; i < bmp.Width; i += phionaModule.DefaultIconTileSize.Width)
                {
                    m_ilLockState.Images.Add(bmp.Clone(new System.Drawing.Rectangle(i, 0, phionaModule.DefaultIconTileSize.Width, phionaModule.DefaultIconTileSize.Height), bmp.PixelFormat));
                }
            }

            m_panelCommonButtons = new RibbonPanel("Certificates");

            m_btnPKILogo = new PhionaRibbonButton("");
            m_btnPKILogo.Static = true;
            // Index 0 is only the initial image, and it needs the strip to hold at least one tile.
            // The native callback can later swap the image.
            m_btnPKILogo.Image = m_ilPKILogo.Images[0];
            m_panelCommonButtons.Items.Add(m_btnPKILogo);

            m_btnLock = new PhionaRibbonButton("Lock");
            m_btnLock.Image = m_ilLockState.Images[0];
            // Only Lock gets a click handler, because the logo button is static and only shows
            // state.
            m_btnLock.Click += m_btnLock_Click;
            m_panelCommonButtons.Items.Add(m_btnLock);
        }

        private void m_btnLock_Click(object sender, EventArgs e)
        {
            nativeModuleInterface.ribbonButtonPressed(m_ctrlNative.HWnd, (uint)PKIButtonIDs.PKI_Lock);
        }

        public void m_OnRibbonButtonCallbackEvent(System.Object source,
                                                    uint idButton,
                                                    IntPtr strCaption,
                                                    int imageIndex, uint flags)
        {
            PhionaRibbonButton ribbonButton = null;
            ImageList.ImageCollection ribbonButtonImages = null;
            // An ID matching neither case leaves ribbonButton null, and the callback is ignored.
            switch (idButton)
            {
                case (uint)PKIButtonIDs.PKI_State:
                    ribbonButton = m_btnPKILogo;
                    ribbonButtonImages = m_ilPKILogo.Images;
                    break;
                case (uint)PKIButtonIDs.PKI_Lock:
                    ribbonButton = m_btnLock;
                    ribbonButtonImages = m_ilLockState.Images;
                    break;
            }
            if (ribbonButton == null)
                return;
            // The caption arrives as a pointer to an ANSI string and is copied into a managed
            // string. imageIndex then selects from the image collection chosen above.
            String sCaption = Marshal.PtrToStringAnsi(strCaption);
            nativeModuleBase.OnRibbonButtonCallback(ribbonButton, ribbonButtonImages, sCaption, imageIndex, flags);
        }

        protected override void createDllCallbackWrapper()
        {
            // The base call runs first so that m_ctrlDLLWrapper exists before the ribbon-button
            // event is subscribed.
            base.createDllCallbackWrapper();
            m_ctrlDLLWrapper.OnRibbonButtonEvent += this.m_OnRibbonButtonCallbackEvent;
        }
    }
}
