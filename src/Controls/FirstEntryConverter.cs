/*
 * Value converters for tree-row bindings. Two of them take an item container and test its position
 * among its parent's items: the first root entry, or the last sibling. Three turn a nesting level
 * into a left-margin Thickness. Every ConvertBack throws, so these work only in one-way bindings.
 * The level converters unbox the value as int, so they must be bound to an int such as
 * TreeListViewItem.Level.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;


namespace melleVan.Controls {
    public class FirstEntryConverter : IValueConverter {
        public object Convert(object o, System.Type targetType,
            object parameter, CultureInfo culture)
        {

            TreeViewItem item = o as TreeViewItem;
            ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(item);

            // True only for the first container of a root-level item. Index 0 alone would also
            // match the first child of every expanded node, so the Level check limits it to the
            // top row. The cast throws if the container is not a TreeListViewItem.
            return parent.ItemContainerGenerator.IndexFromContainer(item) == 0 && ((TreeListViewItem)item).Level == 0;
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new System.NotImplementedException();
        }
    }

    public class LineLevelConverter : IValueConverter {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {

            TreeViewItem item = value as TreeViewItem;
            ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(item);

            // True for the last container in its parent: with three siblings, index 2 equals Count
            // - 1.
            return parent.ItemContainerGenerator.IndexFromContainer(item) == parent.Items.Count - 1;
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new System.NotImplementedException();
        }
    }

    public class LevelToIndentConverter : IValueConverter {
        internal const double c_IndentSize = 16.0;

        public object Convert(object o, System.Type type,
            object parameter, CultureInfo culture) {
            // The indent grows 16 units per level, so level 2 gives a left margin of 32.
            return new Thickness(((int)o * c_IndentSize), 0, 0, 0);
        }
        public object ConvertBack(object o, System.Type type,
            object parameter, CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }

    public class LevelToIndentConverter2 : IValueConverter {
        internal const double c_IndentSize = 16.0;

        public object Convert(object o, System.Type type,
            object parameter, CultureInfo culture) {
            int ival = (int)o;
            // Level 0 gets a fixed 12 instead of the 9 the formula would give. Level 1 gives 16 +
            // 9 = 25, and level 2 gives 41.
            if (ival == 0) return new Thickness(12, 0, 0, 0);
            else return new Thickness((int)o * c_IndentSize + 9, 0, 0, 0);
        }
        public object ConvertBack(object o, System.Type type,
            object parameter, CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }
    

    public class LineIndentConverter : IValueConverter {
        public object Convert(object o, System.Type targetType,
            object parameter, System.Globalization.CultureInfo culture) {
            // Uses the same indent step as LevelToIndentConverter and adds 9, so it matches
            // LevelToIndentConverter2 above level 0. Level 0 gives 9.
            return new Thickness(((int)o * LevelToIndentConverter.c_IndentSize) + 9, 0, 0, 0);
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new System.NotImplementedException();
        }

    }
}
