/*
 * Configures the MC control module as a sheet-based module whose ribbon tab holds sheet, filter
 * and refresh panels but no connect-state panel. Its refresh panel gets two extra buttons. Their
 * icons come from a custom strip that is cut into tiles from an embedded resource the first time
 * it is needed.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using System.IO;

namespace melleVan.Core
{
    class MCControlModule : StdModulWithSheetEx
    {
        protected ImageList m_ControlIconsBig;
        protected PhionaRibbonButton m_fileUpdateSel;


        //constructor
        public MCControlModule(ISessionCommunication sessionComm) : base(sessionComm, MCModules.Control, "Control")
        {
            m_sheetExIcons_Name = "idb_MCControl.png";
            m_sheetExIcons_Size = DefaultIconTileSize;
            m_sheetExRibbonPanelName = "CC Control";
            m_panelRefreshFlags = 142;
            m_panelFilterFlags =256;

        }

        //override to make the root tab, create additional ribbon panels and add them to the root tab to this function
        protected override void createAllRibbonPanels()
        {

            createSheetExPanel();
            createRefreshFilterPanel();
            m_rtModuleTab.AlignPanelsRight = 2;
            m_rtModuleTab.Panels.Add(m_panelPhionSheetEx);
            m_rtModuleTab.Panels.Add(m_panelFilter);
            m_rtModuleTab.Panels.Add(m_panelRefresh);

            
        }

        protected void createCustomImageList()
        {
            // The list is loaded only once and later calls reuse it. The strip is cut left to
            // right into DefaultIconTileSize tiles, so a strip three tiles wide yields images 0, 1
            // and 2.
            if (m_ControlIconsBig == null)
            {
                Assembly currAssembly = Assembly.GetExecutingAssembly();
                using (Stream bmpStream = currAssembly.GetManifestResourceStream("melleVan.Resources.icons_RibbonTabs.idb_MCControl_Customs_Big.png"))
                using (Bitmap bmp = new Bitmap(bmpStream))
                {
                    m_ControlIconsBig = new ImageList();
                    m_ControlIconsBig.ColorDepth = ColorDepth.Depth32Bit;
                    m_ControlIconsBig.ImageSize = DefaultIconTileSize;
                    for (int i = 0; i < bmp.Width; i += DefaultIconTileSize.Width)
                    {
                        m_ControlIconsBig.Images.Add((Image)bmp.Clone(new Rectangle(i, 0,  DefaultIconTileSize.Width, DefaultIconTileSize.Height), bmp.PixelFormat));
                    }
                }


            }

        }

        protected override void createCustomRefreshControls()

        {
            // This runs from createRefreshFilterPanel after the refresh panel exists and before
            // its createControls, so the image list and custom items are in place when the
            // controls are built.
            createCustomImageList();
            m_panelRefresh.setCustomImageList(m_ControlIconsBig);

            PhionaRibbonButton cbCustom1 = new PhionaRibbonButton("Custom 1");
            m_panelRefresh.addCustomItem(cbCustom1,1,true);

            PhionaRibbonButton cbCustom2 = new PhionaRibbonButton();

            m_panelRefresh.addCustomItem(cbCustom2, 6, true);
        }

        private void selLicList_Click(object sender, EventArgs e)
        {
            // Forwards the clicked button's Tag, read as an unsigned id, to the native window as a
            // ribbon button press.
            nativeModuleInterface.ribbonButtonPressed(NativeControl.HWnd, Convert.ToUInt32(((PhionaRibbonButton)sender).Tag));
        }

        public override void ApplyFilter()
        {
        }
    }
}
