/*
 * A binding converter that returns true when the bound item container is the last one in its
 * ItemsControl.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;

namespace melleVan.Controls
{
    public class IsLastItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo culture)
        {
            ContentPresenter item = value as ContentPresenter;
            if (item == null)
                return false;
            ItemsControl ic = ItemsControl.ItemsControlFromItemContainer(item);
            if (ic == null)
                return false;
            int i = ic.ItemContainerGenerator.IndexFromContainer(item);
            // Example: with four items, the container at index 3 yields true.
            return (i == ic.Items.Count - 1);
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
