/*
 * Base for native modules that host a property sheet, showing each native page as a
 * highlight-style button on one ribbon panel. Wrapper callbacks create a button per added page,
 * keyed by page index, and later callbacks look it up by that index, switching to the UI thread
 * through the button's Canvas when needed. A click goes the other way: the native page is
 * activated, then setActivePage updates the highlight, panel caption and window title. Derived
 * classes set the icon file name, icon size and panel name before createSheetExPanel runs, and
 * that panel must exist before any page is added.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;



namespace melleVan.Core
{
  /// <summary>
  /// StdModulWithSheetEx: Alle Module, die die "phionaSheetEx-DLL" benutzen, von hier ableiten
  /// </summary>
  public abstract class StdModulWithSheetEx : nativeModule
  {

    /// <summary>
    /// Buttons keyed by native page index; PageRemove keeps the keys contiguous from 0 so that each
    /// key matches the index the native side uses.
    /// </summary>
    protected SortedList<int, PhionaRibbonButton> m_sheetExRibbonButtons;
    protected string m_sheetExIcons_Name;              //Name der Icon-Datei.
    protected Size m_sheetExIcons_Size;               //Iconsize der Icons in der Icon-Datei.
    protected ImageList m_sheetExIcons;
    protected RibbonPanel m_panelPhionSheetEx;
    protected string m_sheetExRibbonPanelName;
    /// <summary>
    /// Key of the highlighted page; Title and setActivePage read it.
    /// </summary>
    protected int m_activePageIndex;
    public override string Title
    {
      get {
        // The page is looked up by key, and the caption is appended only when that page exists.
        // For example, base title "Stats" and page "Totals" give "Stats / Totals".
        if (m_activePageIndex >= 0 && m_activePageIndex < m_sheetExRibbonButtons.Count)
          return base.Title + " / " + m_sheetExRibbonButtons[m_activePageIndex].Text;
        else
          return base.Title;
      }
    }
    //--------------------Base-Class----------------------------------

    public StdModulWithSheetEx(ISessionCommunication sessionComm, MCModules idMCModul, string moduleName)
      : base(sessionComm, idMCModul, moduleName)
    {
      // An empty icon name means createSheetExPanel loads no icon list, and image events are then
      // ignored.
      m_sheetExIcons_Name = "";
    }

    public StdModulWithSheetEx(ISessionCommunication sessionComm, BoxModules idBoxModul, string moduleName)
     : base(sessionComm, idBoxModul, moduleName)
    {
      m_sheetExIcons_Name = "";
    }

    override protected void createDllCallbackWrapper()
    {
      // The base wrapper must exist before the handlers below are attached to it.
      base.createDllCallbackWrapper();
      m_ctrlDLLWrapper.OnPageAddedEvent += new CaldanorDllCallbackWrapper.OnPageAddedEventHandler(m_ctrlDLLWrapper_OnPageAddedEvent);
      m_ctrlDLLWrapper.OnLastPageAddedEvent += new CaldanorDllCallbackWrapper.OnLastPageAddedEventHandler(m_ctrlDLLWrapper_OnLastPageAddedEvent);
      m_ctrlDLLWrapper.OnPageActivatedEvent += new CaldanorDllCallbackWrapper.OnPageActivatedEventHandler(m_ctrlDLLWrapper_OnPageActivatedEvent);
      m_ctrlDLLWrapper.OnSetItemImageEvent += new CaldanorDllCallbackWrapper.OnSetItemImageEventHandler(m_ctrlDLLWrapper_OnSetItemImageEvent);
      m_ctrlDLLWrapper.OnSetItemTextEvent += new CaldanorDllCallbackWrapper.OnSetItemTextEventHandler(m_ctrlDLLWrapper_OnSetItemTextEvent);
      m_ctrlDLLWrapper.OnPageEnableEvent += new CaldanorDllCallbackWrapper.OnPageEnabledHandler(m_ctrlDLLWrapper_OnPageEnableEvent);
      m_ctrlDLLWrapper.OnPageRemoveEvent += new CaldanorDllCallbackWrapper.OnPageRemoveHandler(m_ctrlDLLWrapper_OnPageRemoveEvent);
      m_ctrlDLLWrapper.OnEnableRibbonRefreshEvent += new CaldanorDllCallbackWrapper.OnEnableRibbonRefreshHandler(m_ctrlDLLWrapper_OnEnableRibbonRefresh);
      m_ctrlDLLWrapper.OnSetItemToolTipEvent += new CaldanorDllCallbackWrapper.OnSetItemToolTipHanlder(m_ctrlDLlWrapper_OnSetItemToolTipEvent);
      m_ctrlDLLWrapper.OnSetItemToolTipTitleEvent += new CaldanorDllCallbackWrapper.OnSetItemToolTipTitleHandler(m_ctrlDLlWrapper_OnSetItemToolTipTitleEvent);
      
    }

    void m_ctrlDLLWrapper_OnLastPageAddedEvent(object source)
    {
       
    }
    //----------Controls------------------------------------------------

    protected override void createAllRibbonPanels()
    {
      // The sheet panel is built before it is added; its buttons arrive later through
      // OnPageAddedEvent.
      createSheetExPanel();
      createAsyncConnectPanel();
      m_rtModuleTab.AlignPanelsRight = 1;
      m_rtModuleTab.Panels.Add(m_panelPhionSheetEx);
      m_rtModuleTab.Panels.Add(m_panelAsyncConnect);
    }
    protected void createSheetExPanel()
    {
      // Icons load only when a derived class names a strip; otherwise m_sheetExIcons stays null.
      if (m_sheetExIcons_Name.Length != 0)
      {
        m_sheetExIcons = new ImageList();
        m_sheetExIcons.ColorDepth = ColorDepth.Depth32Bit;
        m_sheetExIcons.ImageSize = new Size(m_sheetExIcons_Size.Width, m_sheetExIcons_Size.Height);
        Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
        using (System.IO.Stream iconStream = myAssembly.GetManifestResourceStream("melleVan.Resources.icons_RibbonTabs." + m_sheetExIcons_Name))
        using (System.Drawing.Bitmap orgImage = new Bitmap(iconStream))
        {
          // Slices the strip left to right into tiles of m_sheetExIcons_Size; the image index sent
          // by the native side picks a tile by this order.
          for (int i = 0; i < orgImage.Width; i += m_sheetExIcons_Size.Width)
          {
            m_sheetExIcons.Images.Add((Image)orgImage.Clone(new Rectangle(i, 0, m_sheetExIcons_Size.Width, m_sheetExIcons_Size.Height), orgImage.PixelFormat));
          }
        }
      }
      // Both are created fresh here, so this must run before any page-added callback, or the
      // button list and panel do not exist yet.
      m_sheetExRibbonButtons = new SortedList<int, PhionaRibbonButton>();
      m_panelPhionSheetEx = new RibbonPanel(m_sheetExRibbonPanelName);
      m_panelPhionSheetEx.MinElementsVisible = 2;
    }
    //-------------Callbacks-on-Widgets-----------------------------------

    /// <summary>
    /// The event type that represents the method to run when a sheet button is pressed. 
    /// </summary>
    public event SheetButtonPressed SheetButtonPress;
    protected void sheetEx_button_Click(object sender, EventArgs e)
    {
      if (sender is PhionaRibbonButton)
      {
        PhionaRibbonButton btn = sender as PhionaRibbonButton;
        // Refresh of the owner tab is held off while page activation, highlighting and subscribers
        // run, and turned back on afterwards.
        if (btn.OwnerTab != null)
          btn.OwnerTab.EnableRefresh = false;

        if (btn.OwnerPanel != null && btn.OwnerPanel.PanelMore != null)
          btn.OwnerPanel.PanelMore.DisableDraw = true;

        // Tag holds the page index set when the button was created and later renumbered by
        // PageRemove.
        int idx = Convert.ToInt32(btn.Tag);
        // The native page is switched first, then the ribbon state, and only then are
        // SheetButtonPress subscribers told.
        nativeModuleInterface.activatePropertyPage(m_ctrlNative.HWnd, idx);
        setActivePage(idx);

        if (SheetButtonPress != null)
          SheetButtonPress(sender, e);

        if (btn.OwnerTab != null)
          btn.OwnerTab.EnableRefresh = true;
      }
    }

    protected virtual void setActivePage(int iPageIndex)
    {
      // Only the item whose panel position equals the index is highlighted; an index matching no
      // position clears all highlights.
      for (int i = 0; i < m_panelPhionSheetEx.Items.Count; i++)
        m_panelPhionSheetEx.Items[i].Highlighted = i == iPageIndex;

      // Pages at or past the visible count add their caption to the panel title. For example, with
      // MaxElementsVisible 3, page 4 gives "Name: caption", while earlier pages show the name
      // alone. The panel image always follows the active page.
      if (iPageIndex < m_panelPhionSheetEx.MaxElementsVisible)
      {
        m_panelPhionSheetEx.Text = m_sheetExRibbonPanelName;
      }
      else
      {
        m_panelPhionSheetEx.Text = m_sheetExRibbonPanelName + ": " + m_sheetExRibbonButtons[iPageIndex].Text;
      }
      m_panelPhionSheetEx.Image = m_sheetExRibbonButtons[iPageIndex].Image;
      m_activePageIndex = iPageIndex;
      // The main frame is asked to update its title after m_activePageIndex changes, since Title
      // depends on it.
      App.Instance.MainFrameWnd.UpdateTitle();
    }

    protected void m_ctrlDLLWrapper_OnPageAddedEvent(object source, int iPageIndex, IntPtr caption)
    {
      // The caption arrives as a native ANSI string pointer and is copied into a managed string
      // right away.
      string strCaption = Marshal.PtrToStringAnsi(caption);

      PhionaRibbonButton newbtn = new PhionaRibbonButton(strCaption);
      newbtn.Tag = iPageIndex;
      newbtn.Style = RibbonButtonStyle.Highlight;
      newbtn.Click += new EventHandler(sheetEx_button_Click);
      m_panelPhionSheetEx.Items.Add(newbtn);
      // SortedList.Add throws if the page index is already present, so the native side must report
      // each index only once.
      m_sheetExRibbonButtons.Add(iPageIndex, newbtn);
    }
    private void m_ctrlDLLWrapper_OnPageActivatedEvent(object source, int iPageIndex, IntPtr caption)
    {
      string strCaption = Marshal.PtrToStringAnsi(caption);
      // The caption is copied on the callback thread before any thread switch; the UI work then
      // runs on the thread that owns the button's Canvas.
      if (m_sheetExRibbonButtons[iPageIndex].Canvas.InvokeRequired)
      {
        PageActivatedEventDelegate d = new PageActivatedEventDelegate(PageActivate);
        m_sheetExRibbonButtons[iPageIndex].Canvas.Invoke(d, new object[] { iPageIndex, strCaption });
      }
      else
      {
        PageActivate(iPageIndex, strCaption);
      }
    }

    /// <summary>
    /// Sets the caption reported by the native side, activates the button, then runs the shared
    /// highlight logic.
    /// </summary>
    private void PageActivate(int iPageIndex, string strCaption)
    {
      m_sheetExRibbonButtons[iPageIndex].Text = strCaption;
      m_sheetExRibbonButtons[iPageIndex].Activate();
      setActivePage(iPageIndex);
    }
    private void m_ctrlDLLWrapper_OnSetItemImageEvent(object source, int iPageIndex, int iImageIndex)
    {
      // Image events are dropped when no icon strip was loaded.
      if (m_sheetExIcons != null)
      {
        if (m_sheetExRibbonButtons[iPageIndex].Canvas.InvokeRequired)
        {
          SetItemImageEventDelegate d = new SetItemImageEventDelegate(SetItemImage);
          m_sheetExRibbonButtons[iPageIndex].Canvas.Invoke(d, new object[] { iPageIndex, iImageIndex });
        }
        else
        {
          SetItemImage(iPageIndex, iImageIndex);
        }
      }
    }

    private void SetItemImage(int iPageIndex, int iImageIndex)
    {
      // iImageIndex is a position in the sliced icon strip.
      m_sheetExRibbonButtons[iPageIndex].Image = m_sheetExIcons.Images[iImageIndex];
    }
    private void m_ctrlDLLWrapper_OnSetItemTextEvent(object source, int iPageIndex, IntPtr caption)
    {
      string strCaption = Marshal.PtrToStringAnsi(caption);
      if (m_sheetExRibbonButtons[iPageIndex].Canvas.InvokeRequired)
      {
        SetItemTextEventDelegate d = new SetItemTextEventDelegate(SetItemText);
        m_sheetExRibbonButtons[iPageIndex].Canvas.Invoke(d, new object[] { iPageIndex, strCaption });
      }
      else
      {
        SetItemText(iPageIndex, strCaption);
      }
    }
    private void SetItemText(int iPageIndex, String strCaption)
    {
      m_sheetExRibbonButtons[iPageIndex].Text = strCaption;
    }

    private void m_ctrlDLlWrapper_OnSetItemToolTipEvent(object source, int iPageIdx, IntPtr caption)
    {
      string strCaption = Marshal.PtrToStringAnsi(caption);

      if (m_sheetExRibbonButtons[iPageIdx].Canvas.InvokeRequired)
      {
        SetItemToolTipEventDelegate d = new SetItemToolTipEventDelegate(SetItemToolTip);
        m_sheetExRibbonButtons[iPageIdx].Canvas.Invoke(d, new object[] { iPageIdx, strCaption });
      }
      else
      {
        SetItemToolTip(iPageIdx, strCaption);
      }
    }
    private void SetItemToolTip(int iPageIdx, String caption)
    {
      m_sheetExRibbonButtons[iPageIdx].ToolTip = caption;
    }
    private void m_ctrlDLlWrapper_OnSetItemToolTipTitleEvent(object source, int iPageIdx, IntPtr caption)
    {
      string strCaption = Marshal.PtrToStringAnsi(caption);

      if (m_sheetExRibbonButtons[iPageIdx].Canvas.InvokeRequired)
      {
        SetItemToolTipTitleEventDelegate d = new SetItemToolTipTitleEventDelegate(SetItemToolTipTitle);
        m_sheetExRibbonButtons[iPageIdx].Canvas.Invoke(d, new object[] { iPageIdx, strCaption });
      }
      else
      {
        SetItemToolTipTitle(iPageIdx, strCaption);
      }
    }
    private void SetItemToolTipTitle(int iPageIdx, String caption)
    {
      m_sheetExRibbonButtons[iPageIdx].ToolTipTitle = caption;
    }

    private void m_ctrlDLLWrapper_OnPageEnableEvent(object source, int iPageIndex, int enable)
    {
      if (m_sheetExRibbonButtons[iPageIndex].Canvas.InvokeRequired)
      {
        PageEnableEventDelegate d = new PageEnableEventDelegate(PageEnable);
        m_sheetExRibbonButtons[iPageIndex].Canvas.Invoke(d, new object[] { iPageIndex, enable });
      }
      else
      {
        PageEnable(iPageIndex, enable);
      }
    }
    void PageEnable(int iPageIndex, int enable)
    {
      // Any nonzero value enables the button.
      m_sheetExRibbonButtons[iPageIndex].Enabled = enable != 0;
    }

    void m_ctrlDLLWrapper_OnPageRemoveEvent(object source, int iPageIndex)
    {
      if (m_sheetExRibbonButtons[iPageIndex].Canvas.InvokeRequired)
      {
        PageRemoveEventDelegate d = new PageRemoveEventDelegate(PageRemove);
        m_sheetExRibbonButtons[iPageIndex].Canvas.Invoke(d, new object[] { iPageIndex });
      }
      else
      {
        PageRemove(iPageIndex);
      }
    }
    void PageRemove(int iPageIndex)
    {
      // Removes the button from the panel and the list, then moves every higher key down by one so
      // the keys stay 0 to n-1 and the Tags match them. With keys 0 to 3 and page 1 removed, Count
      // becomes 3, the loop runs for 2 and 3, and those become 1 and 2.
      PhionaRibbonButton btn = m_sheetExRibbonButtons[iPageIndex];
      m_panelPhionSheetEx.Items.Remove(btn);
      m_sheetExRibbonButtons.Remove(iPageIndex);
      for (int i = iPageIndex + 1 ; i < m_sheetExRibbonButtons.Count + 1; i++)
      {
        btn = m_sheetExRibbonButtons[i];
        m_sheetExRibbonButtons.Remove(i);
        m_sheetExRibbonButtons.Add(i - 1, btn);
        btn.Tag = i - 1;
      }
    }
    /// <summary>
    /// The signatures match the private handlers, so Control.Invoke can pass the boxed arguments
    /// through to them.
    /// </summary>
    protected delegate void PageActivatedEventDelegate(int iPageIndex, String strCaption);
    protected delegate void SetItemImageEventDelegate(int iPageIndex, int iImageIndex);
    protected delegate void SetItemTextEventDelegate(int iPageIndex, String strCaption);
    protected delegate void PageEnableEventDelegate(int iPageIndex, int enable);
    protected delegate void PageRemoveEventDelegate(int iPageIndex);
    protected delegate void SetItemToolTipEventDelegate(int iPageIndex, String strCaption);
    protected delegate void SetItemToolTipTitleEventDelegate(int iPageIndex, String strCaption);

  }
}
