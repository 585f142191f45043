/*
 * Base of every module of a session tab: the native, managed and SSH modules. It holds what the
 * session frame needs of a module (its ribbon tab, its native window or managed control, its ids)
 * and the virtual steps the frame drives: building the ribbon panels, activation, refresh, filter,
 * focus, closing and disposal. Modules handle the message boxes and active queries that native
 * code sends through their callback wrapper here.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using melleVan.Core.ErrorHandling;

namespace melleVan.Core
{
    public abstract class phionaModule : IDisposable
    {
        public static System.Drawing.Size DefaultIconTileSize = RibbonIcons.DefaultIconTileSize;
        public static System.Drawing.Size WiderIconSize = RibbonIcons.WiderIconSize;

        protected bool m_bIsNative;
        protected string m_strModuleName;
        protected ModuleType m_moduleType;
        protected MCModules m_idMCModul;
        protected BoxModules m_idBoxModul;
        protected ISessionCommunication m_sessionCom;
        protected UIElement m_NativeHWNDControl;
        protected phionaWrappedWnd m_ctrlNative;
        protected FrameworkElement m_ctrlModule;
        protected RibbonTab m_rtModuleTab;
        protected ImageList m_ilConnectStateIcons;
        protected string m_switchOnStartTo = "";

        protected phionaModule(ISessionCommunication sessionComm)
        {
            m_sessionCom = sessionComm;
            m_strModuleName = string.Empty;
        }

        public RibbonTab ModuleTab
        {
            get { return m_rtModuleTab; }
            set { m_rtModuleTab = value; }
        }

        /// <summary>
        /// Name of the service on the unit that this module shows.
        /// </summary>
        public string ServerModuleName { get; set; }

        public SessionFrame ParentFrame { get; set; }

        public bool IsNative { get { return m_bIsNative; } }
        public BoxModules BoxModuleID { get { return m_idBoxModul; } }
        public MCModules MCModuleID { get { return m_idMCModul; } }
        public ModuleType ModuleType { get { return m_moduleType; } }
        public phionaWrappedWnd NativeControl { get { return m_ctrlNative; } }

        /// <summary>
        /// The element that hosts the native window.
        /// </summary>
        public UIElement Control { get { return m_NativeHWNDControl; } }

        /// <summary>
        /// The managed control of a module that draws its page itself.
        /// </summary>
        public UIElement ModuleControl { get { return m_ctrlModule; } }

        /// <summary>
        /// The id native code knows the module by: the MC module id for a control centre module,
        /// the box module id otherwise.
        /// </summary>
        public virtual uint EnumCode
        {
            get { return m_moduleType == ModuleType.ModuleTypeMC ? (uint)m_idMCModul : (uint)m_idBoxModul; }
        }

        public virtual bool Created
        {
            get { return m_ctrlModule != null; }
        }

        public virtual string Title
        {
            get { return m_strModuleName; }
        }

        public virtual void Disposing(bool disposing)
        {
            if (disposing && m_ilConnectStateIcons != null)
            {
                m_ilConnectStateIcons.Dispose();
                m_ilConnectStateIcons = null;
            }
        }

        public void Dispose()
        {
            Disposing(true);
            GC.SuppressFinalize(this);
        }

        public virtual bool ribbonPanelsCreated()
        {
            return m_rtModuleTab != null && m_rtModuleTab.Panels.Count > 0;
        }

        /// <summary>
        /// Adds the module's panels to its tab; ModuleTab must be set first.
        /// </summary>
        protected virtual void createAllRibbonPanels()
        {
        }

        public void createRibbonBar()
        {
            if (m_rtModuleTab != null && !ribbonPanelsCreated())
                createAllRibbonPanels();
        }

        public virtual bool canClose()
        {
            return true;
        }

        public virtual void moduleChanged()
        {
        }

        public virtual void Refresh()
        {
        }

        public virtual void ApplyFilter()
        {
        }

        public virtual void SendSpaceKeyEvent()
        {
        }

        /// <summary>
        /// The module has become the visible one of its session.
        /// </summary>
        public virtual void ModuleActivated()
        {
            RefreshStatusBar();
        }

        public virtual void OnConnectComplete()
        {
            RefreshStatusBar();
        }

        public virtual void ShowPage(string page)
        {
        }

        protected virtual void OnDisconnect()
        {
        }

        /// <summary>
        /// The session is closing: the module leaves its frame before it is disposed.
        /// </summary>
        public void OnModuleTermination()
        {
            if (m_NativeHWNDControl != null)
                m_NativeHWNDControl.Visibility = Visibility.Collapsed;
            ParentFrame = null;
        }

        public void RefreshStatusBar()
        {
            if (ParentFrame != null)
                ParentFrame.UpdateStatusBar();
        }

        /// <summary>
        /// Native code asks for the focus on the module's window.
        /// </summary>
        public void UpdateFocus(IntPtr wnd)
        {
            if (m_ctrlNative != null && wnd != IntPtr.Zero)
                m_ctrlNative.Focus();
        }

        public void SetFocusToFirstCtrl()
        {
            if (m_ctrlNative != null)
                m_ctrlNative.Focus();
            SetFocusToNextCtrl(false);
        }

        public void SetFocusToNextCtrl(bool reverse)
        {
            if (m_ctrlNative != null)
                nativeModuleInterface.SetFocusToNextCtlr(m_ctrlNative.HWnd, reverse, m_sessionCom.SessionID);
        }

        public void ModuleMessageBox(string message, string details, string title)
        {
            ErrorMsgStd.Show(title, Title, message, details);
        }

        protected void m_ctrlDLLWrapper_MessageBox(object source, IntPtr title, IntPtr message, IntPtr details)
        {
            ModuleMessageBox(Marshal.PtrToStringAnsi(message), Marshal.PtrToStringAnsi(details), Marshal.PtrToStringAnsi(title));
        }

        /// <summary>
        /// Answers native code whether this module is the one shown in its session, and, when
        /// checkAppAsWell is set, whether its session is the one shown in the active main window.
        /// </summary>
        protected int m_ctrlDLLWrapper_OnModuleActiveQueryEvent(object source, int checkAppAsWell)
        {
            if (ParentFrame == null || ParentFrame.ActiveModule != this)
                return 0;
            if (checkAppAsWell != 0 && !(App.Instance.MainFrameWnd.IsActive && App.Instance.MainFrameWnd.IsSessionActive(ParentFrame)))
                return 0;
            return 1;
        }
    }
}
