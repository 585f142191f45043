using melleVan.Native;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using melleVan.Themes;
using System.Windows.Controls;
using melleVan.Controls;

namespace melleVan.Core.ErrorHandling {
    public partial class ErrorMsgStacked : Window {
        protected List<StackedMessages> m_messages;

        public ErrorMsgStacked() {
            InitializeComponent();
            m_msgList.SelectionChanged += m_msgList_SelectionChanged;
        }

        private void m_msgList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // show Details for the selected message
            if (m_msgList.SelectedValue is StackedMessages && ((StackedMessages)m_msgList.SelectedValue).Details.Length > 0) {
                m_Details.Text = ((StackedMessages)m_msgList.SelectedValue).Details;
                m_DetailExpander_Expanded(null, null);
            }
            else {
                m_DetailBorder.Visibility = Visibility.Collapsed;
                m_DetailExpander.Header = "No details";
            }
        }

        /// <summary>
        /// after the window has been activated, remove the minimize and maximize buttons
		/// we do open the window with ShowActivated = false to not steal the keyboard focus
        /// </summary> 
        protected override void OnActivated(EventArgs e) {
            base.OnActivated(e);
            uint WS_MINIMIZEBOX = 0x00020000;
            uint WS_MAXIMIZEBOX = 0x00010000;
            IntPtr myHwnd = new WindowInteropHelper(this).Handle;
            uint style = (uint)User32.GetWindowLongPtr(myHwnd, GWL.STYLE).ToInt32() & ~(WS_MAXIMIZEBOX | WS_MINIMIZEBOX);
            User32.SetWindowLongPtr(myHwnd, GWL.STYLE, new IntPtr(style));
        }

        /// <summary>
        /// once the window shows its messages, select the first message in the list
        /// </summary>
        protected override void OnContentRendered(EventArgs e) {
            base.OnContentRendered(e);
            m_msgList.SelectedIndex = 0;
            m_msgList_SelectionChanged(null, null);
        }

        /// <summary>
        /// open a dialog window to show the stacked message
        /// </summary>
        public static void Show(List<StackedMessages> msgs, string title) {
            // do not have anything to display
            if (msgs.Count == 0)
                return;

            App.Instance.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                (VoidDelegate)delegate () {
                    ErrorMsgStacked popup = new ErrorMsgStacked();
                    popup.Title = CI.Product + " - " + title;
                    popup.m_Header.Text = title;
                    popup.m_msgList.ItemsSource = msgs;
                    popup.m_msgList.SelectedIndex = 0;
                    popup.Owner = App.Instance.MainFrameWnd;
                    popup.ShowActivated = false;

                    // mainframewindow does not have focus, blink tray icon
                    if (App.Instance.MainFrameWnd.IsActive == false) {
                        IntPtr myHwnd = new WindowInteropHelper(App.Instance.MainFrameWnd).Handle;
                        norraTec.FlashTrayIcon(myHwnd);
                    }
                    popup.ShowDialog();
                }
            );
        }

        //--------------------------------------------------------------------
        // Expander Stuff
        //--------------------------------------------------------------------
        private void m_DetailExpander_Expanded(object sender, RoutedEventArgs e) {
            if (m_DetailExpander.IsExpanded) {
                m_DetailBorder.Visibility = Visibility.Visible;
                m_DetailExpander.Header = "Hide details";
            }
            else {
                m_DetailBorder.Visibility = Visibility.Collapsed;
                m_DetailExpander.Header = "Show details";
            }
        }

        //--------------------------------------------------------------------
        // buttons
        //--------------------------------------------------------------------
        private void m_CloseButton_Click(object sender, RoutedEventArgs e) {
            Close();
        }
    }


    //----------------------------------------------------------------
    // used to display messages from stacked messages
    //----------------------------------------------------------------
    public class StackedMessages {

        //----------------------------------------------------------------
        // ctor
        //----------------------------------------------------------------
        public StackedMessages(string title, string message, string details) {
            m_title = title;
            m_message = message;
            m_details = details;
        }

        //----------------------------------------------------------------
        // data members
        //----------------------------------------------------------------
        private string m_title;
        private string m_message;
        private string m_details;

        //----------------------------------------------------------------
        // getter
        //----------------------------------------------------------------
        public string Title {
            get { if (m_title != null) return m_title; else return ""; }
        }

        public string Message {
            get { if (m_message != null) return m_message; else return ""; }
        }

        public string Details {
            get { if (m_details != null) return m_details; else return ""; }
        }

        public string Text {
            get {
                string res = "";
                if (Title.Length > 0)
                    res += Title + "\n";
                res += Message;
                return res;
            }
        }

        //----------------------------------------------------------------------------------
        // display a message box with this content or a collection of error messages based
        // on the number of messages
        //----------------------------------------------------------------------------------
        public static void Show(List<StackedMessages> msgs, string title) {
            // use the normal error window when we have just the one message
            if (msgs.Count == 1)
                ErrorMsgStd.Show(title, title, msgs[0].Text, msgs[0].Details);
            else
                ErrorMsgStacked.Show(msgs, title);
        }

    }

}
