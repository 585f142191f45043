/*
 * Hosts one connected session inside a tab. It wraps an ISessionCommunication, derives the session
 * mode from the concrete connection type, and builds a Windows Forms ribbon inside m_wfHost with
 * one tab per server service; each tab's Tag holds the phionaModule that drives it. Selecting a
 * tab goes through tab_TabSelected to switchModule, which places the module's control in
 * m_moduleHost; a native module is shown only after ModuleCreatedMessage reports its window.
 * Status bar parts (certificate, cipher, unit clock, notification counter and popup) are refreshed
 * by timers whose callbacks marshal onto the UI dispatcher. Dispose tears down timers, modules,
 * hosts and the connection, then tells the native layer to drop the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using RibbonActivationHandler = System.Windows.Forms.RibbonActivationHandler;

using melleVan.Controls;
using melleVan.Core.Notification;

namespace melleVan.Core
{
    /// <summary>
    /// Interaktionslogik für SessionFrame.xaml
    /// </summary>
    public partial class SessionFrame : UserControl, IChromeTabContent, IDisposable
    {
        /// <summary>
        /// True for the three configuration-client modes only; Box and SSH are excluded.
        /// </summary>
        public static bool IsCC(SessionMode mode) { return (mode == SessionMode.CC || mode == SessionMode.ParentCC || mode == SessionMode.ChildCC); }
        /// <summary>
        /// Like IsCC but also counts Box sessions; the constructor uses it to decide whether the
        /// notification area is given the session ID.
        /// </summary>
        public static bool IsCGFSession(SessionMode mode) { return (mode == SessionMode.Box || mode == SessionMode.CC || mode == SessionMode.ParentCC || mode == SessionMode.ChildCC); }

        private const long GCTuningSize = 16L;

        private Version m_boxRelease = new Version(0,0,0,0);

        /// <summary>
        /// Fixed in the constructor from the concrete type of the connection object and read by
        /// buildModuleTabs, so it has to be set before InitializeRibbon runs.
        /// </summary>
        private SessionMode m_mode;
        /// <summary>
        /// The connection this frame owns; Dispose disposes it and sets it to null, after which
        /// SessionId returns 0.
        /// </summary>
        private ISessionCommunication m_sessionComm;

        /// <summary>
        /// The mode is decided first because InitializeRibbon, which builds the tabs, branches on
        /// it: SSH connections get one SSH tab, Box connections get service tabs plus Dashboard and
        /// SSH, and configuration clients get fixed Control, Configuration and Admins tabs.
        /// m_TabCreation starts true so that selection events raised while tabs are added are
        /// ignored until ActivateDesiredModel clears it.
        /// </summary>
        public SessionFrame(ISessionCommunication sessionCom, melleVan.Controls.TabItem tabItem)
        {
            m_activeModule = null;
            m_TabCreation = true;
            m_tabItem = tabItem;

            m_sessionComm = sessionCom;

            // Paired with unitLoginTime in UpdateStatusBarTime: the shown unit clock is the unit's
            // login time plus the local time elapsed since this moment.
            sessionCreatedTime = DateTime.Now;

            SetReleaseInfo(sessionCom.FirmwareVersion);

            if (sessionCom is SessionCommunication)
            {
                m_mode = SessionMode.Box;

                unitLoginTime = (sessionCom as SessionCommunication).UnitLoginTimeDT;
            }
            else if (sessionCom is ConfigClient)
            {
                // The client type picks one of the three CC modes; any type other than Parent or
                // Child maps to plain CC.
                switch ((sessionCom as ConfigClient).m_ccType)
                {
                    case ConfigClient.CCType.Parent:
                        m_mode = SessionMode.ParentCC;
                        break;
                    case ConfigClient.CCType.Child:
                        m_mode = SessionMode.ChildCC;
                        break;
                    default:
                        m_mode = SessionMode.CC;
                        break;
                }

                unitLoginTime = (sessionCom as ConfigClient).UnitLoginTimeDT;

                // The session info is looked up by session ID in the main window and can be absent
                // at this point, in which case the tab image is not set here.
                if (GetSessionInfo != null)
                {
                    GetSessionInfo.Type = m_mode;
                    UpdateTabImage();
                }
            }
            else if (sessionCom is SSHCommunication)
                m_mode = SessionMode.SSH;
            else
                Debug.Assert(false);


            // Has to run before InitializeRibbon, which uses the XAML-created m_wfHost and
            // m_stMessageNotification.
            InitializeComponent();

            InitializeRibbon();

            // Only Box and CC sessions bind the notification area to a session ID; SSH sessions
            // skip it.
            if (IsCGFSession(Mode))
                m_NotificationArea.SetSessionId(SessionId);

            // fill license info once
            if (sessionCom is SessionCommunication)
                RefreshLicInfo();

            // LayoutUpdated fires on every layout pass; the handler uses m_lastModule so the
            // status bar is refreshed only once per module change.
            m_moduleHost.LayoutUpdated += new EventHandler(m_moduleHost_LayoutUpdated);
            if (m_sessionComm is SessionCommunication)
            {
                // Clicking the license warning opens the control module's license page; only Box
                // sessions wire it, matching RefreshLicInfo, which only fills license state for
                // them.
                m_genWarning.m_Warning.Click += new RoutedEventHandler(m_Warning_Click);
            }

            // every 5 sec the box clock needs to update
            if (m_sessionComm is SessionCommunication || m_sessionComm is ConfigClient)
            {
                // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the
                // handler marshals to the UI dispatcher. SSH sessions get no clock timer, so the
                // field stays null for them.
                m_statusBarBoxClockTimer = new System.Timers.Timer();
                m_statusBarBoxClockTimer.Interval = 5 * 1000;
                m_statusBarBoxClockTimer.Elapsed += new System.Timers.ElapsedEventHandler(m_statusBarBoxClockTimer_Elapsed);
                m_statusBarBoxClockTimer.Start();

                // The highlight storyboard and popup timer are built only once the status bar is
                // loaded, since the storyboard targets a named element in the visual tree.
                m_statusBar.Loaded += new RoutedEventHandler(m_statusBar_Loaded);
            }
        }

        /// <summary>
        /// called deferred after the session is created
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // load app icons
            if (m_sessionComm.SessionID > 0)
            {
                // Icon loading runs on a long-running task so the native call does not block the
                // UI thread; sessions with an ID of 0 or below skip it.
                Task loadTask = new Task(() =>
                {
                    norraTec.GDI_LoadGlobalAppIcons(m_sessionComm.SessionID);
                }, TaskCreationOptions.LongRunning);
                loadTask.Start();
            }
        }

        /// <summary>
        /// Parsed with System.Version, which needs two to four dot-separated numeric parts; null or
        /// empty input keeps the previous value.
        /// </summary>
        public void SetReleaseInfo(string releaseInfo)
        {
            if (releaseInfo != null && releaseInfo != string.Empty)
                m_boxRelease = new Version(releaseInfo);
        }

        /// <summary>
        /// Nothing happens unless a module is active and the host has a child. The status bar is
        /// refreshed only when the active module differs from the one recorded on the previous
        /// qualifying pass, and m_lastModule is updated on every qualifying pass.
        /// </summary>
        void m_moduleHost_LayoutUpdated(object sender, EventArgs e)
        {
            // if there is now a custom control within this module tab also update the status bar accordingly; needed for proxy/atc config etc. - 5/2016 changes
            if (!(m_activeModule != null && m_moduleHost != null) || m_moduleHost.Child == null) return;

            if (m_activeModule != m_lastModule)
            {
                m_activeModule.RefreshStatusBar();
            }

            m_lastModule = m_activeModule;
        }

        // Dispose-Pattern
        public void Dispose()
        {
            // Timers are disposed first so their Elapsed callbacks stop dispatching into controls
            // that are about to be torn down; the popup timer is null if the status bar never
            // loaded.
            if (m_statusBarBoxClockTimer != null) m_statusBarBoxClockTimer.Dispose();
            if (m_statusBarNotificationPopupTimer != null) m_statusBarNotificationPopupTimer.Dispose();
            m_NotificationArea.Dispose();
            // The ID is captured now because m_sessionComm is disposed and set to null below, yet
            // the native session kill at the end still needs it.
            int sessionId = m_sessionComm.SessionID;

            // Each module gets OnModuleTermination before Dispose, and its selection handler is
            // detached and Tag cleared so the tab no longer references it; tabs whose Tag is not a
            // phionaModule are left alone.
            foreach (System.Windows.Forms.RibbonTab saTab in m_ribbonBar.Tabs)
            {
                if (saTab.Tag != null && saTab.Tag is phionaModule)
                {
                    saTab.TabSelected -= new System.Windows.Forms.RibbonActivationHandler  (tab_TabSelected); 
                    ((phionaModule)saTab.Tag).OnModuleTermination();
                    // disposing module
                    ((phionaModule)saTab.Tag).Dispose();
                    saTab.Tag = null;
                }
            }

            m_activeModule = null;


            
            // These names were registered in InitializeRibbon's NameScope for the storyboard
            // target lookup and are removed before the host is released.
            this.UnregisterName(this.m_wfHost.Name);
            m_wfHost.Child = null;
            m_wfHost.Dispose();
            m_wfHost = null;


            m_moduleHost.Child = null;
            m_moduleHost = null;

            m_storyNotificationHighlight = null;

            this.UnregisterName(this.m_stMessageNotification.Name);


            // disposing the network connection
            m_sessionComm.Dispose();
            m_sessionComm = null;

            // The ribbon is disposed only after every module it carried has been terminated and
            // disposed above.
            m_ribbonBar.Dispose();
            m_ribbonBar = null;

            // tell native DLL to remove session from list
            if (sessionId > 0)
                nativeSessionCommunication.SessionKill(sessionId);
        }

        /// <summary>
        /// Tab order in its Tabs collection is the order built by buildModuleTabs or
        /// rebuildModuleTabs, and each tab's Tag is the module behind it.
        /// </summary>
        public System.Windows.Forms.Ribbon m_ribbonBar;
        private void InitializeRibbon()
        {
            // ActualWidth is 0 before the first layout pass, so the initial width set below is 0
            // when called from the constructor.
            m_ribbonBar = new System.Windows.Forms.Ribbon(this);
            // set ph_win font
            m_ribbonBar.Font = new System.Drawing.Font (m_ribbonBar.Font.FontFamily.Name, 8.5f);
            // The ribbon shows its no-auto-update state when the connection reports auto update
            // disabled.
            m_ribbonBar.ShowNoAutoUpdate = m_sessionComm.AutoUpdateDisabled;
            m_ribbonBar.Width = (int)ActualWidth;
            m_wfHost.Child = m_ribbonBar;

            // A fresh NameScope lets Storyboard.SetTargetName in m_statusBar_Loaded resolve
            // m_stMessageNotification by name.
            NameScope.SetNameScope(this, new NameScope());
            this.RegisterName(m_wfHost.Name, m_wfHost);
            this.RegisterName(m_stMessageNotification.Name, m_stMessageNotification);

            // buildModuleTabs needs m_ribbonBar to exist and m_mode to be set.
            buildModuleTabs();
        }


        /// <summary>
        /// Maps a module enum to its tab position; because GetModuleIdx returns 0 for an unknown
        /// enum, a missing module falls back to the first tab, which is the Dashboard in Box
        /// sessions. Example: with tabs Dashboard, Configuration, Control, the Config enum gives
        /// index 1. Clearing m_TabCreation here is what lets later tab clicks reach switchModule.
        /// </summary>
        public void ActivateDesiredModel (uint desiredModuleIdx)
        {
            int idx = -1;
            int desired = GetModuleIdx(desiredModuleIdx);
            if (desired < m_ribbonBar.Tabs.Count) idx = desired;
            else idx = 0;
            m_TabCreation = false;
            m_ribbonBar.ActiveTab = m_ribbonBar.Tabs[idx];
            m_ribbonBar.Tabs[idx].SetActive(true);
        }

        /// <summary>
        /// Copies the computed Highlighted state onto the tab item, doing nothing if the
        /// connection, tab item, session info or dispatcher is missing.
        /// </summary>
        public void UpdateTabHighlight()
        {
            if (m_sessionComm == null)
                return;

            if (m_tabItem == null)
                return;

            SessionInformation sessionInfo = GetSessionInfo;
            if (sessionInfo == null)
                return;

            if (m_tabItem.Dispatcher == null)
                return;

            m_tabItem.Highlighted = Highlighted;
        }

        /// <summary>
        /// Re-reads the server's service list and rebuilds the Box ribbon in place: tabs of
        /// services still offered are reused, tabs of dropped services are disposed, and new
        /// services get new tabs. Only Box sessions are handled; other modes stop at the debugger
        /// break and return. The wait cursor and m_cancelUpdatePreview are set for the duration and
        /// reset on each return path.
        /// </summary>
        public void rebuildModuleTabs()
        {
            bool bBuildOSSEC = false;

            if (Mode != SessionMode.Box)
            {
                Debugger.Break(); // unimplemented
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;

            // Raised while tabs are torn down and rebuilt and cleared before each return.
            m_cancelUpdatePreview = true;

            bool hasFw = false;
            bool hasControl = false;
            phionaModule activeMod = m_activeModule;
            // Returning here first resets the wait cursor and m_cancelUpdatePreview, because
            // both were changed above.
            if (activeMod == null)
            {
                m_cancelUpdatePreview = false;
                Mouse.OverrideCursor = null;
                return;
            }

            // Remembers whether the firewall or control module was active, because those two
            // modules are disposed and rebuilt below and the new instance has to take the active
            // place.
            if (activeMod.BoxModuleID == BoxModules.Firewall7)
                hasFw = true;

            if (activeMod.BoxModuleID == BoxModules.Control)
                hasControl = true;

            SortedDictionary<string, System.Windows.Forms.RibbonTab> orgModuleTabs = new SortedDictionary<string, System.Windows.Forms.RibbonTab>();

            // Always true here, so the Dashboard tab is always added and AllowBoxInfo is set to
            // true.
            bool boxUpdateCB = true;

            string user = m_sessionComm.LoginName;
            string host;
            string host_ip = m_sessionComm.ServerIP;
            // The old service string is kept to compare with the refreshed one; if the server
            // reports the identical string, nothing is rebuilt.
            string oldServices = m_sessionComm.AvailableServices;
            host = m_sessionComm.Password;
            (m_sessionComm as SessionCommunication).RefreshAvailableServices();

            // unchanged
            if (oldServices == m_sessionComm.AvailableServices)
            {
                m_cancelUpdatePreview = false;
                Mouse.OverrideCursor = null;
                return;
            }
            // diffs
            else
            {
                oldServices = m_sessionComm.AvailableServices;

                // The list is pipe-separated. Example: "config|control|" splits into "config",
                // "control" and "", and the empty entry is skipped in the build loop below.
                string[] newServices = oldServices.Split('|');
                bBuildOSSEC = true;

                // remove old services
                string strFirewallModule = string.Empty;   // launcher executable name
                string strControlModule = string.Empty;    // launcher executable name
                // Update Cache
                foreach (System.Windows.Forms.RibbonTab oldTab in m_ribbonBar.Tabs)
                {
                    // Every tab is indexed by its module's server name; the cast and Add expect
                    // each tab to carry a phionaModule with a distinct ServerModuleName, since
                    // SortedDictionary.Add throws on a duplicate key.
                    phionaModule mod = (phionaModule)oldTab.Tag;
                    if (bBuildOSSEC && mod.BoxModuleID == BoxModules.Firewall7)
                        strFirewallModule = mod.ServerModuleName;
                    if (bBuildOSSEC && mod.BoxModuleID == BoxModules.Control)
                        strControlModule = mod.ServerModuleName;

                    orgModuleTabs.Add(mod.ServerModuleName, oldTab);
                }

                // The ribbon is emptied and refilled from orgModuleTabs and newly built tabs, so
                // the final order comes from the fixed sequence of flag checks below, not from the
                // old order.
                m_ribbonBar.Tabs.Clear();

                foreach (string serviceKey in orgModuleTabs.Keys)
                {
                    // Dashboard and SSH tabs are kept even when the service list omits them, and
                    // they stay in orgModuleTabs for reuse.
                    if (serviceKey == "ssh" || serviceKey == "status")
                        // always shown
                        continue;
                    else if (!newServices.Contains(serviceKey))
                    {
                        // A dropped service's module and tab are disposed but the key stays in
                        // orgModuleTabs; since the service is absent from newServices, the build
                        // loop never looks it up.
                        System.Windows.Forms.RibbonTab remove = orgModuleTabs[serviceKey];
                        phionaModule remMod = (phionaModule)remove.Tag;
                        remMod.Dispose();
                        remMod = null;
                        remove.Tag = null;
                        remove.Dispose();
                        remove = null;
                    }
                }

                // The firewall and control modules are disposed and dropped from the lookup
                // whenever present, so the build loop creates fresh modules for them even when the
                // service is still offered.
                if (bBuildOSSEC)
                {
                    // remove manually since they may have same id's which would not be removed by hash removal above
                    System.Windows.Forms.RibbonTab remove = null;
                    phionaModule remMod = null;
                    if (orgModuleTabs.ContainsKey(strFirewallModule))
                    {
                        remove = orgModuleTabs[strFirewallModule];
                        remMod = (phionaModule)remove.Tag;
                        if (remMod != null)
                        {
                            remMod.Dispose();
                            remMod = null;
                            remove.Tag = null;
                            remove.Dispose();
                            remove = null;
                        }
                    }
                    if (orgModuleTabs.ContainsKey(strControlModule))
                    {
                        remove = orgModuleTabs[strControlModule];
                        remMod = (phionaModule)remove.Tag;
                        if (remMod != null)
                        {
                            remMod.Dispose();
                            remMod = null;
                            remove.Tag = null;
                            remove.Dispose();
                            remove = null;
                        }
                    }
                    // Removing a key that is not present, such as the empty string when no
                    // firewall tab existed, leaves the dictionary unchanged.
                    orgModuleTabs.Remove(strFirewallModule);
                    orgModuleTabs.Remove(strControlModule);
                }

                // Keyed by the fixed slot from getRibbonBoxTabIdx; services sharing a slot
                // overwrite each other, so the later one in the service list wins.
                SortedDictionary<int, System.Windows.Forms.RibbonTab> allTabs = new SortedDictionary<int, System.Windows.Forms.RibbonTab>();

                System.Windows.Forms.RibbonTab tmpTab = null;

                // Collects which modules are present; the flag checks below decide which slots are
                // put on the ribbon.
                BoxModules modules = BoxModules.None;
                int idx = -1;
                // new services to ribbon
                for (int serCnt = 0; serCnt < newServices.Length; ++serCnt)
                {
                    string service = newServices[serCnt];
                    if (service == string.Empty)
                        continue;

                    // If the server now lists "boxfw" while a "firewall" tab is still cached, that
                    // tab is reused in the firewall slot instead of building a new module.
                    if (bBuildOSSEC && service == "boxfw" && orgModuleTabs.ContainsKey("firewall"))
                    {
                        tmpTab = orgModuleTabs["firewall"];
                        idx = getRibbonBoxTabIdx(service);
                        enumerateBoxModule(service, ref modules);
                    }
                    else
                    {
                        // A service not in the lookup is either newly offered or was just removed
                        // above, so buildBoxModule creates its module and tab and sets its flag.
                        if (!orgModuleTabs.ContainsKey(service))
                        {
                            //build it
                            phionaModule mod = buildBoxModule(service, out tmpTab, out idx, ref modules);
                            // A rebuilt firewall or control module replaces the previously active
                            // one when that one was of the same kind.
                            if (mod != null && mod.BoxModuleID == BoxModules.Firewall7 && hasFw)
                                activeMod = mod;
                            if (mod != null && mod.BoxModuleID == BoxModules.Control && hasControl)
                                activeMod = mod;
                        }
                        else
                        {
                            // Reused tabs keep their module; only the slot index and module flag
                            // are recomputed.
                            tmpTab = orgModuleTabs[service];
                            idx = getRibbonBoxTabIdx(service);
                            enumerateBoxModule(service, ref modules);
                        }
                    }

                    // Unknown services land in slot -1, which no flag check below reads, so their
                    // tabs are never shown.
                    if (allTabs.ContainsKey(idx))
                        allTabs[idx] = tmpTab;
                    else allTabs.Add(idx, tmpTab);
                }

                System.Windows.Forms.RibbonTab dashboardTab = null;

                // build add status tab
                if (boxUpdateCB)
                {
                    // The existing Dashboard tab and its module are reused; a new BoxStatusModule
                    // is created only when none exists.
                    if (orgModuleTabs.ContainsKey("status"))
                    {
                        dashboardTab = orgModuleTabs["status"];
                    }
                    else
                    {
                        dashboardTab = new System.Windows.Forms.RibbonTab();
                        dashboardTab.Text = "Dashboard";
                        dashboardTab.UseRibbon = false;
                        dashboardTab.TabSelected += new RibbonActivationHandler(tab_TabSelected);

                        BoxStatusModule bsModule = new BoxStatusModule(m_sessionComm);
                        bsModule.ModuleTab = dashboardTab;
                        bsModule.ServerModuleName = "status";

                        dashboardTab.Tag = bsModule;
                    }

                }

                // add tabs
                if (boxUpdateCB)
                    m_ribbonBar.Tabs.Add(dashboardTab);
                // Display order is fixed: Dashboard, Configuration, Control, Firewall, ATP,
                // Network Access Client, VPN, DHCP, Proxy, WI-FI, Logs, Statistics, FW AUDIT,
                // Events, then SSH; the slot numbers are not in display order for the later
                // entries. Example: with "boxfw|vpn" the VPN flag survives, while with "vpn|boxfw"
                // the Firewall7 mask clears it and no VPN tab appears.
                if ((modules & BoxModules.Config) == BoxModules.Config)
                    m_ribbonBar.Tabs.Add(allTabs[0]);
                if ((modules & BoxModules.Control) == BoxModules.Control)
                    m_ribbonBar.Tabs.Add(allTabs[1]);
                if ((modules & BoxModules.Firewall) == BoxModules.Firewall || (modules & BoxModules.Firewall7) == BoxModules.Firewall7)
                    m_ribbonBar.Tabs.Add(allTabs[2]);
                if ((modules & BoxModules.ATD) == BoxModules.ATD)
                    m_ribbonBar.Tabs.Add(allTabs[3]);
                if ((modules & BoxModules.Policy) == BoxModules.Policy)
                    m_ribbonBar.Tabs.Add(allTabs[4]);
                if ((modules & BoxModules.VPN) == BoxModules.VPN)
                    m_ribbonBar.Tabs.Add(allTabs[5]);
                if ((modules & BoxModules.DHCP) == BoxModules.DHCP)
                    m_ribbonBar.Tabs.Add(allTabs[7]);
                if ((modules & BoxModules.Proxy) == BoxModules.Proxy)
                    m_ribbonBar.Tabs.Add(allTabs[13]);
                if ((modules & BoxModules.Wifi) == BoxModules.Wifi)
                    m_ribbonBar.Tabs.Add(allTabs[14]);

                if ((modules & BoxModules.Logs) == BoxModules.Logs)
                    m_ribbonBar.Tabs.Add(allTabs[9]);

                if ((modules & BoxModules.Statistics) == BoxModules.Statistics)
                    m_ribbonBar.Tabs.Add(allTabs[10]);

                if ((modules & BoxModules.FwAudit) == BoxModules.FwAudit)
                    m_ribbonBar.Tabs.Add(allTabs[11]);

                if ((modules & BoxModules.Event) == BoxModules.Event)
                    m_ribbonBar.Tabs.Add(allTabs[12]);

                // add SSH LEGACY //
                if (m_sessionComm.SessionFwdID.Length == 0) // fwd session breaks old ssh connection handling
                {
                    // The SSH tab is reused if it existed, otherwise built with a new SSHModule;
                    // forwarded sessions get no SSH tab. The dashboardTab variable is reused here
                    // to hold the SSH tab.
                    if (orgModuleTabs.ContainsKey("ssh"))
                        dashboardTab = orgModuleTabs["ssh"];
                    else
                    {
                        dashboardTab = new System.Windows.Forms.RibbonTab();
                        dashboardTab.Text = "SSH";
                        SSHModule sshMod = new SSHModule(m_sessionComm, this, false);
                        sshMod.ModuleTab = dashboardTab;
                        sshMod.ServerModuleName = "ssh";
                        dashboardTab.TabSelected += new RibbonActivationHandler(tab_TabSelected);
                        dashboardTab.UseRibbon = true;
                        dashboardTab.Tag = sshMod;
                        // build it here to load SSH settings
                        sshMod.createRibbonBar();
                    }
                    m_ribbonBar.Tabs.Add(dashboardTab);
                }

                // The refreshed list is written back to the connection together with the box-info
                // permission.
                m_sessionComm.AvailableServices = oldServices;
                m_sessionComm.AllowBoxInfo = boxUpdateCB;
                Mouse.OverrideCursor = null;

                // If the previously active module's enum is no longer on the ribbon, the first tab
                // carrying a module, the Dashboard, becomes active.
                if (GetModule(activeMod.EnumCode) == null)
                {
                    foreach (System.Windows.Forms.RibbonTab ribbonTab in m_ribbonBar.Tabs)
                    {
                        if (ribbonTab.Tag is phionaModule)
                        {
                            activeMod = (phionaModule)ribbonTab.Tag;
                            break;
                        }
                    }
                }

                m_activeModule = activeMod;
                switchModule(activeMod);
                // The Dashboard tab does not use the ribbon, so the host is shrunk to the 25-pixel
                // tab strip and the module is told explicitly that it changed.
                if (activeMod.ServerModuleName == "status")
                {
                    activeMod.moduleChanged();
                    m_wfHost.Height = 25;
                }
                m_ribbonBar.ActiveTab = activeMod.ModuleTab;

                // Ribbon bar will overwrite our active tab. Set this lastly
                m_ribbonBar.Refresh();
                m_ribbonBar.Invalidate();
                m_cancelUpdatePreview = false;
                return;
            }
        }


        /// <summary>
        /// Builds the initial ribbon from m_mode and the connection's service list. SSH sessions
        /// get one SSH tab and return. Box sessions get Dashboard, one tab per recognised service
        /// in the fixed slot order, and an SSH tab unless the session is forwarded. CC sessions get
        /// fixed Control, Configuration and Admins tabs followed by the recognised MC services.
        /// </summary>
        private void buildModuleTabs()
        {
            System.Windows.Forms.RibbonTab tab = new System.Windows.Forms.RibbonTab();
            SortedList<int, System.Windows.Forms.RibbonTab> allTabs = new SortedList<int, System.Windows.Forms.RibbonTab>();
            int idx = -1;
            System.Windows.Forms.RibbonTab tmpTab = null;

            if (m_mode == SessionMode.SSH)
            {
                tmpTab = new System.Windows.Forms.RibbonTab();
                tmpTab.Text = "SSH";
                SSHModule mod = new SSHModule(m_sessionComm, this, true);
                mod.ModuleTab = tmpTab;
                mod.ServerModuleName = "ssh";
                tmpTab.TabSelected += new RibbonActivationHandler(tab_TabSelected);
                tmpTab.UseRibbon = true;
                tmpTab.Tag = mod;
                m_ribbonBar.Tabs.Add(tmpTab);
                mod.createRibbonBar();
                return;
            }

            // The MC flag set starts from a preset combination rather than empty; buildMCModule
            // only adds to it.
            MCModules modulesMC = ((MCModules)(0x01 | 0x02 | 0x10));
            BoxModules modules = BoxModules.None;
            string services = m_sessionComm.AvailableServices;
            string[] lServices = services.Split(new char[] { '|' });
            for (int serCnt=0; serCnt < lServices.Length; ++serCnt)
            {
                string service = lServices[serCnt];
                // Entries of zero or one character, such as the empty string after a trailing "|",
                // are skipped.
                if (service.Length <= 1)
                    continue;
                if (m_mode == SessionMode.Box)
                    buildBoxModule(service, out tmpTab, out idx, ref modules);
                else
                    buildMCModule(service, out tmpTab, out idx, ref modulesMC);
                // Slots collide for "boxfw"/"firewall" and "vpn"/"mvpn", so a later service in the
                // list replaces the earlier tab in that slot, and the replaced tab is not put on
                // the ribbon.
                if (allTabs.Keys.Contains(idx))
                    allTabs[idx] = tmpTab;
                else allTabs.Add(idx, tmpTab);
            }

            tmpTab = null;

            if (m_mode == SessionMode.Box)
            {
                tmpTab = new System.Windows.Forms.RibbonTab();
                tmpTab.Text = "Dashboard";
                tmpTab.UseRibbon = false;
                tmpTab.TabSelected += new RibbonActivationHandler(tab_TabSelected);
                // The Dashboard is added before any service tab, so it is tab 0 in Box sessions.
                m_ribbonBar.Tabs.Add(tmpTab);
                BoxStatusModule mod = new BoxStatusModule(m_sessionComm);
                mod.ModuleTab = tmpTab;
                mod.ServerModuleName = "status";
                tmpTab.Tag = mod;
                mod.ParentFrame = this;

                if ((modules & BoxModules.Config) == BoxModules.Config)
                    m_ribbonBar.Tabs.Add(allTabs[0]);
                if ((modules & BoxModules.Control) == BoxModules.Control)
                    m_ribbonBar.Tabs.Add(allTabs[1]);
                if ((modules & BoxModules.Firewall) == BoxModules.Firewall || (modules & BoxModules.Firewall7) == BoxModules.Firewall7)
                    m_ribbonBar.Tabs.Add(allTabs[2]);
                if ((modules & BoxModules.ATD) == BoxModules.ATD)
                    m_ribbonBar.Tabs.Add(allTabs[3]);
                if ((modules & BoxModules.Policy) == BoxModules.Policy)
                    m_ribbonBar.Tabs.Add(allTabs[4]);
                if ((modules & BoxModules.VPN) == BoxModules.VPN)
                    m_ribbonBar.Tabs.Add(allTabs[5]);
                if ((modules & BoxModules.DHCP) == BoxModules.DHCP)
                    m_ribbonBar.Tabs.Add(allTabs[7]);
                if ((modules & BoxModules.Proxy) == BoxModules.Proxy)
                    m_ribbonBar.Tabs.Add(allTabs[13]);
                if ((modules & BoxModules.Wifi) == BoxModules.Wifi)
                    m_ribbonBar.Tabs.Add(allTabs[14]);

                if ((modules & BoxModules.Logs) == BoxModules.Logs)
                    m_ribbonBar.Tabs.Add(allTabs[9]);

                if ((modules & BoxModules.Statistics) == BoxModules.Statistics)
                    m_ribbonBar.Tabs.Add(allTabs[10]);

                if ((modules & BoxModules.FwAudit) == BoxModules.FwAudit)
                    m_ribbonBar.Tabs.Add(allTabs[11]);

                if ((modules & BoxModules.Event) == BoxModules.Event)
                    m_ribbonBar.Tabs.Add(allTabs[12]);

                // Forwarded sessions, those with a non-empty SessionFwdID, get no SSH tab.
                if (m_sessionComm.SessionFwdID.Length == 0) // fwd session breaks old ssh connection handling - 11/16
                {
                    tmpTab = new System.Windows.Forms.RibbonTab();
                    tmpTab.Text = "SSH";
                    SSHModule mod2 = new SSHModule(m_sessionComm, this, false);
                    mod2.ModuleTab = tmpTab;
                    mod2.ServerModuleName = "ssh";
                    tmpTab.TabSelected += new RibbonActivationHandler(tab_TabSelected);
                    tmpTab.UseRibbon = true;
                    tmpTab.Tag = mod2;
                    m_ribbonBar.Tabs.Add(tmpTab);
                    // build it here to load SSH settings
                    mod2.createRibbonBar();
                }
            }
            else
            {
                // CC sessions always get these three tabs in this order; unlike Box tabs they do
                // not depend on the service list.
                tmpTab = new System.Windows.Forms.RibbonTab();
                tmpTab.Text = "Control";
                tmpTab.UseRibbon = true;
                MCControlModule mod = new MCControlModule(m_sessionComm);
                mod.ParentFrame = this;
                mod.ModuleTab = tmpTab;
                tmpTab.Tag = mod;
                tmpTab.TabSelected += new RibbonActivationHandler(tab_TabSelected);
                m_ribbonBar.Tabs.Add(tmpTab);
                tmpTab = new System.Windows.Forms.RibbonTab();
                tmpTab.Text = "Configuration";
                tmpTab.UseRibbon = false;
                ConfigModule mod2 = new ConfigModule(m_sessionComm, MCModules.Config);
                mod2.ParentFrame = this;
                mod2.ModuleTab = tmpTab;
                tmpTab.Tag = mod2;
                tmpTab.TabSelected += new RibbonActivationHandler(tab_TabSelected);
                m_ribbonBar.Tabs.Add(tmpTab);

                // access control
                tmpTab = new System.Windows.Forms.RibbonTab();
                tmpTab.Text = "Admins";
                tmpTab.UseRibbon = false;
                CCAdminModul mod1 = new CCAdminModul(m_sessionComm);
                mod1.ParentFrame = this;
                mod1.ModuleTab = tmpTab;
                tmpTab.Tag = mod1;
                tmpTab.TabSelected += new RibbonActivationHandler(tab_TabSelected);
                m_ribbonBar.Tabs.Add(tmpTab);


                // Slots read here match the idx values buildMCModule assigns: 4 Statistics, 5
                // Events, 7 Network Access Client, 8 FW audit.
                if ((modulesMC & MCModules.Statistics) == MCModules.Statistics)
                    m_ribbonBar.Tabs.Add(allTabs[4]);
                if ((modulesMC & MCModules.Events) == MCModules.Events)
                    m_ribbonBar.Tabs.Add(allTabs[5]);
                if ((modulesMC & MCModules.Policy) == MCModules.Policy)
                    m_ribbonBar.Tabs.Add(allTabs[7]);
                if ((modulesMC & MCModules.FWAudit) == MCModules.FWAudit)
                    m_ribbonBar.Tabs.Add(allTabs[8]);
            }
        }

        /// <summary>
        /// Maps one MC service name to a new tab and module, sets its slot and ORs its flag into
        /// modules. Unknown names get a plain tab titled with the service name, slot -1 and no
        /// module.
        /// </summary>
        private void buildMCModule(string service, out System.Windows.Forms.RibbonTab tab, out int idx, ref MCModules modules)
        {
            phionaModule mod = null;
            tab = new System.Windows.Forms.RibbonTab();
            tab.TabSelected += new RibbonActivationHandler(tab_TabSelected);
            switch (service)
            {
                case "qstatm":
                    mod = new StatisticsModule(m_sessionComm, MCModules.Statistics);
                    mod.ModuleTab = tab;
                    tab.Text = "Statistics";
                    tab.UseRibbon = true;
                    idx = 4;
                    tab.Tag = mod;
                    modules |= MCModules.Statistics;
                    break;
                case "mevent":
                    mod = new EventModule(m_sessionComm, MCModules.Events);
                    mod.ModuleTab = tab;
                    tab.Text = "Events";
                    tab.UseRibbon = false;
                    idx = 5;
                    tab.Tag = mod;
                    modules |= MCModules.Events;
                    break;
                case "mpolicyserver":
                    mod = new EntegraModule(m_sessionComm, MCModules.Policy);
                    mod.ModuleTab = tab;
                    tab.Text = "Network Access Client";
                    tab.UseRibbon = true;
                    idx = 7;
                    tab.Tag = mod;
                    modules |= MCModules.Policy;
                    break;
                case "fwaudit":
                    mod = new FWAuditModule(m_sessionComm, MCModules.FWAudit);
                    mod.ModuleTab = tab;
                    tab.Text = getRibbonBoxTabString(service);
                    tab.UseRibbon = true;
                    idx = 8;
                    tab.Tag = mod;
                    modules |= MCModules.FWAudit;
                    break;
                default:
                    tab.Text = service;
                    idx = -1;
                    break;
            }

            if (mod != null)
            {
                mod.ParentFrame = this;
                mod.ServerModuleName = service;
            }
        }
        /// <summary>
        /// Box counterpart of buildMCModule: for a known service it creates the module and tab,
        /// takes the slot from getRibbonBoxTabIdx and the title from getRibbonBoxTabString, and
        /// returns the module; unknown services get null and slot -1. Its flag updates must match
        /// enumerateBoxModule, which rebuildModuleTabs uses for reused tabs.
        /// </summary>
        private phionaModule buildBoxModule(string service, out System.Windows.Forms.RibbonTab tab, out int idx, ref BoxModules modules)
        {
            tab = new System.Windows.Forms.RibbonTab();
            tab.TabSelected += new RibbonActivationHandler(tab_TabSelected);

            phionaModule mod = null;

            switch (service)
            {
                case "control":
                    mod = new BoxControlModule(m_sessionComm);
                    mod.ModuleTab = tab;
                    tab.Text = getRibbonBoxTabString(service);
                    tab.UseRibbon = true;
                    idx = getRibbonBoxTabIdx(service);
                    tab.Tag = mod;
                    modules |= BoxModules.Control;
                    break;
                case "config":
                    tab.UseRibbon = false;
                    mod = new ConfigModule(m_sessionComm, BoxModules.Config); // removed this-ref since the pairing with the callback leads to hangs on disconnections when browsing with explorer - 1/16
                    mod.ModuleTab = tab;
                    tab.Text = getRibbonBoxTabString(service);
                    idx = getRibbonBoxTabIdx(service);
                    tab.Tag = mod;
                    modules |= BoxModules.Config;
                    mod.ParentFrame = this;
                    break;
                case "dhcp":
                    mod = new BoxDHCPModule(m_sessionComm);
                    mod.ModuleTab = tab;
                    tab.Text = getRibbonBoxTabString(service);
                    tab.UseRibbon = true;
                    idx = getRibbonBoxTabIdx(service);
                    tab.Tag = mod;
                    modules |= BoxModules.DHCP;
                    break;
                case "log":
                    mod = new BoxLogModule(m_sessionComm);
                    mod.ModuleTab = tab;
                    tab.Text = getRibbonBoxTabString(service);
                    tab.UseRibbon = false;
                    tab.Tag = mod;
                    modules |= BoxModules.Logs;
                    idx = getRibbonBoxTabIdx(service);
                    break;
                case "stat":
                    mod = new StatisticsModule(m_sessionComm, BoxModules.Statistics);
                    mod.ModuleTab = tab;
                    tab.Text = getRibbonBoxTabString(service);
                    tab.UseRibbon = true;
                    tab.Tag = mod;
                    modules |= BoxModules.Statistics;
                    idx = getRibbonBoxTabIdx(service);
                    break;
                case "fwaudit":
                    mod = new FWAuditModule(m_sessionComm, BoxModules.FwAudit);
                    mod.ModuleTab = tab;
                    tab.Text = getRibbonBoxTabString(service);
                    tab.UseRibbon = true;
                    tab.Tag = mod;
                    modules |= BoxModules.FwAudit;
                    idx = getRibbonBoxTabIdx(service);
                    break;
                case "event":
                    mod = new EventModule(m_sessionComm, BoxModules.Event);
                    mod.ModuleTab = tab;
                    tab.Text = getRibbonBoxTabString(service);
                    tab.UseRibbon = false;
                    tab.Tag = mod;
                    modules |= BoxModules.Event;
                    idx = getRibbonBoxTabIdx(service);
                    break;
                case "boxfw":
                    mod = new BoxFirewallModul(m_sessionComm);
                    mod.ModuleTab = tab;
                    tab.Text = getRibbonBoxTabString(service);
                    tab.UseRibbon = true;
                    tab.Tag = mod;
                    // Setting Firewall7 and then masking keeps only SSH_Session, Control, Config
                    // and Firewall7; flags of services listed before "boxfw" are cleared, while
                    // services listed after it add their flags again.
                    modules |= BoxModules.Firewall7;
                    modules &= (BoxModules.SSH_Session | BoxModules.Control | BoxModules.Config | BoxModules.Firewall7);
                    idx = getRibbonBoxTabIdx(service);
                    break;
                case "firewall":
                    mod = new BoxFirewallModul(m_sessionComm);
                    mod.ModuleTab = tab;
                    tab.Text = getRibbonBoxTabString(service);
                    tab.UseRibbon = true;
                    tab.Tag = mod;
                    // Once Firewall7 is set, a later "firewall" entry adds no Firewall flag; both
                    // still share slot 2.
                    if (((modules & BoxModules.Firewall7) != BoxModules.Firewall7))
                        modules |= BoxModules.Firewall;
                    idx = getRibbonBoxTabIdx(service);
                    break;
                case "vpn":
                case "mvpn": //vpn maintenance is handled as vpn
                    mod = new BoxVPNModule(m_sessionComm);
                    mod.ModuleTab = tab;
                    tab.Text = getRibbonBoxTabString(service);
                    tab.UseRibbon = true;
                    tab.Tag = mod;
                    modules |= BoxModules.VPN;
                    idx = getRibbonBoxTabIdx(service);
                    break;
                case "policyserver":
                case "mpolicyserver":
                    mod = new EntegraModule(m_sessionComm, BoxModules.Policy);
                    mod.ModuleTab = tab;
                    tab.Text = getRibbonBoxTabString(service);
                    tab.UseRibbon = true;
                    tab.Tag = mod;
                    modules |= BoxModules.Policy;
                    idx = getRibbonBoxTabIdx(service);
                    break;
                case "proxy":
                    mod = new BoxProxyModule(m_sessionComm);
                    mod.ModuleTab = tab;
                    tab.Text = getRibbonBoxTabString(service);
                    tab.UseRibbon = true;
                    idx = getRibbonBoxTabIdx(service);
                    tab.Tag = mod;
                    modules |= BoxModules.Proxy;
                    break;
                case "wlan":
                    mod = new BoxWifiModule(m_sessionComm);
                    mod.ModuleTab = tab;
                    tab.Text = getRibbonBoxTabString(service);
                    tab.UseRibbon = true;
                    idx = getRibbonBoxTabIdx(service);
                    tab.Tag = mod;
                    modules |= BoxModules.Wifi;
                    break;
                case "atd":
                    mod = new BoxATDModule(m_sessionComm);
                    mod.ModuleTab = tab;
                    tab.Text = getRibbonBoxTabString(service);
                    tab.UseRibbon = false;
                    idx = getRibbonBoxTabIdx(service);
                    tab.Tag = mod;
                    modules |= BoxModules.ATD;
                    break;
                default:
                    tab.Text = service;
                    idx = -1;
                    break;
            }

            if (mod != null)
            {
                mod.ParentFrame = this;
                mod.ServerModuleName = service;
            }

            return mod;
        }

        /// <summary>
        /// Fixed slot per service that the flag checks in buildModuleTabs and rebuildModuleTabs
        /// read; slots 6 and 8 are not used by Box services, and unknown services get -1.
        /// </summary>
        private int getRibbonBoxTabIdx(string service)
        {
            int idx = -1;
            switch (service)
            {
                case "control":
                    idx = 1;
                    break;
                case "config":
                    idx = 0;
                    break;
                case "dhcp":
                    idx = 7;
                    break;
                case "log":
                    idx = 9;
                    break;
                case "stat":
                    idx = 10;
                    break;
                case "fwaudit":
                    idx = 11;
                    break;
                case "event":
                    idx = 12;
                    break;
                case "boxfw":
                    idx = 2;
                    break;
                case "firewall":
                    idx = 2;
                    break;
                case "atd":
                    idx = 3;
                    break;
                case "vpn":
                case "mvpn": //vpn maintenance is handled as vpn
                    idx = 5;
                    break;
                case "policyserver":
                case "mpolicyserver":
                    idx = 4;
                    break;
                case "proxy":
                    idx = 13;
                    break;
                case "wlan":
                    idx = 14;
                    break;
                default:
                    idx = -1;
                    break;
            }
            return idx;
        }

        /// <summary>
        /// Display titles for the Box tabs; unknown services are shown under their raw name.
        /// </summary>
        private string getRibbonBoxTabString(string service)
        {
            string strServiceTab = "";
            switch (service)
            {
                case "control":
                    strServiceTab = "Control";
                    break;
                case "config":
                    strServiceTab = "Configuration";
                    break;
                case "dhcp":
                    strServiceTab = "DHCP";
                    break;
                case "log":
                    strServiceTab = "Logs";
                    break;
                case "stat":
                    strServiceTab = "Statistics";
                    break;
                case "fwaudit":
                    strServiceTab = "FW AUDIT";
                    break;
                case "event":
                    strServiceTab = "Events";
                    break;
                case "boxfw":
                    strServiceTab = "Firewall";
                    break;
                case "firewall":
                    strServiceTab = "Firewall";
                    break;
                case "vpn":
                case "mvpn": //vpn maintenance is handled as vpn
                    strServiceTab = "VPN";
                    break;
                case "policyserver":
                case "mpolicyserver":
                    strServiceTab = "Network Access Client";
                    break;
                case "proxy":
                    strServiceTab = "Proxy";
                    break;
                case "wlan":
                    strServiceTab = "WI-FI";
                    break;
                case "atd":
                    strServiceTab = "ATP";
                    break;
                default:
                    strServiceTab = service;
                    break;
            }
            return strServiceTab;
        }

        /// <summary>
        /// Flag-only twin of buildBoxModule's switch, used for tabs that are reused; unknown
        /// services leave modules unchanged.
        /// </summary>
        private void enumerateBoxModule(string service, ref BoxModules modules)
        {
            switch (service)
            {
                case "control":
                    modules |= BoxModules.Control;
                    break;
                case "config":
                    modules |= BoxModules.Config;
                    break;
                case "dhcp":
                    modules |= BoxModules.DHCP;
                    break;
                case "log":
                    modules |= BoxModules.Logs;
                    break;
                case "stat":
                    modules |= BoxModules.Statistics;
                    break;
                case "fwaudit":
                    modules |= BoxModules.FwAudit;
                    break;
                case "event":
                    modules |= BoxModules.Event;
                    break;
                case "boxfw":
                    modules |= BoxModules.Firewall7;
                    modules &= (BoxModules.SSH_Session | BoxModules.Control | BoxModules.Config | BoxModules.Firewall7);
                    break;
                case "firewall":
                    if (((modules & BoxModules.Firewall7) != BoxModules.Firewall7))
                        modules |= BoxModules.Firewall;
                    break;
                case "vpn":
                case "mvpn": //vpn maintenance is handled as vpn
                    modules |= BoxModules.VPN;
                    break;
                case "policyserver":
                case "mpolicyserver":
                    modules |= BoxModules.Policy;
                    break;
                case "proxy":
                    modules |= BoxModules.Proxy;
                    break;
                case "wlan":
                    modules |= BoxModules.Wifi;
                    break;
                case "atd":
                    modules |= BoxModules.ATD;
                    break;
            }
        }

        // update ribbon if user switches - this is handled by the  a switchModule call within this frame now
        private void tab_TabSelected(System.Windows.Forms.RibbonTab tab, bool active)
        {
            // Events raised before ActivateDesiredModel clears m_TabCreation are ignored, and so
            // are deactivation events, so only a newly activated tab switches the module.
            if (m_TabCreation)
                return;

            if (!active)
                return;

            if (tab.Tag != null)
            {
                if (tab.Tag is phionaModule)
                {
                    switchModule(tab.Tag as phionaModule);
                }

                // Tabs that use the ribbon expand the host to the ribbon's full height; others
                // show only the 25-pixel tab strip.
                if (tab.UseRibbon)
                {
                    m_wfHost.Height = m_ribbonBar.MaximumSize.Height;
                }
                else
                {
                    m_wfHost.Height = 25;
                }
            }
            else
            {
                // A tab without a module clears the module area.
                m_moduleHost.Child = null;
            }
        }

        /// <summary>
        /// Activates the tab of an already created module with the given enum and returns that
        /// module; returns null if no tab matches or the module is not yet created, leaving the
        /// active tab unchanged.
        /// </summary>
        public phionaModule setActiveIfAlreadyExistant(uint moduleEnum)
        {
            for (int i = 0; i < m_ribbonBar.Tabs.Count; i++)
            {
                if (m_ribbonBar.Tabs[i].Tag is phionaModule)
                {
                    if (((phionaModule)m_ribbonBar.Tabs[i].Tag).EnumCode == moduleEnum)
                    {
                        if (((phionaModule)m_ribbonBar.Tabs[i].Tag).Created)
                        {
                            m_ribbonBar.ActiveTab = m_ribbonBar.Tabs[i];
                            return (phionaModule)m_ribbonBar.Tabs[i].Tag;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first module whose EnumCode matches, or null.
        /// </summary>
        public phionaModule GetModule(uint moduleEnum)
        {
            for (int i = 0; i < m_ribbonBar.Tabs.Count; i++)
            {
                if (m_ribbonBar.Tabs[i].Tag is phionaModule)
                {
                    if (((phionaModule)m_ribbonBar.Tabs[i].Tag).EnumCode == moduleEnum)
                    {
                        return (phionaModule)m_ribbonBar.Tabs[i].Tag;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Returns the tab index of the first matching module, or 0 when none matches, which
        /// ActivateDesiredModel treats as the first tab.
        /// </summary>
        public int GetModuleIdx(uint moduleEnum)
        {
            for (int i = 0; i < m_ribbonBar.Tabs.Count; i++)
            {
                if (m_ribbonBar.Tabs[i].Tag is phionaModule)
                {
                    if (((phionaModule)m_ribbonBar.Tabs[i].Tag).EnumCode == moduleEnum)
                    {
                        return i;
                    }
                }
            }
            return 0;
        }



        /// <summary>
        /// Records the requested enum, activates the matching tab and returns its module's native
        /// window handle, or IntPtr.Zero when the module has no native control or nothing matches.
        /// </summary>
        public IntPtr setActiveModule(uint moduleEnum)
        {
            m_activeModuleIdx = moduleEnum;
            for (int i = 0; i < m_ribbonBar.Tabs.Count; i++)
            {
                if (m_ribbonBar.Tabs[i].Tag is phionaModule)
                {
                    if (((phionaModule)m_ribbonBar.Tabs[i].Tag).EnumCode == moduleEnum)
                    {
                        m_ribbonBar.ActiveTab = m_ribbonBar.Tabs[i];
                        if (((phionaModule)m_ribbonBar.Tabs[i].Tag).NativeControl != null)
                            return ((phionaModule)m_ribbonBar.Tabs[i].Tag).NativeControl.HWnd;
                        return IntPtr.Zero;
                    }
                }
            }
            return IntPtr.Zero;
        }

        // switches module ui w/o scrambling ribbon bar
        public void switchModule(phionaModule mod)
        {
            // Only a fully created native module's control is hidden; managed controls are simply
            // replaced as the host child below.
            if (m_activeModule != null && m_activeModule.NativeControl != null)
            {
                if (m_activeModule.IsNative && ((nativeModule)m_activeModule).CreationState == nativeCreationState.Created)
                    m_activeModule.NativeControl.Visibility = Visibility.Hidden;
            }

            if (mod == null)
            {
                m_moduleHost.Child = null;
            }
            else
            {
                if (mod.IsNative)
                {
                    nativeModule module = (nativeModule)mod;
                    // Created: show at once. Creating: leave the area empty; ModuleCreatedMessage
                    // fills it when the window arrives. Untouched: start window creation and wait
                    // for the same message.
                    switch (module.CreationState)
                    {
                        case nativeCreationState.Created:
                            mod.NativeControl.Visibility = Visibility.Visible;
                            m_moduleHost.Child = mod.Control;
                            mod.moduleChanged();
                            break;
                        case nativeCreationState.Creating:
                            m_moduleHost.Child = null;
                            break;
                        case nativeCreationState.Untouched:
                            m_moduleHost.Child = null;
                            module.createWindow();
                            break;
                    }
                }
                else
                {
                    // Managed modules are created on first activation.
                    if (mod is managedModule && !mod.Created)
                        ((managedModule)mod).Create();
                    m_moduleHost.Child = mod.ModuleControl;
                    mod.RefreshStatusBar();
                    mod.moduleChanged();
                }
            }

            // Set even when mod is null, so the frame can end up with no active module.
            m_activeModule = mod;

            // execute module specific state refreshing, i.e. updating ribbon actions, updating status bar sections and updating size of host control
            m_activeModule?.ModuleActivated();

            // The main window title is recomputed because Caption includes the active module's
            // title.
            App.Instance.MainFrameWnd.UpdateTitle();
        }


        /// <summary>
        /// Linear search by server name; it casts each Tag to phionaModule without a type check.
        /// </summary>
        private phionaModule findModuleByServerName(string serverName)
        {
            System.Windows.Forms.RibbonTab tabTest = null;
            for (int i = 0; i < m_ribbonBar.Tabs.Count; i++)
            {
                tabTest = m_ribbonBar.Tabs[i];
                if (((phionaModule)tabTest.Tag).ServerModuleName == serverName)
                    return (phionaModule)tabTest.Tag;
            }
            return null;
        }


        // creates a caption window title
        public string getCaptionTitle()
        {
            string strCaption = "";

            // Box and CC captions read m_activeModule.Title, so an active module is required. CC
            // captions fall back to the server name when the organization is empty. Example: login
            // "admin", empty organization, server "cc1" in ParentCC mode give the product name,
            // "admin @ cc1", "Parent-CC" and the module title.
            switch (m_mode)
            {
                case SessionMode.Box:
                    string serverName = m_sessionComm.ServerName;
                    strCaption = String.Format("{3} -  {0} @ {1}  - {2}", m_sessionComm.LoginName, serverName, m_activeModule.Title, melleVan.Themes.CI.Product);
                    break;
                case SessionMode.CC:
                case SessionMode.ParentCC:
                case SessionMode.ChildCC:
                    string org = m_sessionComm.Organization;
                    if (org.Length < 1)
                        org = m_sessionComm.ServerName;
                    strCaption = String.Format("{4}  -  {0} @ {1}  -  {2} {3}", m_sessionComm.LoginName, org, GetModeString(m_mode), m_activeModule.Title, melleVan.Themes.CI.Product);
                    break;
                case SessionMode.SSH:
                    strCaption = string.Format("{2}  -  SSH - {0} @ {1}", m_sessionComm.LoginName, m_sessionComm.ServerIP, melleVan.Themes.CI.Product);
                    break;
                default:
                    strCaption = melleVan.Themes.CI.Product + " - unknown session";
                    break;
            }
            return strCaption;
        }

        #region IChromeTabContent implementation
        public ChromeTabContentType Type { get { return ChromeTabContentType.Session; } }
        public string Title
        {
            get
            {
                // Hostname, plus " FWD: " and the forwarding ID trimmed with newlines turned into
                // spaces. Example: host "fw1" and ID " a\nb " give "fw1 FWD: a b".
                string szKey = m_sessionComm.Hostname;
                if (!string.IsNullOrEmpty(SessionFwdID))
                {
                    string s = SessionFwdID;
                    s = s.Trim();
                    s = s.Replace("\n", " ");
                    szKey += " FWD: " + s;
                }
                return szKey;
            }
        }
        public string ExTitle
        {
            get
            {
                string szKey = "";
                // Organization when it is non-empty, otherwise the server name.
                szKey += (m_sessionComm.Organization != null && m_sessionComm.Organization.Length > 0) ? m_sessionComm.Organization : ServerName;
                return szKey;
            }
        }
        public string TabTitle
        {
            get
            {
                string szKey;

                // A "swapTitles" setting of 0, the default, puts Title on the first line and
                // ExTitle on the second; any other value swaps them. A third line is added while
                // the connection is marked lost.
                if (AppSettings.read <int>("Settings", "swapTitles", 0) == 0)
                    szKey = String.Format("{0}\n{1}", Title, ExTitle);
                else
                    szKey = String.Format("{0}\n{1}", ExTitle, Title);

                if (!sessionConnected)
                    szKey += "\nLost Connection to unit";

                return szKey;
            }
        }
        /// <summary>
        /// Computed on each read, so it follows module switches.
        /// </summary>
        public string Caption { get { return getCaptionTitle(); } }

        public void UpdateFocus(IntPtr wnd)
        {
            if (m_activeModule != null)
                m_activeModule.UpdateFocus(wnd);
        }

        public void TabFirstFocus()
        {
            // Requires an active module.
            m_activeModule.SetFocusToFirstCtrl();
        }

        public void TabNextFocus(bool reverse)
        {
            // Requires an active module.
            m_activeModule.SetFocusToNextCtrl(reverse);
        }

        public void RefreshActiveModule()
        {
            if (m_activeModule != null)
            {
                m_activeModule.Refresh();
            }
        }

        public void ApplyFilterToActiveModule()
        {
            if (m_activeModule != null)
            {
                m_activeModule.ApplyFilter();
            }
        }

        public void SendSpaceKeyEventToActiveModule()
        {
            if (m_activeModule != null)
            {
                m_activeModule.SendSpaceKeyEvent();
            }
        }
        #endregion

        /// <summary>
        /// Called once a native module's window exists: the first native module with that enum
        /// stores the handle, and if it is the active module its control is put into the module
        /// area, completing switchModule's Creating and Untouched paths.
        /// </summary>
        public void ModuleCreatedMessage(uint module_NG_ID, IntPtr moduleMainWnd)
        {
            for (int i = 0; i < m_ribbonBar.Tabs.Count; i++)
            {
                if (m_ribbonBar.Tabs[i].Tag is nativeModule)
                {
                    nativeModule mod = (nativeModule)m_ribbonBar.Tabs[i].Tag;
                    if (mod.EnumCode == module_NG_ID)
                    {
                        mod.WindowCreated(moduleMainWnd);
                        if (m_activeModule == (phionaModule)m_ribbonBar.Tabs[i].Tag)
                        {
                            mod.NativeControl.Visibility = Visibility.Visible;
                            m_moduleHost.Child = mod.Control;
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Forwards connection completion to the first module with that enum only.
        /// </summary>
        public void ModuleConnectionCompleteMessage(uint module_NG_ID)
        {
            for (int i = 0; i < m_ribbonBar.Tabs.Count; i++)
            {
                if (m_ribbonBar.Tabs[i].Tag is phionaModule)
                {
                    phionaModule mod = (phionaModule)m_ribbonBar.Tabs[i].Tag;
                    if (mod.EnumCode == module_NG_ID)
                    {
                        mod.OnConnectComplete();
                        return;
                    }
                }
            }
        }

        public bool canClose()
        {
            // A frame whose ribbon is gone allows closing; otherwise closing is allowed only if
            // every module agrees.
            if (m_ribbonBar == null || m_ribbonBar.Tabs == null)
                return true;

            foreach (System.Windows.Forms.RibbonTab tab in m_ribbonBar.Tabs)
            {
                if (tab.Tag != null && tab.Tag is phionaModule)
                {
                    if (!((phionaModule)tab.Tag).canClose())
                        return false;
                }
            }
            return true;
        }

        // execute GetLicensState async since NGAdminLib.interface needs UI Thread to build its content which would cause a callback deadlock if invoked in UI thread ( UI Thread busy with waiting for method call )
        public void RefreshLicInfo()
        {
            // Only Box sessions have license state. Dispatcher.Invoke runs the delegate on the tab
            // item's thread and blocks the caller until it finishes. A warning state of 0 turns
            // the warning off; any other value is cast to WarningState and shown with the license
            // image and the expiry text.
            if (m_sessionComm is SessionCommunication)
            {
                    m_tabItem.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new VoidDelegate(delegate
                        {
                            int warningState = 0;
                            string expiryDays = "";

                            ((SessionCommunication)m_sessionComm).GetLicensState(ref warningState, ref expiryDays);
                            if (warningState == 0)
                                m_genWarning.SetWarning(StatusBarGenWarning.WarningState.Off, null, null, null);
                            else m_genWarning.SetWarning((StatusBarGenWarning.WarningState)warningState, ImgLicWarning, "License", expiryDays);
                        }
                        ));
            }
        }

        protected BitmapImage m_licWaringImage;

        public BitmapImage ImgLicWarning
        {
            get
            {
                // Loaded once and frozen when possible, which makes the bitmap usable from other
                // threads and avoids reloading it for each warning.
                if (m_licWaringImage == null)
                {
                    m_licWaringImage = new BitmapImage(new Uri("pack://application:,,,/ngadminX;component/Images/certbroken64.png"));
                    if (m_licWaringImage.CanFreeze)
                    {
                        m_licWaringImage.Freeze();
                    }
                }
                return m_licWaringImage;
            }
        }

        public void UpdateTabImage()
        {
            if (m_sessionComm is SessionCommunication || m_sessionComm is ConfigClient)
            {
                    m_tabItem.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new VoidDelegate(delegate
                        {
                            // The icon file name comes from the session info for the current
                            // connected state; if building the image throws, for example with no
                            // session info, the icon and header stay unchanged. On success the
                            // header is also reset to TabTitle as plain text.
                            Image image = new Image();
                            try
                            {
                                image.Source = new BitmapImage(new Uri(String.Format("pack://application:,,,/ngadminX;component/Images/{0}", GetSessionInfo.GetImageSourceFromMode(sessionConnected))));
                            }
                            catch
                            {
                                return;
                            }
                            image.Width = 16;
                            image.Height = 16;
                            image.Margin = new Thickness(2, 0, 2, 0);
                            m_tabItem.Icon = image;
                            m_tabItem.Header = TabTitle;
                        }
                    ));
            }
        }

        private void m_Warning_Click(object sender, RoutedEventArgs e)
        {
            // Looks the module up by the MC Control enum and, if it is a BoxControlModule, opens
            // its license page before activating the Box Control tab.
            phionaModule mod = GetModule((uint)MCModules.Control);
            if (mod != null && (mod is BoxControlModule))
            {
                // switch module/tab
                BoxControlModule bcModule = (BoxControlModule)mod;
                bcModule.ShowPage("lic");
                setActiveModule((uint)BoxModules.Control);
            }
        }

        /// <summary>
        /// True from construction until ActivateDesiredModel; while set, tab_TabSelected ignores
        /// selection events.
        /// </summary>
        private bool m_TabCreation;
        /// <summary>
        /// Short label used in CC captions; unmapped modes give "Unknown".
        /// </summary>
        public static string GetModeString(SessionMode mode)
        {
            switch (mode)
            {
                case SessionMode.Box: return "Box";
                case SessionMode.CC: return "CC";
                case SessionMode.ParentCC: return "Parent-CC";
                case SessionMode.ChildCC: return "Child-CC";
                case SessionMode.SSH: return "SSH";
            };
            return "Unknown";
        }

        public Version BoxRelease { get { return m_boxRelease; } }

        public SessionMode Mode
        {
            get { return m_mode; }
            set { m_mode = value; }   // to be only set initially at creation
        }

        /// <summary>
        /// Returns 0 once Dispose has released the connection.
        /// </summary>
        public int SessionId { get { if (m_sessionComm != null) return m_sessionComm.SessionID; return 0; } }

        public string ServerIP { get { return m_sessionComm.ServerIP; } }

        public string ResolvedServerIP { get { return m_sessionComm.ResolvedServerIP; } }

        public string ServerName { get { return m_sessionComm.ServerName; } }

        public string LoginName { get { return m_sessionComm.LoginName; } }

        public string SessionFwdID { get { return m_sessionComm.SessionFwdID; } }

        /// <summary>
        /// Looked up in the main window on each read, so it is null when the main window has no
        /// entry for this session ID.
        /// </summary>
        public SessionInformation GetSessionInfo
        {
            get
            {
                return App.Instance.MainFrameWnd.findSessionInfo(SessionId);
            }
        }

        public ISessionCommunication ComObj { get { return m_sessionComm; } }

        public void EnableSessionUI(bool enable)
        {
            // Skips the assignment when the state already matches.
            if (m_ribbonBar.Enabled == enable)
                return;
            m_ribbonBar.Enabled = enable;
        }

        public phionaModule ActiveModule { get { return m_activeModule; } }

        public IntPtr ActiveNativeModuleHWnd
        {
            // Handle of the active module's native window, or IntPtr.Zero when no module is
            // active, it is managed, or it has no native control yet.
            get
            {
                if (m_activeModule != null)
                {
                    if (m_activeModule.IsNative && m_activeModule.NativeControl != null)
                        return m_activeModule.NativeControl.HWnd;
                }
                return IntPtr.Zero;
            }
        }

        public bool Highlighted
        {
            get
            {
                // The session the user is looking at is never highlighted; otherwise a waiting
                // native dialog or any highlighted ribbon tab highlights it.
                if (App.Instance.MainFrameWnd.IsSessionActive(this))
                {
                    return false;
                }
                else if (nativeSessionCommunication.IsSessionDialogWaiting(SessionId) != 0)
                    return true;
                else if (m_ribbonBar == null)
                    return false;
                else
                {
                    foreach (System.Windows.Forms.RibbonTab tab in m_ribbonBar.Tabs)
                    {
                        if (tab != null && tab.Highlight)
                            return true;
                    }
                    return false;
                }
            }
        }

        protected melleVan.Controls.TabItem m_tabItem;

        public melleVan.Controls.TabItem GetTabItem { get { return m_tabItem; } }

        void m_statusBarBoxClockTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread every 5 seconds, so the update is marshalled through
            // the clock label's dispatcher and done only for the active session.
            m_stTimezone.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new VoidDelegate(delegate
                        {
                            if (App.Instance.MainFrameWnd.IsSessionActive(this)) // if session != active we don't care
                                UpdateStatusBarTime();
                        }
                ));
        }

        public void UpdateSessionIP()
        {
            // After the connection updates its address the tab title is redrawn, and an existing
            // SSH module is disconnected.
            m_sessionComm.UpdateSessionIP();
            UpdateTabTitle();

            // reconnect to ssh if active session
            phionaModule mod = GetModule((uint)BoxModules.SSH_Session);
            if (mod != null)
            {
                // check only native module for now
                if (mod is SSHModule)
                {
                    SSHModule sshMod = (SSHModule)mod;
                    sshMod.Disconnect();
                }
            }
        }

        private void UpdateTabTitle()
        {
            // Keeps a single-line, ellipsis-trimmed TextBlock as header; any other header, such as
            // the plain string UpdateTabImage sets, is replaced by one.
            if (m_tabItem.Header is TextBlock)
                ((TextBlock)m_tabItem.Header).Text = TabTitle;
            else
            {
                TextBlock textBlock = new TextBlock();
                textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                textBlock.TextWrapping = TextWrapping.NoWrap;
                m_tabItem.Header = textBlock;
                ((TextBlock)m_tabItem.Header).Text = TabTitle;
            }
        }

        /// <summary>
        /// Starts true; ShowConnected changes it, and TabTitle and the tab image read it.
        /// </summary>
        private bool sessionConnected = true;
        public void ShowConnected(bool connected)
        {
            // The title is updated before the image, and UpdateTabImage then sets the header again
            // from TabTitle.
            sessionConnected = connected;
            UpdateTabTitle();
            UpdateTabImage();
        }

        private phionaModule m_lastModule = null; // Buffer last module for deciding when status-bar section height needs to be changed back to minimal height (note: all custom controls are children of the host control)

        /// <summary>
        /// Public and also written by switchModule and rebuildModuleTabs; most forwarded UI calls
        /// go to this module.
        /// </summary>
        public phionaModule m_activeModule;
        /// <summary>
        /// Last enum passed to setActiveModule.
        /// </summary>
        private uint m_activeModuleIdx = 0;
        private bool m_cancelUpdatePreview = false;

        private Storyboard m_storyNotificationHighlight;

        #region Status Messages
        private void m_statusBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Fades the notification item's background from transparent to gray over 500 ms and
            // back, three times, so one run takes 3 seconds.
            ColorAnimation highlight = new ColorAnimation()
            {
                From = (Color?)ColorConverter.ConvertFromString("Transparent"),
                To = (Color?)ColorConverter.ConvertFromString("Gray"),
                RepeatBehavior = new RepeatBehavior(3),
                Duration = new Duration(TimeSpan.FromMilliseconds(500)),
                AutoReverse = true
            };

            m_storyNotificationHighlight = new Storyboard();
            // Resolved through the NameScope set in InitializeRibbon, where
            // m_stMessageNotification's name is registered.
            Storyboard.SetTargetName(highlight, m_stMessageNotification.Name);
            Storyboard.SetTargetProperty(highlight,
                new PropertyPath("(StatusBarItem.Background).(SolidColorBrush.Color)"));
            m_storyNotificationHighlight.Children.Add(highlight);

            // Closes the new-message popup 2 seconds after m_PopupNewMsg_Opened starts the timer;
            // Elapsed arrives on a thread-pool thread, so closing and stopping go through the
            // popup's dispatcher, and stopping keeps it from firing again until the next popup.
            m_statusBarNotificationPopupTimer = new System.Timers.Timer() { Interval = 2 * 1000 };
            m_statusBarNotificationPopupTimer.Elapsed += ((object s, System.Timers.ElapsedEventArgs ev) =>
            {
                m_PopupNewMsg.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new VoidDelegate(delegate
                    {
                        m_PopupNewMsg.IsOpen = false;
                        m_statusBarNotificationPopupTimer.Stop();
                    }
                ));
            });
        }

        private void M_NotificationArea_MessageCountChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The popup is reset and closed first, then refilled from the first new item only when
            // that item is a MessageControl; removals just update the counter. The image and info
            // line collapse when empty.
            m_PopupNewMsgTextHeader.Text = "New Message";
            m_PopupNewMsgTextInfo.Text = "";
            m_PopupNewMsgImage.Source = null;
            m_PopupNewMsg.IsOpen = false;
            // show new massage in popup
            if (e.NewItems != null)
            {
                if (e.NewItems[0] is MessageControl mInfo)
                {
                    m_PopupNewMsgImage.Source = mInfo.imgIcon.Source;
                    m_PopupNewMsgTextHeader.Text = mInfo.m_Header.Text;
                    m_PopupNewMsgTextInfo.Text = mInfo.m_Info.Text;
                    m_PopupNewMsgImage.Visibility = m_PopupNewMsgImage.Source == null ? Visibility.Collapsed : Visibility.Visible;
                    m_PopupNewMsgTextInfo.Visibility = m_PopupNewMsgTextInfo.Text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
                    m_PopupNewMsg.IsOpen = true;
                }
            }

            UpdateMessageNotification();
        }

        private void M_stMessageNotification_Close(object sender, RoutedEventArgs e)
        {
            M_stMessageNotification_MouseLeftButtonDown(null, null);
        }

        /// <summary>
        /// Toggles the notification column: showing sets it to 300 pixels with a 200-pixel minimum,
        /// shows splitter and area and stops the highlight; hiding collapses the column to 0. The
        /// close button and CloseNotificationsHandler call it with null arguments.
        /// </summary>
        private void M_stMessageNotification_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_NotificationArea.Visibility != Visibility.Visible)
            {
                // show
                m_NotificationColumn.MinWidth = 200;
                m_NotificationColumn.Width = new GridLength(300);
                m_GridSplitter.Visibility = Visibility.Visible;
                m_NotificationArea.Visibility = Visibility.Visible;
                m_stMessageNotification.FontWeight = FontWeights.Normal;
                m_storyNotificationHighlight.Stop(this);
            }
            else
            {
                // hide
                m_NotificationColumn.MinWidth = 0;
                m_NotificationColumn.Width = new GridLength(0);
                m_GridSplitter.Visibility = Visibility.Hidden;
                m_NotificationArea.Visibility = Visibility.Hidden;
            }
        }

        private void m_PopupNewMsg_Opened(object sender, EventArgs e)
        {
            m_statusBarNotificationPopupTimer.Start();
        }
        private void m_PopupNewMsg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same as the show branch of the toggle, but clicking the popup never hides the area.
            if (m_NotificationArea.Visibility != Visibility.Visible)
            {
                // show
                m_NotificationColumn.MinWidth = 200;
                m_NotificationColumn.Width = new GridLength(300);
                m_GridSplitter.Visibility = Visibility.Visible;
                m_NotificationArea.Visibility = Visibility.Visible;
                m_stMessageNotification.FontWeight = FontWeights.Normal;
                m_storyNotificationHighlight.Stop(this);
            }
        }

        private void UpdateMessageNotification()
        {
            // Only Box and CC sessions show the counter; it flashes and turns bold while messages
            // exist and the area is hidden, and is normal otherwise. The storyboard is null until
            // the status bar has loaded, hence the checks.
            if (m_sessionComm is SessionCommunication || m_sessionComm is ConfigClient)
            {
                //get  count from NotificationArea
                int messageCount = m_NotificationArea.m_MessageCount;
                // highlight
                if (m_NotificationArea.Visibility != Visibility.Visible && messageCount != 0)
                {
                    m_stMessageNotification.FontWeight = FontWeights.Bold;
                    if (m_storyNotificationHighlight != null)
                        m_storyNotificationHighlight.Begin(this, true);
                }
                else
                {
                    m_stMessageNotification.FontWeight = FontWeights.Normal;
                    if (m_storyNotificationHighlight != null)
                        m_storyNotificationHighlight.Stop(this);
                }

                //set tooltip and image
                switch (messageCount)
                {
                    // Zero shows the inactive icon; one or more show the active icon with a
                    // singular or plural tooltip.
                    case 0:
                        m_stMessageNotification.ToolTip = "No Notifications";
                        m_inactiveImgNotification.Visibility = Visibility.Visible;
                        m_activeImgNotification.Visibility = Visibility.Hidden;
                        break;
                    case 1:
                        m_stMessageNotification.ToolTip = "1 Notification";
                        m_inactiveImgNotification.Visibility = Visibility.Hidden;
                        m_activeImgNotification.Visibility = Visibility.Visible;
                        break;
                    default:
                        m_stMessageNotification.ToolTip = String.Format("{0} Notifications", messageCount);
                        m_inactiveImgNotification.Visibility = Visibility.Hidden;
                        m_activeImgNotification.Visibility = Visibility.Visible;
                        break;
                }
            }
            else
                m_stMessageNotification.Visibility = Visibility.Hidden;
        }
        #endregion

        /// <summary>
        /// Refreshes certificate, cipher and clock texts and rewires the notification handlers. An
        /// empty or null certificate shows "&lt;NOT LOADED&gt;", and the cipher name "NO TLS!" is
        /// shown as a warning instead of the secured text.
        /// </summary>
        public void UpdateStatusBar()
        {
            // update certificate always since per-session certificate can be loaded at any time - 11/2015 changes
            m_stCert.Content = String.Format("Certificate: {0}", (m_sessionComm.Certificate == string.Empty || m_sessionComm.Certificate == null) ? "<NOT LOADED>" : m_sessionComm.Certificate);
            if (m_sessionComm.CipherName == "NO TLS!")
                m_stCipher.Content = "TLS ENCRYPTION OFF!";
            else
                m_stCipher.Content = String.Format("TLS Secured ({0})", m_sessionComm.CipherName);
            UpdateStatusBarTime();

            // Each handler is removed before it is added, so repeated UpdateStatusBar calls leave
            // exactly one subscription; removing a handler that is not attached does nothing.
            m_stMessageNotification.MouseLeftButtonDown -= new MouseButtonEventHandler(M_stMessageNotification_MouseLeftButtonDown);
            m_stMessageNotification.MouseLeftButtonDown += new MouseButtonEventHandler(M_stMessageNotification_MouseLeftButtonDown);
            m_NotificationArea.m_btnCloseNotificationArea.Click -= new RoutedEventHandler(M_stMessageNotification_Close);
            m_NotificationArea.m_btnCloseNotificationArea.Click += new RoutedEventHandler(M_stMessageNotification_Close);
            m_NotificationArea.MessageCountChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(M_NotificationArea_MessageCountChanged);
            m_NotificationArea.MessageCountChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(M_NotificationArea_MessageCountChanged);
            m_NotificationArea.CloseNotificationsHandler = new melleVan.Core.Notification.NotificationControl.CloseNotifications(() => M_stMessageNotification_MouseLeftButtonDown(null, null));
            UpdateMessageNotification();
        }



        protected void UpdateStatusBarTime()
        {
            // Unit time is estimated locally, not queried: unitLoginTime plus the time elapsed
            // since the frame was created. Example: unit login 10:00, frame created 09:58 local,
            // now 10:03 local, so 5 minutes have passed and 10:05 is shown. SSH sessions hide the
            // label.
            if (m_sessionComm is SessionCommunication || m_sessionComm is ConfigClient)
            {
                // display unit time

                if (unitLoginTime == null)
                    return;

                DateTime servertimeT = (DateTime)unitLoginTime;
                TimeSpan s = DateTime.Now - sessionCreatedTime;
                DateTime timeT = servertimeT.Add(s);

                // Label prefix: "Box" for Box connections, "CC" for configuration clients.
                string type = (m_sessionComm is SessionCommunication ? "Box" : "CC");

                // update UI Thread: update tmzone direct ( with datetime), no more box query
                m_stTimezone.Content = String.Format("{0} Time: {1} ({2})", type, timeT.ToShortTimeString(), m_sessionComm.Timezone);
            }
            else m_stTimezone.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The clock timer is created in the constructor and the popup timer when the status bar
        /// loads; Dispose disposes whichever exist.
        /// </summary>
        protected System.Timers.Timer m_statusBarBoxClockTimer;
        protected System.Timers.Timer m_statusBarNotificationPopupTimer;

        /// <summary>
        /// Local time at construction, the base for the elapsed time added to unitLoginTime.
        /// </summary>
        private DateTime sessionCreatedTime;
        /// <summary>
        /// Stays null for SSH sessions, which never set it; UpdateStatusBarTime changes nothing
        /// while it is null.
        /// </summary>
        private DateTime? unitLoginTime = null;
    }
}
