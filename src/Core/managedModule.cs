/*
 * Base for modules whose work is done by a native counterpart in ngadmin.dll. The constructor only
 * prepares the callback wrapper and hooks ConnectionChanged. Create must be called afterwards to
 * get the native handle, and only a non-zero handle leads to the ribbon panels and
 * OnModuleCreated. The async connect button sets Busy, which stays set until the next connection
 * change clears it; OnBusyStateChanged lets subclasses react each time.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using melleVan.Core;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;


namespace melleVan.Core
{
	public abstract class managedModule : nativeModuleBase
	{
		protected IntPtr m_nativeManagedModule;
		protected bool m_busy;

		public bool	Busy
		{
			get { return m_busy; }
			// Every assignment raises OnBusyStateChanged, even when the value is unchanged.
			set 
			{ 
				m_busy = value;
				OnBusyStateChanged();
			}
		}

		public static Brush m_brushBgActive = Brushes.White;
		public static Brush m_brushBgInactive = new SolidColorBrush(Color.FromRgb(242, 242, 242));

		[DllImport("ngadmin.dll", EntryPoint = "ManagedModuleFreeData", CallingConvention = CallingConvention.Cdecl)]
		protected static extern void xFreeData(IntPtr module);
		protected abstract void OnModuleCreated();

		protected managedModule(ISessionCommunication sessionComm) : base(sessionComm)
		{
			m_bIsNative = false;
			m_creationState = nativeCreationState.Untouched;
			m_nativeManagedModule = IntPtr.Zero;
			createDllCallbackWrapper();
			ConnectionChanged += OnConnectionChange;
		}

		/// <summary>
		/// to be called by session when created the (derrived) module
		/// </summary>
		public void Create()
		{
			m_creationState = nativeCreationState.Created;
			// The multi-client flag is 1 only for ModuleTypeMC modules.
			ushort isMultiClient = 0;
			if (m_moduleType == ModuleType.ModuleTypeMC)
				isMultiClient = 1;
			m_nativeManagedModule = nativeModuleInterface.createManagedModuleWithCallbackStruct(m_ctrlDLLWrapper.CallbackWrapper, isMultiClient, EnumCode, m_sessionCom.SessionID);
			// A zero handle puts the state back to Untouched and skips panel creation and
			// OnModuleCreated.
			if (m_nativeManagedModule == IntPtr.Zero)
				m_creationState = nativeCreationState.Untouched;
			else
			{
				createAllRibbonPanels();
				OnModuleCreated();
			}
		}


		public override bool canClose()
		{
			return true;
		}

		public override void moduleChanged()
		{
			nativeModuleInterface.OnSessionModuleOnTop(m_sessionCom.SessionID, IntPtr.Zero, 0);
		}

		public override void Disposing(bool disposing)
		{
			// The control module is disposed before the native data is freed.
			if (m_ctrlModule != null)
			{
				if (m_ctrlModule is IDisposable)
					((IDisposable)m_ctrlModule).Dispose();
				m_ctrlModule = null;
			}
			xFreeData(m_nativeManagedModule);
			base.Disposing(disposing);
		}

		protected override void createAsyncConnectPanel()
		{
			base.createAsyncConnectPanel();
			m_btnAsyncConnect.Click += m_btnAsyncConnect_Click;
		}

		protected virtual void m_btnAsyncConnect_Click(object sender, EventArgs e)
		{
			Busy = true;
			System.Text.StringBuilder strbuilder = new System.Text.StringBuilder(256);
			// Sends action code 0 with a 256-character buffer. A result of 0 is reported as a
			// connection already in progress, and Busy stays set.
			if (nativeModuleInterface.ManagedModuleAction(m_nativeManagedModule, 0u, strbuilder, strbuilder.Capacity) == 0)
			{
				App.MessageBox("Already connecting");
			}
		}

		public void OnConnectionChange(bool connected)
		{
			// Any connection change, connected or not, ends the busy state.
			Busy = false;
		}

		protected virtual void OnBusyStateChanged()
		{
		}
	}

	
}
