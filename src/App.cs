/*
 * The client's start: the WPF application with its entry point (there is no App.xaml). It sets up
 * the settings store and the folders, starts the native library with the callbacks it calls back
 * on, shows the main window before anything else and reports unhandled exceptions. Its static
 * members serve the whole client: message boxes from any thread, the folders and the version.
 */
using System;
using System.Net;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using melleVan.Controls;
using melleVan.Core;
using melleVan.Core.ErrorHandling;

// The default styles of the client's own controls are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace melleVan
{
    public partial class App : Application
    {
        private readonly DateTime m_startTime = DateTime.Now;
        private readonly System.Collections.Generic.Dictionary<int, LoginWindow> m_loginWindows = new System.Collections.Generic.Dictionary<int, LoginWindow>();
        private int m_lastLoginWindow;
        private CustomPictureProperties m_loginBgr;
        private CustomPictureProperties m_mainBgr;

        // The callbacks handed to the native library stay referenced here for the whole run.
        private CreateNativeModuleCallback m_createNativeModuleCallback;
        private SessionNativeStatusCallback m_sessionNativeStatusCallback;
        private ModuleCreatedMessageCallback m_moduleCreatedCallback;
        private ModuleConnectCompleteCallback m_moduleConnectCompleteCallback;
        private ApplicationClosedCallback m_applicationClosedCallback;
        private SetFocusToFirstCtrlCallback m_setFocusToFirstCtrlCallback;
        private DumpHandleCallback m_dumpHandleCallback;
        private SetFocusDefaultCallback m_setFocusDefaultCallback;
        private HtmlEncodingCallback m_encodeHtmlCallback;
        private HtmlEncodingCallback m_decodeHtmlCallback;
        private NotifySessionEventCallback m_notifySessionEventCallback;
        private LoginWindowCallback m_loginWindowCallback;
        private MessageBoxCallback m_messageBoxCallback;
        private CreateWpfControlCallback m_createWpfControlCallback;
        private DestroyWPFControlCallback m_destroyWpfControlCallback;
        private readonly Marshalling.WpfControlFactory m_wpfControlFactory = new Marshalling.WpfControlFactory();

        [STAThread]
        public static void Main()
        {
            App app = new App();
            app.Run();
        }

        public App()
        {
            Instance = this;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            // Texts and sizes the login controls look up by key.
            Resources.Add("loginString", "Log In");
            Resources.Add("displayWidth", 200.0);
            Resources.Add("displayHeight", 32.0);
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        public static App Instance { get; private set; }

        public MainFrame MainFrameWnd { get; private set; }

        /// <summary>
        /// Key tips of the tabs, shown while Alt is held.
        /// </summary>
        public HotKeyWindow HotKeywindow { get; private set; }

        /// <summary>
        /// The per-user data folder; the client keeps its files in ngadmin\ below it.
        /// </summary>
        public static string ApplicationFolder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); }
        }

        public static string AppTempPath
        {
            get { return ApplicationFolder + "\\ngadmin\\temp"; }
        }

        public string MapPath
        {
            get { return Path.Combine(AppTempPath, "SvgMaps.xaml"); }
        }

        public static string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public static string RuntimeVersion
        {
            get { return Environment.Version.ToString(); }
        }

        public TimeSpan RunningTime
        {
            get { return DateTime.Now - m_startTime; }
        }

        /// <summary>
        /// Background of the login window, where a custom picture is installed.
        /// </summary>
        public CustomPictureProperties LoginBgr
        {
            get { return m_loginBgr; }
        }

        /// <summary>
        /// Set where only DES encryption is at hand; the login then shows the matching picture.
        /// </summary>
        public bool IsDESOnly { get; set; }

        public bool IsLowQualityResolution
        {
            get { return System.Windows.Forms.Screen.PrimaryScreen.BitsPerPixel <= 8; }
        }

        /// <summary>
        /// Netmasks are written as prefix lengths unless the user chose the other notation.
        /// </summary>
        public bool IsCIDR
        {
            get { return AppSettings.read<string>("", "Netmask_Notation", "CIDR") == "CIDR"; }
        }

        public static bool IsWebView2Available()
        {
            try
            {
                return !string.IsNullOrEmpty(Microsoft.Web.WebView2.Core.CoreWebView2Environment.GetAvailableBrowserVersionString());
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Opens an empty login in a new tab.
        /// </summary>
        public void OnMenuLogin()
        {
            MainFrameWnd.OpenLoginTab(new LoginTab());
        }

        /// <summary>
        /// Opens a login to server in a new tab.
        /// </summary>
        public void ShowLogin(SessionMode mode, string server)
        {
            MainFrameWnd.OpenLoginTab(new LoginTab(mode, server));
        }

        /// <summary>
        /// Shows a login window and returns the number to find it by.
        /// </summary>
        public int createLoginDialog()
        {
            LoginWindow login = new LoginWindow();
            login.Owner = MainFrameWnd;
            int id = ++m_lastLoginWindow;
            m_loginWindows[id] = login;
            login.Closed += delegate { m_loginWindows.Remove(id); };
            login.Show();
            return id;
        }

        public LoginWindow GetLoginWindow(int id)
        {
            LoginWindow login;
            return m_loginWindows.TryGetValue(id, out login) ? login : null;
        }

        /// <summary>
        /// The window on top of the client, to own dialogs: the active one, else the main window.
        /// </summary>
        public Window GetTopWindow()
        {
            Window active = Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            if (active != null)
                return active;
            if (MainFrameWnd != null && MainFrameWnd.IsLoaded)
                return MainFrameWnd;
            return null;
        }

        /// <summary>
        /// Centre of the main window on the screen, to place pop-ups.
        /// </summary>
        public Point getCenter()
        {
            Window wnd = MainFrameWnd;
            if (wnd == null || wnd.WindowState == WindowState.Minimized)
                return new Point(SystemParameters.WorkArea.Width / 2, SystemParameters.WorkArea.Height / 2);
            if (wnd.WindowState == WindowState.Maximized)
                return new Point(SystemParameters.WorkArea.Left + SystemParameters.WorkArea.Width / 2, SystemParameters.WorkArea.Top + SystemParameters.WorkArea.Height / 2);
            return new Point(wnd.Left + wnd.ActualWidth / 2, wnd.Top + wnd.ActualHeight / 2);
        }

        public static MessageBoxResult MessageBox(string text)
        {
            return MessageBox(text, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult MessageBox(string text, MessageBoxImage image)
        {
            return MessageBox(text, MessageBoxButton.OK, image);
        }

        public static MessageBoxResult MessageBox(string text, MessageBoxButton button)
        {
            return MessageBox(text, button, MessageBoxImage.None);
        }

        /// <summary>
        /// Shows the box on the UI thread, whichever thread asks, owned by the top window.
        /// </summary>
        public static MessageBoxResult MessageBox(string text, MessageBoxButton button, MessageBoxImage image)
        {
            if (!Instance.Dispatcher.CheckAccess())
                return (MessageBoxResult)Instance.Dispatcher.Invoke(new Func<MessageBoxResult>(() => MessageBox(text, button, image)));
            Window owner = Instance.GetTopWindow();
            if (owner != null)
                return System.Windows.MessageBox.Show(owner, text, Themes.CI.Product, button, image);
            return System.Windows.MessageBox.Show(text, Themes.CI.Product, button, image);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            AppSettings.Initialize();
            Directory.CreateDirectory(AppTempPath);
            CustomPictureProperties.GetCustomBackgroundImages(ref m_loginBgr, ref m_mainBgr);

            MainFrameWnd = new MainFrame();
            MainWindow = MainFrameWnd;
            HotKeywindow = new HotKeyWindow();
            if (m_mainBgr != null)
                m_mainBgr.SetBgr(MainFrameWnd);

            m_createNativeModuleCallback = OnCreateNativeModule;
            m_sessionNativeStatusCallback = OnSessionNativeStatus;
            m_moduleCreatedCallback = OnModuleCreated;
            m_moduleConnectCompleteCallback = OnModuleConnectComplete;
            m_applicationClosedCallback = OnApplicationClosed;
            m_setFocusToFirstCtrlCallback = OnSetFocusToFirstCtrl;
            m_dumpHandleCallback = OnDumpHandle;
            m_setFocusDefaultCallback = OnSetFocusDefault;
            m_encodeHtmlCallback = OnEncodeHtml;
            m_decodeHtmlCallback = OnDecodeHtml;
            m_notifySessionEventCallback = OnNotifySessionEvent;
            m_messageBoxCallback = OnMessageBox;
            m_createWpfControlCallback = m_wpfControlFactory.CreateControl;
            m_destroyWpfControlCallback = m_wpfControlFactory.DestroyControl;
            if (norraTec.initializeNative(true, m_createNativeModuleCallback, m_sessionNativeStatusCallback, m_moduleCreatedCallback,
                    m_moduleConnectCompleteCallback, m_applicationClosedCallback, m_setFocusToFirstCtrlCallback, m_dumpHandleCallback,
                    m_setFocusDefaultCallback, m_encodeHtmlCallback, m_decodeHtmlCallback, m_notifySessionEventCallback,
                    m_loginWindowCallback, m_messageBoxCallback, m_createWpfControlCallback, m_destroyWpfControlCallback) == 0)
            {
                ErrorMsgStd.Show("Start", "The native library could not be started.", "");
                Shutdown(1);
                return;
            }
            norraTec.Initialized = true;

            MainFrameWnd.Show();
            norraTec.attachMainWindow(new WindowInteropHelper(MainFrameWnd).Handle);
            OnMenuLogin();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (norraTec.Initialized)
            {
                norraTec.detachMainWindow();
                norraTec.enshureDLLExit();
            }
            base.OnExit(e);
        }

        /// <summary>
        /// Runs a callback of the native library on the UI thread.
        /// </summary>
        private void OnUIThread(Action action)
        {
            if (Dispatcher.CheckAccess())
                action();
            else
                Dispatcher.Invoke(action);
        }

        private SessionFrame FindFrame(int sessionId)
        {
            return MainFrameWnd.FindSessionFrame(sessionId);
        }

        /// <summary>
        /// Native code asks for a module of a unit: the open session of that user on that unit
        /// shows it, otherwise a new login opens a session tab for it. Answers the module's
        /// window, or zero.
        /// </summary>
        private IntPtr OnCreateNativeModule(SessionNativeCallbackData data)
        {
            IntPtr result = IntPtr.Zero;
            OnUIThread(() =>
            {
                SessionFrame frame = MainFrameWnd.findSession(data.Server, data.User, true);
                if (frame == null)
                {
                    SessionMode mode = data.isCC != 0 ? SessionMode.CC : SessionMode.Box;
                    LoginTab login = new LoginTab(mode, data.Server, data.User);
                    ConnectParams param = new ConnectParams(data.Server, data.User, data.Password, mode, login);
                    param.SessionFWDID = data.SessionFWDID ?? "";
                    param.AsgForward = data.isASGForward;
                    ISessionCommunication com = login.connectProc(param);
                    login.Dispose();
                    if (com == null) return;
                    MainFrameWnd.addSession(mode, com, data.desiredModul);
                    frame = MainFrameWnd.ActiveSession;
                }
                result = frame.setActiveModule(data.desiredModul);
            });
            return result;
        }

        /// <summary>
        /// Posted, so that a window reported while switchModule creates it is shown once that
        /// module is the active one.
        /// </summary>
        private void OnModuleCreated(int sessionId, uint moduleId, IntPtr moduleMainWnd)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SessionFrame frame = FindFrame(sessionId);
                if (frame != null) frame.ModuleCreatedMessage(moduleId, moduleMainWnd);
            }));
        }

        private void OnModuleConnectComplete(int sessionId, uint moduleId)
        {
            OnUIThread(() =>
            {
                SessionFrame frame = FindFrame(sessionId);
                if (frame != null) frame.ModuleConnectionCompleteMessage(moduleId);
            });
        }

        private void OnSessionNativeStatus(int sessionId, uint moduleId, string text)
        {
            OnUIThread(() =>
            {
                SessionFrame frame = FindFrame(sessionId);
                if (frame != null) frame.m_stGeneral.Content = text;
            });
        }

        /// <summary>
        /// Native code reports a session's connection: 0 lost, 1 back, 2 the unit's address
        /// changed, 3 its services changed.
        /// </summary>
        private void OnNotifySessionEvent(int sessionId, int eventType)
        {
            OnUIThread(() =>
            {
                SessionFrame frame = FindFrame(sessionId);
                if (frame == null) return;
                switch (eventType)
                {
                    case 0: frame.ShowConnected(false); break;
                    case 1: frame.ShowConnected(true); break;
                    case 2: frame.UpdateSessionIP(); break;
                    case 3: frame.rebuildModuleTabs(); break;
                }
            });
        }

        private void OnSetFocusToFirstCtrl()
        {
            OnUIThread(() =>
            {
                if (MainFrameWnd.ActiveSession != null) MainFrameWnd.ActiveSession.TabFirstFocus();
            });
        }

        private void OnSetFocusDefault(IntPtr wnd)
        {
            OnUIThread(() =>
            {
                if (MainFrameWnd.ActiveSession != null) MainFrameWnd.ActiveSession.UpdateFocus(wnd);
            });
        }

        private void OnApplicationClosed()
        {
            OnUIThread(() => MainFrameWnd.Close());
        }

        private int OnMessageBox(string title, string message, string details, uint flags, int showDetails)
        {
            return ErrorMsgStd.Show(title ?? "", title ?? "", message ?? "", details ?? "", flags, showDetails);
        }

        private void OnEncodeHtml(System.Text.StringBuilder html)
        {
            string encoded = WebUtility.HtmlEncode(html.ToString());
            html.Clear().Append(encoded);
        }

        private void OnDecodeHtml(System.Text.StringBuilder html)
        {
            string decoded = WebUtility.HtmlDecode(html.ToString());
            html.Clear().Append(decoded);
        }

        private void OnDumpHandle(string errorMsg, string dumpfile)
        {
            ShowReport(report => report.SetCPlusPlusException(errorMsg, dumpfile));
        }

        private void ReportException(Exception ex)
        {
            ShowReport(report => report.SetCSharpException(ex));
        }

        /// <summary>
        /// setFailure passes the failure in before Create. Create builds only the first report; a
        /// later failure adds no empty window.
        /// </summary>
        private void ShowReport(Action<ReportError> setFailure)
        {
            OnUIThread(() =>
            {
                ReportError report = new ReportError();
                setFailure(report);
                report.Create();
                if (report.Content != null)
                    report.ShowDialog();
            });
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;
            ReportException(e.Exception);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception)
                ReportException((Exception)e.ExceptionObject);
        }
    }
}
