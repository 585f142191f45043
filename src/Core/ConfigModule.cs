using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using melleVan.Controls;
using melleVan.Core.ConfigWS;

namespace melleVan.Core
{
    /// <summary>
    /// Configuration page usable for either a management or a box module ID; it adds no ribbon
    /// panels. Once its window exists it loads the configuration workspace and shows the
    /// workspace's sections and directories above the window; the pages native code opens
    /// show there too.
    /// </summary>
    public class ConfigModule : nativeModule
    {
        private ConfigWorkSpace m_workspace;
        private IntPtr m_hWnd;
        private readonly ContentControl m_pageHost = new ContentControl();

        public ConfigModule(ISessionCommunication sessionComm, MCModules idMCModul)
            : base(sessionComm, idMCModul, "Configuration")
        {
        }

        public ConfigModule(ISessionCommunication sessionComm, BoxModules idBoxModul)
            : base(sessionComm, idBoxModul, "Configuration")
        {
        }

        protected override void createAllRibbonPanels()
        {
        }

        public override void WindowCreated(IntPtr hWnd)
        {
            base.WindowCreated(hWnd);
            m_hWnd = hWnd;
            // Kept in a field: the workspace holds the callbacks native code calls.
            m_workspace = ConfigWorkSpace.getDefaultWorkspace(hWnd, this);
            if (m_workspace == null)
                return;
            // Native code raises these; they are answered on the UI thread.
            Dispatcher ui = m_pageHost.Dispatcher;
            m_workspace.OnRefreshAll += () => ui.Invoke(ShowOverview);
            m_workspace.OnRefresh += fullkey => ui.Invoke(ShowOverview);
            m_workspace.OnEditEntry += fullkey => ui.Invoke(() => OpenEntry(fullkey));
            m_workspace.OnSlicedPage += (wnd, evt, title, path, siblingPaths, siblingTitles) =>
                ui.Invoke(() => ShowSlicedPage(wnd, evt, title, path, siblingPaths, siblingTitles));
            m_workspace.OnActionState += state => ui.Invoke(() => { m_pageHost.Cursor = state != 0 ? Cursors.Wait : null; });

            // The pages stand above the module's window, which keeps its own view and buttons.
            UIElement window = m_NativeHWNDControl;
            Grid area = new Grid();
            area.RowDefinitions.Add(new RowDefinition());
            area.RowDefinitions.Add(new RowDefinition());
            Grid.SetRow(window, 1);
            area.Children.Add(window);
            area.Children.Add(m_pageHost);
            m_NativeHWNDControl = area;
            ShowOverview();
        }

        /// <summary>
        /// A section view per section of the workspace and a directory view per directory node.
        /// </summary>
        private void ShowOverview()
        {
            StackPanel overview = new StackPanel();
            for (int i = 0; i < m_workspace.EntriesCount; i++)
            {
                ConfigWSEntry entry = m_workspace.GetEntry(i);
                if (entry.Disabled) continue;
                if (entry.Type == ConfigWSEntry.ConfigWSEntryType.SECTION)
                    overview.Children.Add(new ConfigNGSection(entry as ConfigWSContainer, OnElementClicked, ParentFrame));
                else if (entry.Type == ConfigWSEntry.ConfigWSEntryType.DIRNODE)
                    overview.Children.Add(new ConfigNGDirNodeView(entry as ConfigWSDirNode, OnElementClicked, ShowOverview, OpenEntry, null, null,
                        modified => { ConfigWorkSpace.ChangeConfigNGPage(m_hWnd, modified ? 1 : 0); return true; },
                        () => ConfigWorkSpace.SetNGButtons(m_hWnd), new ConfigClient(m_hWnd)));
            }
            m_pageHost.Content = new ScrollViewer { Content = overview, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>
        /// A node opens its page, an action runs, a super node opens its first node.
        /// </summary>
        private void OnElementClicked(ConfigWSEntry entry)
        {
            if (entry == null) return;
            switch (entry.Type)
            {
                case ConfigWSEntry.ConfigWSEntryType.NODE:
                    m_workspace.OpenConfPage((entry as ConfigWSNode).Path, entry.Label);
                    break;
                case ConfigWSEntry.ConfigWSEntryType.DIRNODE:
                    m_workspace.OpenConfPage((entry as ConfigWSDirNode).Path, entry.Label);
                    break;
                case ConfigWSEntry.ConfigWSEntryType.ACTION:
                    m_workspace.ExecuteAction(entry.FullKey);
                    break;
                case ConfigWSEntry.ConfigWSEntryType.SUPERNODE:
                    OnElementClicked(m_workspace.find(entry.FullKey));
                    break;
            }
        }

        private int OpenEntry(string fullkey)
        {
            ConfigWSEntry entry = m_workspace.find<ConfigWSEntry>(fullkey);
            OnElementClicked(entry);
            return entry != null ? 1 : 0;
        }

        /// <summary>
        /// Shows a page native code made, with its sibling pages as a menu; OK and Cancel end the
        /// page and lead back to the overview. The siblings arrive as '|'-separated lists.
        /// </summary>
        private int ShowSlicedPage(IntPtr hwnd, IntPtr evt, string title, string path, string siblingPaths, string siblingTitles)
        {
            SortedDictionary<string, string> menu = new SortedDictionary<string, string>();
            string[] paths = (siblingPaths ?? string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            string[] titles = (siblingTitles ?? string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < paths.Length && i < titles.Length; i++)
                menu[paths[i]] = titles[i];

            ConfigNGSlicedPage page = new ConfigNGSlicedPage(hwnd, evt, title, path, menu);
            page.init(null, null, null);
            ConfigTitleBar titleBar = new ConfigTitleBar { Title = title };
            titleBar.ButtonClick += id =>
            {
                if (id == ConfigTitleBar.CNGButtonID.Ok) page.close();
                else page.cancel();
                ShowOverview();
            };
            WrapPanel navigation = new WrapPanel();
            foreach (ToggleButton button in page.getNavigation((sender, e) => OnElementClicked(m_workspace.findNodeFromPath((string)((ToggleButton)sender).Tag))))
                navigation.Children.Add(button);

            DockPanel frame = new DockPanel();
            DockPanel.SetDock(titleBar, Dock.Top);
            DockPanel.SetDock(navigation, Dock.Top);
            frame.Children.Add(titleBar);
            frame.Children.Add(navigation);
            frame.Children.Add(page);
            m_pageHost.Content = frame;
            return 1;
        }
    }
}
