/*
 * Supplies the pieces behind a session switcher that stays up only while Ctrl is held. DpiHelper
 * converts between WPF logical units and device pixels using a screen DPI read once. Utility loads
 * a file's text through a Windows Forms open dialog and splits packed window-message values.
 * QACrash raises deliberate failures only when an internal build enables it. OpenSessions binds
 * its two lists to a menu and the main frame's sessions, and toggle is the single path that shows
 * or hides it and keeps m_open in step. A one-second timer, focus loss and Ctrl key-up all route
 * back to toggle(false), and a session selection acts only after a mouse press has set
 * m_registeredClick.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using melleVan.Core;
using melleVan.Controls;
using melleVan.Native;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using TabItem = melleVan.Controls.TabItem;

namespace melleVan {

    // struct for module creation 
    internal class ModuleCreatedStruct
    {
        /// <summary>
        /// Pairs a module identifier with that module's main window handle; being a class,
        /// instances are shared by reference rather than copied.
        /// </summary>
        public UInt32 _module_NG_ID;
        public IntPtr _moduleMainWnd;

        public ModuleCreatedStruct(UInt32 ID, IntPtr hWnd)
        {
            _module_NG_ID = ID;
            _moduleMainWnd = hWnd;
        }
    }

    /// <summary>
    /// DPIHelper is a utility class to make conversions between logical and physical device coordinates.
    /// </summary>

    static class DpiHelper
    {
        /// <summary>
        /// Both matrices are built once in the static constructor and never change, so a later
        /// change of the system DPI is not picked up.
        /// </summary>
        private static Matrix _transformToDevice;
        private static Matrix _transformToDip;

        /// <summary>
        /// Reads the horizontal and vertical DPI from the device context of the whole screen (a
        /// zero window handle) and divides by 96, the WPF unit density; at 144 DPI the device scale
        /// is 1.5, so 100 logical units become 150 pixels.
        /// </summary>
        static DpiHelper()
        {
            var dc = User32.GetDC(IntPtr.Zero);
            int LogicalPixelsX = Gdi32.GetDeviceCaps(dc, DeviceCap.LOGPIXELSX);
            int LogicalPixelsY = Gdi32.GetDeviceCaps(dc, DeviceCap.LOGPIXELSY);
            User32.ReleaseDC(IntPtr.Zero, dc);

            _transformToDip = Matrix.Identity;
            // The logical transform is the inverse scale, so 150 device pixels at 144 DPI map back
            // to 100 logical units.
            _transformToDip.Scale(96.0 / LogicalPixelsX, 96.0 / LogicalPixelsY);
            _transformToDevice = Matrix.Identity;
            _transformToDevice.Scale(LogicalPixelsX / 96.0, LogicalPixelsY / 96.0);
        }

        /// <summary>
        /// Transform a point from WPF’s logical coordinates into physical device coordinates
        /// </summary>
        /// <param name="logicalPoint">Logical point that would be transformed.</param>
        /// <returns>Transformed point in physical device coordinates.</returns>
        public static Point LogicalPixelsToDevice(Point logicalPoint)
        {
            return _transformToDevice.Transform(logicalPoint);
        }

        /// <summary>
        /// Transform a point from device-dependent pixel into logical WPF coordinates.
        /// </summary>
        /// <param name="devicePoint">Point in physical device coordinates.</param>
        /// <returns>Transformed point in logical coordinates.</returns>
        public static Point DevicePixelsToLogical(Point devicePoint)
        {
            return _transformToDip.Transform(devicePoint);
        }

        /// <summary>
        /// Transforms a Rect defined in device-dependent pixels into a logical Rect.
        /// </summary>
        /// <param name="deviceRectangle">Rectangle in device pixel.</param>
        /// <returns>Logical Rect</returns>
        public static Rect DeviceRectToLogical(Rect deviceRectangle)
        {
            Point topLeft = DevicePixelsToLogical(new Point(deviceRectangle.Left, deviceRectangle.Top));
            Point bottomRight = DevicePixelsToLogical(new Point(deviceRectangle.Right, deviceRectangle.Bottom));

            // Converts both corners separately and rebuilds the Rect from them, so width and
            // height scale with their own axis.
            return new Rect(topLeft, bottomRight);
        }
    }


    internal static class Utility
    {
        /// <summary>
        /// Lets the user pick one existing file with the given extension and returns its leading
        /// text through data; extName labels the dialog title and the filter entry, e.g. "Text
        /// (*.txt)|*.txt".
        /// </summary>
        public static void loadStringFromFile(ref string data,string extention, string extName)
        {
            OpenFileDialog oDlg = new OpenFileDialog();

            // Set filter for file extension and default file extension 
            oDlg.DefaultExt = extention;
            oDlg.Title = string.Format("Open {0}", extName);

            oDlg.Filter = string.Format("{0} (*.{1})|*.{2}", extName, extention, extention);

            oDlg.CheckFileExists = true;
            oDlg.Multiselect = false;


            // Cleared before the dialog so a cancelled dialog leaves data empty.
            data = "";
            if (oDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // Open document 
                    using (FileStream fs = new FileStream(oDlg.FileName, FileMode.Open, FileAccess.Read))
                    using (BinaryReader b = new BinaryReader(fs))
                    {
                        char[] tmp = new char[4096];
                        // Reads at most 4096 characters, decoded with the reader's default UTF-8
                        // encoding.
                        int count = b.Read(tmp, 0, 4096);
                        data = new string(tmp, 0, count);
                    }

                }
                catch (Exception )
                {
                    // Any failure while opening or reading also leaves data empty rather than
                    // raising.
                    data = string.Empty;
                }
            }
        }

        /// <summary>
        /// Splits a packed coordinate: for lParam 0x00C80064, x is 0x0064 = 100 and y is 0x00C8 =
        /// 200.
        /// </summary>
        public static int GET_X_LPARAM(IntPtr lParam)
        {
            return LOWORD(unchecked((int)lParam.ToInt64()));
        }

        public static int GET_Y_LPARAM(IntPtr lParam)
        {
            return HIWORD(unchecked((int)lParam.ToInt64()));
        }
        public static int HIWORD(int i)
        {
            // The cast to short sign-extends, so a half of 0xFFFF gives -1; this keeps negative
            // coordinates on monitors left of or above the primary one.
            return (short)(i >> 16);
        }

        public static int LOWORD(int i)
        {
            return (short)(i & 0xffff);
        }

        public static bool IsFlagSet(int value, int mask)
        {
            // True when any bit of mask is set, not all of them: value 0x5 with mask 0x6 is true.
            return (value & mask) != 0;
        }
    }


    public partial class OpenSessions : Window
    {
        private bool m_open;
        private bool m_registeredClick;

        /// <summary>
        /// Polls once a second while the window is shown, catching a Ctrl release the window never
        /// receives as a key event.
        /// </summary>
        System.Timers.Timer m_visibleTimeout;

        public OpenSessions()
        {
            InitializeComponent();

            m_open = false;
            m_registeredClick = false;

            m_menuItems.ItemsSource = AppMenuItemCollection.createForOpenSessions(this);
            m_openSessions.ItemsSource = App.Instance.MainFrameWnd.OpenSessions;

            m_openSessions.SelectionChanged += new SelectionChangedEventHandler(m_openSessions_SelectionChanged);
            m_openSessions.MouseDown += new MouseButtonEventHandler(m_openSessions_MouseDown);
            setActiveSession();

            // create timeout timer
            m_visibleTimeout = new System.Timers.Timer(1000);
            m_visibleTimeout.Elapsed += delegate (object sender, System.Timers.ElapsedEventArgs e)
            {
                // Elapsed runs on a thread-pool thread, so the keyboard check and toggle are
                // marshalled onto the window's dispatcher.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new BasicDelegate(() =>
                    {
                        if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
                            toggle(false);
                    }));
            };
        }

        // select entry in client container dropdown
        public void setActiveSession()
        {
            // Assigning SelectedItem raises SelectionChanged, but it navigates only if
            // m_registeredClick is set, so this programmatic selection normally just highlights
            // the entry.
            SessionInformation si = App.Instance.MainFrameWnd.getActiveSession();

            if (si != null && this.m_openSessions != null)
            {
                m_openSessions.SelectedItem = si;
            }
        }

        public void toggle(bool toggle)
        {

            // The selection and caption refresh on every call, even when the shown state does not
            // change.
            setActiveSession();

            m_caption.Text = App.Instance.MainFrameWnd.getCaption();

            // Repeated calls with the same state stop here, so the timer, position and module
            // message are applied once per transition.
            if (m_open == toggle)
                return;

            m_open = toggle;

            ShowInTaskbar = true;

            int sessionCount = App.Instance.MainFrameWnd.CountOpenSessions();

            if (toggle && sessionCount > 0)
            {
                // Sessions sit in groups of five, so this is a rounded-up division: 12 sessions
                // give 2 plus 1 for the remainder, 3 groups.
                int oneArcCount = sessionCount / 5;
                if (sessionCount % 5 != 0) oneArcCount++;

                if (oneArcCount > 2)
                {
                    // Beyond two groups each extra group adds 140 to the base width; 12
                    // sessions add 140 once, while up to 10 sessions set the base width of 430.
                    int widen = oneArcCount - 2;
                    double addWidth = widen * 140;
                    this.Width = 430 + addWidth;
                }
                else
                    this.Width = 430;

                m_visibleTimeout.Start();

                // Centres the window on the point App supplies, using the width just computed.
                var center = App.Instance.getCenter();
                this.Left = center.X - (this.Width / 2);
                this.Top = center.Y - (this.Height / 2);

                App.Instance.MainFrameWnd.post_ActiveModuleMsg(false);
                this.Topmost = true;
                this.Show();
            }
            else
            {
                // Also reached when asked to open with no sessions, so the window is hidden
                // instead of shown empty.
                m_visibleTimeout.Stop();
                this.Topmost = false;
                this.Hide();

                App.Instance.MainFrameWnd.post_ActiveModuleMsg(true);
            }
        }

        // on lost focus
        private void Window_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus while either Ctrl key is still held keeps the window open.
            if (!Keyboard.IsKeyDown(Key.RightCtrl) && !Keyboard.IsKeyDown(Key.LeftCtrl))
                toggle(false);
        }

        // on focus lost
        private void Window_Deactivated(object sender, EventArgs e)
        {
            if (!Keyboard.IsKeyDown(Key.RightCtrl) && !Keyboard.IsKeyDown(Key.LeftCtrl))
                toggle(false);
        }

        // on lost keyboard focus
        private void Window_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        // login from menu
        public void OnMenuLogin() 
        {
            App.Instance.OnMenuLogin();
            toggle(false);
        }

        // settings from menu item
        public void OnMenuSettings() 
        {
            toggle(false);
        }


        // on menu selection changed
        private void m_menuItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_menuItems.SelectedItem != null)
            {
                AppMenuItem ami = m_menuItems.SelectedItem as AppMenuItem;

                // Clearing the selection afterwards lets the same entry run again; the resulting
                // SelectionChanged with null is ignored by the check above.
                ami.executeCommand();
                m_menuItems.SelectedItem = null;
            }
        }

        // set clicked flag if a click was recognized
        private void m_openSessions_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks that the next selection change comes from the user, which is what allows it to
            // switch sessions.
            m_registeredClick = true;
        }

        // set clicked flag if a click was recognized
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                m_registeredClick = true;
            }
        }

        // on selection changed
        private void m_openSessions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The flag is consumed here, so each click can cause at most one session switch, after
            // which the window hides.
            if (m_openSessions.SelectedItem != null && m_registeredClick)
            {
                m_registeredClick = false;
                
                var item = m_openSessions.SelectedItem as SessionInformation;
                App.Instance.MainFrameWnd.findSession(item.Server, item.UserName, true);
                toggle(false);
            }

            // A cleared selection also hides the window.
            if (m_openSessions.SelectedItem == null)
            {
                toggle(false);
            }
        }

        // if border is clicked
        private void BorderControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            m_registeredClick = true;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Ctrl+Tab passes a step of 1 to the main frame's tab control and scrolls the
            // resulting tab into view, only when a tab is selected and more than one exists.
            if (e.Key == Key.Tab && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                int selectedIndex = App.Instance.MainFrameWnd.ChromeTabCtrl.SelectedIndex;
                if (selectedIndex > -1 && App.Instance.MainFrameWnd.ChromeTabCtrl.Items.Count > 1)
                {
                    int value = 1;
                    TabItem outItem = null;
                    App.Instance.MainFrameWnd.ChromeTabCtrl.SwitchTab(value, out outItem);
                    App.Instance.MainFrameWnd.ChromeTabCtrl.MakeTabVisible(outItem);
                }
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);

            // Releasing either Ctrl key hides the window at once, without waiting for the timer.
            if (e.Key == Key.RightCtrl || e.Key == Key.LeftCtrl)
            {
                toggle(false);
            }
        }

        private void m_openSessions_Click(object sender, RoutedEventArgs e)
        {
            m_registeredClick = true;
        }
    }


    public class QACrash {
        
	const int QACrashFlag = 0xDEAD;
	const int QACrashFlag_Async = 256;

	// QA crashes are allowed only in internal releases where the "_Debug" / "QACrash" setting is present.
	public static bool QACrash_Allowed() {
            // Crashes need both a nonzero internal-release result and a non-empty
            // "_Debug"/"QACrash" setting.
            if( norraTec.IsInternalRelease() == 0 )
		return false;
		
            return AppSettings.read<string>("_Debug" , "QACrash", "" ).Length != 0;
	}

	public static bool IsCrashEvent(int code) {
            if ( false == QACrash_Allowed() )
		return false;
		
	    // Only an exact match counts; other codes are ignored even when crashes are allowed.
	    return code == QACrashFlag;
	}

	public static void DoIntentionalCrashInCSharp( int crashcode ) {
	    // Bit 256 selects running the crash through the application's dispatcher instead of on the
	    // calling thread.
	    if( ( crashcode & QACrashFlag_Async ) == QACrashFlag_Async ){
		App.Instance.Dispatcher.Invoke(DispatcherPriority.Normal, new VoidDelegate(() => {
		    SelectCrash( crashcode );
		}));
	    } else
		SelectCrash( crashcode );
	}

	const int QACrashCodeMask = 0xFF;

	enum Crashes {
	    QACrash_stdExcpetion = 1,
	    QACrash_nullptr = 2,
	}

	class MyNullPtrClass {
	    public String str;
	    public int i;
	}

	static void SelectCrash( int crashcode )  {
	    // Only the low byte picks the crash, so 0x101 means bit 256 plus code 1, the thrown
	    // exception, and 0x102 the null dereference.
	    switch((Crashes)(crashcode & QACrashCodeMask )){
	      case Crashes.QACrash_stdExcpetion :
		ThrowExecption();
		break;

	      case Crashes.QACrash_nullptr :
		ViolateNullPtr();
		break;

	      // Any other low byte returns without crashing.
	      default :
		break;
	    }
	}

	static void ThrowExecption(){
	    throw new Exception("This is an intentional Crash for QA Purpose");
	}

	static void ViolateNullPtr() {
	    MyNullPtrClass nullptrcls = null;
	    nullptrcls.str = "This is an intentional Crash for QA Purpose";
	    nullptrcls.i = 100;
	}
    }
}
