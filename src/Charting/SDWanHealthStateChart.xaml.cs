/*
 * Shows how many tunnels are in each state as a donut chart with a legend, where each segment's
 * size is the number of tunnels in that state. AddDataSets stores the state-to-tunnel dictionary.
 * If any of the four states has tunnels, it builds a fresh set of four segments; otherwise it
 * clears the chart and titles it "No Data yet". A click on a segment or a legend entry opens a
 * context menu listing that state's tunnels. Picking an entry raises TunnelSelected with the first
 * string of that tunnel's tuple. The donut surface and the legend are bound to the same segment
 * collection, so clearing it empties both.
 */
#pragma warning disable CS1591, CS0067
using melleVan.VPN;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.PaletteProviders;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting.Visuals.Shapes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace melleVan.Charting
{
    /// <summary>
    /// Interaction logic for SDWanHealthStateChart.xaml
    /// </summary>
    public partial class SDWanHealthStateChart : UserControl
    {
        /// <summary>
        /// Pie segment that also carries its state and the ready-made menu entries for that state's
        /// tunnels. The click handlers recover it from the clicked element's DataContext.
        /// </summary>
        class StateSegment : PieSegmentItem
        {
            public Tunnelstate State { get; set; }
            public ObservableCollection<MenuItem> TunnelNames { set; get; } = new ObservableCollection<MenuItem>();
        }

        public delegate void TunnelSelectedHandler(object sender, string tunnelName);

        /// <summary>
        /// Raised with the Tag of the chosen menu entry, which is the first item of the tunnel's
        /// tuple. It is null if the Tag is not a string.
        /// </summary>
        public event TunnelSelectedHandler TunnelSelected;


        /// <summary>
        /// HasData and CreateSegment index the Ok, Fail, Warning and Disabled keys directly, so a
        /// dictionary missing any of them throws KeyNotFoundException. In each tuple, the first
        /// item is what TunnelSelected passes on and the second is the menu text.
        /// </summary>
        Dictionary<Tunnelstate, List<Tuple<string, string>>> m_dataSets;
        ObservableCollection<IPieSegmentViewModel> m_segments;


        public SDWanHealthStateChart()
        {
            InitializeComponent();

            // hack to suppress warning messages in output
            //  "System.Windows.Data Error: 4 : Cannot find governing FrameworkElement or FrameworkContentElement for target element. BindingExpression:Path=TextWrapping;"
            PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Critical;

            m_surface.HoleRadiusPercent = 0.8;
            // A collection must be attached before SetEmptyChart, because SetEmptyChart clears
            // m_segments and would otherwise hit a null field.
            SetSegments(new ObservableCollection<IPieSegmentViewModel>());
            SetEmptyChart();

            m_surface.SegmentClicked += OnSegmentClick;
        }


        public void AddDataSets(Dictionary<Tunnelstate, List<Tuple<string, string>>> dataSets)
        {
            m_dataSets = dataSets;

            if (HasData())
            {
                // Clears the old collection and the "No Data yet" title before a new collection
                // replaces it, so a chart that was empty gets its title removed.
                ClearChart();
                var segments = new ObservableCollection<IPieSegmentViewModel>();
                // Segments are always added in the order Ok, Fail, Warning, Disabled. A state with
                // no tunnels still gets a segment, with value 0.
                segments.Add(CreateSegment(VPN.Tunnelstate.Ok));
                segments.Add(CreateSegment(VPN.Tunnelstate.Fail));
                segments.Add(CreateSegment(VPN.Tunnelstate.Warning));
                segments.Add(CreateSegment(VPN.Tunnelstate.Disabled));
                SetSegments(segments);
            }
            else
               SetEmptyChart();
        }


        private StateSegment CreateSegment(Tunnelstate state)
        {
            StateSegment newSegment = new StateSegment();
            newSegment.Fill = Themes.CI.VpnTheme.GetColor(state);
            newSegment.Name = Ressource.GetString(state);
            // The segment's value is the tunnel count, so three Warning tunnels give a Warning
            // segment of value 3.
            newSegment.Value = m_dataSets[state].Count;
            newSegment.State = state;
            newSegment.TunnelNames = CreateContextEntries(state);

            return newSegment;
        }


        private ObservableCollection<MenuItem> CreateContextEntries(Tunnelstate state)
        {
            ObservableCollection<MenuItem> menuItems = new ObservableCollection<MenuItem>();

            foreach(var pair in m_dataSets[state])
            {
                var item = new MenuItem();
                item.Header = pair.Item2;
                // Tag keeps the first tuple item so OnMenuItemClick can report it without looking
                // the tunnel up again.
                item.Tag = pair.Item1;
                item.Click += OnMenuItemClick;
                menuItems.Add(item);
            }

            return menuItems;
        }


        private void SetSegments(ObservableCollection<IPieSegmentViewModel> segments)
        {
            m_segments = segments;
            m_surface.ItemsSource = m_segments;
            m_legend.ItemsSource = m_segments;
        }


        private void OnLegendClick(object sender, MouseButtonEventArgs e)
        {
            var sc = sender as FrameworkElement;
            var item = sc.DataContext as StateSegment;

            OpenContextMenu(item);
        }


        private void OnSegmentClick(object sender, MouseButtonEventArgs args)
        {
            var s = sender as DonutSegment;
            var item = s.DataContext as StateSegment;

            OpenContextMenu(item);
        }


        private void OpenContextMenu(StateSegment segment)
        {
            // A state with no tunnels opens no menu, so clicking an empty segment does nothing.
            if (segment.TunnelNames.Count == 0)
                return;

            var contextMenu = new ContextMenu();
            // The menu shows the segment's stored items, which are built once per AddDataSets call
            // rather than once per click.
            contextMenu.ItemsSource = segment.TunnelNames;
            contextMenu.IsOpen = true;
        }


        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;
            TunnelSelected?.Invoke(this, item.Tag as string);
        }


        private bool HasData()
        {
            // Sums the list sizes of all four states. For example, 0 + 0 + 0 + 0 gives false and
            // AddDataSets shows the empty chart.
            var total = m_dataSets[VPN.Tunnelstate.Ok].Count +
                m_dataSets[VPN.Tunnelstate.Disabled].Count +
                m_dataSets[VPN.Tunnelstate.Warning].Count +
                m_dataSets[VPN.Tunnelstate.Fail].Count;

            return total > 0;
        }


        public void ClearChart()
        {
            m_segments.Clear();
            m_surface.ChartTitle = "";
        }


        /// <summary>
        /// Public so callers can reset the chart. It clears the segments in place, so the surface
        /// and the legend stay bound to the same collection.
        /// </summary>
        public void SetEmptyChart()
        {
            m_segments.Clear();
            m_surface.ChartTitle = "No Data yet";
        }
    }
}
