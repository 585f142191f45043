/*
 * The main window: one tab per session (a SessionFrame) in its chrome tab control. It keeps the
 * list of open sessions, finds sessions by id, address or user, titles itself after the active
 * tab, forwards the session keys (F5, Tab, Space) to the active session and closes tabs only
 * where every module agrees; closing the window with several sessions open asks first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using melleVan.Core;
using melleVan.Core.CloseMessage;
using TabItem = melleVan.Controls.TabItem;

namespace melleVan
{
    public partial class MainFrame : Window
    {
        public SessionFrame m_activeSession;
        public bool m_allSessionsClosing;
        private OpenSessions m_sessionSwitcher;
        private ApplicationMenu m_appMenu;

        public MainFrame()
        {
            InitializeComponent();
            OpenSessions = new OpenSessionsCollection();
            ClosingTabIndex = -1;
            Loaded += (sender, e) => CreateHistoryPane();
        }

        /// <summary>
        /// The pane reads the open sessions through App.Instance.MainFrameWnd, so it is made once
        /// the window is the application's main window.
        /// </summary>
        private void CreateHistoryPane()
        {
            m_historyScroller.Content = new Controls.HistoryGroupsPane(m_historyScroller, m_historyScroller, m_historySplitter);
            m_historySplitter.Visibility = m_historyScroller.Visibility;
        }

        private void m_historyStrip_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_historyScroller.Visibility = Visibility.Visible;
            m_historySplitter.Visibility = Visibility.Visible;
        }

        public Controls.ChromeTabControl ChromeTabCtrl
        {
            get { return m_tabControl; }
        }

        /// <summary>
        /// Index of the tab being closed, so dialogs can show it; -1 while none is.
        /// </summary>
        public int ClosingTabIndex { get; set; }

        public OpenSessionsCollection OpenSessions { get; private set; }

        public IEnumerable<SessionInformation> ActiveSessions
        {
            get { return OpenSessions; }
        }

        public SessionFrame ActiveSession
        {
            get
            {
                TabItem tab = m_tabControl.SelectedItem as TabItem;
                return tab != null ? tab.Content as SessionFrame : null;
            }
        }

        private IEnumerable<SessionFrame> SessionFrames
        {
            get { return m_tabControl.Items.OfType<TabItem>().Select(t => t.Content).OfType<SessionFrame>(); }
        }

        public void AddToOpenSessions(SessionInformation info)
        {
            OpenSessions.Add(info);
        }

        /// <summary>
        /// Shows the login in a new tab; once it has logged in, its session takes the tab over.
        /// </summary>
        public void OpenLoginTab(LoginTab login)
        {
            TabItem tab = new TabItem();
            tab.Header = login.Title;
            tab.Content = login;
            login.ParentTabItem = tab;
            login.LoginFinishedHandles += OnLoginFinished;
            m_tabControl.Items.Add(tab);
            m_tabControl.SelectedItem = tab;
        }

        private void OnLoginFinished(LoginTab sender, ISessionCommunication com, SessionMode mode)
        {
            TabItem tab = sender.ParentTabItem;
            SessionFrame frame = new SessionFrame(com, tab);
            tab.Header = frame.Title;
            tab.Content = frame;
            sender.Dispose();
            m_activeSession = ActiveSession;
            frame.ActivateDesiredModel(0);
        }

        /// <summary>
        /// Opens a logged-in session in a new tab and shows its module desiredModule.
        /// </summary>
        public void addSession(SessionMode mode, ISessionCommunication com, uint desiredModule)
        {
            TabItem tab = new TabItem();
            m_tabControl.Items.Add(tab);
            AddToOpenSessions(new SessionInformation(com.SessionID, com.ServerIP, mode, com.ServerName, true, com.LoginName));
            SessionFrame frame = new SessionFrame(com, tab);
            tab.Header = frame.Title;
            tab.Content = frame;
            m_tabControl.SelectedItem = tab;
            frame.ActivateDesiredModel(desiredModule);
        }

        public SessionFrame FindSessionFrame(int sessionId)
        {
            return SessionFrames.FirstOrDefault(f => f.SessionId == sessionId);
        }

        /// <summary>
        /// The open session of user on server, brought to the front if activate is set; null if
        /// there is none.
        /// </summary>
        public SessionFrame findSession(string server, string user, bool activate)
        {
            SessionInformation info = OpenSessions.FirstOrDefault(si => si.Server == server && si.UserName == user);
            SessionFrame frame = info != null ? FindSessionFrame(info.SessionID) : null;
            if (frame != null && activate)
                m_tabControl.SelectedItem = frame.GetTabItem;
            return frame;
        }

        public SessionInformation findSessionInfo(int sessionId)
        {
            return OpenSessions.FirstOrDefault(si => si.SessionID == sessionId);
        }

        public SessionInformation getActiveSession()
        {
            return ActiveSession != null ? findSessionInfo(ActiveSession.SessionId) : null;
        }

        public bool IsSessionActive(SessionFrame frame)
        {
            return frame != null && ActiveSession == frame;
        }

        public int CountOpenSessions()
        {
            return OpenSessions.Count;
        }

        /// <summary>
        /// Whether the box setup wizard of the session still waits to be run. Nothing in the client
        /// marks a session so; the login asks the unit instead ("wizard" among its services).
        /// </summary>
        public bool IsBoxWizardPending(int sessionId)
        {
            return false;
        }

        public string getCaption()
        {
            TabItem tab = m_tabControl.SelectedItem as TabItem;
            IChromeTabContent content = tab != null ? tab.Content as IChromeTabContent : null;
            if (content == null || (content is SessionFrame && ((SessionFrame)content).ActiveModule == null))
                return Themes.CI.Product;
            return content.Caption;
        }

        public void UpdateTitle()
        {
            Title = getCaption();
        }

        /// <summary>
        /// Tells the native module on top of the active session whether it is in front (true)
        /// or covered by a pop-up of the client (false), so it pauses its updates meanwhile.
        /// </summary>
        public void post_ActiveModuleMsg(bool active)
        {
            SessionFrame frame = ActiveSession;
            if (frame != null && frame.ActiveNativeModuleHWnd != IntPtr.Zero)
                nativeModuleInterface.OnSessionModuleOnTop(frame.SessionId, frame.ActiveNativeModuleHWnd, active ? 0 : 1);
        }

        private void m_tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source != m_tabControl)
                return;
            m_activeSession = ActiveSession;
            if (m_activeSession != null && m_activeSession.ActiveModule != null)
                m_activeSession.ActiveModule.moduleChanged();
            foreach (SessionFrame frame in SessionFrames)
                frame.UpdateTabHighlight();
            UpdateTitle();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.System && (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt))
            {
                if (!e.IsRepeat) App.Instance.HotKeywindow.CreateTabHotKeys();
                return;
            }
            if (e.Key == Key.System && e.SystemKey >= Key.D1 && e.SystemKey <= Key.D9)
            {
                int index = e.SystemKey - Key.D1;
                if (index < m_tabControl.Items.Count) m_tabControl.SelectedIndex = index;
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Tab && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                if (m_sessionSwitcher == null)
                    m_sessionSwitcher = new OpenSessions();
                TabItem next;
                m_tabControl.SwitchTab((Keyboard.Modifiers & ModifierKeys.Shift) != 0 ? -1 : 1, out next);
                m_tabControl.MakeTabVisible(next);
                m_sessionSwitcher.toggle(true);
                e.Handled = true;
                return;
            }
            SessionFrame frame = ActiveSession;
            if (frame == null || Keyboard.FocusedElement is TextBox)
                return;
            if (e.Key == Key.F5)
            {
                frame.RefreshActiveModule();
                e.Handled = true;
            }
            else if ((e.Key == Key.Tab || e.Key == Key.Space) && FocusTakesKey())
                return;
            else if (e.Key == Key.Tab && (Keyboard.Modifiers & ModifierKeys.Control) == 0)
            {
                frame.TabNextFocus((Keyboard.Modifiers & ModifierKeys.Shift) != 0);
                e.Handled = true;
            }
            else if (e.Key == Key.Space)
            {
                frame.SendSpaceKeyEventToActiveModule();
                e.Handled = true;
            }
        }

        /// <summary>
        /// WPF raises the keys bound for hosted windows (terminal, native module window) too, so
        /// those and the controls that use Space or Tab keep them.
        /// </summary>
        private bool FocusTakesKey()
        {
            IInputElement focus = Keyboard.FocusedElement;
            return Native.User32.GetFocus() != new WindowInteropHelper(this).Handle
                || focus is PasswordBox || focus is ButtonBase || focus is ComboBox;
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.System && (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt))
                App.Instance.HotKeywindow.Hide();
        }

        /// <summary>
        /// Closes the tab if its content agrees, and disposes the content.
        /// </summary>
        public bool CloseTab(TabItem tab)
        {
            ClosingTabIndex = m_tabControl.Items.IndexOf(tab);
            try
            {
                SessionFrame frame = tab.Content as SessionFrame;
                if (frame != null && !frame.canClose())
                    return false;
                if (frame != null)
                {
                    SessionInformation info = findSessionInfo(frame.SessionId);
                    if (info != null) OpenSessions.Remove(info);
                }
                if (tab.Content is IDisposable)
                    ((IDisposable)tab.Content).Dispose();
                tab.Content = null;
                m_tabControl.Items.Remove(tab);
                return true;
            }
            finally
            {
                ClosingTabIndex = -1;
            }
        }

        private void m_btnAppMenu_Click(object sender, RoutedEventArgs e)
        {
            Point location = m_btnAppMenu.PointToScreen(new Point(0, m_btnAppMenu.ActualHeight));
            if (m_appMenu == null)
                m_appMenu = new ApplicationMenu(location);
            m_appMenu.toggle(location, !m_appMenu.Opened);
        }

        private void CloseTab_Click(object sender, RoutedEventArgs e)
        {
            TabItem tab = ((FrameworkElement)sender).TemplatedParent as TabItem;
            if (tab != null)
                CloseTab(tab);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (SessionFrames.Count() > 1 && CloseMultipleTabs.ShowMessage() != CloseMultipleTabs.IDOK)
            {
                e.Cancel = true;
                return;
            }
            m_allSessionsClosing = true;
            foreach (TabItem tab in m_tabControl.Items.OfType<TabItem>().ToList())
            {
                if (!CloseTab(tab))
                {
                    m_allSessionsClosing = false;
                    e.Cancel = true;
                    return;
                }
            }
        }
    }
}
