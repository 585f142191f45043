/*
 * Hosts a WPF control for native code and exchanges a callback structure with it through native
 * memory. RegisterCallbacks reads the structure, lets the subclass's SetCallbacks fill it, writes
 * it back to the same address and keeps the managed copy in Callbacks.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace melleVan.Marshalling
{
	public abstract class WpfWrapper<ControlType,CallbackStructure>: IWpfWrapper 
		where ControlType: FrameworkElement
	{
		public CWndAccessors Accessors { get; set; }
		protected CallbackStructure Callbacks { get { return m_callbacks; } }

		public ControlType Control { get; private set; }

		public FrameworkElement UIElement { get { return Control; } }

		public WpfWrapper()
		{
			Control = CreateControl();
		}

		protected abstract ControlType CreateControl();

		public void RegisterCallbacks(IntPtr callbacks)
		{
			// Loading first keeps the fields that SetCallbacks leaves untouched when the structure
			// is written back.
			m_callbacks = LoadStruct(callbacks);
			SetCallbacks(ref m_callbacks);
			StoreStruct(ref m_callbacks, callbacks);
		}

		protected abstract void SetCallbacks(ref CallbackStructure callbacks);

		protected CallbackStructure LoadStruct(IntPtr structPtr)
		{
			return (CallbackStructure)Marshal.PtrToStructure(structPtr, typeof(CallbackStructure));
		}

		protected void StoreStruct(ref CallbackStructure structure, IntPtr targetPtr)
		{
			// With false, the old contents at the target are overwritten without being released
			// first.
			Marshal.StructureToPtr(structure, targetPtr, false);
		}

		private CallbackStructure m_callbacks;

	}
}
