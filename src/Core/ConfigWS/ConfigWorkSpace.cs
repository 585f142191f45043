/*
 * Wraps the native workspace root. getDefaultWorkspace asks ngadmin.dll for the default workspace
 * of a window, reports load errors through the given module, and registers managed delegates that
 * native code calls back. Those callbacks forward to public events. ConfigWorkSpace also provides
 * recursive lookups over the entry tree by key, by path and by type, each walking the tree through
 * GetEntry, so every visit creates new wrapper objects. ConfigWSAction wraps an action entry whose
 * action text is read from native code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;


namespace melleVan.Core.ConfigWS
{

    public class ConfigWorkSpace : ConfigWSContainer
    {

        /// <summary>
        /// Marshalled delegates handed to native code must stay reachable while native code can
        /// call them. Holding them in instance fields ties their lifetime to this workspace object.
        /// </summary>
        public ConfigWSRefreshAllCallback m_refreshAllCallback = null;
        public ConfigWSRefreshCallback m_refreshCallback = null;
        public ConfigWSEditCallback m_editCallback = null;
        public ConfigWSNavigateCallback m_navCallback = null;
        public ConfigWSNavigateToSlicedConfPage m_navSlicedCallback = null;
        public ConfigWSActionStateCallback m_actionCallback = null;

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int CWS_ConfScriptAction(IntPtr objRef, string fullkey, System.Text.StringBuilder errMsg, int errLen);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int CWS_SetWorkspaceCallbacks(IntPtr objRef, ConfigWSRefreshAllCallback refreshAllCallback,
                                                                           ConfigWSRefreshCallback refreshCallback,
                                                                           ConfigWSEditCallback editCallback,
                                                                           ConfigWSNavigateToSlicedConfPage sliceCallback,
                                                                           ConfigWSActionStateCallback actionCallback);
        
        /// <summary>
        /// Raw entry point with no check on the pointer. The instance method SetBusy adds the zero
        /// check.
        /// </summary>
        [DllImport("ngadmin.dll", EntryPoint = "CWS_SetBusy", CallingConvention = CallingConvention.Cdecl)]
        public static extern void xSetBusy(IntPtr obj, int value);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CWS_GetDefaultWorkspace(IntPtr hWnd, System.Text.StringBuilder strErrorMessage, int iErrorMessageLength);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int CWS_OpenConfPage(IntPtr objRef, string nodePath, string nodeName);

        /// <summary>
        /// This import and the three after it are static and take a window handle rather than a
        /// workspace reference.
        /// </summary>
        [DllImport("ngadmin.dll", EntryPoint = "CWS_ChangeConfigNGPage", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ChangeConfigNGPage(IntPtr wnd, int state);

        [DllImport("ngadmin.dll", EntryPoint = "CWS_QueryModifiedNGPages", CallingConvention = CallingConvention.Cdecl)]
        public static extern int QueryModifiedNGPages(IntPtr wnd);

        [DllImport("ngadmin.dll", EntryPoint = "CWS_CancelAutoCommit", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CancelAutoCommit(IntPtr wnd);

        [DllImport("ngadmin.dll", EntryPoint = "CWS_SetNGButtons", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetNGButtons(IntPtr wnd);

        /// <summary>
        /// Returns null on every failure. An empty error buffer means a silent null. Otherwise the
        /// text is split at "&lt;details&gt;": the part before it is the message and the part after
        /// it is the comment. For example, "Load failed&lt;details&gt;- reason" gives message "Load
        /// failed" and comment "- reason". Exactly two comment strings suppress the dialog, and any
        /// other comment is shown.
        /// </summary>
        public static ConfigWorkSpace getDefaultWorkspace(IntPtr hWnd, ConfigModule parentModule)
        {
            StringBuilder sb = new StringBuilder(1024);
            IntPtr ptrWS = CWS_GetDefaultWorkspace(hWnd, sb, sb.Capacity);
            if (ptrWS == IntPtr.Zero)
            {
                if (sb.Length != 0)
                {
                    // debugging with description
                    string smsg = sb.ToString();
                    if (smsg.Contains("<details>"))
                    {
                        int didx = smsg.IndexOf("<details>");
                        string message = smsg.Substring(0, didx);
                        // Skips past the "<details>" tag, which is 9 characters long.
                        didx += 9; // length of details for next step                        
                        string comment = smsg.Substring(didx, smsg.Length - didx);
                        
                        //
                        // ignore unknown cnc commands (backward compatibility)
                        //
                        if (comment == "- Unknown Command : wsget") 
                        {}
                        else if (comment == "- ws /opt/norlalio/modules/workspaces/boxconf.ws: No such file or directory")
                        {}
                        else
                            parentModule.ModuleMessageBox(message, comment, "Error while loading ConfigWorkspace");
                    }
                    else
                    {
                        // Without a "<details>" tag, the whole text is shown as the message with
                        // an empty comment.
                        parentModule.ModuleMessageBox(smsg, "", "Error while loading ConfigWorkspace");
                    }
                }    
                return null;
            }

            // The constructor creates the delegate fields, so callbacks can only be registered
            // after construction. m_navCallback is not among the delegates passed here.
            ConfigWorkSpace wksp = new ConfigWorkSpace(ptrWS);
            CWS_SetWorkspaceCallbacks(wksp.m_nativeObjRef, wksp.m_refreshAllCallback,
                                                                      wksp.m_refreshCallback,
                                                                      wksp.m_editCallback,
                                                                      wksp.m_navSlicedCallback,
                                                                      wksp.m_actionCallback);

            return wksp;
        }

        public ConfigWorkSpace(IntPtr objRef)
            : base(objRef)
        {
            m_refreshAllCallback = new ConfigWSRefreshAllCallback(RefreshAllCallback);
            m_refreshCallback = new ConfigWSRefreshCallback(RefreshCallback);
            m_editCallback = new ConfigWSEditCallback(EditCallback);
            m_navCallback = new ConfigWSNavigateCallback(this.NavigateCallback);
            m_navSlicedCallback = new ConfigWSNavigateToSlicedConfPage(NavigateSlicedCallback);
            m_actionCallback = new ConfigWSActionStateCallback(ActionStateCallback);
        }
        ~ConfigWorkSpace()
        {
        }
        /// <summary>
        /// Calls native code only when a native reference is present. Otherwise nothing happens.
        /// </summary>
        public void SetBusy(int value)
        {
            if (m_nativeObjRef != IntPtr.Zero)
            {
                xSetBusy(m_nativeObjRef, value);
            }
        }

        /// <summary>
        /// Returns the native result code unchanged. The error buffer is filled by native code but
        /// not returned to the caller.
        /// </summary>
        public int ExecuteAction(string fullkey)
        {
            StringBuilder error = new System.Text.StringBuilder(1024);
            int res = CWS_ConfScriptAction(m_nativeObjRef, fullkey, error, error.Capacity);
            return res;
        }
        public void OpenConfPage( string nodePath, string nodeName)
        {
            CWS_OpenConfPage(m_nativeObjRef, nodePath, nodeName);
        }

	    // object events ..................
	    public event ConfigWSRefreshAllCallback OnRefreshAll;
        public event ConfigWSRefreshCallback OnRefresh;
        public event ConfigWSEditCallback OnEditEntry;
        public event ConfigWSNavigateCallback OnNavigate;
        public event ConfigWSNavigateToSlicedConfPage OnSlicedPage;
        public event ConfigWSActionStateCallback OnActionState;

	    // callback caller
        internal int EditCallback(string fullkey)
        {
            if (OnEditEntry != null)
            { return OnEditEntry(fullkey); }
            return 0;
	    }
	    internal void RefreshCallback(string fullkey)
        {
            if (OnRefresh != null)
                OnRefresh(fullkey);
	    }
	    /// <summary>
	    /// If nobody has subscribed to OnRefreshAll, it calls Debugger.Break instead of refreshing.
	    /// </summary>
	    internal void RefreshAllCallback()
        {
		    if( OnRefreshAll != null)
			    OnRefreshAll();
		    else
			    System.Diagnostics.Debugger.Break();
	    }
	    internal int NavigateCallback(string key)
        {
		    if( OnNavigate != null)
			    return OnNavigate(key);
		    return 0;
	    }
	    internal void ActionStateCallback(int state)
        {
		    if( OnActionState != null)
			    OnActionState(state);
	    }
	    /// <summary>
	    /// Passes all six native arguments through to OnSlicedPage unchanged and returns its
	    /// result, or 0 without a subscriber.
	    /// </summary>
	    internal int NavigateSlicedCallback(IntPtr hwnd, IntPtr evt, string title, string path, string siblingPaths, string siblingTitles)
        {
		    if( OnSlicedPage != null)
            {
			    return OnSlicedPage(hwnd, evt, title, path, siblingPaths, siblingTitles);
            }
		    return 0;
	    }

        public T find<T>(string fullkey) where T: ConfigWSEntry
        {
            return this.find<T>(this, fullkey);
        }
        /// <summary>
        /// Depth-first search in child order. FullKey is compared on every entry of any type before
        /// recursing. Only SUPERNODE, GROUP, SECTION and DIRNODE entries are descended into. A key
        /// match whose entry is not a T gives null at once, and the search stops there rather than
        /// continuing.
        /// </summary>
        public T find<T>(ConfigWSContainer container, string fullkey) where T:ConfigWSEntry
        {
            ConfigWSEntry retEntry = null;

            for (int i = 0; i < container.EntriesCount; i++)
            {
                ConfigWSEntry entry = container.GetEntry(i);
                if (entry.FullKey == fullkey)
                {
                    return entry as T;
                }

                switch (entry.Type)
                {
                    case ConfigWSEntry.ConfigWSEntryType.SUPERNODE:
                    case ConfigWSEntry.ConfigWSEntryType.GROUP:
                    case ConfigWSEntry.ConfigWSEntryType.SECTION:
                    case ConfigWSEntry.ConfigWSEntryType.DIRNODE:
                        retEntry = this.find<T>(entry as ConfigWSContainer, fullkey);
                        if (retEntry != null)
                            return retEntry as T;
                        break;
                }
            }

            return null;
        }

        public IEnumerable<ConfigWSEntry> findAll(ConfigWSEntry.ConfigWSEntryType type)
        {
            return findAll(this, type);
        }
        /// <summary>
        /// Checks only the direct children of the container and does not recurse. It is an
        /// iterator, so GetEntry runs while the caller enumerates, not when findAll is called.
        /// </summary>
        public IEnumerable<ConfigWSEntry> findAll(ConfigWSContainer container, ConfigWSEntry.ConfigWSEntryType type)
        {
            for (int i = 0; i < container.EntriesCount; i++)
			{
				ConfigWSEntry entry = container.GetEntry(i);
				if(entry.Type == type)
					yield return entry;
			}
        }

        public ConfigWSEntry findNodeFromPath(string path)
        {
            return this.findNodeFromPath(this, path);
        }
        /// <summary>
        /// Matches on Path, and only for NODE and DIRNODE entries. Disabled SUPERNODE, GROUP and
        /// SECTION entries are skipped together with their whole subtree. A DIRNODE is tested
        /// itself before its children and is not checked for Disabled. The first match in
        /// depth-first order wins.
        /// </summary>
        public ConfigWSEntry findNodeFromPath(ConfigWSContainer container, string path)
        {
            ConfigWSEntry retEntry = null;

            for (int i = 0; i < container.EntriesCount; i++)
            {
                ConfigWSEntry entry = container.GetEntry(i);

                switch (entry.Type)
                {
                    case ConfigWSEntry.ConfigWSEntryType.SUPERNODE:
                    case ConfigWSEntry.ConfigWSEntryType.GROUP:
                    case ConfigWSEntry.ConfigWSEntryType.SECTION:
                        if (entry.Disabled)
                        {
                            // nothing to do
                            continue;
                        }
                        retEntry = this.findNodeFromPath(entry as ConfigWSContainer, path);
                        if (retEntry != null)
                            return retEntry;
                        break;
                    case ConfigWSEntry.ConfigWSEntryType.NODE:
                        // GetEntry builds a ConfigWSNode for every NODE type, so this cast yields
                        // a node.
                        if ((entry as ConfigWSNode).Path == path)
                            return entry;
                        break;
                    case ConfigWSEntry.ConfigWSEntryType.DIRNODE:
                        if ((entry as ConfigWSDirNode).Path == path)
                            return entry;
                        retEntry = this.findNodeFromPath(entry as ConfigWSContainer, path);
                        if (retEntry != null)
                            return retEntry;
                        break;
                }
            }

            return null;
        }

        public ConfigWSEntry find(string key)
        {
            return find(this, key);
        }
        /// <summary>
        /// Only NODE and SUPERNODE keys are compared. GROUP, SECTION and DIRNODE entries are
        /// searched into but never returned themselves. A matching SUPERNODE returns its
        /// GetFirstNode result rather than the supernode itself, and that result may be null.
        /// </summary>
        public ConfigWSEntry find(ConfigWSContainer container, string key)
        {
            ConfigWSEntry retEntry = null;

            for (int i = 0; i < container.EntriesCount; i++)
            {
                ConfigWSEntry entry = container.GetEntry(i);
                switch (entry.Type)
                {
                    case ConfigWSEntry.ConfigWSEntryType.SUPERNODE:
                        // The key is checked before descending, so a supernode matching the key
                        // hides any deeper node with the same key.
                        if (entry.FullKey == key)
                        {
                            ConfigWSContainer superNode = entry as ConfigWSContainer;
                            return superNode.GetFirstNode();
                        }
                        retEntry = this.find(entry as ConfigWSContainer, key);
                        if (retEntry != null)
                            return retEntry;
                        break;
                    case ConfigWSEntry.ConfigWSEntryType.GROUP:
                    case ConfigWSEntry.ConfigWSEntryType.SECTION:
                    case ConfigWSEntry.ConfigWSEntryType.DIRNODE:
                        retEntry = this.find(entry as ConfigWSContainer, key);
                        if (retEntry != null)
                            return retEntry;
                        break;
                    case ConfigWSEntry.ConfigWSEntryType.NODE:
                        if (entry.FullKey == key)
                            return entry;
                        break;
                }
            }

            return null;
        }
 
        public ConfigWSNode findNode(string key)
        {
            return findNode(this, key);
        }
        /// <summary>
        /// Same walk and rules as find(container, key), but typed to ConfigWSNode, so no cast is
        /// needed at the call site.
        /// </summary>
        public ConfigWSNode findNode(ConfigWSContainer container, string key)
        {
            ConfigWSNode retEntry = null;

            for (int i = 0; i < container.EntriesCount; i++)
            {
                ConfigWSEntry entry = container.GetEntry(i);
                switch (entry.Type)
                {
                    case ConfigWSEntry.ConfigWSEntryType.SUPERNODE:
                        if (entry.FullKey == key)
                        {
                            ConfigWSContainer superNode = entry as ConfigWSContainer;
                            return superNode.GetFirstNode();
                        }
                        retEntry = this.findNode(entry as ConfigWSContainer, key);
                        if (retEntry != null)
                            return retEntry;
                        break;
                    case ConfigWSEntry.ConfigWSEntryType.GROUP:
                    case ConfigWSEntry.ConfigWSEntryType.SECTION:
                    case ConfigWSEntry.ConfigWSEntryType.DIRNODE:
                        retEntry = this.findNode(entry as ConfigWSContainer, key);
                        if (retEntry != null)
                            return retEntry;
                        break;
                    case ConfigWSEntry.ConfigWSEntryType.NODE:
                        if (entry.FullKey == key)
                            return entry as ConfigWSNode;
                        break;
                }
            }

            return null;
        }

    }

    /// <summary>
    /// An action entry whose Action text is copied from native code into a 1024-capacity buffer.
    /// Action stays null until loadObjectData has run.
    /// </summary>
    public class ConfigWSAction : ConfigWSEntry
    {
        protected string m_action = null;
        [DllImport("ngadmin.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern int CWSAction_GetObjectData(IntPtr objRef, StringBuilder action, int actionLen);

        public string Action
        {
            get { return m_action; }
        }

        public ConfigWSAction(IntPtr objRef)
            : base(objRef)
        {
        }

        protected override void loadObjectData()
        {
            base.loadObjectData();

            StringBuilder action = new StringBuilder(1024);
            CWSAction_GetObjectData(m_nativeObjRef, action, 1024);
            m_action = action.ToString();
        }

        public override string ToString()
        {
            // Appends a tab and the action in double quotes to the base text.
            return base.ToString() + String.Format("\tAction=\"{0}\"", m_action);
        }

    }
}
