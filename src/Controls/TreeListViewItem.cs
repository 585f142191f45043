/*
 * TreeViewItem that generates nested containers of its own type, knows its depth in the tree, and
 * asks the owning TreeListView to redraw when it expands or collapses.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace melleVan.Controls {
    public class TreeListViewItem : TreeViewItem {
        private int _level = -1;

        public int Level {
            get {
                // Computed once and then cached. A root item gets 0 and each child gets one more
                // than its parent, so a grandchild of a root item gets 2.
                if (_level == -1) {
                    TreeListViewItem parent = ItemsControlFromItemContainer(this) as TreeListViewItem;
                    _level = (parent != null) ? parent.Level + 1 : 0;
                }
                return _level;
            }
        }
        protected override void OnExpanded(RoutedEventArgs e) {
            base.OnExpanded(e);
            TreeListView treelistview = getParent((TreeListViewItem)e.Source);
            if (treelistview != null) treelistview.InvalidateVisual();
        }
        protected override void OnCollapsed(RoutedEventArgs e) {
            base.OnCollapsed(e);
            TreeListView treelistview = getParent((TreeListViewItem)e.Source);
            if (treelistview != null) treelistview.InvalidateVisual();
        }
        public TreeListView getParent(TreeListViewItem item) {
            DependencyObject parent = VisualTreeHelper.GetParent(item);
            if (parent == null) return null;

            // The walk stops at the nearest TreeListViewItem or TreeListView above the item. Only
            // a root item reaches the view; a nested item stops at its parent item, and null is
            // returned.
            while (!(parent is TreeListViewItem || parent is TreeListView)) {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return (parent as TreeListView);
        }
        protected override DependencyObject GetContainerForItemOverride() {
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item) {
            return item is TreeListViewItem;
        }
    }
}
