/*
 * Pairs an upstream chart and a downstream chart that share series definitions and axis labels,
 * with one legend and a combo box that picks the right-axis label. Options are added as (combo
 * text, axis label) pairs, and each change rebuilds the combo and resets the selection to 0.
 * AxisSelection clamps the index, keeps the combo in step, applies the chosen label to both charts
 * and raises AxisSelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace melleVan.Charting
{
    /// <summary>
    /// Interaction logic for TransportStatusUpDownChart.xaml
    /// </summary>
    public partial class TransportStatusUpDownChart : UserControl
    {
        public delegate void AxisSelectionChangedHandler(object sender, int selected);
        public event AxisSelectionChangedHandler? AxisSelectionChanged;

        private List<Tuple<string, string>> m_axisOptions = new List<Tuple<string, string>>();

        public int AxisSelection
        {
            get
            {
                return m_axisSelection;
            }
            set
            {
                // The value is clamped to the combo's item range. With 3 items, 5 becomes 2 and -1
                // becomes 0. With no items, Min gives -1 and Max lifts it to 0.
                value = Math.Max(Math.Min(value, m_comboAxisSelection.Items.Count - 1), 0);
                if (m_axisSelection == value)
                    return;
                // The field is updated before SelectedIndex changes, so a selection change that
                // routes back into this setter finds an equal value and returns.
                m_axisSelection = value;

                if (m_comboAxisSelection.SelectedIndex != m_axisSelection && m_comboAxisSelection.Items.Count > 0)
                    m_comboAxisSelection.SelectedIndex = m_axisSelection;

                ApplyAxisSelection();
            }
        }

        public bool ShowLegend
        {
            get { return m_legend.Visibility==Visibility.Visible; }
            set { m_legend.Visibility = (value) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public TransportStatusUpDownChart()
        {
            InitializeComponent();

            m_comboAxisSelection.SelectedIndex = 0;             // set selection to first item by default...
        }

        public void SetTransportName(string transportName)
        {
            m_textTransportName.Text = transportName;
        }

        public void AddRightAxisLabel(string comboEntry, string axisLabel)
        {
            m_axisOptions.Add(Tuple.Create(comboEntry, axisLabel));

            ApplyComboBoxChange();
        }

        public void ClearRightAxisLabels()
        {
            m_axisOptions.Clear();

            ApplyComboBoxChange();
        }

        private void SetLeftAxisLabel(string label)
        {
            m_chartUpstream.LeftAxisLabel = label;
            m_chartDownstream.LeftAxisLabel = label;
        }

        private void SetRightAxisLabel(string label)
        {
            m_chartUpstream.RightAxisLabel = label;
            m_chartDownstream.RightAxisLabel = label;
        }

        public void AddYSeries(TransportDataChart.SeriesTypes type, int axisID, string name, Color color)
        {
            m_chartUpstream.AddYSeries(type, axisID, name, color);
            m_chartDownstream.AddYSeries(type, axisID, name, color);
        }

        public void AddLegendEntry(int axisID, string name, Color color)
        {
            m_legend.AddEntry(name, new SolidColorBrush(color), axisID);
        }

        private void ApplyComboBoxChange()
        {
            // combo visibility only dependend on list item containing more than one entry...
            m_comboAxisSelection.Items.Clear();
            foreach (var pair in m_axisOptions)
                m_comboAxisSelection.Items.Add(pair.Item1);
            m_comboAxisSelection.Visibility = (m_axisOptions.Count > 1) ? Visibility.Visible : Visibility.Collapsed;

            // The clamp never yields -1, so the setter always passes its equality check and
            // reapplies the label and the event, even when 0 was already selected.
            m_axisSelection = -1;       // Force redraw
            AxisSelection = 0;
        }

        private void ApplyAxisSelection()
        {
            // Guards against an index beyond m_axisOptions. After ClearRightAxisLabels, for
            // example, the clamped index 0 has no option, so no label is set and no event is
            // raised.
            if (AxisSelection < 0 || AxisSelection >= m_axisOptions.Count)
                return;

            SetRightAxisLabel(m_axisOptions[AxisSelection].Item2);

            AxisSelectionChanged?.Invoke(this, m_axisSelection);
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Sync management vars.
            AxisSelection = m_comboAxisSelection.SelectedIndex;
        }

        private int m_axisSelection;
    }
}
