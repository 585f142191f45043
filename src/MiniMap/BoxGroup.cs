/*
 * Provides an observable list of BoxGroup objects for binding, and a content control whose
 * template comes from the default style keyed on its own type, with a named content presenter
 * part.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace melleVan.MiniMap
{
    public class BoxGroups : ObservableCollection<BoxGroup>
    {
    }

    [TemplatePart(Name = "PART_ContentPresenter", Type = typeof(ContentPresenter))]
    public class BoxGroupControl : ContentControl
    {
        static BoxGroupControl()
        {
            // Without this override the control would use ContentControl's style instead of its
            // own.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BoxGroupControl), new FrameworkPropertyMetadata(typeof(BoxGroupControl)));
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
        }
    }
}

namespace melleVan.MiniMap
{
    /// <summary>
    /// A named group of boxes on the mini-map and the rectangle it covers.
    /// </summary>
    public class BoxGroup
    {
        public string Name { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double W { get; set; }
        public double H { get; set; }
    }
}
