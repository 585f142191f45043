/*
 * Shows a per-session list of notification messages and optionally logs each one to a file. Each
 * control registers itself under a session id in a static, locked dictionary through SetSessionId
 * and unregisters in Dispose. The static AddMessage resolves a session id, looks up the registered
 * control and adds the message to it on the dispatcher thread. AddMessageLocal builds a
 * MessageControl, adjusts its layout for a missing header or details, appends it to the observable
 * list bound to the items control, and logs it when the setting is on. The dismiss buttons remove
 * messages and call CloseNotificationsHandler once the list becomes empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using melleVan.Controls;

namespace melleVan.Core.Notification {
    /// <summary>
    /// Interaction logic for NotificationControl.xaml
    /// </summary>
    public partial class NotificationControl : System.Windows.Controls.UserControl {
        public delegate void CloseNotifications();
        public CloseNotifications CloseNotificationsHandler = null;
        /// <summary>
        /// Maps a session id to its control; it is shared by all instances and by the static
        /// AddMessage, so every access takes a lock on it.
        /// </summary>
        private static Dictionary<int, NotificationControl> m_AllNotificationControl = new Dictionary<int, NotificationControl>();
        private int SessionId = 0;

        public void SetSessionId(int sessionId) {
            SessionId = sessionId;
            lock (m_AllNotificationControl) {
                // Dictionary.Add throws if another control is already registered under the same
                // id.
                m_AllNotificationControl.Add(SessionId, this);
            }
        }

        public int m_MessageCount { get { return m_AllMessages.Count; } }
        public ObservableCollection<MessageControl> m_AllMessages = new ObservableCollection<MessageControl>();
        public event NotifyCollectionChangedEventHandler MessageCountChanged;
        public NotificationControl() {
            this.InitializeComponent();
            m_AllMessages.CollectionChanged += M_AllMessages_CollectionChanged;
            m_MessagesItemControl.ItemsSource = m_AllMessages;
        }

        /// <summary>
        /// Re-raises every change to the message list with this control as the sender, so listeners
        /// can read m_MessageCount.
        /// </summary>
        protected void M_AllMessages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (MessageCountChanged != null) MessageCountChanged(this, e);
        }

        public void Dispose() {
            lock (m_AllNotificationControl) {
                m_AllNotificationControl.Remove(SessionId);
            }
        }

        /// <summary>
        /// Returns false without showing anything when no control is registered for the resolved
        /// id.
        /// </summary>
        public static bool AddMessage(string title, string header, string info, string details, uint flags = 0, int showDetails = 0, int pSessionId = 0) {
            

            int sessionId = 0;
            // A nonzero pSessionId wins; otherwise the active session's id is used, except for SSH
            // sessions, which fall back to id 0 like the case with no active session.
            if (pSessionId != 0) {
                sessionId = pSessionId;
            }
            else {
                if (App.Instance.MainFrameWnd != null && App.Instance.MainFrameWnd.ActiveSession != null 
                    && App.Instance.MainFrameWnd.ActiveSession.Mode != SessionMode.SSH)
                    sessionId = App.Instance.MainFrameWnd.ActiveSession.SessionId;
            }

            NotificationControl target;
            lock (m_AllNotificationControl) {
                if (!m_AllNotificationControl.TryGetValue(sessionId, out target))
                    return false;
            }

            // Invoke blocks until the message has been added on the UI thread, so callers on other
            // threads see the message in the list once AddMessage returns.
            App.Instance.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new VoidDelegate(delegate {
                    target.AddMessageLocal(title, header, info, details, flags, showDetails);
                }));


            return true;
        }

        private void AddMessageLocal(string title, string header, string info, string details, uint flags, int showDetails = 0) {
            
            MessageControl msg = new MessageControl();
            msg.m_Title.Text = title;
            // The "HH:mm " format gives a 24-hour time followed by a space, and the short date in
            // the current culture is appended to it.
            msg.m_Time.Text = DateTime.Now.ToString("HH:mm ");
            msg.m_Time.Text += DateTime.Now.ToShortDateString();
            msg.m_Header.Text = header;
            // TrimEnd with an empty character array removes trailing white space.
            msg.m_Info.Text = info.TrimEnd(new char[] { });
            msg.m_Details.Text = (details ?? "").TrimEnd(new char[] { });
            msg.btnDismiss.Click += btnDismiss_Click;
            msg.btnCopyClip.Click += btnCopyToClip_Click;
            msg.SetFlags(flags);



            // With no header, the info text moves into the header slot with the info styling, and
            // the info line is collapsed so the text appears only once.
            if (header == null || header.Length == 0) {
                msg.m_Header.FontFamily = msg.m_Info.FontFamily;
                msg.m_Header.FontSize = msg.m_Info.FontSize;
                msg.m_Header.FontWeight = msg.m_Info.FontWeight;
                msg.m_Header.Foreground = msg.m_Info.Foreground;
                msg.m_Header.Text = info;
                msg.m_Header.Visibility = System.Windows.Visibility.Visible;
                msg.m_Info.Visibility = System.Windows.Visibility.Collapsed;
                msg.m_Info.Text = "";
            }

            if (showDetails != 0) {
                msg.m_DetailExpander.IsExpanded = true;
            }

            // Empty details hide the expander and its border, whatever showDetails asked for.
            if (details == null || details.Length == 0) {
                msg.m_DetailExpander.Visibility = System.Windows.Visibility.Collapsed;
                msg.m_DetailBorder.Visibility = System.Windows.Visibility.Collapsed;
            }
            else {
                msg.m_Details.Text = details.TrimEnd(new char[] { });
                msg.m_DetailExpander.IsExpanded = (showDetails == 0) ? false : true;
                // Runs the expander's Expanded handler directly, with null arguments, whether or
                // not the expander is expanded.
                msg.m_DetailExpander_Expanded(null, null);    
            }

            m_AllMessages.Add(msg);
            msg.StartHighlight();
            m_MessagesScrollViewer.ScrollToBottom();


            if (SaveNotificationToFile) {
                LogMessageToFile(msg);
            }
        }


        /// <summary>
        /// Save message that appeared in notification area to MessageNotifications.log
        /// to be able to analyze problems after the fact
        /// 
        /// This feature is off by default as we can assume that
        /// users do not need to use this.
        /// </summary>
        private bool SaveNotificationToFile {
            get {
                // Only a stored value of exactly 1 enables logging; any other value, and the
                // default of 0, leave it off.
                if (AppSettings.read<int>("log", "SaveNotificationToFile", 0) == 1)
                    return true;

                return false;
            }
        }
        private void LogMessageToFile(MessageControl messageControl) {
            SessionInformation sessionInfo = null;
            // Looks up the session that owns this control to add its server, description and type;
            // if none matches, only the id is written.
            foreach (SessionInformation si in App.Instance.MainFrameWnd.OpenSessions) {
                if (si.SessionID == SessionId) {
                    sessionInfo = si;
                    break;
                }
            }

            List<string> lines = new List<string>() {
                    "New notification received:",
                    "Session information: ",
                    "\tID: " + SessionId.ToString()
            };
            if (sessionInfo !=  null) {
                lines.AddRange(new List<string>() {
                    "\tServer: " + sessionInfo.Server,
                    "\tDescription: " + sessionInfo.Desc,
                    "\tType: " + SessionInformation.GetStringForMode(sessionInfo.Type)
                });
            }
            
            lines.AddRange(messageControl.GetMessageControlAsString());



            // The file write is queued at Background priority, so it runs after pending UI work
            // and does not delay AddMessageLocal.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
            new VoidDelegate(delegate {
                MiniAppLog.write(lines, App.AppTempPath + "\\MessageNotifications.log");
            }));
        }



        private void btnDismiss_Click(object sender, RoutedEventArgs e) {
            // Finds the message whose visual tree contains the clicked button; the loop stops
            // right after the removal, because the collection must not change while it is being
            // enumerated.
            foreach (var a in m_AllMessages) {
                if (a.IsAncestorOf(sender as Button)) {
                    m_AllMessages.Remove(a);
                    break;
                }
            }

            // The close handler runs only when this dismissal leaves the list empty.
            if (m_AllMessages.Count == 0) {
                if (CloseNotificationsHandler != null) CloseNotificationsHandler();
            }
        }

        private void btnCopyToClip_Click(object sender, RoutedEventArgs e) {
            // Uses the same ancestor lookup as dismissal to find which message's copy button was
            // clicked.
            foreach (var a in m_AllMessages) {
                if (a.IsAncestorOf(sender as Button)) {
                    a.CopyToClip();
                    break;
                }
            }
        }

        private void btnDismissAll_Click(object sender, RoutedEventArgs e) {
            // Clearing raises CollectionChanged with a reset, and the close handler is called even
            // if the list was already empty.
            m_AllMessages.Clear();
            if (CloseNotificationsHandler != null) CloseNotificationsHandler();
        }
    }
}
