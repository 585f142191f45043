/*
 * The WPF element a native module window sits in: m_NativeWnd takes the phionaWrappedWnd that
 * adopts the window native code creates.
 */
using System.Windows.Controls;

namespace melleVan.Core
{
    public class norraTecHWNDControl : UserControl
    {
        public Grid m_NativeWnd = new Grid();

        public norraTecHWNDControl()
        {
            Content = m_NativeWnd;
        }
    }
}
