/*
 * Embeds an existing native window in a WPF page and drives it through a native event handle. The
 * constructor wraps the given HWND in a ConfigNGWindowHost inside a norraTecHWNDControl, then
 * stores the title, path, event and navigation menu. close signals the event, and cancel hands the
 * same handle to norraTec to mark the page cancelled. The menu supplies the navigation: its keys
 * are sibling paths and its values are button captions.
 */
using melleVan.Core;
using melleVan.Core.ConfigWS;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace melleVan.Controls
{
	/// <summary>
	/// Interaction logic for ConfigNGSlicedPage.xaml
	/// </summary>
	public partial class ConfigNGSlicedPage : UserControl, IConfigNGPage
	{

		/// <summary>
		/// Handle received from the caller; used by both close and cancel.
		/// </summary>
		private nint m_event;
		public nint Event { get { return m_event; } }
		ConfigNGWindowHost m_nativeHost;
		norraTecHWNDControl m_HWNDControl;

		public ConfigNGSlicedPage(nint wnd, nint evt, string title, string path, SortedDictionary<string, string> menu)
		{
			InitializeComponent();
			m_nativeHost = new ConfigNGWindowHost();
			m_HWNDControl = new norraTecHWNDControl();
			// The native host goes into the HWND control's m_NativeWnd panel before the HWND is
			// assigned and the control is shown.
			m_HWNDControl.m_NativeWnd.Children.Add(m_nativeHost);

			m_nativeHost.HWnd = wnd;
			m_contentPanel.Children.Add(m_HWNDControl);

			m_title = title;
			m_path = path;
			m_event = evt;
			m_navigationLinks = menu;
		}

		private string m_path = string.Empty;

		public ConfigWSEntry Entry
		{
			get { return null; }
		}
		public string Path
		{
			get { return m_path; }
		}

		private string m_title = string.Empty;
		public string Title
		{
			get { return m_title; }
		}
		System.Windows.Style m_btnNavStyle;
		System.Windows.Style m_btnSubNavStyle;
		/// <summary>
		/// Only the styles are kept and the entry is ignored; getNavigation reads m_btnNavStyle, so
		/// buttons built before init get a null Style.
		/// </summary>
		public void init(ConfigWSEntry entry,
					System.Windows.Style NavBtn,
					System.Windows.Style SubNavBtn)
		{
			m_btnNavStyle = NavBtn;
			m_btnSubNavStyle = SubNavBtn;
		}

		public void update(ConfigWSEntry entry)
		{
		}
		public void cancel()
		{
			norraTec.SetSlicedPageCanceled(Event);
		}
		public void close()
		{
			melleVan.Native.Kernel32.SetEvent(m_event);
		}

		/// <summary>
		/// Because the dictionary is sorted, paths and buttons come out in key order, for example
		/// keys "a/x" and "a/b" yield "a/b" then "a/x".
		/// </summary>
		private SortedDictionary<string, string> m_navigationLinks = new SortedDictionary<string, string>();			
		public List<string> getSiblingPaths()
		{
			List<string> paths = new List<string>();
			foreach (string name in m_navigationLinks.Keys)
			{
				paths.Add(name);
			}
			return paths;
		}

		public List<ToggleButton> getNavigation(NavigationButtonHandler handler)
		{
			List<ToggleButton> btns = new List<ToggleButton>();
			foreach (string key in m_navigationLinks.Keys)
			{
				ToggleButton toggleButton = new ToggleButton();
				toggleButton.Content = m_navigationLinks[key];
				// The Tag carries the menu key, which lets the shared click handler tell which
				// path the button stands for.
				toggleButton.Tag = key;
			 
				toggleButton.Click += handler.Invoke;
				toggleButton.Style = m_btnNavStyle;
				btns.Add(toggleButton);
			}
			return btns;
		}
	}

}
