/*
 * Runs the Admin management module. It builds a ribbon tab whose buttons and tree-order dropdown
 * call into the native ngadmin.dll, and it copies the admin data held there into the role, level,
 * range and admin lists of an AdminPage. LoadData reads counts, metadata and one tab-separated
 * record per admin instance from the DLL and merges them by mark and sweep, so objects that still
 * exist keep their identity and the rest are dropped. Edit, lock, delete and new-instance actions
 * go to the DLL first, then re-decode the affected instances or reload everything, and the page
 * tree is then rebuilt in the current order.
 */
namespace melleVan.Core
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows;
    using System.Windows.Forms;
    using melleVan.Controls;
    
    public class MCAdminModul : managedModule
    {
        /// <summary>
        /// The page this module drives; it holds the Roles, Levels, Ranges and Admins lists that
        /// LoadData fills, and it is also the module's visible control.
        /// </summary>
        private melleVan.Controls.AdminPage m_adminPage;
        /// <summary>
        /// Flat list of every decoded AdminInstance, kept beside the page's Admins list; FindAdmin
        /// searches it by ID so that a reload updates existing objects instead of creating new
        /// ones.
        /// </summary>
        protected AdminInstanceList m_allAdminInst;
        /// <summary>
        /// Icons cut from embedded strips in createCommonButtonsPanel; the MCA_Img constants index
        /// into it, so they depend on the order in which images are added there.
        /// </summary>
        protected System.Windows.Forms.ImageList m_ilSymbols;
        protected System.Windows.Forms.PhionaRibbonButton m_btnCommit;
        protected System.Windows.Forms.PhionaRibbonButton m_btnRollback;
        protected System.Windows.Forms.PhionaRibbonButton m_btnNew;
        protected System.Windows.Forms.PhionaRibbonButton m_btnLockAll;
        protected System.Windows.Forms.PhionaRibbonButton m_btnRefresh;
        protected System.Windows.Forms.PhionaRibbonButton m_btnSelectTree;
        protected System.Windows.Forms.PhionaRibbonButton m_btnTreeAdmin;
        protected System.Windows.Forms.PhionaRibbonButton m_btnTreeHierachy;
        protected System.Windows.Forms.PhionaRibbonButton m_btnTreeRole;
        protected System.Windows.Forms.PhionaRibbonButton m_btnTreeLevel;
        protected System.Windows.Forms.RibbonPanel m_panelTransact;
        protected System.Windows.Forms.RibbonPanel m_panelRefresh;
        protected System.Windows.Forms.RibbonPanel m_panelAction;
        /// <summary>
        /// Values are stored in the buttons' Tag, passed to the native ManagedModuleAction as a
        /// uint, and matched again by number in m_OnRibbonButtonCallbackEvent, so they must agree
        /// with the native side.
        /// </summary>
        private enum MCAdminButtonIDs : uint
        {
            
            MCA_WholeModule = 99,
            
            MCA_Activate = 1,
            
            MCA_Undo = 2,
            
            MCA_NewEntry = 3,
            
            MCA_Refresh = 4,
            
            MCA_LockAll = 5,
        }
        
        // Assets index for ribbon buttons' assets
        static int MCA_ImgActivate = 0;
        /// <summary>
        /// Index 0 and 1 are the two tiles taken from the config strip, 2 is the refresh icon, and
        /// the admin strip's tiles start at 3, followed by the lock-state tiles.
        /// </summary>
        static int MCA_ImgUndo = 1;
        static int MCA_ImgRefresh = 2;
        static int MCA_ImgOrderAdmin = 3;
        static int MCA_ImgOrderHier = 5;
        static int MCA_ImgOrderRole = 4;
        static int MCA_ImgOrderLvl = 4;
        static int MCA_ImgNewEntry = 6;
        static int MCA_ImgLockAll = 7;
        static int MCA_ImgUnlockAll = 8;
        /// <summary>
        /// Current tree order. It changes only through a dropdown click and is reapplied to the
        /// page after every reload, edit or new entry.
        /// </summary>
        private AdminTreeOrders m_TreeOrder = AdminTreeOrders.Admin;
        public AdminTreeOrders TreeOrder
        {
            get { return m_TreeOrder; }
        }
        /// <summary>
        /// Shared, static separator arrays for String.Split; the native data uses tabs between
        /// fields.
        /// </summary>
        public static Char[] m_splitTab = { '\t' };
        public static Char[] m_splitUScore = { '_' };
        public static Char[] m_splitComma = { ',' };
        public static Char[] m_splitSemicol = { ';' };
        public static Char[] m_splitNL = { '\n' };

        /// <summary>
        /// Sets the module identity used by the base class, creates the page and links it back to
        /// this module, and follows connection changes to recolour the page.
        /// </summary>
        public MCAdminModul(ISessionCommunication com)
            : base(com)
        {
            m_bIsNative = false;
            m_strModuleName = "Admin";
            m_moduleType = ModuleType.ModuleTypeMC;
            m_idMCModul = MCModules.Admin;

            m_adminPage = new melleVan.Controls.AdminPage();
            m_adminPage.Module = this;
            m_ctrlModule = m_adminPage;
            m_allAdminInst = new AdminInstanceList();

            ConnectionChanged += new OnConnectionChange(MCAdminModul_ConnectionChanged);
        }

        /// <summary>
        /// Uses the base class's active and inactive brushes so that the page background shows the
        /// connection state.
        /// </summary>
        private void MCAdminModul_ConnectionChanged(bool connected)
        {
            if (connected)
                m_adminPage.Background = m_brushBgActive;
            else
                m_adminPage.Background = m_brushBgInactive;
        }

        /// <summary>
        /// Clears everything before loading, so activation rebuilds all objects from scratch
        /// instead of merging into old ones the way Refresh does.
        /// </summary>
        public override void ModuleActivated()
        {
            base.ModuleActivated();
            if (Connected)
            {
                clearAllData();
                LoadData();
            }
        }

        /// <summary>
        /// Same full rebuild as on activation, but after a connection attempt finishes; nothing is
        /// loaded if the connection failed.
        /// </summary>
        public override void OnConnectComplete()
        {
            base.OnConnectComplete();
            if (Connected)
            {
                clearAllData();
                LoadData();
            }
        }

        /// <summary>
        /// Sets both the control cursor and the global override, so the wait cursor shows over
        /// every window; clearing the override to null restores normal cursor handling.
        /// </summary>
        protected override void OnBusyStateChanged()
        {
            if (Busy)
            {
                m_ctrlModule.Cursor = System.Windows.Input.Cursors.Wait;
                System.Windows.Input.Mouse.OverrideCursor = m_ctrlModule.Cursor;

            }
            else
            {
                m_ctrlModule.Cursor = System.Windows.Input.Cursors.Arrow;
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        #region Create ribbons panels
        /// <summary>
        /// The common panel must be created first, because it builds the three panels added here;
        /// they are added in order: action, refresh, transmit, then the base class's async-connect
        /// panel.
        /// </summary>
        protected override void createAllRibbonPanels()
        {
            createCommonButtonsPanel();
            createAsyncConnectPanel();

            m_rtModuleTab.AlignPanelsRight = 3;
            m_rtModuleTab.Panels.Add(m_panelAction);
            m_rtModuleTab.Panels.Add(m_panelRefresh);
            m_rtModuleTab.Panels.Add(m_panelTransact);
            m_rtModuleTab.Panels.Add(m_panelAsyncConnect);
        }

        protected void createCommonButtonsPanel()
        {
            // Image indices follow the order of the Add calls below: config tiles, refresh, admin
            // strip, lock strip.
            m_ilSymbols = new System.Windows.Forms.ImageList();
            m_ilSymbols.ColorDepth = ColorDepth.Depth32Bit;
            m_ilSymbols.ImageSize = DefaultIconTileSize;

            System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();

               Bitmap bmpSymbols = new Bitmap(myAssembly.GetManifestResourceStream("melleVan.Resources.icons_RibbonTabs.idb_config.png"));
               for (int x = 0; x < bmpSymbols.Width; x += DefaultIconTileSize.Width)
               {
                // Takes only the second and third tiles of the config strip (x / width equal to 1
                // or 2), which become images 0 and 1 for Activate and Undo.
                if ((x / DefaultIconTileSize.Width == 1) || (x / DefaultIconTileSize.Width == 2))
                    m_ilSymbols.Images.Add(
                        bmpSymbols.Clone(
                        new System.Drawing.Rectangle(x, 0, DefaultIconTileSize.Width, DefaultIconTileSize.Height),
                        bmpSymbols.PixelFormat));
               }

            bmpSymbols.Dispose();
               // Refresh
            bmpSymbols = new Bitmap(myAssembly.GetManifestResourceStream("melleVan.Resources.icons_RibbonTabs.idb_RefreshBig.png"));
               // Only the top-left tile of the refresh bitmap is used, which becomes image 2.
               m_ilSymbols.Images.Add(bmpSymbols.Clone(
                    new System.Drawing.Rectangle(0, 0, DefaultIconTileSize.Width, DefaultIconTileSize.Height),
                    bmpSymbols.PixelFormat));

            bmpSymbols.Dispose();
            bmpSymbols = new Bitmap(myAssembly.GetManifestResourceStream("melleVan.Resources.icons_RibbonTabs.idb_MCAdmin.png"));
            // Every tile of the admin strip is added, from image 3 upwards; these supply the
            // order, new-entry and lock icons.
            for (int x = 0; x < bmpSymbols.Width; x += DefaultIconTileSize.Width)
            {
                m_ilSymbols.Images.Add(
                    bmpSymbols.Clone(
                    new System.Drawing.Rectangle(x, 0, DefaultIconTileSize.Width, DefaultIconTileSize.Height),
                    bmpSymbols.PixelFormat));
            }

            bmpSymbols.Dispose();
            // Lock, Unlock
            bmpSymbols = new Bitmap(myAssembly.GetManifestResourceStream("melleVan.Resources.icons_RibbonTabs.idb_lock_state.png"));
            for (int x = 0; x < bmpSymbols.Width; x += DefaultIconTileSize.Width)
            {
                m_ilSymbols.Images.Add(
                    bmpSymbols.Clone(
                    new System.Drawing.Rectangle(x, 0, DefaultIconTileSize.Width, DefaultIconTileSize.Height),
                    bmpSymbols.PixelFormat));
                if (x == 1)
                {
                    break;
                }
            }

            bmpSymbols.Dispose();

            m_panelTransact = new System.Windows.Forms.RibbonPanel("Transmit");
            // Activate and Undo start disabled; their Enabled state is changed through the native
            // ribbon callback (m_OnRibbonButtonCallbackEvent), not here.
            m_btnCommit = new System.Windows.Forms.PhionaRibbonButton("Activate", m_ilSymbols.Images[MCA_ImgActivate]);
            m_btnCommit.Enabled = false;
            m_btnCommit.Click += new System.EventHandler(this.m_btnDefault_Click);
            m_btnCommit.Tag = MCAdminButtonIDs.MCA_Activate;
            m_panelTransact.Items.Add(m_btnCommit);
            m_btnRollback = new System.Windows.Forms.PhionaRibbonButton("Undo", m_ilSymbols.Images[MCA_ImgUndo]);
            m_btnRollback.Enabled = false;
            m_btnRollback.Click += new System.EventHandler(this.m_btnDefault_Click);
            m_btnRollback.Tag = MCAdminButtonIDs.MCA_Undo;
            m_panelTransact.Items.Add(m_btnRollback);

            m_panelRefresh = new System.Windows.Forms.RibbonPanel("Refresh");
            // The refresh button has its own handler and no Tag, so it reloads locally instead of
            // sending an action ID to the native module.
            m_btnRefresh = new System.Windows.Forms.PhionaRibbonButton("Refresh (F5)", m_ilSymbols.Images[MCA_ImgRefresh]);
            m_btnRefresh.Click += new System.EventHandler(this.m_btnRefresh_Click);
            m_panelRefresh.Items.Add(m_btnRefresh);

            m_panelAction = new System.Windows.Forms.RibbonPanel("Admin Configuratrion");

            // A dropdown with no text or image of its own; m_TreeOrderChanged copies the chosen
            // entry's text and image onto it.
            m_btnSelectTree = new PhionaRibbonButton();
            m_btnSelectTree.DropDownToMaxWidthOfItems = true;
            m_btnSelectTree.Style =System.Windows.Forms.RibbonButtonStyle.DropDown;
            m_panelAction.Items.Add(m_btnSelectTree);

            // Each order entry carries its AdminTreeOrders value in Tag, which m_TreeOrderChanged
            // reads; all four share that handler.
            m_btnTreeAdmin = new System.Windows.Forms.PhionaRibbonButton("Order by Admins", m_ilSymbols.Images[MCA_ImgOrderAdmin]);
            m_btnTreeAdmin.TextAlignment = System.Windows.Forms.TextAlignment.West;
            m_btnTreeAdmin.AlwaysSmall = true;
            m_btnTreeAdmin.Tag = AdminTreeOrders.Admin;
            m_btnSelectTree.DropDownItems.Add(m_btnTreeAdmin);
            m_btnTreeAdmin.Click += new System.EventHandler(this.m_TreeOrderChanged);

            m_btnTreeHierachy = new System.Windows.Forms.PhionaRibbonButton("Order by Hierarchy", m_ilSymbols.Images[MCA_ImgOrderHier]);
            m_btnTreeHierachy.TextAlignment = System.Windows.Forms.TextAlignment.West;
            m_btnTreeHierachy.AlwaysSmall = true;
            m_btnTreeHierachy.Tag = AdminTreeOrders.Hierachy;
            m_btnSelectTree.DropDownItems.Add(m_btnTreeHierachy);
            m_btnTreeHierachy.Click += new System.EventHandler(this.m_TreeOrderChanged);

            m_btnTreeRole = new System.Windows.Forms.PhionaRibbonButton("Order by Role", m_ilSymbols.Images[MCA_ImgOrderRole]);
            m_btnTreeRole.TextAlignment = System.Windows.Forms.TextAlignment.West;
            m_btnTreeRole.AlwaysSmall = true;
            m_btnTreeRole.Tag = AdminTreeOrders.Role;
            m_btnSelectTree.DropDownItems.Add(m_btnTreeRole);
            m_btnTreeRole.Click += new System.EventHandler(this.m_TreeOrderChanged);

            m_btnTreeLevel = new System.Windows.Forms.PhionaRibbonButton("Order by Level", m_ilSymbols.Images[MCA_ImgOrderLvl]);
            m_btnTreeLevel.TextAlignment = System.Windows.Forms.TextAlignment.West;
            m_btnTreeLevel.AlwaysSmall = true;
            m_btnTreeLevel.Tag = AdminTreeOrders.Level;
            m_btnSelectTree.DropDownItems.Add(m_btnTreeLevel);
            m_btnTreeLevel.Click += new System.EventHandler(this.m_TreeOrderChanged);

            // Simulates a click on "Order by Admins" so that the dropdown shows a caption and icon
            // from the start and the page gets an initial order; it must come after m_btnTreeAdmin
            // is created.
            m_TreeOrderChanged(m_btnTreeAdmin, null);

            m_btnNew = new System.Windows.Forms.PhionaRibbonButton("New Entry...", m_ilSymbols.Images[MCA_ImgNewEntry]);
            m_btnNew.Click += new System.EventHandler(this.m_btnNew_Click);
            m_panelAction.Items.Add(m_btnNew);

            m_btnLockAll = new System.Windows.Forms.PhionaRibbonButton("Lock All", m_ilSymbols.Images[MCA_ImgLockAll]);
            // Lock All goes through the generic handler, so its Tag ID is passed to the native
            // action dispatcher like Activate and Undo.
            m_btnLockAll.Click += new System.EventHandler(this.m_btnDefault_Click);
            m_btnLockAll.Tag = MCAdminButtonIDs.MCA_LockAll;
            m_panelAction.Items.Add(m_btnLockAll);
        }
        #endregion

        #region Wrappers for the native RibbonButton-callbacks that need to have our own handling
        /// <summary>
        /// The DLL creates the admin and writes its new ID into the 128-character buffer; a
        /// non-zero return means success, after which only that one instance is decoded and
        /// selected instead of reloading everything.
        /// </summary>
        private void m_btnNew_Click(object sender, System.EventArgs e)
        {
            // Create new admin in DLL and tell it to start edit mode!
            System.Text.StringBuilder AdminIDNew = new System.Text.StringBuilder(128);
            if (xNewAdmin(m_nativeManagedModule, AdminIDNew, AdminIDNew.Capacity) != 0)
            {
                Busy = true;
                updateAdminInst(AdminIDNew.ToString(), true);
                m_adminPage.TreeOrderChanged(m_TreeOrder);
                Busy = false;
            }
        }

        /// <summary>
        /// Generic handler for buttons tagged with an MCAdminButtonIDs value: the Tag is unboxed to
        /// its uint base type and sent to the native action dispatcher. A zero result means failure
        /// and the 256-character buffer holds text to show; otherwise all data is reloaded.
        /// </summary>
        private void m_btnDefault_Click(object sender, System.EventArgs e)
        {
            Busy = true;

            if (sender is System.Windows.Forms.PhionaRibbonButton)
            {
                StringBuilder sb = new StringBuilder(256);
                if (nativeModuleInterface.ManagedModuleAction(m_nativeManagedModule, (uint)((System.Windows.Forms.PhionaRibbonButton)sender).Tag, sb, sb.Capacity) == 0)
                {
                    melleVan.App.MessageBox(sb.ToString());
                }
                else
                {
                    LoadData();
                }
            }
            Busy = false;
        }

        /// <summary>
        /// Empties the four page lists and the flat instance list. Used before a full rebuild, on
        /// load failure and on dispose.
        /// </summary>
        private void clearAllData()
        {
            m_adminPage.Roles.Clear();
            m_adminPage.Levels.Clear();
            m_adminPage.Ranges.Clear();
            m_adminPage.Admins.Clear();
            m_allAdminInst.Clear();
        }

        /// <summary>
        /// Reloads without clearing first, so existing role, range and admin objects are updated in
        /// place and tree nodes bound to them stay.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            LoadData();
        }

        private void m_btnRefresh_Click(object sender, System.EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Ignores senders that are not ribbon buttons or whose Tag is not an AdminTreeOrders
        /// value. Otherwise it reorders the page, copies the entry's look onto the dropdown and
        /// stores the order for later reloads.
        /// </summary>
        private void m_TreeOrderChanged(object sender, System.EventArgs e)
        {
            Busy = true;
            if (sender is System.Windows.Forms.PhionaRibbonButton)
                if (((System.Windows.Forms.PhionaRibbonButton)sender).Tag is AdminTreeOrders)
                {
                    m_adminPage.TreeOrderChanged((AdminTreeOrders)((System.Windows.Forms.PhionaRibbonButton)sender).Tag);

                    // Set clicked Buttons text, image and remmeber IDs to update the dropdown-button
                    m_btnSelectTree.Text = ((System.Windows.Forms.PhionaRibbonButton)sender).Text;
                    m_btnSelectTree.Image = ((System.Windows.Forms.PhionaRibbonButton)sender).Image;
                    m_TreeOrder = (AdminTreeOrders)((System.Windows.Forms.PhionaRibbonButton)sender).Tag;
                }
            Busy = false;
        }
        #endregion

        /// <summary>
        /// Frees the three ribbon panels this class created and empties the data lists before the
        /// base class disposes the rest.
        /// </summary>
        public override void Disposing(bool disposing)
        {
            if (disposing)
            {
                if (m_panelTransact != null)
                {
                    m_panelTransact.Dispose();
                    m_panelTransact = null;
                }
                if (m_panelRefresh != null)
                {
                    m_panelRefresh.Dispose();
                    m_panelRefresh = null;
                }
                if (m_panelAction != null)
                {
                    m_panelAction.Dispose();
                    m_panelAction = null;
                }
                clearAllData();
            }
            base.Disposing(disposing);
        }

        /// <summary>
        /// The module never blocks closing; no check for unsaved changes is made here.
        /// </summary>
        public override bool canClose()
        {

            return true;
        }

        /// <summary>
        /// Called by the native side to update a ribbon button; the caption arrives as a pointer to
        /// an ANSI string. The numeric ID picks the managed button, and the caption, image index
        /// and flags are then applied by nativeModuleBase.OnRibbonButtonCallback.
        /// </summary>
        public void m_OnRibbonButtonCallbackEvent(object source, uint idButton, System.IntPtr caption, int imageIndex, uint flags)
        {
            string s = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(caption);

            System.Windows.Forms.PhionaRibbonItem realButton = null;
            System.Windows.Forms.ImageList.ImageCollection il = null;

            // The case values match MCAdminButtonIDs. The whole-module ID 99 and unknown IDs are
            // ignored.
            switch (idButton)
            {
                case 1:
                    realButton = m_btnCommit;
                    il = m_ilSymbols.Images;
                    break;
                case 2:
                    realButton = m_btnRollback;
                    il = m_ilSymbols.Images;
                    break;
                case 3:
                    realButton = m_btnNew;
                    il = m_ilSymbols.Images;
                    break;
                case 4:
                    realButton = m_btnRefresh;
                    il = m_ilSymbols.Images;
                    break;
                case 5:
                    realButton = m_btnLockAll;
                    il = m_ilSymbols.Images;
                    break;
                case 99:
                    return;
                default:
                    return;
            }

            nativeModuleBase.OnRibbonButtonCallback(realButton, il, s, imageIndex, flags);
        }

        /// <summary>
        /// The base wrapper must exist before the ribbon button event can be subscribed, so the
        /// base call comes first.
        /// </summary>
        protected override void createDllCallbackWrapper()
        {
            base.createDllCallbackWrapper();
            m_ctrlDLLWrapper.OnRibbonButtonEvent += new melleVan.Core.CaldanorDllCallbackWrapper.OnRibbonButtonEventHandler(this.m_OnRibbonButtonCallbackEvent);
        }

        /// <summary>
        /// Mark and sweep merge: every list is first marked unverified, each item the DLL still
        /// reports is re-verified or newly added, and RemoveUnverifiedAfterReload then drops the
        /// rest. The native calls must run in this order: load, counts, metadata, instance IDs,
        /// then one record per instance.
        /// </summary>
        private void LoadData()
        {
            Busy = true;
            m_adminPage.Roles.SetVerifyForReload();
            m_adminPage.Levels.SetVerifyForReload();
            m_adminPage.Ranges.SetVerifyForReload();
            m_adminPage.Admins.SetVerifyForReload();
            m_allAdminInst.SetVerifyForReload();

            // Kept at zero until allocation, so LoadDataFailure can tell whether there is
            // unmanaged memory to free.
            IntPtr roleIDs = IntPtr.Zero;
            IntPtr levels = IntPtr.Zero;
            IntPtr rangeIDs = IntPtr.Zero;

            StringBuilder errorMsg = new StringBuilder(256);

            // A zero return means the DLL failed to load; its message is shown and all managed
            // data is cleared.
            if (xLoadData(m_nativeManagedModule, errorMsg, errorMsg.Capacity) == 0)
            {
                melleVan.App.MessageBox(errorMsg.ToString());
                LoadDataFailure(roleIDs, levels, rangeIDs);
                return;
            }

            int cntAmdinInst = 0;
            int cntRole = 0;
            int cntLevel = 0;
            int cntRange = 0;
            int cntCluster = 0;
            // If the counts cannot be read, the data is cleared without a message.
            if (xGetDataCnt(m_nativeManagedModule, ref cntAmdinInst, ref cntRole, ref cntLevel, ref cntRange, ref cntCluster) == 0)
            {
                LoadDataFailure(roleIDs, levels, rangeIDs);
                return;
            }

            // The DLL fills plain 4-byte integer arrays, read back with Marshal.ReadInt32; for
            // example 3 roles need 12 bytes.
            int iSizeOfInt = 4;
            roleIDs = Marshal.AllocHGlobal(cntRole * iSizeOfInt);
            levels = Marshal.AllocHGlobal(cntLevel * iSizeOfInt);
            rangeIDs = Marshal.AllocHGlobal(cntRange * iSizeOfInt);

            // Fixed budgets per entry: 50 characters per role name and 1024 per range or cluster
            // string. For example 3 roles give a 150-character buffer for the tab-separated role
            // names.
            int maxRolesLen = cntRole * 50;
            int maxRangeLen = cntRange * 1024;
            int maxClusterLen = cntCluster * 1024;

            StringBuilder roles = new StringBuilder(maxRolesLen);
            StringBuilder ranges = new StringBuilder(maxRangeLen);
            StringBuilder clusters = new StringBuilder(maxClusterLen);

            // Fills the role ID, level and range ID arrays and the tab-separated role, range and
            // cluster name strings in one call.
            xGetMetaData(m_nativeManagedModule, roleIDs, roles, maxRolesLen, levels,
                            rangeIDs, ranges, maxRangeLen, clusters, maxClusterLen);

            // Role ID -1 is a local pseudo role "<All Operations>" that the DLL does not report;
            // it is added on first load and only re-verified afterwards, so the sweep keeps it.
            AdminRole AllRole = m_adminPage.Roles.GetRole(-1);
            if (AllRole == null)
                m_adminPage.Roles.Add(new AdminRole(this, -1, "<All Operations>"));
            else
                AllRole.SetVerifiedByReload();

            string[] aRoles = roles.ToString().Split(m_splitTab);

            // The i-th ID in the unmanaged array pairs with the i-th tab-separated name, so both
            // must come in the same order.
            for (int iRoleCnt = 0; iRoleCnt < cntRole; ++iRoleCnt)
            {
                int roleID = Marshal.ReadInt32(new IntPtr(roleIDs.ToInt64() + iRoleCnt * iSizeOfInt));
                AdminRole role = m_adminPage.Roles.GetRole(roleID);

                if (role != null)
                {
                    role.SetVerifiedByReload();
                    role.Name = aRoles[iRoleCnt];
                }
                else
                    m_adminPage.Roles.Add(new AdminRole(this, roleID, aRoles[iRoleCnt]));
            }
            m_adminPage.Roles.RemoveUnverifiedAfterReload();

            for (int iLevelCnt = 0; iLevelCnt < cntLevel; ++iLevelCnt)
            {
                int level = Marshal.ReadInt32(new IntPtr(levels.ToInt64() + iLevelCnt * iSizeOfInt));
                // Levels carry no name, only the numeric value, which also serves as their key.
                AdminLevel al = m_adminPage.Levels.GetLevel(this, level);

                if (al != null)
                {
                    al.SetVerifiedByReload();
                }
                else
                    m_adminPage.Levels.Add(new AdminLevel(this, level));
            }
            m_adminPage.Levels.RemoveUnverifiedAfterReload();

            // Reading GlobalRange looks up the range with AdminRange.GlobalID in the page's
            // Ranges.
            AdminRange rgGlob = GlobalRange;
            string[] aRanges = ranges.ToString().Split(m_splitTab);
            for (int iRangeCnt = 0; iRangeCnt < cntRange; ++iRangeCnt)
            {
                // If the range string splits into fewer names than cntRange, the extra IDs are
                // skipped instead of indexing past the array.
                if (iRangeCnt < aRanges.Length)
                {
                    int rangeID = Marshal.ReadInt32(new IntPtr(rangeIDs.ToInt64() + iRangeCnt * iSizeOfInt));
                    AdminRange range = m_adminPage.Ranges.GetRange(this, rangeID);

                    if (range != null)
                    {
                        range.SetVerifiedByReload();
                        range.Name = aRanges[iRangeCnt];
                        // The clusters of an existing range are marked unverified here so that the
                        // SetCluster calls below can re-verify them and the later sweep removes
                        // the rest; a new range starts with an empty list.
                        range.Clusters.SetVerifyForReload();
                    }
                    else
                        m_adminPage.Ranges.Add(new AdminRange(this, rangeID, aRanges[iRangeCnt]));
                }
            }
            m_adminPage.Ranges.RemoveUnverifiedAfterReload();

            // Each cluster string is handed with the whole range list to AdminCluster.SetCluster,
            // which attaches it to its range.
            string[] aClusters = clusters.ToString().Split(m_splitTab);
            for (int iClusterCnt = 0; iClusterCnt < cntCluster; ++iClusterCnt)
            {
                if (iClusterCnt < aClusters.Length)
                    AdminCluster.SetCluster(this, m_adminPage.Ranges, aClusters[iClusterCnt]);
            }
            foreach (AdminRange range in m_adminPage.Ranges)
            {
                if (range.Clusters != null)
                    range.Clusters.RemoveUnverifiedAfterReload();
            }

            // The unmanaged arrays are no longer needed once roles, levels and ranges have been
            // read into managed objects.
            Marshal.FreeHGlobal(roleIDs);
            Marshal.FreeHGlobal(levels);
            Marshal.FreeHGlobal(rangeIDs);

            // Already created TreeView Nodes are updated here!
            StringBuilder adminInstIDs = new StringBuilder(cntAmdinInst * 128);
            // Instance IDs come back separated by newlines, 128 characters per instance are
            // reserved, and each ID is then fetched as one tab-separated record.
            xGetAdminInstanceIDs(m_nativeManagedModule, adminInstIDs, adminInstIDs.Capacity);
            String[] aAdminInstIDs = adminInstIDs.ToString().Split('\n');

            StringBuilder adminInstData = new StringBuilder(2048);
            for (int iAdminInstCnt = 0; iAdminInstCnt < cntAmdinInst; ++iAdminInstCnt)
            {
                xGetAdminInst(m_nativeManagedModule, aAdminInstIDs[iAdminInstCnt], adminInstData, adminInstData.Capacity);
                // DecodeAdminInst updates the existing instance with that ID or creates and
                // registers a new one, and marks it verified, so the sweeps below keep only admins
                // that are still reported.
                DecodeAdminInst(adminInstData.ToString());
            }

            m_adminPage.Admins.RemoveUnverifiedAfterReload();
            m_allAdminInst.RemoveUnverifiedAfterReload();

            // Rebuilds the page tree from the merged lists in the order the user last chose.
            m_adminPage.TreeOrderChanged(m_TreeOrder);

            Busy = false;
        }

        /// <summary>
        /// Frees the three arrays only when they were allocated, checked through roleIDs alone,
        /// then clears all data and ends the busy state that LoadData started.
        /// </summary>
        private void LoadDataFailure(IntPtr roleIDs, IntPtr levels, IntPtr rangeIDs)
        {
            // Check if alloc'ed memory has to be freed
            if (roleIDs != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(roleIDs);
                Marshal.FreeHGlobal(levels);
                Marshal.FreeHGlobal(rangeIDs);
            }

            clearAllData();
            Busy = false;
        }

        /// <summary>
        /// Record layout by tab-separated position: 0 ID, 1 login, 2 full name, 3 auth method, 4
        /// shell, 5 level, 6 roles, 7 ACL, 8 scope, 9 lock state, 10 read-only, 11 disabled, 12
        /// edit-state letter. Returns the existing object with that ID, updated, or a new one.
        /// </summary>
        private AdminInstance DecodeAdminInst(string data)
        {
            string[] elements = data.Split(m_splitTab);
            AdminInstance inst = (AdminInstance)FindAdmin(elements[0]);
            if (inst == null)
            {
                // A new instance is given the page's Admins list; it is added to m_allAdminInst
                // only if no instance with that ID is there yet, to avoid duplicates.
                inst = new AdminInstance(this, elements[0], elements[1], m_adminPage.Admins, this);
                if (m_allAdminInst.GetAdminInst(elements[0]) == null)
                    m_allAdminInst.Add(inst);
            }
            else
            {
                inst.SetVerifiedByReload();
                inst.Login = elements[1];
            }
            // The owning Admin is re-verified along with the instance, so an admin survives the
            // sweep as long as one of its instances is reported.
            inst.InstanceOf.SetVerifiedByReload();

            // A missing field or a non-numeric value throws here; the fields already assigned
            // stay, the message names the ID, and the instance is still returned.
            try
            {
                Int32 cnt = 2;
                inst.FullName = elements[cnt++];
                inst.AuthMethod = elements[cnt++];
                inst.Shell = Convert.ToInt32(elements[cnt++]);
                inst.SetLevel(Convert.ToInt32(elements[cnt++]), m_adminPage.Levels);
                inst.SetRolesFromDllString(elements[cnt++], m_adminPage.Roles);
                inst.ACL = Convert.ToInt32(elements[cnt++]);
                inst.SetScopeFromDllString(elements[cnt++], m_adminPage.Ranges);
                inst.LockState = Convert.ToInt32(elements[cnt++]);
                // Flags arrive as integers; any non-zero value means true.
                inst.ReadOnly = Convert.ToInt32(elements[cnt++]) != 0;
                inst.Disabled = Convert.ToInt32(elements[cnt++]) != 0;
                // Single letters: "d" deleted, "c" modified, "n" new; any other text means no
                // pending edit.
                switch (elements[cnt++])
                {
                    case "d": inst.EditState = AdminInstance.AdminEditState.Deleted; break;
                    case "c": inst.EditState = AdminInstance.AdminEditState.Modified; break;
                    case "n": inst.EditState = AdminInstance.AdminEditState.New; break;
                    default: inst.EditState = AdminInstance.AdminEditState.None; break;
                }
            }
            catch (Exception)
            {
                melleVan.App.MessageBox(String.Format("Error fetching data for {0}", inst.ID));
            }
            return inst;
        }

        /// <summary>
        /// The bound data object decides the menu: an Admin or an AdminInstance builds its own, and
        /// any other item gets none. The menu is attached to the tree item through
        /// ContextMenuService.
        /// </summary>
        public void CreateContextMenu(System.Windows.Controls.TreeViewItem item)
        {
            Object target = item.DataContext;
            System.Windows.Controls.ContextMenu cm = null;
            if (target is Admin)
                cm = ((Admin)target).CreateContextMenu();
            else if (target is AdminInstance)
                cm = ((AdminInstance)target).CreateContextMenu();

            if (cm != null)
            {
                cm.PlacementTarget = item;
                item.SetValue(System.Windows.Controls.ContextMenuService.ContextMenuProperty, cm);
            }
        }

        /// <summary>
        /// Actions on a whole admin: edit and instance lock or unlock use its first instance, while
        /// delete asks once and then deletes every instance, reloading only if at least one delete
        /// succeeded.
        /// </summary>
        public void DoAdminAction(Admin admin, AdminAction action)
        {
            Busy = true;
            switch (action)
            {
                case AdminAction.Edit:
                    EditAdmin((AdminInstance)admin.GetFirstInstance);
                    break;

                case AdminAction.LockInst:
                    // Arguments are (unlock, all): 0,1 locks and 1,1 unlocks, with all set to 1
                    // for these instance-level actions.
                    LockAdmin((AdminInstance)admin.GetFirstInstance, 0, 1);
                    break;

                case AdminAction.UnlockInst:
                    LockAdmin((AdminInstance)admin.GetFirstInstance, 1, 1);
                    break;

                case AdminAction.Delete:
                    string str;
                    // The question names the instance count when the admin has more than one
                    // instance; for example 3 instances ask to delete "all 3 Instances".
                    if (!admin.IsSingleInstance) str = String.Format("Do you really want do delete all {0} Instances of {1}", admin.Admins.Count, admin.Login);
                    else str = String.Format("Do you really want to delete {0}", admin.Login);
                    if (melleVan.App.MessageBox(str, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        bool bDeleted = false;
                        foreach (AdminDataBase adi in admin.Admins)
                        {
                            if (adi is AdminInstance)
                            {
                                if (xDeleteAdmin(m_nativeManagedModule, ((AdminInstance)adi).ID) != 0)
                                {
                                    m_adminPage.TreeOrderChanged(m_TreeOrder);
                                    bDeleted = true;
                                }
                            }
                        }
                        if (bDeleted)
                            LoadData();
                    }
                    break;

                case AdminAction.NewInst:
                    System.Text.StringBuilder AdminIDNew = new StringBuilder(128);
                    // The DLL copies the admin into a new instance and writes its ID; on success
                    // everything is reloaded so that the new instance appears.
                    if (xNewInst(m_nativeManagedModule, admin.ID, AdminIDNew, AdminIDNew.Capacity) != 0)
                        LoadData();
                    break;
                default:
                    System.Windows.MessageBox.Show("Not yet implemented");
                    break;
            }
            Busy = false;
        }

        /// <summary>
        /// Same dispatch for one instance; Lock and Unlock pass all = 0, LockInst and UnlockInst
        /// pass all = 1, and delete reloads only after the DLL confirms.
        /// </summary>
        public void DoAdminAction(AdminInstance adminInst, AdminAction action)
        {
            Busy = true;
            switch (action)
            {
                case AdminAction.Edit:
                    EditAdmin(adminInst);
                    break;

                case AdminAction.Lock:
                    LockAdmin(adminInst, 0, 0);
                    break;

                case AdminAction.Unlock:
                    LockAdmin(adminInst, 1, 0);
                    break;

                case AdminAction.LockInst:
                    LockAdmin(adminInst, 0, 1);
                    break;

                case AdminAction.UnlockInst:
                    LockAdmin(adminInst, 1, 1);
                    break;

                case AdminAction.Delete:
                    String str = String.Format("Do you really want to delete {0}", adminInst.Login);
                    if (melleVan.App.MessageBox(str, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        if (xDeleteAdmin(m_nativeManagedModule, adminInst.ID) != 0)
                            LoadData();
                    }
                    break;

                case AdminAction.NewInst:
                    System.Text.StringBuilder AdminIDNew = new StringBuilder(128);
                    if (xNewInst(m_nativeManagedModule, adminInst.ID, AdminIDNew, AdminIDNew.Capacity) != 0)
                        LoadData();
                    break;
                default:
                    System.Windows.MessageBox.Show("Not yet implemented");
                    break;
            }
            Busy = false;
        }

        #region Direct native calls
        [DllImport("ngadmin.dll", EntryPoint = "AdminLoadData", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int xLoadData(IntPtr module, System.Text.StringBuilder errorMsg, int maxLenErrMsg);

        [DllImport("ngadmin.dll", EntryPoint = "AdminGetDataCnt", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int xGetDataCnt(IntPtr module, ref Int32 cntAmdinInst, ref Int32 cntRole, ref Int32 cntLevel, ref Int32 cntRange, ref Int32 cntCluster);

        [DllImport("ngadmin.dll", EntryPoint = "AdminGetAdminInstanceIDs", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int xGetAdminInstanceIDs(IntPtr module, System.Text.StringBuilder stringData, int maxLenString);

        [DllImport("ngadmin.dll", EntryPoint = "AdminGetAdminInst", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int xGetAdminInst(IntPtr module, string adminID, System.Text.StringBuilder stringData, int maxLenString);

        [DllImport("ngadmin.dll", EntryPoint = "AdminGetMetaData", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int xGetMetaData(IntPtr module, IntPtr roleIDs, StringBuilder roles, int maxRolesLen, IntPtr levels,
                            IntPtr rangeIDs, StringBuilder ranges, int maxRangeLen, StringBuilder clusterNames, int maxClusterLen);

        [DllImport("ngadmin.dll", EntryPoint = "AdminEditAmdin", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int xEditAmdin(IntPtr module, string adminID);

        [DllImport("ngadmin.dll", EntryPoint = "AdminLockAdmin", CallingConvention = CallingConvention.Cdecl)]
        protected static extern void xLockAdmin(IntPtr module, string adminID, int unlock, int all);

        [DllImport("ngadmin.dll", EntryPoint = "AdminLockAll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int xLockAll(IntPtr module);

        [DllImport("ngadmin.dll", EntryPoint = "AdminNewAdmin", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int xNewAdmin(IntPtr module, StringBuilder adminID, int maxLenString);

        [DllImport("ngadmin.dll", EntryPoint = "AdminNewInstance", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int xNewInst(IntPtr module, string existingAdminID, StringBuilder adminID, int maxLenString);

        [DllImport("ngadmin.dll", EntryPoint = "AdminDeleteAdmin", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int xDeleteAdmin(IntPtr module, string adminID);

        [DllImport("ngadmin.dll", EntryPoint = "ClusterNameAddDesc", CallingConvention = CallingConvention.Cdecl)]
        protected static extern void xClusterNameAddDesc(IntPtr module, string cluster, string range, System.Text.StringBuilder output, int maxLenString);
        #endregion

        /// <summary>
        /// After the native lock call, every instance of the same admin is re-read and decoded,
        /// because the lock state of the siblings can change too. Decoding updates the existing
        /// objects in place, which the assert checks by comparing them to the enumerated instance.
        /// </summary>
        public void LockAdmin(AdminInstance adminInst, int unlock, int all)
        {
            xLockAdmin(m_nativeManagedModule, adminInst.ID, unlock, all);
            StringBuilder adminInstData = new StringBuilder(2048);
            Admin admin = adminInst.InstanceOf;
            foreach (AdminInstance adi in admin.Admins)
            {
                if (xGetAdminInst(m_nativeManagedModule, adi.ID, adminInstData, adminInstData.Capacity)>0)
                {
                    AdminInstance newInst = DecodeAdminInst(adminInstData.ToString());
                    newInst.NotifyAllPropertyChanged();
                    Assert.AreEqual<AdminInstance>(newInst, adi);
                }
            }
            admin.NotifyAllPropertyChanged();
        }

        /// <summary>
        /// A zero return from the native edit means nothing changed; otherwise only this instance
        /// is re-decoded, selected and the tree re-sorted, with no full reload.
        /// </summary>
        public void EditAdmin(AdminInstance adminInst)
        {
            if (xEditAmdin(m_nativeManagedModule, adminInst.ID) == 0)
                return;
            updateAdminInst(adminInst.ID, true);
            m_adminPage.TreeOrderChanged(m_TreeOrder);
        }

        /// <summary>
        /// A positive return means the 2048-character buffer holds a record; it is decoded into the
        /// existing or a new instance, optionally selected, and all its bindings are notified.
        /// </summary>
        protected void updateAdminInst(string adminID, bool select)
        {
            StringBuilder adminInstData = new StringBuilder(2048);
            if (xGetAdminInst(m_nativeManagedModule, adminID, adminInstData, adminInstData.Capacity) > 0)
            {
                AdminInstance inst = DecodeAdminInst(adminInstData.ToString());
                if (select)
                    inst.IsSelected = true;
                inst.NotifyAllPropertyChanged();
            }
        }


        /// <summary>
        /// Linear search by exact, case-sensitive ID over the flat instance list; returns null when
        /// no instance matches.
        /// </summary>
        protected AdminInstance FindAdmin(string adminID)
        {
            foreach (AdminInstance inst in m_allAdminInst)
            {
                if (inst.ID == adminID)
                    return inst;
            }
            return null;
        }

        public AdminRange GlobalRange
        {
            get { return m_adminPage.Ranges.GetRange(this, AdminRange.GlobalID); }
        }

        public AdminRangeList AllRanges
        {
            get { return m_adminPage.Ranges; }
        }

        /// <summary>
        /// The DLL writes the cluster name with its description into a 1024-character buffer, which
        /// is returned as is.
        /// </summary>
        public string ClusterNameAddDesc(string cluster, string range)
        {
            StringBuilder outPut = new StringBuilder(1024);

            xClusterNameAddDesc(m_nativeManagedModule, cluster, range, outPut, outPut.Capacity);

            return outPut.ToString();
        }

        #region Create the correspondent C#-Enumeration-Code to our enumeration MCModules int C++ ("Ids.h":
        /// <summary>
        /// Identifies the module to the native side by the shared MCModules value.
        /// </summary>
        public override uint EnumCode 
        { 
            get {return (uint)melleVan.Core.MCModules.Admin;}
        }
        #endregion

        protected override void OnModuleCreated()
        {
            // Overridden for future extensions
        }
    }
}
