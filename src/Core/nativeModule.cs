/*
 * Provides the base for modules whose content is a native window created through
 * nativeModuleInterface. Construction wires the DLL callback wrapper and a host for the wrapped
 * native window. createWindow asks the native side to create the module, and the WindowCreated
 * callback passes the resulting handle to the wrapped control and panels and marks the module
 * Created. Refresh and filter panels are built only for nonzero flags, and their button events
 * arrive through the wrapper. Close checks, activation, refresh and connect requests go to the
 * native window handle.
 */
using System;
using System.Text;
using System.Windows.Forms;
using melleVan.Controls;

namespace melleVan.Core
{
    public delegate void PhionaModuleTabCreate(object source, IntPtr hWndNativeModule);
    public delegate void WriteToTextOut(object source, String str);

    public abstract class nativeModule : nativeModuleBase
    {
        /// <summary>
        /// Zero means no refresh panel is built. Subclass constructors set a nonzero value, and
        /// they run after this constructor resets it to 0.
        /// </summary>
        protected uint m_panelRefreshFlags;

        protected uint m_panelFilterFlags;
        protected string m_panelRefreshLabel;
        protected string m_panelFilterLabel;
        protected RefreshFilterPanel m_panelRefresh;
        protected RefreshFilterPanel m_panelFilter;

        //constructor
        protected nativeModule(ISessionCommunication sessionComm, string moduleName) : base(sessionComm)
        {

            m_bIsNative = true;
            m_creationState = nativeCreationState.Untouched;

            m_strModuleName = moduleName;

            // This must come before createRefreshFilterPanel, which subscribes the panels to
            // events of the wrapper made here.
            createDllCallbackWrapper();


            m_panelRefresh = null;
            m_panelRefreshFlags = 0;
            m_panelRefreshLabel = "Refresh";

            m_panelFilter = null;
            m_panelFilterFlags = 0;
            m_panelFilterLabel = "Filter";

            // The wrapped window is the host's only child, so index 0 retrieves it. It carries the
            // session id and a back-reference to this module.
            norraTecHWNDControl phNativeCtrl = new norraTecHWNDControl();
            phNativeCtrl.m_NativeWnd.Children.Add(new phionaWrappedWnd(sessionComm.SessionID));

            m_NativeHWNDControl = phNativeCtrl;
            m_ctrlNative = phNativeCtrl.m_NativeWnd.Children[0] as phionaWrappedWnd;

            m_ctrlNative.Module = this;
        }

        public nativeModule(ISessionCommunication sessionComm, MCModules idMCModul, string moduleName) : this(sessionComm, moduleName)
        {
            m_moduleType = ModuleType.ModuleTypeMC;
            m_idMCModul = idMCModul;
        }

        public nativeModule(ISessionCommunication sessionComm, BoxModules idBoxModul, string moduleName) : this(sessionComm, moduleName)
        {
            m_moduleType = ModuleType.ModuleTypeBox;
            m_idBoxModul = idBoxModul;
        }


        //CreateWindow for Windows gui
        public void createWindow()
        {
            // The state stays Creating until WindowCreated arrives. A zero return from the native
            // create call puts it back to Untouched, so Created stays false.
            m_creationState = nativeCreationState.Creating;

            createRibbonBar();
            ushort isMC = 0;
            if (m_moduleType == ModuleType.ModuleTypeMC)
                isMC = 1;

            if (nativeModuleInterface.createModuleWithCallbackStruct(m_ctrlDLLWrapper.CallbackWrapper, isMC, EnumCode, m_sessionCom.SessionID) == 0)
                m_creationState = nativeCreationState.Untouched;
        }

        //callback for connect state and creation of the win gui
        public virtual void WindowCreated(IntPtr hWnd)
        {
            m_ctrlNative.HWnd = hWnd;

            // The panels exist only if their flags were nonzero, hence the null checks.
            if(m_panelRefresh != null)
                m_panelRefresh.HWnd = hWnd;

            if(m_panelFilter != null)
                m_panelFilter.HWnd = hWnd;

            m_creationState = nativeCreationState.Created;
        }

        public override bool canClose()
        {
            // Without a native window there is nothing to ask, so closing is allowed.
            if (m_ctrlNative.HWnd == IntPtr.Zero)
                return true;

            StringBuilder closeStatusString = new StringBuilder(256);
            // Tells the native side whether all sessions are being closed (1) or not (0).
            int closeParam = App.Instance.MainFrameWnd.m_allSessionsClosing ? 1 : 0;
            uint res = nativeModuleInterface.canCloseModule(m_ctrlNative.HWnd, closeStatusString, closeStatusString.Capacity, closeParam);

            // A nonzero result means the native module agrees to close. Otherwise any status text
            // is shown and the user decides. With no text, the close is refused without asking.
            if (res != 0)
                return true;

            if (closeStatusString.Length > 0)
            {


                // Selects the tab being closed first, so the user sees which module the question
                // is about.
                if (App.Instance.MainFrameWnd.ClosingTabIndex != -1)
                    App.Instance.MainFrameWnd.ChromeTabCtrl.SelectedIndex = App.Instance.MainFrameWnd.ClosingTabIndex;

                if (App.MessageBox(string.Format("{0}\n\nClose Anyway ?", closeStatusString.ToString()), System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Exclamation) == System.Windows.MessageBoxResult.Yes)
                    return true;
                else
                    return false;
            }




            return false;
        }



        public override void moduleChanged()
        {
            nativeModuleInterface.OnSessionModuleOnTop(m_sessionCom.SessionID, m_ctrlNative.HWnd, 0);
        }



        public override void Disposing(bool disposing)
        {
            // Ribbon panels are released only on explicit disposal. The native control and module
            // control are released in both cases, before the base class cleans up.
            if (disposing)
            {
                if (m_panelRefresh != null)
                {
                    m_panelRefresh.Dispose();
                    m_panelRefresh = null;
                }

                if (m_panelFilter != null)
                {
                    m_panelFilter.Dispose();
                    m_panelFilter = null;
                }
            }

            if (m_ctrlNative != null)
            {
                if (m_ctrlNative != null)
                {
                    m_ctrlNative.Dispose();
                }
                m_ctrlNative = null;
            }

            if (m_ctrlModule != null)
            {
                if (m_ctrlModule is IDisposable)
                    ((IDisposable)m_ctrlModule).Dispose();
                m_ctrlModule = null;
            }


            base.Disposing(disposing);
        }


        //override to make the root tab, create additional ribbon panels and add them to the root tab to this function
        protected override void createAllRibbonPanels()
        {
            // Only the connect-state panel is added here. Subclasses that want refresh and filter
            // panels override this and call createRefreshFilterPanel themselves.
            createAsyncConnectPanel();
            m_rtModuleTab.AlignPanelsRight = 1;
            m_rtModuleTab.Panels.Add(m_panelAsyncConnect);
        }

        protected override void createAsyncConnectPanel()
        {
            base.createAsyncConnectPanel();
            m_btnAsyncConnect.Click+=new EventHandler(m_btnAsyncConnect_Click);
        }

        protected void createRefreshFilterPanel()
        {
            // Each panel is built in the same order: construct it with its flags, label it, let
            // the subclass add custom items, build the controls, then route native ribbon button
            // events to it.
            if (m_panelRefreshFlags != 0)
            {
                m_panelRefresh= new RefreshFilterPanel(m_panelRefreshFlags);
                m_panelRefresh.Text = m_panelRefreshLabel;
                createCustomRefreshControls();
                m_panelRefresh.createControls();
                m_ctrlDLLWrapper.OnRibbonButtonEvent+=new CaldanorDllCallbackWrapper.OnRibbonButtonEventHandler(m_panelRefresh.m_OnRibbonButtonEvent);
            }
            if (m_panelFilterFlags!=0)
            {
                m_panelFilter = new RefreshFilterPanel(m_panelFilterFlags);
                m_panelFilter.Text = m_panelFilterLabel;
                createCustomFilterControls();
                m_panelFilter.createControls();
                m_ctrlDLLWrapper.OnRibbonButtonEvent+=new CaldanorDllCallbackWrapper.OnRibbonButtonEventHandler(m_panelFilter.m_OnRibbonButtonEvent);
            }

        }

        protected virtual void createCustomRefreshControls()
        {
        }
        protected virtual void createCustomFilterControls()
        {
        }

        public override void ApplyFilter()
        {
            base.ApplyFilter();
           
        }

        public override void Refresh()
        {
            base.Refresh();
            // With a refresh panel, the refresh is emulated through it. Without one, the fixed
            // button id 8320 is sent straight to the native window.
            if (m_panelRefresh != null)
            {
                m_panelRefresh.EmulateRefreshNow();
            }
            else
            {
                nativeModuleInterface.ribbonButtonPressed(m_ctrlNative.HWnd, 8320);
 
            }
        }


        private void m_btnAsyncConnect_Click(object sender, EventArgs e)
        {
            PhionaRibbonButton rb = sender as PhionaRibbonButton;

            bool disconnect = false;
            // UpdateConnectState labels the button Disconnect while connected or connecting, so a
            // click then disconnects. A Connect or Reconnect label passes false and asks for a
            // connection.
            if (rb.Text == "Disconnect")
            {
                OnDisconnect();
                disconnect = true;
            }
            nativeModuleInterface.OnConnect(m_ctrlNative.HWnd, disconnect);
        }
    }
}
