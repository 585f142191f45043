/*
 * A tab of the main window: besides its header it shows an icon for the session's mode and is
 * highlighted while a session in the background asks for attention.
 */
using System.Windows;

namespace melleVan.Controls
{
    public class TabItem : System.Windows.Controls.TabItem
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(object), typeof(TabItem));

        public static readonly DependencyProperty HighlightedProperty =
            DependencyProperty.Register("Highlighted", typeof(bool), typeof(TabItem));

        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public bool Highlighted
        {
            get { return (bool)GetValue(HighlightedProperty); }
            set { SetValue(HighlightedProperty, value); }
        }
    }
}
