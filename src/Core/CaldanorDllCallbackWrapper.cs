/*
 * Bridges a native library's cdecl callbacks to .NET events. The constructor binds one delegate
 * per callback to a protected method of this instance and keeps it in a field. CallbackWrapper
 * packs those same delegates into a DLL_CALLBACKS struct for marshaling to native code. When
 * native code calls one of the resulting function pointers, the matching method raises its event
 * with this object as source and forwards the native arguments unchanged, raw string pointers
 * included. The configuration events have raise methods but no slot in the struct, so only this
 * class or a derived class can fire them.
 */
using System;

namespace melleVan.Core
{
    public class CaldanorDllCallbackWrapper
    {
        /// <summary>
        /// Every delegate in this group is marked cdecl, so the marshaler builds function pointers
        /// that expect the caller to clean the stack. Parameter types and order must match the
        /// native signatures exactly. IntPtr parameters are passed through as raw pointers and are
        /// never converted to strings here.
        /// </summary>
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(
            System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate void OnPageAddedCallback(int iPageIndex, System.IntPtr strCaption);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(
            System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate void OnLastPageAddedCallback();
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(
            System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate void OnPageActivatedCallback(int iPageIndex, System.IntPtr strCaption);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(
            System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate void OnPageSetItemImageCallback(int iPageIndex, int iImageIndex);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(
            System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate void OnPageSetItemTextCallback(int iPageIndex, System.IntPtr strCaption);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(
            System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate void OnPageSetItemToolTipCallback(int iPageIndex, System.IntPtr strCaption);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(
            System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate void OnPageSetItemToolTipTitleCallback(int iPageIndex, System.IntPtr strCaption);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(
            System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate void OnPageEnableCallback(int iPageIndex, int enable);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(
            System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate void OnPageRemoveCallback(int iPageIndex);

        [System.Runtime.InteropServices.UnmanagedFunctionPointer(
            System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate void OnConnectStateChangedCallback(int newConnectState);

        /// <summary>
        /// The flags argument is a bit combination of RibbonButtonCallbackFlags, and it tells a
        /// handler which of strParam and intParam carry meaning for this call.
        /// </summary>
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(
            System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate void OnRibbonButtonCallback(uint idButton, System.IntPtr strParam, int intParam, uint flags);

        [System.Runtime.InteropServices.UnmanagedFunctionPointer(
            System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate void OnRibbonMessageCallback(System.IntPtr message);

        [System.Runtime.InteropServices.UnmanagedFunctionPointer(
            System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate void OnEnableRibbonRefreshCallback(int enable);

        [System.Runtime.InteropServices.UnmanagedFunctionPointer(
            System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate void OnMessageBoxCallback(System.IntPtr title, System.IntPtr message, System.IntPtr details);

        /// <summary>
        /// This is the only callback that returns a value to native code. The wrapper answers 0
        /// when no handler is attached.
        /// </summary>
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(
            System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate int OnModuleActiveQueryCallback(int checkAppAsWell);

        /// <summary>
        /// Carries one function pointer per callback. Because C# structs default to sequential
        /// layout, field order rather than field name decides which slot native code reads, so
        /// reordering or inserting fields changes which method a native call reaches.
        /// </summary>
        public struct DLL_CALLBACKS
        {
            public OnPageAddedCallback callbackPageAdded;
            public OnPageActivatedCallback callbackPageActivated;
            public OnPageSetItemImageCallback callbackPageSetItemImage;
            public OnPageSetItemTextCallback callbackPageSetItemText;
            public OnPageSetItemToolTipCallback callbackPageSetItemToolTip;
            public OnPageSetItemToolTipTitleCallback callbackPageSetItemToolTipTitle;
            public OnPageEnableCallback callbackPageEnable;
            public OnPageRemoveCallback callbackPageRemove;
            public OnConnectStateChangedCallback callbackConnectStateChanged;
            public OnRibbonButtonCallback callbackRibbonButton;
            public OnRibbonMessageCallback callbackRibbonMessage;
            public OnEnableRibbonRefreshCallback callbackEnableRibbonRefresh;
            /// <summary>
            /// Last-page-added sits here, after the ribbon fields, not next to page-added. Its
            /// position in the struct is what counts for native code, not its place among the
            /// delegate declarations above.
            /// </summary>
            public OnLastPageAddedCallback callbackLastPageAdded;
            public OnMessageBoxCallback callbackMessageBox;
            public OnModuleActiveQueryCallback callbackModuleActiveQuery;
        };

        /// <summary>
        /// Values are single bits and are meant to be OR-ed. For example, SetCaption | SetImage is
        /// 3, and Enable | SetCaption is 0x00010001. Each group sits in its own range: value
        /// setters in the low byte, selection at 0x100, and state at 0x10000.
        /// </summary>
        public enum RibbonButtonCallbackFlags : uint
        {
            SetCaption = 1,
            SetImage = 2,
            SetTooltip = 4,
            SetTooltipTitle = 8,
            SetIntValue = 0x00000010,
            SetStrValue = 0x00000020,
            /// <summary>
            /// Select and Unselect are separate bits, so a handler must decide for itself what to
            /// do if both are set at once.
            /// </summary>
            Select = 0x00000100,
            Unselect = 0x00000200,
            Enable = 0x00010000,
            Disable = 0x00020000,
            Hide = 0x00040000,
            /// <summary>
            /// The drop-down operations use bits 0x100000 to 0x400000, above the enable and hide
            /// range.
            /// </summary>
            AddDropDownItem = 0x100000,
            ClearDropDownItems = 0x200000,
            AddDropDownItem_X = 0x400000,
            /// <summary>
            /// The tab-button bits occupy the top nibble, so they combine with any lower group
            /// without overlapping it.
            /// </summary>
            SetTabButton = 0x10000000,
            DelTabButton = 0x20000000,
        }
        /// <summary>
        /// This is a label only. No callback or event in this class reads it.
        /// </summary>
        private string m_strName;
		
		/// <summary>
		/// Holding each delegate in a field keeps it reachable for as long as this wrapper lives. A
		/// delegate created only for the struct could be garbage-collected while native code still
		/// holds its pointer.
		/// </summary>
		private OnPageAddedCallback m_callbackOnPageAdded;
        private OnLastPageAddedCallback m_callbackOnLastPageAdded;
		private OnPageActivatedCallback m_callbackOnPageActivated;
        private OnPageSetItemImageCallback m_callbackOnSetItemImage;
        private OnPageSetItemTextCallback m_callbackOnSetItemText;
        private OnPageSetItemToolTipCallback m_callbackOnSetItemTooltip;
        private OnPageSetItemToolTipTitleCallback m_callbackOnSetItemTooltipTitle;
        private OnPageEnableCallback m_callbackOnPageEnable;
        private OnPageRemoveCallback m_callbackOnPageRemoved;
        private OnConnectStateChangedCallback m_callbackOnConnectStateChanged;
        private OnRibbonButtonCallback m_callbackOnRibbonButton;
        private OnRibbonMessageCallback m_callbackOnRibbonMessage;
        private OnEnableRibbonRefreshCallback m_callbackOnEnableRibbonRefresh;
        private OnMessageBoxCallback m_callbackOnMessageBox;
        private OnModuleActiveQueryCallback m_callbackOnModuleActiveQuery;


        public string Name
        {
            get { return m_strName;  }
            set { m_strName = value;  }
        }

        /// <summary>
        /// Only some of the delegates have getters. The tooltip, tooltip title, page remove and
        /// last-page-added delegates are reachable from outside only through CallbackWrapper.
        /// </summary>
        public OnPageAddedCallback PageAddedCallback
        {
            get { return m_callbackOnPageAdded; }
        }
        public OnPageActivatedCallback PageActivatedCallback
        {
            get { return m_callbackOnPageActivated; }
        }

        public OnPageSetItemImageCallback SetItemImageCallback
        {
            get { return m_callbackOnSetItemImage; }
        }

        public OnPageSetItemTextCallback SetItemTextCallback
        {
            get { return m_callbackOnSetItemText; }
        }

        public OnPageEnableCallback SetPageEnableCallback
        {
            get { return m_callbackOnPageEnable; }
        }

        public OnConnectStateChangedCallback ConnectStateChangedCallback
        {
            get { return m_callbackOnConnectStateChanged; }
        }

        public OnRibbonButtonCallback RibbonButtonCallback
        {
            get { return m_callbackOnRibbonButton; }
        }

        public OnRibbonMessageCallback RibbonMessageCallback
        {
            get { return m_callbackOnRibbonMessage; }
        }
        public OnEnableRibbonRefreshCallback EnableRibbonRefreshCallback
        {
            get { return m_callbackOnEnableRibbonRefresh; }

        }

        public OnMessageBoxCallback MessageBoxCallback
        {
            get { return m_callbackOnMessageBox; }

        }
        public OnModuleActiveQueryCallback ModuleActiveQueryCallback
        {
            get { return m_callbackOnModuleActiveQuery; }
        }
        /// <summary>
        /// Builds a new struct copy on every read, but each field refers to the same delegate
        /// instance held by this object. Repeated reads therefore yield identical pointers, and the
        /// wrapper must outlive any native use of them.
        /// </summary>
        public DLL_CALLBACKS CallbackWrapper
        {
            get { 
                // All fifteen fields must be assigned before the return, because the local struct
                // would otherwise not be definitely assigned and the getter would not compile.
                DLL_CALLBACKS dlgCbs;
                dlgCbs.callbackPageAdded = m_callbackOnPageAdded;
                dlgCbs.callbackPageActivated = m_callbackOnPageActivated;
                dlgCbs.callbackPageSetItemImage = m_callbackOnSetItemImage;
                dlgCbs.callbackPageSetItemToolTip = m_callbackOnSetItemTooltip;
                dlgCbs.callbackPageSetItemToolTipTitle = m_callbackOnSetItemTooltipTitle;
                dlgCbs.callbackPageSetItemText = m_callbackOnSetItemText;
                dlgCbs.callbackPageEnable = m_callbackOnPageEnable;
                dlgCbs.callbackPageRemove = m_callbackOnPageRemoved;
                dlgCbs.callbackConnectStateChanged = m_callbackOnConnectStateChanged;
                dlgCbs.callbackRibbonButton = m_callbackOnRibbonButton;
                dlgCbs.callbackRibbonMessage = m_callbackOnRibbonMessage;
                dlgCbs.callbackEnableRibbonRefresh = m_callbackOnEnableRibbonRefresh;
                dlgCbs.callbackLastPageAdded = m_callbackOnLastPageAdded;
                dlgCbs.callbackMessageBox = m_callbackOnMessageBox;
                dlgCbs.callbackModuleActiveQuery = m_callbackOnModuleActiveQuery;
                return dlgCbs;
            }
        }

        /// <summary>
        /// If several handlers subscribe, the multicast invocation returns the value from the last
        /// handler, and the earlier results are discarded.
        /// </summary>
        public delegate int OnModuleActiveQueryHandler(object source, int checkAppAsWell);
        public event OnModuleActiveQueryHandler OnModuleActiveQueryEvent;

        /// <summary>
        /// Each event receives the wrapper as source plus the native arguments verbatim. Handlers
        /// must decode IntPtr text themselves and should do so during the call.
        /// </summary>
        public delegate void OnPageAddedEventHandler(object source, int iPageIndex, System.IntPtr strCaption);
		public event OnPageAddedEventHandler OnPageAddedEvent;
        public delegate void OnLastPageAddedEventHandler(object source);
        public event OnLastPageAddedEventHandler OnLastPageAddedEvent;
        public delegate void OnPageActivatedEventHandler(object source, int iPageIndex, System.IntPtr strCaption);
        public event OnPageActivatedEventHandler OnPageActivatedEvent;
        public delegate void OnSetItemImageEventHandler(object source, int iPageIndex, int iImageIndex);
        public event OnSetItemImageEventHandler OnSetItemImageEvent;
        public delegate void OnSetItemTextEventHandler(object source, int iPageIndex, System.IntPtr strCaption);

        public event OnSetItemTextEventHandler OnSetItemTextEvent;

        public delegate void OnSetItemToolTipHanlder(object source, int iPageIdx, System.IntPtr txt);
        public event OnSetItemToolTipHanlder OnSetItemToolTipEvent;
        public delegate void OnSetItemToolTipTitleHandler(object source, int iPageIdx, System.IntPtr txt);
        public event OnSetItemToolTipTitleHandler OnSetItemToolTipTitleEvent;

        public delegate void OnPageEnabledHandler(object source, int iPageIndex, int enable);

        public event OnPageEnabledHandler OnPageEnableEvent;

        public delegate void OnPageRemoveHandler(object source, int iPageIndex);
        public event OnPageRemoveHandler OnPageRemoveEvent;

        public delegate void OnConnectStateChangedEventHandler(object source, int newConnectState);
        public event OnConnectStateChangedEventHandler OnConnectStateChangedEvent;
        /// <summary>
        /// The third parameter here carries the same value the native delegate calls intParam. It
        /// is forwarded unchanged, whatever the flags say it means.
        /// </summary>
        public delegate void OnRibbonButtonEventHandler(object source, uint idButton, System.IntPtr strCaption, int imageIndex, uint flags);
        public event OnRibbonButtonEventHandler OnRibbonButtonEvent;
        public delegate void OnRibbonMessageEventHandler(object source, System.IntPtr message);
        public event OnRibbonMessageEventHandler OnRibbonMessageEvent;
        public delegate void OnEnableRibbonRefreshHandler(object source, int enable);
        public event OnEnableRibbonRefreshHandler OnEnableRibbonRefreshEvent;

        public delegate void OnMessageBoxHandler(object source, System.IntPtr title, System.IntPtr message, System.IntPtr details);
        public event OnMessageBoxHandler OnMessageBoxEvent;

        /// <summary>
        /// Unlike the native-facing events, the configuration handlers take managed strings,
        /// because they are raised from managed code rather than through a function pointer.
        /// </summary>
        public delegate void OnConfigTabModuleCreatedHandler(object source, System.IntPtr moduleMainWnd, string fullPath,
            int iImageIndex, string strCaption);

        public delegate void OnConfigTabModuleRemoveHandler(object source, string fullPath);

        public delegate void OnConfigTabModuleActivateHandler(object source, string fullPath);
        public event OnConfigTabModuleCreatedHandler OnConfigTabModuleCreatedEvent;

        public event OnConfigTabModuleRemoveHandler OnConfigTabModuleRemoveEvent;
        public event OnConfigTabModuleActivateHandler OnConfigTabModuleActivateEvent;
        public delegate void OnConfigEnableTabCtrlHandler(object source, int enable);
        public event OnConfigEnableTabCtrlHandler OnConfigEnableTabCtrlEvent;
        /// <summary>
        /// Reuses the ribbon button signature, so a submodule dialog button carries the same id,
        /// pointer, int and flags layout as a ribbon button.
        /// </summary>
        public event OnRibbonButtonEventHandler OnConfigSubModuleDlgButtonEvent;

        /// <summary>
        /// Wires every native-facing delegate to its protected raise method. Afterwards
        /// CallbackWrapper returns a struct with no null slots, even when no event has subscribers.
        /// </summary>
        public CaldanorDllCallbackWrapper()
        {
            m_strName = "unnamed";
			m_callbackOnPageAdded = new OnPageAddedCallback(OnPageAdded);
            m_callbackOnLastPageAdded = new OnLastPageAddedCallback(OnLastPageAdded);
            m_callbackOnPageActivated = new OnPageActivatedCallback(OnPageActivated);
            m_callbackOnSetItemImage = new OnPageSetItemImageCallback(OnSetItemImage);
            m_callbackOnSetItemText = new OnPageSetItemTextCallback(OnSetItemText);
            m_callbackOnPageEnable = new OnPageEnableCallback(OnPageEnable);
            m_callbackOnPageRemoved = new OnPageRemoveCallback(OnPageRemove);
            m_callbackOnConnectStateChanged = new OnConnectStateChangedCallback(OnConnectStateChanged);
            m_callbackOnRibbonButton = new OnRibbonButtonCallback(OnRibbonButton);
            m_callbackOnRibbonMessage = new OnRibbonMessageCallback(OnRibbonMessage);
            m_callbackOnEnableRibbonRefresh = new OnEnableRibbonRefreshCallback(OnEnableRibbonRefresh);
            m_callbackOnSetItemTooltip = new OnPageSetItemToolTipCallback(OnSetItemTooltip);
            m_callbackOnSetItemTooltipTitle = new OnPageSetItemToolTipTitleCallback(OnSetItemTooltipTitle);
            m_callbackOnMessageBox = new OnMessageBoxCallback(OnMessageBox);
            m_callbackOnModuleActiveQuery = new OnModuleActiveQueryCallback(OnModuleActiveQuery);

        }

        /// <summary>
        /// Chains to the parameterless constructor first, so all delegates are created before the
        /// name replaces the default. A null name is stored as given.
        /// </summary>
        public CaldanorDllCallbackWrapper(string name) : this()
        {
            m_strName = name;
        }

        /// <summary>
        /// Native calls arrive here. With no subscribers, the call returns without doing anything,
        /// so the native side never needs to know whether anyone is listening.
        /// </summary>
        protected void OnPageAdded(int iPageIndex, System.IntPtr strCaption)
        {
            if (OnPageAddedEvent != null)
            {
                OnPageAddedEvent(this, iPageIndex, strCaption);
            }
        }

        /// <summary>
        /// Takes no arguments, so subscribers learn only that the sequence of page additions has
        /// finished, not which page came last.
        /// </summary>
        protected void OnLastPageAdded()
        {
            if (OnLastPageAddedEvent != null)
            {
                OnLastPageAddedEvent(this);
            }
        }
        protected void OnPageActivated(int iPageIndex, System.IntPtr strCaption)
        {
            if (OnPageActivatedEvent != null)
            {
                OnPageActivatedEvent(this, iPageIndex, strCaption);
            }
        }

        /// <summary>
        /// The image index is passed through without range checking against any image list.
        /// </summary>
        protected void OnSetItemImage(int iPageIndex, int iImageIndex)
        {
            if(OnSetItemImageEvent != null)
            {
                OnSetItemImageEvent(this, iPageIndex, iImageIndex);        
            }
        }
        protected void OnSetItemText(int iPageIndex, System.IntPtr strCaption)
        {
            if (OnSetItemTextEvent != null)
            {
                OnSetItemTextEvent(this, iPageIndex, strCaption);
            }
        }
        protected void OnSetItemTooltip(int iPageIdx, System.IntPtr strCaption)
        {
            if (OnSetItemToolTipEvent != null)
                OnSetItemToolTipEvent(this, iPageIdx, strCaption);
        }

        protected void OnSetItemTooltipTitle(int iPageIdx, System.IntPtr strCaption)
        {
            if (OnSetItemToolTipTitleEvent != null)
                OnSetItemToolTipTitleEvent(this, iPageIdx, strCaption);
        }

        /// <summary>
        /// enable stays an int rather than a bool, so a handler sees whatever nonzero value the
        /// native side sends.
        /// </summary>
        protected void OnPageEnable(int iPageIndex, int enable)
        {
            if(OnPageEnableEvent != null)
            {
                OnPageEnableEvent(this, iPageIndex, enable);
            }
        }

        /// <summary>
        /// Only the index is delivered. Any caption for the removed page has to be remembered by
        /// the handler from earlier events.
        /// </summary>
        protected void OnPageRemove(int iPageIndex)
        {
            if(OnPageRemoveEvent != null)
            {
                OnPageRemoveEvent(this, iPageIndex);
            }
        }

        protected void OnConnectStateChanged(int newConnectState)
        {
            if(OnConnectStateChangedEvent != null)
            {
                OnConnectStateChangedEvent(this, newConnectState);
            }
        }

        /// <summary>
        /// Raises OnRibbonButtonEvent with the four native arguments in the same order. Decoding
        /// the flags bits is left entirely to the subscribers.
        /// </summary>
        protected void OnRibbonButton(uint idButton, IntPtr strCaption, int imageIndex, uint flags)
        {
            if(OnRibbonButtonEvent != null)
            {
                OnRibbonButtonEvent(this, idButton, strCaption, imageIndex, flags);
            }
        }

        protected void OnRibbonMessage(IntPtr message)
        {
            if(OnRibbonMessageEvent != null)
            {
                OnRibbonMessageEvent(this, message);
            }
        }

        /// <summary>
        /// Like page enable, this forwards the int as received, and zero versus nonzero is for the
        /// handler to interpret.
        /// </summary>
        protected void OnEnableRibbonRefresh(int enable)
        {
            if(OnEnableRibbonRefreshEvent != null)
            {
                OnEnableRibbonRefreshEvent(this, enable);
            }
        }

        protected void OnMessageBox(IntPtr title, IntPtr message, IntPtr details)
        {
            if (OnMessageBoxEvent != null)
            {
                OnMessageBoxEvent(this, title, message, details);
            }
        }

        /// <summary>
        /// Returns the handler's answer straight to native code, for example 1 from a single
        /// handler that reports the module active. With no subscriber, the answer is 0, so native
        /// code treats an unobserved wrapper the same as a handler returning 0.
        /// </summary>
        protected int OnModuleActiveQuery(int checkAppAsWell)
        {
            if (OnModuleActiveQueryEvent != null)
            {
                return OnModuleActiveQueryEvent(this, checkAppAsWell);
            }

            return 0;
        }

        /// <summary>
        /// These configuration raise methods have no delegate or struct slot, and their protected
        /// access means only this class or a derived class can call them.
        /// </summary>
        protected void OnConfigTabModuleCreated(IntPtr moduleMainWnd, string fullPath, int iImageIndex, string strCaption)
        {
            if (OnConfigTabModuleCreatedEvent != null)
            {
                OnConfigTabModuleCreatedEvent(this, moduleMainWnd, fullPath, iImageIndex, strCaption);
            }
        }

        protected void OnConfigTabModuleRemove(string fullPath)
        {
            if (OnConfigTabModuleRemoveEvent != null)
            {
                OnConfigTabModuleRemoveEvent(this, fullPath);
            }
        }

        protected void OnConfigTabModuleActivate(string fullPath)
        {
            if (OnConfigTabModuleActivateEvent != null)
            {
                OnConfigTabModuleActivateEvent(this, fullPath);
            }
        }

        protected void OnConfigEnableTabCtrl(int enable)
        {
            if (OnConfigEnableTabCtrlEvent != null)
            {
                OnConfigEnableTabCtrlEvent(this, enable);
            }
        }

        /// <summary>
        /// Raises OnConfigSubModuleDlgButtonEvent, not OnRibbonButtonEvent. Ribbon button
        /// subscribers therefore see no submodule dialog button presses, even though the arguments
        /// have the same shape.
        /// </summary>
        protected void OnConfigSubModuleDlgButton(uint idButton, IntPtr strCaption, int imageIndex, uint flags)
        {
            if (OnConfigSubModuleDlgButtonEvent != null)
            {
                OnConfigSubModuleDlgButtonEvent(this, idButton, strCaption, imageIndex, flags);
            }
        }
    }
}
