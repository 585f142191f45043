using System.Windows;
using System.Windows.Controls;

namespace melleVan.MiniMap
{
    /// <summary>
    /// Frame that SizeAdorner lays over an item; its default style shows the item's size.
    /// </summary>
    public class SizeChrome : Control
    {
        static SizeChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SizeChrome), new FrameworkPropertyMetadata(typeof(SizeChrome)));
        }
    }
}
