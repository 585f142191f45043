/*
 * What the control factory needs of a chart wrapper: the WPF element to host, the accessors native
 * code passed in, and the exchange of the callback table.
 */
using System;
using System.Windows;

namespace melleVan.Marshalling
{
    public interface IWpfWrapper
    {
        FrameworkElement UIElement { get; }
        CWndAccessors Accessors { get; set; }
        void RegisterCallbacks(IntPtr callbacks);
    }

    /// <summary>
    /// A hosted control as the factory keeps it until native code destroys it.
    /// </summary>
    internal struct ControlData
    {
        public IWpfWrapper m_wrapper;
        public CWndAccessors m_accessors;
    }
}
