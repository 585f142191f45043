/*
 * Adds a Statistics ribbon tab to a native module: it slices one embedded icon strip into tiles,
 * builds show, history, aggregate, filter and chart-type controls on the refresh and filter
 * panels, and forwards user input to the native window by numeric control ID. Each control is
 * registered under a StatisticsControlFlags value. The chart-type drop-down items carry that value
 * in Tag and pass it through ribbonButtonPressed, while the filter box sends its text through
 * ribbonItemAction. The icon list must be filled before the custom control builders run, because
 * they index into it by position, up to index 12.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Design;
using System.Reflection;

using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace melleVan.Core
{
  class StatisticsModule : nativeModule
  {
    /// <summary>
    /// Numeric control IDs shared with the native module; they are sent as uint, so renumbering an
    /// entry changes what the native side receives. Values 8 and 14 are not assigned.
    /// </summary>
    enum StatisticsControlFlags : uint
    {
      StatSelNewOrOldTab = 0,
      StatNewTab         = 1, // "New Tab": Modul auf neuem Tab/Reiter starten                                                                                                                                                                               
      StatIntoTab        = 2, // "Into Tab": Modul im aktuellen Tab/Reiter starten                                                                                                                                                                          
      StatShow           = 3,
      StatHistoryBack    = 4, // rückwärts in der History suchen
      StatHistoryNum     = 5, // Aktuelle ausgewählte History-DID
      StatHistoryForw    = 6, // vorwärts in der History suchen
      StatHistoryDlg     = 7, // History-Modus ausschalten / Auswahl

      StatFilterClear    = 9,
      StatFilter         = 10,
      StatDoMin          = 11,
      StatDoMax          = 12,
      StatDoAvg          = 13,

      StatType           = 15,//Statistik-Kurvendarstellung
      StatTypeCurve      = 16,
      StatTypeBars       = 17,
      StatTypeTop        = 18,
      StatTypeTimeTop    = 19
    };
    /// <summary>
    /// Tiles cut from the statistics icon strip in strip order; controls pick icons by position, so
    /// the strip must be at least 13 tiles wide.
    /// </summary>
    ImageList m_ilStatIcons;
    PhionaRibbonButton m_btnIntoTab;
    PhionaRibbonButton m_btnNewTab;

    PhionaRibbonButton m_btnHistoryBack;
    PhionaRibbonButton m_btnHistoryForw;
    PhionaRibbonButton m_sHistoryNumber;
    PhionaRibbonButton m_btnHistoryDialog;

    PhionaRibbonButton m_btnSelStatType;
    PhionaRibbonButton m_btnTypeCurve;
    PhionaRibbonButton m_btnTypeBars;
    PhionaRibbonButton m_btnTypeTop;
    PhionaRibbonButton m_btnTypeTimeTop;

    PhionaRibbonButton m_btnClearFilter;
    PhionaRibbonTextBox m_txtFilter;
    PhionaRibbonButton m_btnDoMin;
    PhionaRibbonButton m_btnDoAvg;
    PhionaRibbonButton m_btnDoMax;

    public StatisticsModule(ISessionCommunication sessionComm, MCModules idMCModul)
      : base(sessionComm, idMCModul, "Statistics")
    {
      // Both constructors set the same initial refresh and filter panel flags; change them
      // together.
      m_panelRefreshFlags = 0x80000000;
      m_panelFilterFlags  = 0x80000000;
    }
    public StatisticsModule(ISessionCommunication sessionComm, BoxModules idBoxModul)
      : base(sessionComm, idBoxModul, "Statistics")
    {
      m_panelRefreshFlags = 0x80000000;
      m_panelFilterFlags  = 0x80000000;

    }
    public override void Refresh()
    {

    }

    override protected void createAllRibbonPanels()
    {
      Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
      // GetManifestResourceStream matches the resource name case-sensitively, so this string must
      // equal the embedded resource name exactly.
      using (System.IO.Stream statStream = myAssembly.GetManifestResourceStream("melleVan.Resources.icons_RibbonTabs.idb_Statistics.png"))
      using (System.Drawing.Bitmap orgImage = new Bitmap(statStream))
      {
        m_ilStatIcons = new ImageList();
        m_ilStatIcons.ColorDepth = ColorDepth.Depth32Bit;
        m_ilStatIcons.ImageSize = phionaModule.DefaultIconTileSize;
        // Cuts the strip left to right into tiles of DefaultIconTileSize, e.g. a 208-pixel-wide
        // strip with 16-pixel tiles gives 13 images at indices 0 to 12.
        for (int i = 0; i < orgImage.Width; i += phionaModule.DefaultIconTileSize.Width)
        {
          // Clone copies each tile into its own bitmap, so the tiles stay usable after the using
          // block disposes the source strip.
          m_ilStatIcons.Images.Add((Image)orgImage.Clone(new Rectangle(i, 0, phionaModule.DefaultIconTileSize.Width, phionaModule.DefaultIconTileSize.Height), orgImage.PixelFormat));
        }
      }

      createRefreshFilterPanel();
      createAsyncConnectPanel();
      m_rtModuleTab.AlignPanelsRight = 1;
      m_rtModuleTab.Panels.Add(m_panelRefresh);
      m_rtModuleTab.Panels.Add(m_panelFilter);
      m_rtModuleTab.Panels.Add(m_panelAsyncConnect);
    }

    override protected void createCustomRefreshControls()
    {
      //Show-Button

      m_btnIntoTab = new PhionaRibbonButton("Show", m_ilStatIcons.Images[5]);
      m_btnIntoTab.CalcIndividualWidth = true;
      m_btnIntoTab.HideTextWhenSmall = true;
      // The enum value passed here is the control ID the native module receives for this button.
      m_panelRefresh.addCustomItem(m_btnIntoTab, (uint)StatisticsControlFlags.StatIntoTab, true);
            
      m_btnNewTab = new PhionaRibbonButton("Show in new Tab", m_ilStatIcons.Images[6]);
      m_btnNewTab.CalcIndividualWidth = true;
      m_btnNewTab.HideTextWhenSmall = true;
      m_panelRefresh.addCustomItem(m_btnNewTab, (uint)StatisticsControlFlags.StatNewTab, true);
      
      //History-Panel
      m_btnHistoryDialog = new PhionaRibbonButton("History", m_ilStatIcons.Images[12]);
      m_btnHistoryDialog.CalcIndividualWidth = true;
      m_btnHistoryDialog.HideTextWhenSmall = true;
      m_panelRefresh.addCustomItem(m_btnHistoryDialog, (uint)StatisticsControlFlags.StatHistoryDlg, true);

      // Back and forward have no caption and are marked Independent; the number between them is a
      // Static button that starts at "0" and is registered under StatHistoryNum.
      m_btnHistoryBack = new PhionaRibbonButton("", m_ilStatIcons.Images[10]);
      m_btnHistoryBack.Independent = true;
      m_panelRefresh.addCustomItem(m_btnHistoryBack, (uint)StatisticsControlFlags.StatHistoryBack, true);
      m_sHistoryNumber = new PhionaRibbonButton("0");
      m_sHistoryNumber.CalcIndividualWidth = true;
      m_sHistoryNumber.Static = true;
      m_panelRefresh.addCustomItem(m_sHistoryNumber, (uint)StatisticsControlFlags.StatHistoryNum, false);
      m_btnHistoryForw = new PhionaRibbonButton("", m_ilStatIcons.Images[11]);
      m_btnHistoryForw.Independent = true;
      m_panelRefresh.addCustomItem(m_btnHistoryForw, (uint)StatisticsControlFlags.StatHistoryForw, true);
    }
    override protected void createCustomFilterControls()
    {
      //Filter-Panel
      m_btnDoMin = new PhionaRibbonButton("Min", m_ilStatIcons.Images[7]);
      m_btnDoMin.CalcIndividualWidth = true;
      m_btnDoMin.HideTextWhenSmall = true;
      m_panelFilter.addCustomItem(m_btnDoMin, (uint)StatisticsControlFlags.StatDoMin, true);

      m_btnDoAvg = new PhionaRibbonButton("Avg", m_ilStatIcons.Images[8]);
      m_btnDoAvg.CalcIndividualWidth = true;
      m_btnDoAvg.HideTextWhenSmall = true;
      m_panelFilter.addCustomItem(m_btnDoAvg, (uint)StatisticsControlFlags.StatDoAvg, true);

      m_btnDoMax = new PhionaRibbonButton("Max", m_ilStatIcons.Images[9]);
      m_btnDoMax.CalcIndividualWidth = true;
      m_btnDoMax.HideTextWhenSmall = true;
      m_panelFilter.addCustomItem(m_btnDoMax, (uint)StatisticsControlFlags.StatDoMax, true);

      m_txtFilter = new PhionaRibbonTextBox("Filter", "");
      // Every text change is forwarded at once, so the native filter follows each edit rather than
      // waiting for a confirm.
      m_txtFilter.TextBoxTextChanged += new EventHandler(m_txtFilter_TextBoxTextChanged);
      m_panelFilter.addCustomItem(m_txtFilter, (uint)StatisticsControlFlags.StatFilter, false);

      // The clear button uses the shared filter-delete icon instead of a tile from the statistics
      // strip.
      m_btnClearFilter = new PhionaRibbonButton("", RefreshFilterPanel.getImage(RefreshFilterIcons.FilterDelete));
      m_btnClearFilter.Independent = true;
      m_btnClearFilter.Click += new EventHandler(m_btnClearFilter_Click);
      m_panelFilter.addCustomItem(m_btnClearFilter, (uint)StatisticsControlFlags.StatFilterClear, false);

      m_btnSelStatType = new PhionaRibbonButton("");
      // The drop-down head starts with no text or image; m_selTabTypeClick fills in both from
      // whichever type item is chosen.
      m_btnSelStatType.Style = RibbonButtonStyle.DropDown;
      m_panelFilter.addCustomItem(m_btnSelStatType, (uint)StatisticsControlFlags.StatType, false);

      m_btnTypeCurve = new PhionaRibbonButton("Curve", m_ilStatIcons.Images[1]);
      m_btnTypeBars = new PhionaRibbonButton("Bars", m_ilStatIcons.Images[2]);
      m_btnTypeTop = new PhionaRibbonButton("Top List", m_ilStatIcons.Images[3]);
      m_btnTypeTimeTop = new PhionaRibbonButton("Top List", m_ilStatIcons.Images[4]);
      m_btnTypeCurve.TextAlignment = TextAlignment.West;
      m_btnTypeBars.TextAlignment = TextAlignment.West;
      m_btnTypeTop.TextAlignment = TextAlignment.West;
      m_btnTypeTimeTop.TextAlignment = TextAlignment.West;
      // Tags hold the uint control ID that m_selTabTypeClick forwards to the native window.
      m_btnTypeCurve.Tag = (uint)StatisticsControlFlags.StatTypeCurve;
      m_btnTypeBars.Tag = (uint)StatisticsControlFlags.StatTypeBars;
      m_btnTypeTop.Tag = (uint)StatisticsControlFlags.StatTypeTop;
      m_btnTypeTimeTop.Tag = (uint)StatisticsControlFlags.StatTypeTimeTop;
      m_btnSelStatType.DropDownItems.Add(m_btnTypeCurve);
      m_btnSelStatType.DropDownItems.Add(m_btnTypeBars);
      m_btnSelStatType.DropDownItems.Add(m_btnTypeTop);
      m_btnSelStatType.DropDownItems.Add(m_btnTypeTimeTop);
      m_btnTypeCurve.Click += new EventHandler(m_selTabTypeClick);
      m_btnTypeBars.Click += new EventHandler(m_selTabTypeClick);
      m_btnTypeTop.Click += new EventHandler(m_selTabTypeClick);
      m_btnTypeTimeTop.Click += new EventHandler(m_selTabTypeClick);

    
    }

    private void m_selTabTypeClick(object sender, EventArgs e)
    {
      // Sends the clicked item's Tag as the control ID first, then mirrors its caption and icon on
      // the drop-down head. For example, choosing Bars sends 17 and the head then shows "Bars".
      nativeModuleInterface.ribbonButtonPressed(m_ctrlNative.HWnd, Convert.ToUInt32(((PhionaRibbonButton)sender).Tag));
      m_btnSelStatType.Text = ((PhionaRibbonButton)sender).Text;
      m_btnSelStatType.Image = ((PhionaRibbonButton)sender).Image;
    }

    private void m_txtFilter_TextBoxTextChanged(object sender, EventArgs e)
    {
      // Sends the item's Tag as the control ID together with the full current text, so an emptied
      // box sends an empty string.
      nativeModuleInterface.ribbonItemAction(m_ctrlNative.HWnd, Convert.ToUInt32(((PhionaRibbonItem)sender).Tag), ((PhionaRibbonTextBox)sender).TextBoxText);
    }
    private void m_btnClearFilter_Click(object sender, EventArgs e)
    {
      // Clears only the text box; the native filter hears of it through TextBoxTextChanged if this
      // assignment raises that event.
      m_txtFilter.TextBoxText = "";
    }
  }
}
