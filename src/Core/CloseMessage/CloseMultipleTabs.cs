/*
 * Asks the user to confirm before several tabs are closed, unless the "ShowCloseWarning" setting
 * has been turned off. ShowMessage first selects the tab being closed, then builds and shows the
 * modal dialog on the application dispatcher, and returns the button code the dialog recorded. The
 * Ok and Cancel handlers store IDOK or IDCANCEL in ButtonResult, and setting DialogResult ends
 * ShowDialog. A static counter marks a dialog as pending while ShowMessage waits, which IsOpen
 * reports. CanClose decides whether Escape and the system menu Close item may dismiss the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Threading;
using System.Diagnostics;
using System.Windows.Navigation;
using melleVan.Themes;

namespace melleVan.Core.CloseMessage {
    /// <summary>
    /// Interaction logic for CloseMultipleTabs.xaml
    /// </summary>
    public partial class CloseMultipleTabs : Window {
        // windows standard codes
        public const int IDOK = 1;
        public const int IDCANCEL = 2;

        /// <summary>
        /// Counts ShowMessage calls that are currently waiting on the dialog; it is changed only
        /// through Interlocked.
        /// </summary>
        private static int m_instCounter;
        /// <summary>
        /// Stays 0 unless a button handler runs, so closing the window any other way makes
        /// ShowMessage return 0.
        /// </summary>
        public int ButtonResult { get; private set; }
        public bool CanClose { get; set; }
        public uint MessageBoxType { get; private set; }

        public static bool IsOpen() {
            return m_instCounter > 0;
        }

        /// <summary>
        /// Opens a warning to user if "close multiple tabs" option is selected
        /// </summary>
        /// <returns>Option selected: IDCANCEL or IDOK</returns>
        public static int ShowMessage() {
            int res;

            // A ClosingTabIndex of -1 means no specific tab is being closed, so the selection is
            // left alone.
            if (App.Instance.MainFrameWnd.ClosingTabIndex != -1) {
                App.Instance.MainFrameWnd.ChromeTabCtrl.SelectedIndex = App.Instance.MainFrameWnd.ClosingTabIndex;
            }

            // close tabs and do not ask
            if (AppSettings.read<int>("Settings", "ShowCloseWarning", 1) == 0) {
                return IDOK;
            }
            res = 0;

            Interlocked.Increment(ref m_instCounter);
            // Dispatcher.Invoke is synchronous, so res has been assigned by the time the counter
            // is decremented and returned.
            App.Instance.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new melleVan.Controls.VoidDelegate(delegate {
                    
                    CloseMultipleTabs msgBox = new CloseMultipleTabs();
                    msgBox.Title = CI.Product;
                    msgBox.ShowActivated = true;

                    // open message box in mainframe
                    if (App.Instance.GetTopWindow() != null) msgBox.Owner = App.Instance.GetTopWindow();

                    // Without an active owner the dialog could go unnoticed, so the main frame's
                    // tray icon flashes and the dialog gets its own taskbar button.
                    if (msgBox.Owner == null || !msgBox.Owner.IsActive) {
                        IntPtr handle = new WindowInteropHelper(App.Instance.MainFrameWnd).Handle;
                        norraTec.FlashTrayIcon(handle);
                        msgBox.ShowInTaskbar = true;
                    }
                    norraTec.ClosePopupMenu();
                    
                    msgBox.ShowDialog();

                    res = msgBox.ButtonResult;
                }));
            Interlocked.Decrement(ref m_instCounter);

            return res;
        }

        private static void hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e) {
            System.Diagnostics.Process.Start(e.Uri.ToString());
        }

        
        public CloseMultipleTabs() {
            this.InitializeComponent();
            ButtonResult = 0;
            CanClose = true;
        }

        /// <summary>
        /// Strips the minimize and maximize box bits from the native window style on every
        /// activation, leaving only the other style bits.
        /// </summary>
        protected override void OnActivated(EventArgs e) {
            base.OnActivated(e);

            const uint WS_MINIMIZEBOX = 0x00020000;
            const uint WS_MAXIMIZEBOX = 0x00010000;
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            uint style = (uint)melleVan.Native.User32.GetWindowLongPtr(hwnd, melleVan.Native.GWL.STYLE).ToInt32();
            style = style & ~(WS_MAXIMIZEBOX | WS_MINIMIZEBOX);
            melleVan.Native.User32.SetWindowLongPtr(hwnd, melleVan.Native.GWL.STYLE, (IntPtr)style);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e) {
            base.OnPreviewKeyDown(e);

            // Escape is always marked handled; it only records a cancel and closes when CanClose
            // allows it.
            if (e.Key == Key.Escape) {
                e.Handled = true;

                if (CanClose) {
                    btnCancel_Click(null, null);
                    Close();
                }
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e) {
            base.OnGotFocus(e);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e) {
            base.OnGotKeyboardFocus(e);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            ButtonResult = IDCANCEL;
            SetDialogResult(false);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e) {
            ButtonResult = IDOK;
            SetDialogResult(true); // -> close dialog
        }

        /// <summary>
        /// Assigning DialogResult throws when the window was not opened through ShowDialog; the
        /// catch reports this through Assert.Break instead of letting the exception escape.
        /// </summary>
        private void SetDialogResult(bool? result) {
            try {
                DialogResult = result;
            } catch {
                Assert.Break("crash prevented. investigate what the source is!");
            }
        }

        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);

            // The hook is installed only when CanClose is already false at source initialization,
            // so changing CanClose later has no effect on the system menu.
            if (CanClose == false) {
                // do not close window by x button
                HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
                if (source != null) {
                    source.AddHook(new HwndSourceHook(hwndSourceHook));
                }
            }
        }

        /// <summary>
        /// When the window is shown, grays the Close item of its system menu; handled is never set,
        /// so every message still gets default processing.
        /// </summary>
        private IntPtr hwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            const int WM_SHOWWINDOW = 24;

            if (msg == WM_SHOWWINDOW) {
                IntPtr menu = melleVan.Native.User32.GetSystemMenu(hwnd, false);
                if (menu != IntPtr.Zero) {
                    melleVan.Native.User32.EnableMenuItem(menu, melleVan.Native.SC.CLOSE, melleVan.Native.MF.GRAYED);
                }
            }

            return IntPtr.Zero;
        }
        private void btnCheckDontAskAgain_Click(object sender, RoutedEventArgs e) {
            // Checked writes 0, which makes later ShowMessage calls return IDOK without asking;
            // unchecked writes 1 and restores the prompt.
            AppSettings.write<int>("Settings", "ShowCloseWarning",
                btnCheckDontAskAgain.IsChecked == true ? 0 : 1);
        }
    }
}
