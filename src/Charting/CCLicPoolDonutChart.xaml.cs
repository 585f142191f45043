/*
 * Shows license pool usage as concentric SciChart donut rings with a legend, inside a WPF user
 * control. AddDataSets reads a dictionary whose keys are a pool name, optionally followed by '@'
 * and a second name, and whose values pair a used count with a maximum. From it, AddDataSets
 * builds one collection of segments per pool. SetSegments sorts those collections, fills the
 * shared legend list and calls CreateCicle, which stacks two DonutChart rings per pool in
 * DynamicGrid. ClearChart and SetEmptyChart reset the legend and, through RemoveCircles, leave
 * m_surface as the only tracked ring before the next build.
 */
namespace melleVan.Charting
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using SciChart.Charting.Visuals;
    using SciChart.Charting.Visuals.Axes;
    using SciChart.Data.Model;

    using static melleVan.Themes.CI;

    public partial class CCLicPoolDonutChart : UserControl
    {
        #region Class members

        /// <summary>
        /// Pie segment that also carries the pool maximum, which the rest of the code reads to
        /// detect unlimited pools (-1) and overuse.
        /// </summary>
        private class StateSegment : PieSegmentItem
        {
            /// <summary>
            /// Set from the value tuple's second item; -1 marks an unlimited pool, and for an
            /// overused pool it is widened to the old maximum plus twice the overage.
            /// </summary>
            public int maxValue { get; set; }
            public StateSegment()
            {
            }
        }

        /// <summary>
        /// Last dictionary passed to AddDataSets, null until then; Item1 is read as the used count
        /// and Item2 as the maximum.
        /// </summary>
        private Dictionary<string, System.Tuple<int, int>> m_dataSets;
        /// <summary>
        /// One collection per ring, in display order once SetSegments has sorted it; the first one
        /// also feeds m_surface.
        /// </summary>
        private List<ObservableCollection<IPieSegmentViewModel>> m_segments;

        /// <summary>
        /// Holds the same segment objects as m_segments, so appending text to a legend entry's Name
        /// also renames the ring segment.
        /// </summary>
        private ObservableCollection<IPieSegmentViewModel> m_legendData = new ObservableCollection<IPieSegmentViewModel>();

        /// <summary>
        /// Set during a build when any key carries an '@' part; it then makes SetSegments list
        /// every segment of every pool in the legend.
        /// </summary>
        private bool IsSplitCCData = false;
        /// <summary>
        /// Set once any pool maximum is -1 and stays set for the remaining pools of the same build.
        /// </summary>
        private bool IsUnlimited = false;
        /// <summary>
        /// Rings currently placed in DynamicGrid, in creation order; RemoveCircles uses its count
        /// to know how many children to take out from index 2.
        /// </summary>
        private List<DonutChart> m_circles = new List<DonutChart>();

        #endregion

        #region initialization

        public CCLicPoolDonutChart()
        {
            List<ObservableCollection<IPieSegmentViewModel>> segments = new List<ObservableCollection<IPieSegmentViewModel>>();
            segments.Add(new ObservableCollection<IPieSegmentViewModel>());

            // Must run before SetSegments and SetEmptyChart, which both reach DynamicGrid and
            // m_surface.
            InitializeComponent();

            // A single empty collection gives SetSegments a valid m_segments[0] to bind; it draws
            // no ring, and a one-element list is never passed to the comparer.
            this.SetSegments(segments);
            this.SetEmptyChart();
        }

        #endregion

        #region public methods

        /// <summary>
        /// Add dataset from our base and refreshes chart
        /// use this to add one or more data
        /// </summary>
        public void AddDataSets(Dictionary<string, System.Tuple<int, int>> dataSets)
        {
            m_dataSets = dataSets;
            // A null dictionary throws inside HasData; an empty one shows the empty chart instead.
            if (this.HasData())
            {
                // Flags are reset per build so the previous dataset's split or unlimited state
                // does not carry over.
                ClearChart();
                IsSplitCCData = false;
                IsUnlimited = false;
                int used = 0;
                List<ObservableCollection<IPieSegmentViewModel>> segments = new List<ObservableCollection<IPieSegmentViewModel>>();
                // Pools that already have a ring; a later '@' key for the same pool is skipped
                // because the first one built the whole ring.
                SortedSet<string> poolNames = new SortedSet<string>();
                // Maps each '@' name to a 1-based brush index in first-seen order across all
                // pools, so one name gets the same brush in every ring; index 0 is used for used
                // slices and split free slices.
                Dictionary<string, int> names = new Dictionary<string, int>();
                int idx = 0;   //number of pools

                //Paint the main pools

                foreach (string key in m_dataSets.Keys)
                {
                    // For "Pool@Site" keyName is "Pool" and ccName is "Site"; anything after a
                    // second '@' is ignored.
                    string[] split = key.Split('@');
                    string keyName = split[0];
                    string ccName = (split.Length > 1) ? split[1] : "";

                    //if we have a pool with a cc add then do the free pool and dont do it again
                    if (ccName != "" && poolNames.Contains(keyName)) continue;

                    poolNames.Add(keyName);
                    // idx always matches this new collection's position, since one collection is
                    // added per pass that gets here and idx grows at the end of the pass.
                    segments.Add(new ObservableCollection<IPieSegmentViewModel>());

                    StateSegment stateSegment = new StateSegment();
                    stateSegment.Name = keyName;

                    if (ccName == "")
                    {
                        stateSegment.Fill = GlobalGDIStore.GetBrushPoolLicense(keyName);
                    }
                    else
                    {
                        IsSplitCCData = true;
                        stateSegment.Fill = GlobalGDIStore.GetBrushPoolLicense(0);
                    }

                    // Free count is maximum minus used, so (3, 10) gives 7; for an unlimited pool
                    // this value is meaningless, and in non-split mode SetSegments replaces it.
                    stateSegment.Value = m_dataSets[key].Item2 - m_dataSets[key].Item1;
                    stateSegment.maxValue = m_dataSets[key].Item2;
                    // remove extra unlimited pools for display issues (testing more pools than cc adds didnt work with unlimited pool)
                    if (stateSegment.maxValue == -1)
                        IsUnlimited = true;
                    // Once both flags are set, the free slice is left out of this and every later
                    // ring in the build, so those rings show only per-name usage.
                    if (!IsUnlimited || !IsSplitCCData)
                        segments[idx].Add(stateSegment);

                    // A plain pool's ring holds the free slice then the used slice, the order
                    // SetSegments relies on when it reads newData[0] and newData[1].
                    if (ccName == "")
                    {
                        StateSegment stateSegment1 = new StateSegment();
                        stateSegment1.Fill = GlobalGDIStore.GetBrushPoolLicense(0);

                        stateSegment1.Name = key + " - Used";
                        stateSegment1.Value = m_dataSets[key].Item1;
                        stateSegment1.maxValue = m_dataSets[key].Item2;
                        segments[idx].Add(stateSegment1);
                        // Example: used 12 of 10 gives an overage of 2, maxValue 10 + 2*2 = 14,
                        // the name "... Overused: 2" and a red fill; the -1 check keeps unlimited
                        // pools out.
                        if (stateSegment1.Value > stateSegment.maxValue && stateSegment.maxValue != -1)
                        {
                            stateSegment.Value = stateSegment1.Value - stateSegment.maxValue;
                            stateSegment.maxValue = stateSegment.maxValue + (int)((double)2.0 * stateSegment.Value);
                            stateSegment.Name = keyName + string.Format(" Overused: {0}", stateSegment.Value);
                            stateSegment.Fill = Brushes.Red;
                        }
                    }
                    else  //calculate the pools split across cc
                    {
                        // used sums every "keyName@..." entry, including the current key, so the
                        // pool total covers all its names.
                        used = 0;
                        foreach (string secondKey in m_dataSets.Keys)
                        {
                            string[] secondSplit = secondKey.Split('@');

                            if (secondSplit.Length > 1 && secondSplit[0] == keyName)
                            {
                                if (!names.ContainsKey(secondSplit[1]))
                                {
                                    names.Add(secondSplit[1], names.Count + 1);
                                }
                                StateSegment stateSegment1 = new StateSegment();
                                stateSegment1.Fill = GlobalGDIStore.GetBrushPoolLicense(names[secondSplit[1]]);

                                // Each per-name slice shows that name's used count; the maximum it
                                // is compared against comes from the first key seen for the pool.
                                stateSegment1.Value = m_dataSets[secondKey].Item1;
                                used = used + m_dataSets[secondKey].Item1;
                                stateSegment1.Name = keyName + string.Format(" @ {0}:{1}", secondSplit[1], stateSegment1.Value);
                                // Because IsUnlimited persists, every split slice built after an
                                // unlimited pool takes its used count as its maximum.
                                if (IsUnlimited)
                                    stateSegment1.maxValue = m_dataSets[secondKey].Item1;
                                else
                                    stateSegment1.maxValue = m_dataSets[secondKey].Item2;
                                segments[idx].Add(stateSegment1);
                            }
                        }

                        // Mirrors the plain case: used 4 + 8 against a maximum of 10 gives an
                        // overage of 2 and maxValue 14, while used 4 alone would leave a free
                        // slice of 6.
                        if (used > stateSegment.maxValue)
                        {
                            int over = used - stateSegment.maxValue;
                            stateSegment.Value = over;
                            stateSegment.maxValue = stateSegment.maxValue + (int)((double)2.0 * stateSegment.Value);
                            stateSegment.Name = keyName + string.Format(" Overused: {0}", stateSegment.Value);
                            stateSegment.Fill = Brushes.Red;
                        }
                        else
                        {
                            stateSegment.Value = stateSegment.maxValue - used;
                            stateSegment.Name = keyName + string.Format(" Free: {0}", stateSegment.Value);
                        }
                    }
                    ++idx;
                }
                SetSegments(segments);
            }
            else
                SetEmptyChart();
            return;
        }

        private void SetSegments(List<ObservableCollection<IPieSegmentViewModel>> segments)
        {
            m_segments = segments;
            // Sorting before the rings are created fixes the ring order; the first collection
            // after sorting becomes the outermost visible ring.
            m_segments.Sort(SortSegments);
            m_circles.Clear();

            // Drops whatever child sits at index 2, and fails unless DynamicGrid already holds at
            // least three children.
            DynamicGrid.Children.RemoveRange(2, 1);
            //Add the chart pools
            foreach(ObservableCollection<IPieSegmentViewModel> newData in segments)
            {
                if (newData.Count != 0)
                {
                    // In split mode every slice goes to the legend with its own name; otherwise
                    // only the free slice goes in, annotated with its totals.
                    if (IsSplitCCData)
                    {
                        for(int i = 0; i < newData.Count; ++i)
                        {
                            m_legendData.Add(newData[i]);
                            m_legendData[m_legendData.Count - 1].Name = newData[i].Name;
                        }
                    }
                    else
                    {
                        m_legendData.Add(newData[0]);

                        // An unlimited pool is drawn as a full ring: free slice 1, used slice 0,
                        // so its used count is not shown.
                        if (((StateSegment)newData[0]).maxValue == -1)
                        {
                            m_legendData[m_legendData.Count - 1].Name += " [Unlimited]";
                            newData[0].Value = 1;
                            newData[1].Value = 0;
                        }
                        else if (!m_legendData[m_legendData.Count - 1].Name.Contains("Overused"))
                        {
                            // Free 7 and used 3 give "[Available 7 of 10]"; overused entries keep
                            // their overage text instead.
                            m_legendData[m_legendData.Count - 1].Name += string.Format(" [Available {0} of {1}]", newData[0].Value, (newData[0].Value + newData[1].Value));
                        }
                    }
                    // Empty collections, such as the constructor's placeholder, get no ring.
                    CreateCicle(newData);
                }
            }

            // m_surface shows the first sorted collection even when no rings were created.
            m_surface.ItemsSource = m_segments[0];
            m_legend.ItemsSource = this.m_legendData;
            return;
        }

        /// <summary>
        /// Orders rings by each collection's first segment name: null names last, then the fixed
        /// list of names below, then culture-sensitive string comparison. Every collection must
        /// have a first element.
        /// </summary>
        private int SortSegments(ObservableCollection<IPieSegmentViewModel> x, ObservableCollection<IPieSegmentViewModel> y)
        {
            if (x[0].Name == null && y[0].Name == null)
                return 0;
            else if (x[0].Name == null)
                return 1;
            else if (y[0].Name == null)
                return -1;
            else if (x[0].Name == "Base")
                return -1;
            else if (y[0].Name == "Base")
                return 1;
            else if (x[0].Name.StartsWith("Energize Update") && !y[0].Name.StartsWith("Energize Update"))
                return -1;
            else if (y[0].Name.StartsWith("Energize Update") && !x[0].Name.StartsWith("Energize Update"))
                return 1;
            else if (x[0].Name == "Malware Protection")
                return -1;
            else if (y[0].Name == "Malware Protection")
                return 1;
            else if (x[0].Name.StartsWith("Advanced Threat") && !y[0].Name.StartsWith("Advanced Threat"))
                return -1;
            else if (y[0].Name.StartsWith("Advanced Threat") && !x[0].Name.StartsWith("Advanced Threat"))
                return 1;
            else if (x[0].Name == "Advanced Remote Access")
                return -1;
            else if (y[0].Name == "Advanced Remote Access")
                return 1;
            else if (x[0].Name == "Premium Remote Access")
                return -1;
            else if (y[0].Name == "Premium Remote Access")
                return 1;
            else if (x[0].Name == "Basic Remote Access")
                return -1;
            else if (y[0].Name == "Basic Remote Access")
                return 1;
            else if (x[0].Name == "Firewall Insights")
                return -1;
            else if (y[0].Name == "Firewall Insights")
                return 1;
            else
                return x[0].Name.CompareTo(y[0].Name);
        }

        /// <summary>
        /// Reads the stored dictionary, so it must follow the assignment in AddDataSets.
        /// </summary>
        private bool HasData()
        {
            int dataCount = m_dataSets.Count;
            return dataCount > 0;
        }


        /// <summary>
        /// Runs before each rebuild and differs from SetEmptyChart only in the title it sets.
        /// </summary>
        public void ClearChart()
        {
            this.m_segments.Clear();
            this.m_legendData.Clear();

            this.m_surface.ChartTitle = "Available Licenses";

            this.RemoveCircles();
        }

        public void SetEmptyChart()
        {
            this.m_segments.Clear();
            this.m_legendData.Clear();
            this.m_surface.ChartTitle = "No Pool License selected";

            this.RemoveCircles();
        }

        /// <summary>
        /// Leaves m_surface as the single tracked ring. Tracked rings are removed from index 2, or
        /// on first use m_surface itself is removed, because adding an element to a panel that
        /// already holds it would fail.
        /// </summary>
        private void RemoveCircles()
        {
            if (m_circles.Count != 0)
            {
                DynamicGrid.Children.RemoveRange(2, m_circles.Count);
            }
            else
            {
                DynamicGrid.Children.Remove(m_surface);
            }
            m_circles.Clear();

            m_circles.Add(this.m_surface);
            Grid.SetColumn(m_circles[0], 1);
            Grid.SetRow(m_circles[0], 1);
            DynamicGrid.Children.Add(m_circles[0]);

            return;
        }

        /// <summary>
        /// Adds a pool's two rings: a coloured ring bound to the real segments and, under it, an
        /// all-white copy whose smaller hole shows as a white band separating it from the next ring
        /// inward.
        /// </summary>
        private void CreateCicle(ObservableCollection<IPieSegmentViewModel> pieSegments)
        {
            // White copies keep each slice's value, so the band is laid out like the coloured
            // ring.
            ObservableCollection<IPieSegmentViewModel> pieSegments2 = new ObservableCollection<IPieSegmentViewModel>();
            foreach(StateSegment old in pieSegments)
            {
                StateSegment stateSegment = new StateSegment();
                stateSegment.Fill = new SolidColorBrush(Colors.White);
                stateSegment.Name = old.Name;
                stateSegment.Value = old.Value;
                pieSegments2.Add(stateSegment);
            }

            // Labels, tooltips, legend, selection and start animation are turned off, and the
            // background is transparent, so stacked rings show through each other's holes.
            DonutChart surface = new DonutChart { SegmentSpacing = 0 };
            surface.IsHitTestVisible = true;
            surface.ShowInsideLabel = false;
            surface.ShowOutsideLabel = false;
            surface.ShowTooltip = false;
            surface.MinHeight = 50;
            surface.MinWidth = 50;
            surface.MaxHeight = 500;
            surface.MaxWidth = 500;
            surface.ShowLegend = false;
            surface.AllowClickSelection = false;
            surface.Background = new SolidColorBrush() { Opacity = 0 };
            surface.StartSegmentAnimationDuration = 0;

            DonutChart borderSurface = new DonutChart { SegmentSpacing = 0 };
            borderSurface.IsHitTestVisible = true;
            borderSurface.ShowInsideLabel = false;
            borderSurface.ShowOutsideLabel = false;
            borderSurface.ShowTooltip = false;
            borderSurface.MinHeight = 50;
            borderSurface.MinWidth = 50;
            borderSurface.MaxHeight = 500;
            borderSurface.MaxWidth = 500;
            borderSurface.ShowLegend = false;
            borderSurface.AllowClickSelection = false;
            borderSurface.Background = new SolidColorBrush() { Opacity = 0 };
            borderSurface.StartSegmentAnimationDuration = 0;

            int idx = m_circles.Count;
            // Sets the ring thickness unit. With 2 pools border is 1/6: the first pool (idx 0)
            // gets holes 1 - 2/6 ≈ 0.67 for colour and 1 - 2.5/6 ≈ 0.58 for white, and the second
            // (idx 2) gets 0.33 and 0.25.
            double border = 1 / (double)((2 * m_segments.Count) + 2);
            m_circles.Add(borderSurface);
            m_circles[idx].ItemsSource = pieSegments;
            m_circles[idx].HoleRadiusPercent = Math.Abs(1 - (border * (idx + 2)));

            Grid.SetColumn(m_circles[idx], 1);
            Grid.SetRow(m_circles[idx], 1);
            // Inserting at index 2 places each new ring before the earlier ones, and earlier panel
            // children draw first, so the earlier outer rings with larger holes stay on top.
            DynamicGrid.Children.Insert(2, m_circles[idx]);//This pushes outwards instead of just creating new ones

            m_circles.Add(surface);
            m_circles[idx + 1].ItemsSource = pieSegments2;
            m_circles[idx + 1].HoleRadiusPercent = Math.Abs(1 - (border * (idx + 2.5)));

            Grid.SetColumn(m_circles[idx + 1], 1);
            Grid.SetRow(m_circles[idx + 1], 1);
            // Inserted at 2 after the coloured ring, so the white ring lies under it and shows
            // only between the two hole sizes.
            DynamicGrid.Children.Insert(2, m_circles[idx + 1]);
        }

        #endregion
    }
}
