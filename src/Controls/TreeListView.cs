/*
 * TreeView that generates TreeListViewItem containers for its items and sets the Tag of each root
 * container to the owning view. It exposes a lazily created GridViewColumnCollection, line-layout
 * settings, and a brush and pen prepared at initialization. Items call InvalidateVisual on this
 * view when they expand or collapse, which reruns OnRender. Private helpers find child containers
 * and item positions in this view's coordinates.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System;

namespace melleVan.Controls {
    public class TreeListView : TreeView {
        private Pen m_dottedPen;
        private Brush m_lineBrush;
        private GridViewColumnCollection _columns;
        public bool DrawHorzItemLines { set; get; }
        public double InitialLineOffset { set; get; }
        public double LineOffset { set; get; }

        public TreeListView() {
            // Defaults are in device-independent units. LineOffset equals the 16-unit indent step
            // used by the indent converters.
            InitialLineOffset = 20;
            LineOffset = 16;
            DrawHorzItemLines = true;
        }

        protected override void OnInitialized(EventArgs e) {
            base.OnInitialized(e);
            m_lineBrush = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            Matrix toDevice = PresentationSource.FromVisual(App.Instance.MainFrameWnd).CompositionTarget.TransformToDevice;
            double cx = 1.0 / toDevice.M11;
            m_dottedPen = new Pen(m_lineBrush, 0.9);
        }

        protected override DependencyObject GetContainerForItemOverride() {
            // Every generated container is a TreeListViewItem, which the converters and the Level
            // property rely on.
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item) {
            return item is TreeListViewItem;
        }

        protected override void AddChild(object value) {
            base.AddChild(value);
            if (value is TreeListViewItem) {
                ((TreeListViewItem)value).Tag = this;
            }
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            base.OnItemsChanged(e);
            foreach (var item in Items) {
                // ContainerFromItem returns null for items whose containers are not generated yet.
                // Those items are skipped, so only realized root containers get the Tag.
                TreeViewItem root = ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (root != null) root.Tag = this;
            }
        }

        protected override void OnRender(DrawingContext drawingContext) {
            base.OnRender(drawingContext);
            Point lower, upper;
            TreeViewItem itemParent, itemSibling;
            TreeListViewItem item, itemLast;
            bool nextIsBelow, hasNextSibling;
        }

        private TreeListViewItem findFirstExpanded(TreeListViewItem item) {
            foreach (var o in item.Items) {
                TreeListViewItem container = item.ItemContainerGenerator.ContainerFromItem(o) as TreeListViewItem;

                if (container == null) continue;

                // Only realized child containers are checked. The method returns the first
                // expanded one, or null when none is expanded.
                if (container.IsExpanded) return container;
            }
            return null;
        }

        private TreeListViewItem findLast(TreeListViewItem item) {
            TreeListViewItem last = null;
            foreach (var o in item.Items) {
                TreeListViewItem container = item.ItemContainerGenerator.ContainerFromItem(o) as TreeListViewItem;

                if (container == null) continue;

                // Ends holding the last realized child container, or null when the item has no
                // realized children.
                last = container;
            }
            return last;
        }

        private Point getPositionOfItem(TreeViewItem start) {
            // TransformToAncestor throws if start is not a visual descendant of this view.
            GeneralTransform transform = start.TransformToAncestor(this);
            Point beginPoint = new Point(0, 0);
            // Mapping the origin gives the item's top-left corner in this view's coordinates.
            Point res = transform.Transform(beginPoint);
            return res;
        }
        public GridViewColumnCollection Columns {
            get {
                if (_columns == null) {
                    // Created on first access; later reads return the same collection.
                    _columns = new GridViewColumnCollection();
                }
                return _columns;
            }
        }

    }
}
