/*
 * ItemsControl whose Progress value is held between 0 and 100 by coercion. Its appearance comes
 * from a theme style keyed by its own type.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace melleVan.Controls
{
    public class WizardProgressBar : ItemsControl
    {
        public static DependencyProperty ProgressProperty =
            DependencyProperty.Register("Progress", typeof (int), typeof (WizardProgressBar),
                new FrameworkPropertyMetadata((object) 0, null,
                    new CoerceValueCallback(CoerceProgress)));

        static object CoerceProgress(DependencyObject target, object value)
        {
            WizardProgressBar that = (WizardProgressBar) target;
            int current = (int) value;
            // Out-of-range values are clamped, not rejected: setting 150 stores 100, and setting
            // -5 stores 0.
            if (current < 0)
            {
                current = 0;
            }
            else if (current > 100)
            {
                current = 100;
            }
            return current;
        }

        static WizardProgressBar() {
            // Without this override, the control would use the ItemsControl style instead of its
            // own default style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(WizardProgressBar), 
                new FrameworkPropertyMetadata(typeof(WizardProgressBar)));
        }
        public int Progress {
            get { return (int)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }
    }
}
