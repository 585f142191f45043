/*
 * A multi-binding converter that shows an element only if its step lies below the current
 * percentage of a WizardProgressBar. It takes the item container, an int percent, and a
 * "True"/"False" parameter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace melleVan.Controls
{
    public class IsProgressedConverter : IMultiValueConverter
    {
        public object Convert(object[] values,
            Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Any other input, including an unbound value, hides the element.
            if (!(values[0] is ContentPresenter) || !(values[1] is int))
                return Visibility.Collapsed;

            bool reverse = System.Convert.ToBoolean(parameter.ToString());
            ContentPresenter item = values[0] as ContentPresenter;
            int percent = (int)values[1];

            ItemsControl ic = ItemsControl.ItemsControlFromItemContainer(item);
            if (ic == null)
                return Visibility.Collapsed;
            
            int i = ic.ItemContainerGenerator.IndexFromContainer(item);
            // Reverse measures the step at its end instead of its start.
            if (reverse)
            {
                i++;
            }

            WizardProgressBar bar = ic.TemplatedParent as WizardProgressBar;
            // Truncated step position as a percentage of all items. Example: 4 items, index 1,
            // percent 50 gives 25 < 50, so Visible. With reverse, index 2 gives 50, so Collapsed.
            int progress = (int)(((double)i / (double)bar.Items.Count) * 100.0);
            if (progress < percent)
            {
                return Visibility.Visible;
            }
            else
                return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, 
            Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
