/*
 * Holds the connection and ribbon plumbing shared by native modules. A DLL callback wrapper
 * delivers connect-state, message box and active-query events. A connect-state code updates the
 * connect button's text, icon and tooltip, sets Connected and UserControlsEnabled, raises
 * ConnectionChanged, and shows or hides every other panel on the module tab. The static ribbon
 * callback applies a bit-flag request from the native side to one ribbon item, switching to the
 * item's UI thread first when needed. Created is true only in the Created creation state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Reflection;
using System.Drawing;

namespace melleVan.Core
{
    public delegate void OnConnectionChange(bool connected);

    public abstract class nativeModuleBase : phionaModule
    {


        protected nativeCreationState m_creationState;


        protected CaldanorDllCallbackWrapper m_ctrlDLLWrapper;

        /// <summary>
        /// Matches exectueRibbonCallback so the call can be marshalled with Control.Invoke.
        /// </summary>
        protected delegate void RibbonButtonCallbackDelegate(RibbonItem item, System.Windows.Forms.ImageList.ImageCollection images, string strParam, int intParam, uint flags);


        /// <summary>
        /// Holds the connect button. createAsyncConnectPanel creates it, and it is released on
        /// explicit disposal.
        /// </summary>
        protected RibbonPanel m_panelAsyncConnect;





        protected PhionaRibbonButton m_btnAsyncConnect;



        /// <summary>
        /// UpdateConnectState sets this to true for the connected and connecting codes and to false
        /// for disconnected and idle.
        /// </summary>
        public bool Connected
        {
            get;
            set;
        }

        /// <summary>
        /// UpdateConnectState sets this from the enable (65536) and disable (131072) codes. Other
        /// panels are shown only when both this and Connected are true.
        /// </summary>
        public bool UserControlsEnabled
        {
            get;
            set;
        }

        public nativeCreationState CreationState
        {
            get { return m_creationState; }
        }

        public override bool Created
        {
            get { return m_creationState == nativeCreationState.Created; }
        }

        public CaldanorDllCallbackWrapper PhionaDLLWrapper
        {
            get { return m_ctrlDLLWrapper; }
        }

        /// <summary>
        /// Raised after every UpdateConnectState call with the current Connected value, including
        /// for codes the switch does not handle.
        /// </summary>
        public event OnConnectionChange ConnectionChanged;

        //constructor
        protected nativeModuleBase(ISessionCommunication sessionComm) : base(sessionComm)
        {


        }

        protected virtual void createDllCallbackWrapper()
        {
            m_ctrlDLLWrapper = new CaldanorDllCallbackWrapper("blub");
            // The wrapper's connect-state, message box and active-query events are routed to this
            // module's handlers. nativeModule adds one ribbon-button subscription per panel.
            m_ctrlDLLWrapper.OnConnectStateChangedEvent += new CaldanorDllCallbackWrapper.OnConnectStateChangedEventHandler(m_ctrlDLLWrapper_OnConnectStateChangedEvent);
            m_ctrlDLLWrapper.OnMessageBoxEvent += new CaldanorDllCallbackWrapper.OnMessageBoxHandler(m_ctrlDLLWrapper_MessageBox);
            m_ctrlDLLWrapper.OnModuleActiveQueryEvent += new CaldanorDllCallbackWrapper.OnModuleActiveQueryHandler(m_ctrlDLLWrapper_OnModuleActiveQueryEvent);
        }

        public override void Disposing(bool disposing)
        {
            if (disposing)
            {
                if (m_panelAsyncConnect != null)
                {
                    m_panelAsyncConnect.Dispose();
                    m_panelAsyncConnect = null;
                }
            }

            base.Disposing(disposing);
        }

        //returns true if all Components of Ribbon (Panels, Tabs etc) are created
        public override bool ribbonPanelsCreated()
        {
            return m_panelAsyncConnect != null;
        }




        protected virtual void createAsyncConnectPanel()
        {
            // The embedded strip is cut left to right into WiderIconSize tiles, so a strip four
            // tiles wide yields images 0, 1, 2 and 3 in order. UpdateConnectState uses indices 0
            // to 3, so the strip must hold at least four tiles.
            m_ilConnectStateIcons = new System.Windows.Forms.ImageList();
            m_ilConnectStateIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            m_ilConnectStateIcons.ImageSize = WiderIconSize;

            Assembly currAssembly = Assembly.GetExecutingAssembly();
            using (System.IO.Stream bmpStream = currAssembly.GetManifestResourceStream("melleVan.Resources.icons_RibbonTabs.idb_connstate.png"))
            using (Bitmap bmp = new Bitmap(bmpStream))
            {
                for(int i = 0; i < bmp.Width; i+=WiderIconSize.Width)
                    m_ilConnectStateIcons.Images.Add((Image)bmp.Clone(new Rectangle(i, 0,  WiderIconSize.Width,WiderIconSize.Height), bmp.PixelFormat));
            }

            // The button starts in the connected look, Disconnect with image 0, until the first
            // connect-state event arrives.
            m_btnAsyncConnect = new PhionaRibbonButton("Disconnect", m_ilConnectStateIcons.Images[0]);
            m_btnAsyncConnect.CalcIndividualWidth = true;
            m_btnAsyncConnect.HideTextWhenSmall = true;
            m_panelAsyncConnect = new RibbonPanel("Connect State");
            m_btnAsyncConnect.ToolTip = "Disconnect";
            m_btnAsyncConnect.HotKey = "X";
            m_panelAsyncConnect.Items.Add(m_btnAsyncConnect);


        }

        public void m_ctrlDLLWrapper_OnConnectStateChangedEvent(object source, int newConnectState)
        {
            // Events that arrive before the panel is built are dropped.
            if (m_btnAsyncConnect == null) return;
            // The wrapper may raise this on a non-UI thread. The update then runs on the button's
            // canvas thread, because it touches controls.
            if (m_btnAsyncConnect.Canvas.InvokeRequired)
            {

                UpdateConnectStateDelegate d = new UpdateConnectStateDelegate(UpdateConnectState);
                m_btnAsyncConnect.Canvas.Invoke(d, new object[] { newConnectState });
            }
            else
            {
                UpdateConnectState(newConnectState);
            }
        }




        public void m_ctrlDLLWrapper_OnEnableRibbonRefresh(object source, int enable)
         {
             // Any nonzero value enables refresh on the module tab.
             m_rtModuleTab.EnableRefresh = enable != 0 ? true : false;
         }
      



        protected delegate void UpdateConnectStateDelegate(int newConnectState);
        public void UpdateConnectState(int newConnectState)
        {
            // Codes 0 to 3 change the button look and Connected, while 131072 and 65536 only
            // disable or enable the button and user controls. Any other code changes nothing here
            // but still runs the event and visibility steps below.
            switch (newConnectState)
            {
                case 0: //connected
                    {
                        m_btnAsyncConnect.Text = "Disconnect";
                        m_btnAsyncConnect.Image = m_ilConnectStateIcons.Images[0];
                        m_btnAsyncConnect.ToolTip = "Disconnect";
                        Connected = true;

                    } break;
                case 1: //connecting
                    {
                        m_btnAsyncConnect.Text = "Disconnect";
                        m_btnAsyncConnect.Image = m_ilConnectStateIcons.Images[1];
                        m_btnAsyncConnect.ToolTip = "Disconnect";
                        Connected = true;

                    } break;
                case 2: //disconnected
                    {
                        m_btnAsyncConnect.Text = "Reconnect";
                        // Disconnected uses image 3 and idle uses image 2, so the order in the
                        // strip is not the order of the codes.
                        m_btnAsyncConnect.Image = m_ilConnectStateIcons.Images[3];
                        m_btnAsyncConnect.ToolTip = "Reconnect";
                        Connected = false;

                    } break;
                case 3: //idle
                    {
                        m_btnAsyncConnect.Text = "Connect";
                        m_btnAsyncConnect.Image = m_ilConnectStateIcons.Images[2];
                        m_btnAsyncConnect.ToolTip = "Connect";
                        Connected = false;

                    } break;
                case 131072:
                    {
                        m_btnAsyncConnect.Enabled = false;
                        UserControlsEnabled = false;
                    } break;
                case 65536:
                    {
                        m_btnAsyncConnect.Enabled = true;
                        UserControlsEnabled = true;
                    } break;
            }
            if(ConnectionChanged!=null)
               ConnectionChanged(Connected);
           // Every panel except the connect-state one is hidden unless the module is connected and
           // user controls are enabled. For example, code 131072 while connected hides them, and a
           // later 65536 shows them again.
           foreach (RibbonPanel rp in m_rtModuleTab.Panels)
            {
                if(rp!= m_panelAsyncConnect)
                    rp.Visible = Connected && UserControlsEnabled;
            }
        }





        protected virtual void OnConnectStateChanged(bool connecting)
        {
        }



        /// <summary>
        /// Entry point for ribbon updates requested by the native side. It may be called on any
        /// thread, so it invokes exectueRibbonCallback on the item's canvas thread when needed.
        /// </summary>
        public static void OnRibbonButtonCallback(RibbonItem item, System.Windows.Forms.ImageList.ImageCollection images, string strParam, int intParam, uint flags)
        {
            if (item.Canvas.InvokeRequired)
            {

                 RibbonButtonCallbackDelegate d = new RibbonButtonCallbackDelegate(exectueRibbonCallback);
                 item.Canvas.Invoke(d, new object[] { item,images,strParam,intParam,flags});
            }
            else
            {
                exectueRibbonCallback(item, images, strParam, intParam, flags);
            }
        }

        protected static void exectueRibbonCallback(RibbonItem item, System.Windows.Forms.ImageList.ImageCollection images, string strParam, int intParam, uint flags)
        {
            // Each flag bit is tested on its own and applied in this order, so one call can make
            // several updates that share strParam and intParam. For example, flags 3 with strParam
            // "Scan" and intParam 1 sets the text to Scan and the image to images[1].
            if ((flags & (uint)1) != 0)
            {
                item.Text = strParam;
            }
            // Bits 4 and 8 reuse strParam, so setting text and tooltip in one call gives both the
            // same string.
            if ((flags & (uint)4) != 0)
            {
                item.ToolTip = strParam;
            }

            if ((flags & (uint)8) != 0)
            {
                item.ToolTipTitle = strParam;
            }

            if ((flags & 2) != 0)
            {
                // An out-of-range index clears the image instead of throwing. For example,
                // intParam 5 with three images leaves no image.
                if (intParam < 0 || !(intParam < images.Count))
                {

                    item.Image = null;
                }
                else
                {
                    item.Image = images[intParam];
                }
            }

            // Bit 32 passes strParam as a range for spinners or as the text of text boxes, and
            // other item types ignore it.
            if ((flags & 32) != 0)
            {
                if (item is PhionaRibbonSpinner)
                    ((PhionaRibbonSpinner)item).SetRange(strParam);
                else if (item is PhionaRibbonTextBox)
                    ((PhionaRibbonTextBox)item).TextBoxText = strParam;
            }

            // Bit 16 sets the item's value from intParam according to its type. If no type
            // matches, nothing happens.
            if ((flags & 16) != 0)
            {
                if (item is PhionaRibbonButton)
                    ((PhionaRibbonButton)item).SelectDropDownItem((uint)intParam);
                else if (item is PhionaRibbonComboBox)
                    ((PhionaRibbonComboBox)item).SelectDropDownItem((uint)intParam);
                else if (item is PhionaRibbonSpinner)
                    ((PhionaRibbonSpinner)item).Value = intParam;
                else if(item is CaldanorRibbonDateTime)
                    ((CaldanorRibbonDateTime)item).MFCTime = intParam;
                else if (item is PhionaRibbonTextBox)
                    ((PhionaRibbonTextBox)item).TextBoxText = string.Format("{0}", intParam);
            }

            // Bit 1048576 appends a drop-down entry labelled strParam whose Tag holds intParam as
            // an unsigned id, and the entry inherits the owner's default click handler. Only
            // drop-down buttons and combo boxes accept entries. For other items, internal releases
            // show a message and the entry is discarded.
            if ((flags & 1048576) != 0)
            {
                PhionaRibbonButton newButton2 = new PhionaRibbonButton(strParam);
                newButton2.TextAlignment = TextAlignment.West;
                newButton2.Tag = (uint)intParam;
                if (item is PhionaRibbonButton && ((PhionaRibbonButton)item).Style == RibbonButtonStyle.DropDown)
                {
                    ((PhionaRibbonButton)item).DropDownItems.Add(newButton2);
                    if (((PhionaRibbonButton)item).DefaultDropDownClickHandler != null)
                        newButton2.Click += ((PhionaRibbonButton)item).DefaultDropDownClickHandler;
                }
                else if (item is PhionaRibbonComboBox)
                {
                    newButton2.ForceSingleLine = ((PhionaRibbonComboBox)item).SingleLineItems;
                    ((PhionaRibbonComboBox)item).DropDownItems.Add(newButton2);
                    if (((PhionaRibbonComboBox)item).DefaultDropDownClickHandler != null)
                        newButton2.Click += ((PhionaRibbonComboBox)item).DefaultDropDownClickHandler;
                }
                else
                {
                    if (norraTec.IsInternalRelease() != 0)
                        App.MessageBox(string.Format("Module {0} RibbonButtonCallback: Tried to add a drop Down Item to a not DropDown Button, params: {1}, {2}, Flags:{3} -- this message will not appear in signed releases", item.OwnerTab.Text, strParam, intParam.ToString(), flags.ToString()));
                }
            }


            // Bit 4194304 does the same with a closeable entry, and also wires the owner's
            // close-click handler when one is set.
            if ((flags & 4194304) != 0)
            {
                CaldanorRibbonButtonCloseable newButton2 = new CaldanorRibbonButtonCloseable(strParam);
                newButton2.TextAlignment = TextAlignment.West;
                newButton2.Tag = (uint)intParam;
                if (item is PhionaRibbonButton && ((PhionaRibbonButton)item).Style == RibbonButtonStyle.DropDown)
                {
                    ((PhionaRibbonButton)item).DropDownItems.Add(newButton2);
                    if (((PhionaRibbonButton)item).DefaultDropDownClickHandler != null)
                        newButton2.Click += ((PhionaRibbonButton)item).DefaultDropDownClickHandler;
                    if (((PhionaRibbonButton)item).XDropDownClickHandler != null)
                        newButton2.CloseClick += ((PhionaRibbonButton)item).XDropDownClickHandler;
                }
                else if (item is PhionaRibbonComboBox)
                {
                    newButton2.ForceSingleLine = ((PhionaRibbonComboBox)item).SingleLineItems;
                    ((PhionaRibbonComboBox)item).DropDownItems.Add(newButton2);
                    if (((PhionaRibbonComboBox)item).DefaultDropDownClickHandler != null)
                        newButton2.Click += ((PhionaRibbonComboBox)item).DefaultDropDownClickHandler;
                    if (((PhionaRibbonComboBox)item).XDropDownClickHandler != null)
                        newButton2.CloseClick += ((PhionaRibbonComboBox)item).XDropDownClickHandler;
                }
                else
                {
                    if (norraTec.IsInternalRelease() != 0)
                        App.MessageBox(string.Format("Module {0} RibbonButtonCallback: Tried to add a X drop Down Item to a not X DropDown Button, params: {1}, {2}, Flags:{3} -- this message will not appear in signed releases", item.OwnerTab.Text, strParam, intParam.ToString(), flags.ToString()));
                }
            }


            // Bit 2097152 empties the list. Drop-down buttons keep their
            // NorlalioRibbonFixedDropDownItem entries, re-added in their original order, while
            // combo boxes lose every entry.
            if ((flags & 2097152) != 0)
            {
                RibbonItemCollection itemsToKeep = new RibbonItemCollection();
                if (item is PhionaRibbonButton && ((PhionaRibbonButton)item).Style == RibbonButtonStyle.DropDown)
                {
                    foreach (RibbonItem i in ((PhionaRibbonButton)item).DropDownItems)
                    {
                        if (i is NorlalioRibbonFixedDropDownItem)
                            itemsToKeep.Add(i);
                    }
                    ((PhionaRibbonButton)item).DropDownItems.Clear();
                    foreach (RibbonItem i in itemsToKeep)
                        ((PhionaRibbonButton)item).DropDownItems.Add(i);
                }
                else if (item is PhionaRibbonComboBox)
                {
                    ((PhionaRibbonComboBox)item).DropDownItems.Clear();

                }
                else
                {
                    if (norraTec.IsInternalRelease() != 0)
                        App.MessageBox(string.Format("Module {0} RibbonButtonCallback: Tried to add clear Down List of a not DropDown Button, params: {1}, {2}, Flags:{3} -- this message will not appear in signed releases", item.OwnerTab.Text, strParam, intParam.ToString(), flags.ToString()));
                }
            }

            // If both 256 and 512 are set, 512 is applied last and the item ends up not
            // highlighted.
            if ((flags & (uint)256) == 256)
            {
                item.Highlighted = true;
            }

            if ((flags & (uint)512) == 512)
            {
                item.Highlighted = false;
            }
            // The enable, disable and hide bits are checked in this order, so 65536 wins over
            // 131072, which wins over 262144. Enabling or disabling also makes a PhionaRibbonItem
            // visible, so a hidden item reappears.
            if ((flags & (uint)65536) == 65536)
            {
                item.Enabled = true;
                if (item is PhionaRibbonItem)
                    ((PhionaRibbonItem)item).Visible = true;
            }
            else if ((flags & (uint)131072) == 131072)
            {
                item.Enabled = false;
                if (item is PhionaRibbonItem)
                    ((PhionaRibbonItem)item).Visible = true;
            }
            else if((flags & (uint)262144) == 262144)
             {
                    if (item is PhionaRibbonItem)
                        ((PhionaRibbonItem)item).Visible = false;
            }
        }
    }
}
