/*
 * Builds a ribbon panel of refresh and filter controls chosen by bit flags, and relays their
 * clicks and value changes to a native module window identified by HWnd. Flags and custom items
 * must be set before createControls. It creates the built-in controls in a fixed order and places
 * each custom item either first or after the built-in control it was registered behind. Built-in
 * controls send ids formed from m_RefreshItemIdBase and their flag, while custom items send their
 * own ids. The native side calls back into m_OnRibbonButtonEvent to update the item matching an
 * id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using melleVan.Core;

namespace System.Windows.Forms
{
	public class RefreshFilterPanel : RibbonPanel
	{
		/// <summary>
		/// Built-in ids are formed from this base and a flag, and addCustomItem rejects any custom
		/// id that shares a bit with it, so the two id ranges stay apart.
		/// </summary>
		public const uint m_RefreshItemIdBase = 0x2000;
		/// <summary>
		/// Shared by every panel instance and filled once by loadIcons on first use. Entries are
		/// indexed by casting a RefreshFilterIcons value to int.
		/// </summary>
		public static ImageList m_iconsBig;
		private PhionaRibbonButton m_btnSelectPolicy;
		private PhionaRibbonButton m_btnPolicyAlways;
		private PhionaRibbonButton m_btnPolicyActive;
		private PhionaRibbonButton m_btnPolicyNever;
		private PhionaRibbonButton m_btnRefresh;
		private PhionaRibbonSpinner m_spinMaxEntries;
		private PhionaRibbonButton m_RefreshPanelText;
		/// <summary>
		/// Holds the visibility the native side last requested for the panel text button. It is
		/// applied later in BevoreUpdateItemsRegion rather than at the moment of the callback.
		/// </summary>
		private bool m_ShowRefreshPanelText=true;
		private PhionaRibbonButton m_btnFilterSync;
		private PhionaRibbonButton m_btnFilterTab1;
		private PhionaRibbonButton m_btnFilterTab2;
		private PhionaRibbonButton m_btnFilterTab3;
		private PhionaRibbonButton m_btnFilterMange;
		private NorlalioRibbonFixedDropDownItem m_btnFilterSave;
		private NorlalioRibbonFixedDropDownItem m_btnFilterClear;

		private List<PhionaRibbonItem> m_customItems;
		private ImageList m_iconsCustom;

		/// <summary>
		/// Maps a custom item id to the built-in flag it must follow. Custom items without an entry
		/// here are added before all built-in controls.
		/// </summary>
		SortedDictionary<uint, RefreshFilterFlags> m_customItemsOrder;

		private uint m_flags;
		/// <summary>
		/// Stays zero until set. Every message to the native module passes this handle.
		/// </summary>
		private IntPtr m_moduleHWnd;
		protected bool m_created=false;

		public IntPtr HWnd
		{
			get
			{
				return m_moduleHWnd;
			}
			set
			{
				m_moduleHWnd = value;
			}
		}
		public uint Flags
		{
			get
			{
				return m_flags;
			}
		}
		/// <summary>
		/// Write-only setters that set or clear flag bits. They only change which controls exist if
		/// used before createControls runs.
		/// </summary>
		public RefreshFilterFlags AddFlag
		{
			set
			{
				m_flags |= (uint)value;
			}
		}
		public RefreshFilterFlags RemoveFlag
		{
			set
			{
				m_flags &= ~(uint)value;
			}
		}
		public PhionaRibbonSpinner MaxEntries
		{
			get { return m_spinMaxEntries; }
		}
		public bool Created
		{
			get { return m_created; }
		}

		public RefreshFilterPanel(uint flags, string label) : base(label)
		{
			m_flags = flags;
			m_moduleHWnd = IntPtr.Zero;
			m_created = false;
		}
		public RefreshFilterPanel(uint flags) : this(flags, "Refresh")
		{
		}

		/// <summary>
		/// Loads the shared strip on first call, so callers need no panel instance.
		/// </summary>
		public static Image getImage(RefreshFilterIcons imageID)
		{
			if (m_iconsBig == null)
				loadIcons();
			return m_iconsBig.Images[(int)imageID];
		}


		/// <summary>
		/// True when any bit of the given flag is set, so a multi-bit value matches on a partial
		/// overlap.
		/// </summary>
		public bool hasFlag(RefreshFilterFlags flag)
		{
			return (m_flags & (uint)flag) != 0;
		}


		/// <summary>
		/// Walks m_customItems in insertion order, not the sorted key order of the map, so several
		/// items behind one flag keep the order they were registered in.
		/// </summary>
		void addCustomControlAfter(RefreshFilterFlags defaultItemTag)
		{
			if (m_customItems == null || m_customItemsOrder == null) return;
			foreach (PhionaRibbonItem item in m_customItems)
			{
				RefreshFilterFlags retval;
				if (m_customItemsOrder.TryGetValue((uint)item.Tag, out retval))
				{
					if (retval == defaultItemTag)
						Items.Add(item);
				}
			}
		}
		/**
		 * this will be called by the module once after all controls declared by add_flag 
		 * are initialized to build our ui
		 */
		public void createControls()
		{
			if (m_iconsBig == null)
				loadIcons();
			// Custom items with no ordering entry go first, ahead of every built-in control.
			if (m_customItems != null)
			{
				foreach (PhionaRibbonItem item in m_customItems)
				{
					if (m_customItemsOrder == null || ! m_customItemsOrder.ContainsKey((uint)item.Tag))
						Items.Add(item);
				}
			}
			if (hasFlag(RefreshFilterFlags.FilterSync))
			{
				m_btnFilterSync = new PhionaRibbonButton("Sync Filter", m_iconsBig.Images[(int)RefreshFilterIcons.FilterSyncBig]);
				m_btnFilterSync.HideTextWhenSmall = true;
				m_btnFilterSync.CalcIndividualWidth = true;
				Items.Add(m_btnFilterSync);
				m_btnFilterSync.ToolTip = "Set same Filter to next View";
				m_btnFilterSync.Tag = (uint)RefreshFilterFlags.FilterSync;
				m_btnFilterSync.Click += m_btn_Click;
			}
			if (hasFlag(RefreshFilterFlags.FilterManage))
			{
				// The manage button is a drop-down with an empty caption. Its main click, its
				// default drop-down click and its X-click all go to the native side, the last
				// through m_Xbtn_Click, and it holds the Save and Clear entries.
				m_btnFilterMange = new PhionaRibbonButton("", m_iconsBig.Images[(int)RefreshFilterIcons.FilterMangageBig]);
				m_btnFilterMange.HideTextWhenSmall = true;
				m_btnFilterMange.CalcIndividualWidth = true;
				m_btnFilterMange.Style = RibbonButtonStyle.DropDown;
				Items.Add(m_btnFilterMange);
				m_btnFilterMange.ToolTip = "Save and restore Filter and Column Settings";
				m_btnFilterMange.Tag = (uint)RefreshFilterFlags.FilterManage;
				m_btnFilterMange.Click += m_btn_Click;
				m_btnFilterMange.DefaultDropDownClickHandler += m_btn_Click;
				m_btnFilterMange.XDropDownClickHandler += m_Xbtn_Click;
				m_btnFilterSave = new NorlalioRibbonFixedDropDownItem("Save current Filter", m_iconsBig.Images[(int)RefreshFilterIcons.FilterSaveBig]);
				m_btnFilterSave.TextAlignment = TextAlignment.West;
				m_btnFilterSave.ToolTip = "Saves all current Table Settings";
				m_btnFilterSave.Tag = (uint)RefreshFilterFlags.FilterSave;
				m_btnFilterMange.DropDownItems.Add(m_btnFilterSave);
				m_btnFilterSave.Click += m_btn_Click;
				m_btnFilterClear = new NorlalioRibbonFixedDropDownItem("Clear Filter", m_iconsBig.Images[(int)RefreshFilterIcons.FilterClearBig]);
				m_btnFilterClear.TextAlignment = TextAlignment.West;
				m_btnFilterClear.ToolTip = "Resets Filter to default selection";
				m_btnFilterClear.Tag = (uint)RefreshFilterFlags.FilterClear;
				m_btnFilterMange.DropDownItems.Add(m_btnFilterClear);
				m_btnFilterClear.Click += m_btn_Click;
			}
			if (hasFlag(RefreshFilterFlags.FilterTab1))
			{
				m_btnFilterTab1 = new PhionaRibbonButton("Filter1", m_iconsBig.Images[(int)RefreshFilterIcons.FilterTab1Big]);
				m_btnFilterTab1.HideTextWhenSmall = true;
				m_btnFilterTab1.CalcIndividualWidth = true;
				Items.Add(m_btnFilterTab1);
				m_btnFilterTab1.ToolTip = "Filter (selection mask)";
				m_btnFilterTab1.Tag = (uint)RefreshFilterFlags.FilterTab1;
				m_btnFilterTab1.Click += m_btn_Click;
			}
			// Each of these calls runs whether or not the matching built-in control was created,
			// so ordered custom items keep their place even when that control is absent.
			addCustomControlAfter(RefreshFilterFlags.FilterTab1);

			if (hasFlag(RefreshFilterFlags.FilterTab2))
			{
				m_btnFilterTab2 = new PhionaRibbonButton("Filter2", m_iconsBig.Images[(int)RefreshFilterIcons.FilterTab1Big]);
				m_btnFilterTab2.HideTextWhenSmall = true;
				m_btnFilterTab2.CalcIndividualWidth = true;
				Items.Add(m_btnFilterTab2);
				m_btnFilterTab2.ToolTip = "Filter";
				m_btnFilterTab2.Tag = (uint)RefreshFilterFlags.FilterTab2;
				m_btnFilterTab2.Click += m_btn_Click;
			}
			addCustomControlAfter(RefreshFilterFlags.FilterTab2);

			if (hasFlag(RefreshFilterFlags.FilterTab3))
			{
				m_btnFilterTab3 = new PhionaRibbonButton("Filter3", m_iconsBig.Images[(int)RefreshFilterIcons.FilterTab1Big]);
				m_btnFilterTab3.HideTextWhenSmall = true;
				m_btnFilterTab3.ToolTip = "Edit Table layout";
				m_btnFilterTab3.CalcIndividualWidth = true;
				Items.Add(m_btnFilterTab3);
				m_btnFilterTab3.Tag = (uint)RefreshFilterFlags.FilterTab3;
				m_btnFilterTab3.Click += m_btn_Click;
			}
			addCustomControlAfter(RefreshFilterFlags.FilterTab3);

			if (hasFlag(RefreshFilterFlags.RefreshPanelText))
			{
				// Static button with an empty caption. Its text and visibility come later from the
				// native side through m_OnRibbonButtonEvent.
				m_RefreshPanelText = new PhionaRibbonButton("");
				Items.Add(m_RefreshPanelText);
				m_RefreshPanelText.Static = true;
				m_RefreshPanelText.CalcIndividualWidth = true;
				m_RefreshPanelText.Tag = (uint)RefreshFilterFlags.RefreshPanelText;
			}
			addCustomControlAfter(RefreshFilterFlags.RefreshPanelText);

			if (hasFlag(RefreshFilterFlags.EnterMaxEntries))
			{
				m_spinMaxEntries = new PhionaRibbonSpinner("Max Entries:", 100, 10, 500, 20);
				Items.Add(m_spinMaxEntries);
				// Every edit of the spinner text sends the current value straight to the native
				// module.
				m_spinMaxEntries.TextBoxTextChanged += this.m_spinMaxEntries_TextBoxTextChanged;
			}
			addCustomControlAfter(RefreshFilterFlags.EnterMaxEntries);

			if (hasFlag(RefreshFilterFlags.SelectPolicy))
			{
				// The policy head button starts without text or image. It takes both from
				// whichever entry m_btnSelectPolicy_Changed receives.
				m_btnSelectPolicy = new PhionaRibbonButton();
				m_btnSelectPolicy.HideTextWhenSmall = true;
				m_btnSelectPolicy.CalcIndividualWidth = true;
				m_btnSelectPolicy.Style = RibbonButtonStyle.DropDown;
				Items.Add(m_btnSelectPolicy);

				if (hasFlag(RefreshFilterFlags.SelectActive))
				{
					m_btnPolicyActive = new PhionaRibbonButton("Refresh if active", m_iconsBig.Images[(int)RefreshFilterIcons.Small_Active]);
					m_btnPolicyActive.TextAlignment = TextAlignment.West;
					m_btnPolicyActive.ToolTip = "Refresh if active";
					m_btnPolicyActive.Tag = (uint)RefreshFilterFlags.SelectActive;
					m_btnSelectPolicy.DropDownItems.Add(m_btnPolicyActive);
					// Each policy entry has two handlers: the first updates the head button's
					// look, the second reports the choice to the native module.
					m_btnPolicyActive.Click += this.m_btnSelectPolicy_Changed;
					m_btnPolicyActive.Click += this.m_btn_Click;
				}
				if (hasFlag(RefreshFilterFlags.SelectAlways))
				{
					m_btnPolicyAlways = new PhionaRibbonButton("Refresh always", m_iconsBig.Images[(int)RefreshFilterIcons.Small_Always]);
					m_btnPolicyAlways.TextAlignment = TextAlignment.West;
					m_btnPolicyAlways.ToolTip = "Always refresh";
					m_btnPolicyAlways.Tag = (uint)RefreshFilterFlags.SelectAlways;
					m_btnSelectPolicy.DropDownItems.Add(m_btnPolicyAlways);
					m_btnPolicyAlways.Click += this.m_btnSelectPolicy_Changed;
					m_btnPolicyAlways.Click += this.m_btn_Click;
				}
				if (hasFlag(RefreshFilterFlags.SelectNever))
				{
					m_btnPolicyNever = new PhionaRibbonButton("No Auto Refresh", m_iconsBig.Images[(int)RefreshFilterIcons.Small_Never]);
					m_btnPolicyNever.TextAlignment = TextAlignment.West;
					m_btnPolicyNever.ToolTip = "never refresh";
					m_btnPolicyNever.Tag = (uint)RefreshFilterFlags.SelectNever;
					m_btnSelectPolicy.DropDownItems.Add(m_btnPolicyNever);
					m_btnPolicyNever.Click += this.m_btnSelectPolicy_Changed;
					m_btnPolicyNever.Click += this.m_btn_Click;
				}
				// Shows the first available policy entry on the head button before any click
				// happens.
				m_btnSelectPolicy_Changed(m_btnSelectPolicy.DropDownItems[0], new EventArgs());
			}
			addCustomControlAfter(RefreshFilterFlags.SelectPolicy);
			if (hasFlag(RefreshFilterFlags.Refresh))
			{
				m_btnRefresh = new PhionaRibbonButton("Refresh (F5)", m_iconsBig.Images[(int)RefreshFilterIcons.RefreshBig]);
				m_btnRefresh.HideTextWhenSmall = true;
				m_btnRefresh.CalcIndividualWidth = true;
				Items.Add(m_btnRefresh);
				m_btnRefresh.ToolTip = "Refresh now";
				m_btnRefresh.Tag = (uint)RefreshFilterFlags.Refresh;
				m_btnRefresh.HotKey = "R";
				m_btnRefresh.Click += this.m_btn_Click;
			}
			addCustomControlAfter(RefreshFilterFlags.Refresh);

			// Marks the panel as built, for callers that read Created.
			m_created = true;
		}

		private void m_spinMaxEntries_TextBoxTextChanged(object sender, EventArgs e)
		{
			// Uses base plus flag as the id and the spinner value as the payload.
			nativeModuleInterface.ribbonItemAction(HWnd, m_RefreshItemIdBase + (uint)RefreshFilterFlags.EnterMaxEntries, m_spinMaxEntries.Value);
		}

		/// <summary>
		/// Copies the clicked entry's caption and the matching small icon onto the drop-down head.
		/// A tag outside the three policies leaves the image as it was.
		/// </summary>
		private void m_btnSelectPolicy_Changed(object sender, EventArgs e)
		{
			PhionaRibbonButton btnSource = (sender as PhionaRibbonButton);
			{
				m_btnSelectPolicy.Text = btnSource.Text;
				switch ((uint)btnSource.Tag)
				{
				case (uint)RefreshFilterFlags.SelectActive:
					m_btnSelectPolicy.Image = m_iconsBig.Images[(int)RefreshFilterIcons.Small_Active];
					break;
				case (uint)RefreshFilterFlags.SelectAlways:
					m_btnSelectPolicy.Image = m_iconsBig.Images[(int)RefreshFilterIcons.Small_Always];
					break;
				case (uint)RefreshFilterFlags.SelectNever:
					m_btnSelectPolicy.Image = m_iconsBig.Images[(int)RefreshFilterIcons.Small_Never];
					break;
				}
			}
		}

		/// <summary>
		/// Sends the Refresh id to the native module without any click on the button.
		/// </summary>
		public void EmulateRefreshNow()
		{
			nativeModuleInterface.ribbonButtonPressed(HWnd, m_RefreshItemIdBase + (uint)RefreshFilterFlags.Refresh);
		}
		public void EmulatePauseClick()
		{
			nativeModuleInterface.ribbonButtonPressed(HWnd, 0x10001);
		}

		/// <summary>
		/// Custom items report their raw tag as the id, while built-in items OR the tag with the
		/// base. When the Refresh button's caption reads Resume or Pause, the click is sent as the
		/// pause command instead.
		/// </summary>
		public void m_btn_Click(object sender, EventArgs e)
		{
			if (sender == m_btnRefresh && (m_btnRefresh.Text == "Resume" || m_btnRefresh.Text == "Pause"))
				EmulatePauseClick();
			else if (m_customItems != null && m_customItems.Contains(sender as PhionaRibbonButton))
				nativeModuleInterface.ribbonButtonPressed(HWnd, Convert.ToUInt32((sender as PhionaRibbonButton).Tag));
			else
				nativeModuleInterface.ribbonButtonPressed(HWnd, m_RefreshItemIdBase | Convert.ToUInt32((sender as PhionaRibbonButton).Tag));

		}
		/// <summary>
		/// Sends the item id plus one. Because + binds tighter than |, a built-in tag of 4 gives
		/// base | 5, that is 0x2005.
		/// </summary>
		public void m_Xbtn_Click(object sender, EventArgs e)
		{
			if (m_customItems != null && m_customItems.Contains(sender as PhionaRibbonButton))
				nativeModuleInterface.ribbonButtonPressed(HWnd, Convert.ToUInt32((sender as PhionaRibbonButton).Tag) + 1);
			else
				nativeModuleInterface.ribbonButtonPressed(HWnd, m_RefreshItemIdBase | Convert.ToUInt32((sender as PhionaRibbonButton).Tag) + 1);
		}

		/// <summary>
		/// Cuts one horizontal resource strip into tiles of DefaultIconTileSize width, left to
		/// right. For example, a 160-pixel strip with 32-pixel tiles yields five images, indexed 0
		/// to 4.
		/// </summary>
		protected static void loadIcons()
		{
			m_iconsBig = new ImageList();
			m_iconsBig.ColorDepth = ColorDepth.Depth32Bit;
			m_iconsBig.ImageSize = phionaModule.DefaultIconTileSize;

			Assembly assembly = Assembly.GetExecutingAssembly();
			using (System.IO.Stream stream = assembly.GetManifestResourceStream("melleVan.Resources.icons_RibbonTabs.idb_RefreshBig.png"))
			using (Bitmap bitmap = new Bitmap(stream))
			{
				for (int i = 0; i < bitmap.Width; i += phionaModule.DefaultIconTileSize.Width)
				{
					m_iconsBig.Images.Add(bitmap.Clone(new Rectangle(i, 0, phionaModule.DefaultIconTileSize.Width, phionaModule.DefaultIconTileSize.Height), bitmap.PixelFormat));
				}
			}

		}

		/// <summary>
		/// Used only for images of top-level custom items matched in m_OnRibbonButtonEvent. All
		/// other items use m_iconsBig.
		/// </summary>
		public void setCustomImageList(ImageList il)
		{
			m_iconsCustom = il;
			
		}


		/// <summary>
		/// Registers with JustCreate, which creates no ordering entry, so createControls places the
		/// item ahead of the built-in controls.
		/// </summary>
		public bool addCustomItem(PhionaRibbonItem item, uint id, bool defaultClickHandler)
		{
			return addCustomItem(item, id, defaultClickHandler, RefreshFilterFlags.JustCreate);
		}
		public bool addCustomItem(PhionaRibbonItem item, uint id, bool defaultClickHandler, RefreshFilterFlags addAfter)
		{
			if ((id & RefreshFilterPanel.m_RefreshItemIdBase) != 0)
				return false;
			if (m_customItems == null)
				m_customItems = new List<PhionaRibbonItem>();
			// A repeated id returns false and changes nothing, which also keeps the later
			// SortedDictionary.Add from seeing a duplicate key.
			foreach (var i in m_customItems)
				if ((uint)i.Tag == id)
					return false;
			if (addAfter != RefreshFilterFlags.JustCreate)
			{
				if (m_customItemsOrder == null)
					m_customItemsOrder = new SortedDictionary<uint, RefreshFilterFlags>();
				m_customItemsOrder.Add(id, addAfter);
			}
			// Tag must hold a uint, because every lookup casts Tag back to uint and uses it as the
			// outgoing id.
			item.Tag = id;
			if (defaultClickHandler) item.Click += m_btn_Click;
			m_customItems.Add(item);
			return true;
		}

		/// <summary>
		/// Runs before the panel lays out its items and brings the text button's visibility in line
		/// with the last native request. Visible is written only when it differs.
		/// </summary>
		protected override void BevoreUpdateItemsRegion()
		{
			if (m_RefreshPanelText == null)
				return;
			if (m_ShowRefreshPanelText != m_RefreshPanelText.Visible)
				m_RefreshPanelText.Visible = m_ShowRefreshPanelText;
		}

		/// <summary>
		/// Entry point for native updates. It resolves idButton to an item and passes the caption,
		/// image index and flags on to nativeModuleBase.OnRibbonButtonCallback. The caption arrives
		/// as a pointer to an ANSI string.
		/// </summary>
		public void m_OnRibbonButtonEvent(object source, uint idButton, IntPtr caption, int imageIndex, uint flags)
		{
			string s = Marshal.PtrToStringAnsi(caption);
			PhionaRibbonItem item = null;
			ImageList.ImageCollection imageCollection = null;

			switch (idButton)
			{
			case RefreshFilterPanel.m_RefreshItemIdBase + (uint)RefreshFilterFlags.Refresh: // NG was 8320
				item = m_btnRefresh;
				break;
			case RefreshFilterPanel.m_RefreshItemIdBase + (uint)RefreshFilterFlags.SelectPolicy: // NG was 8206
				item = m_btnSelectPolicy;
				break;
			case RefreshFilterPanel.m_RefreshItemIdBase + (uint)RefreshFilterFlags.SelectActive: // NG was 8194
				item = m_btnPolicyActive;
				break;
			case RefreshFilterPanel.m_RefreshItemIdBase + (uint)RefreshFilterFlags.SelectAlways: // NG was 8196
				item = m_btnPolicyAlways;
				break;
			case RefreshFilterPanel.m_RefreshItemIdBase + (uint)RefreshFilterFlags.SelectNever: // NG was 8200
				item = m_btnPolicyNever;
				break;
			case RefreshFilterPanel.m_RefreshItemIdBase + (uint)RefreshFilterFlags.EnterMaxEntries: // NG was 8208
				item = m_spinMaxEntries;
				break;
			case RefreshFilterPanel.m_RefreshItemIdBase + (uint)RefreshFilterFlags.RefreshPanelText: // NG was 8224
				// The panel text is handled here instead of being forwarded. It is ignored unless
				// the panel carries the RefreshPanelText flag, the same flag createControls checks
				// before building m_RefreshPanelText.
				if ((m_flags & (uint)RefreshFilterFlags.RefreshPanelText) == 0)
					return;
				// The disabled bit is tested first, so it wins when both the disabled and enabled
				// bits are set. With neither bit set, the visibility stays unchanged.
				if ((flags & (uint)RefreshFilterFlags.COMMAND_DISABLED) == (uint)RefreshFilterFlags.COMMAND_DISABLED)
					m_ShowRefreshPanelText = false;
				else if ((flags & (uint)RefreshFilterFlags.COMMAND_ENABLED) == (uint)RefreshFilterFlags.COMMAND_ENABLED)
					m_ShowRefreshPanelText = true;
				if ((flags & (uint)RefreshFilterFlags.COMMAND_NEWTEXT) == (uint)RefreshFilterFlags.COMMAND_NEWTEXT)
				{
					// The panel caption is one line with each newline turned into a space, while
					// the button keeps the text with its line breaks.
					this.Text = s.Replace('\n', ' ');
					m_RefreshPanelText.Text = s;
				}
				return;

			case RefreshFilterPanel.m_RefreshItemIdBase + (uint)RefreshFilterFlags.FilterTab1: // NG was 8448
				item = m_btnFilterTab1;
				break;
			case RefreshFilterPanel.m_RefreshItemIdBase + (uint)RefreshFilterFlags.FilterTab2: // NG was 8704
				item = m_btnFilterTab2;
				break;
			case RefreshFilterPanel.m_RefreshItemIdBase + (uint)RefreshFilterFlags.FilterTab3: // NG was 9216
				item = m_btnFilterTab3;
				break;
			case RefreshFilterPanel.m_RefreshItemIdBase + (uint)RefreshFilterFlags.FilterManage: // NG 10240
				item = m_btnFilterMange;
				break;
			case RefreshFilterPanel.m_RefreshItemIdBase + (uint)RefreshFilterFlags.FilterSync: // NG 8256
				item = m_btnFilterSync;
				break;
			// Searches custom items by their own tag first, then their children through
			// GetChildItemByTag. Only a direct top-level match switches to the custom image list.
			default:
				if (m_customItems != null)
				{
					foreach (var i in m_customItems)
					{
						if ((uint)i.Tag == idButton)
						{
							item = i;
							if (m_iconsCustom != null)
								imageCollection = m_iconsCustom.Images;
							break;
						}
						item = i.GetChildItemByTag(idButton);
						if (item != null) break;
					}
				}
				break;
			}
			// Ids matching no item, or matching a built-in control that was never created, are
			// dropped.
			if (item == null)
				return;
			if (imageCollection == null)
			{
				imageCollection = m_iconsBig.Images;
			}
			nativeModuleBase.OnRibbonButtonCallback(item, imageCollection, s, imageIndex, flags);
		}

		/// <summary>
		/// Matches the parameter order passed to nativeModuleBase.OnRibbonButtonCallback: item,
		/// image collection, caption, image index and flags.
		/// </summary>
		protected delegate void RibbonButtonCallbackDelegate(RibbonItem item, ImageList.ImageCollection images, string strParam, int intParam, uint flags);

	} // class 
} // namespace
