/*
 * A modal WPF window that lets the user choose where a map goes relative to the places already
 * taken, or where an existing map should move to. The constructor stores the taken places, their
 * count and the mode, collapses every option panel, and then shows only the panels that fit the
 * case, pre-checking one box. Checking any box runs one of two handlers. Each handler unchecks the
 * sibling boxes and writes the chosen side into tbFinalPlacement. btnOk_Click validates the
 * choice, turns the single checked box into Placement and the combo index into Map, and closes
 * with DialogResult true; btnCancel_Click closes with false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace melleVan.Controls
{
    /// <summary>
    /// Interaction logic for MapPlacementDialog.xaml
    /// </summary>
    public partial class MapPlacementDialog : Window
    {
        /// <summary>
        /// Set once by the constructor; when true, the map combo is hidden, btnOk_Click skips the
        /// map-selection check and the reposition switch decides Placement.
        /// </summary>
        internal bool m_reposition;
        /// <summary>
        /// Flag set of occupied places; compared with None and Fill and masked with Left, Right,
        /// Top and Bottom to decide which panels appear.
        /// </summary>
        internal MapPlacement m_takenPlaces;
        /// <summary>
        /// Number of maps the caller reports as placed; in reposition mode only 2, 3 and 4 are
        /// handled.
        /// </summary>
        internal int m_takenPlacesCount;
        /// <summary>
        /// Read by the caller after a true DialogResult; it starts as None and is set either in the
        /// constructor for an empty screen or from the checked box in btnOk_Click.
        /// </summary>
        public MapPlacement Placement
        {
            get;
            private set;
        }
        /// <summary>
        /// Cast straight from cbMap.SelectedIndex, so the combo's item order must match the SvgMaps
        /// values.
        /// </summary>
        public SvgMaps Map
        {
            get;
            private set;
        }


        /// <summary>
        /// Shorthand for placing a new map rather than repositioning one.
        /// </summary>
        public MapPlacementDialog(MapPlacement takenPlaces, int taken)
            : this(takenPlaces, taken, false) { }
        public MapPlacementDialog(MapPlacement takenPlaces, int taken, bool reposition)
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ResizeMode = ResizeMode.NoResize;
            // Must run before any named control below is touched, since it creates them from the
            // XAML.
            InitializeComponent();
            // collapse all first
            Placement = MapPlacement.None;
            m_takenPlaces = takenPlaces;
            m_takenPlacesCount = taken;
            m_reposition = reposition;
            spFillVert.Visibility = Visibility.Collapsed;
            spFillHorz.Visibility = Visibility.Collapsed;
            spHorzBottom.Visibility = Visibility.Collapsed;
            spHorzTop.Visibility = Visibility.Collapsed;
            spVertLeft.Visibility = Visibility.Collapsed;
            spVertRight.Visibility = Visibility.Collapsed;
            // Handlers are attached before the branches below set IsChecked, so the pre-checked
            // box raises Checked and fills tbFinalPlacement with its side immediately; A0 to B1
            // belong to the fill panels, the other sixteen boxes to the split panels.
            chkA0.Checked += spFillChk_Check;
            chkA1.Checked += spFillChk_Check;
            chkB0.Checked += spFillChk_Check;
            chkB1.Checked += spFillChk_Check;
            chkC0.Checked += spOther_Check;
            chkC1.Checked += spOther_Check;
            chkC2.Checked += spOther_Check;
            chkD0.Checked += spOther_Check;
            chkD1.Checked += spOther_Check;
            chkD2.Checked += spOther_Check;
            chkE0.Checked += spOther_Check;
            chkE1.Checked += spOther_Check;
            chkE2.Checked += spOther_Check;
            chkF0.Checked += spOther_Check;
            chkF1.Checked += spOther_Check;
            chkF2.Checked += spOther_Check;
            chkG0.Checked += spOther_Check;
            chkG1.Checked += spOther_Check;
            chkG2.Checked += spOther_Check;
            chkG3.Checked += spOther_Check;
            if (!m_reposition)
            {
                // With nothing taken no choice is needed, so Placement is fixed to Fill here and
                // the placement prompt is hidden.
                if (takenPlaces == MapPlacement.None)
                {
                    Placement = MapPlacement.Fill;
                    tbPlament.Visibility = Visibility.Collapsed;
                    tbFinalPlacement.Text = "The map will use the entire space.";
                }
                else if (takenPlaces == MapPlacement.Fill)
                {
                    // A single map fills the screen: offer its top/bottom and left/right halves,
                    // with A0 (top) pre-selected.
                    spFillVert.Visibility = Visibility.Visible;
                    spFillHorz.Visibility = Visibility.Visible;
                    chkA0.IsChecked = true;
                }
                else
                {
                    // get the already placed maps and determine the way to solve it
                    if (m_takenPlacesCount == 2)
                    {
                        // check if we have to split vertically or horizontally
                        if (!isVerticalSplit(takenPlaces))
                        {
                            // to the bottom/right
                            spHorzTop.Visibility = Visibility.Visible;
                            // Reached whenever takenPlaces lacks a Left or a Right bit, Top plus
                            // Bottom included; E1 is pre-checked, which btnOk_Click turns into
                            // TopLeft.
                            spHorzBottom.Visibility = Visibility.Visible;
                            chkE1.IsChecked = true;
                        }
                        else
                        {
                            // the the left side
                            spVertLeft.Visibility = Visibility.Visible;
                            // Both Left and Right bits are set; F1 is pre-checked, which
                            // btnOk_Click also turns into TopLeft.
                            spVertRight.Visibility = Visibility.Visible;
                            chkF1.IsChecked = true;
                        }
                    }
                    else if (m_takenPlacesCount == 3)
                    {
                        // remainingPlaces gives the index of the first of Left, Right, Top, Bottom
                        // with a bit set; for example a Left bit gives 0, showing only the right
                        // panel with F1 checked. A result of -1 matches no case, so every panel
                        // stays collapsed and nothing is pre-checked.
                        switch (remainingPlaces(takenPlaces))
                        {
                            case 0:
                                spVertRight.Visibility = Visibility.Visible;
                                chkF1.IsChecked = true;

                                break;
                            case 1:
                                spVertLeft.Visibility = Visibility.Visible;
                                chkD1.IsChecked = true;
                                break;
                            case 2:
                                spHorzTop.Visibility = Visibility.Visible;
                                chkE1.IsChecked = true;
                                break;
                            case 3:
                                spHorzBottom.Visibility = Visibility.Visible;
                                chkC1.IsChecked = true;
                                break;
                        }
                    }
                }
            }
            else
            {
                // contains the already placed & current map
                // -> m_takenPlaces && m_takenPlacesCount
                Title = "Choose new placement";
                // The map being moved is already known, so the picker is hidden; btnOk_Click still
                // reads its SelectedIndex into Map.
                txtMap.Visibility = Visibility.Collapsed;
                cbMap.Visibility = Visibility.Collapsed;
                switch (taken)
                {
                    // Two maps: the fill panels offer the four halves, with nothing pre-checked.
                    case 2:
                        spFillHorz.Visibility = Visibility.Visible;
                        spFillVert.Visibility = Visibility.Visible;
                        break;
                    case 3:
                        spHorzBottom.Visibility = Visibility.Visible;
                        spHorzTop.Visibility = Visibility.Visible;
                        spVertLeft.Visibility = Visibility.Visible;
                        spVertRight.Visibility = Visibility.Visible;
                        // Three maps: all split panels are shown, and the single-side boxes C0,
                        // D0, E0 and F0 are enabled, each with a tooltip naming its side.
                        chkC0.IsEnabled = true;
                        chkC0.ToolTip = "top";
                        chkD0.IsEnabled = true;
                        chkD0.ToolTip = "left";
                        chkE0.IsEnabled = true;
                        chkE0.ToolTip = "bottom";
                        chkF0.IsEnabled = true;
                        chkF0.ToolTip = "right";
                        break;
                    case 4:
                        // Four maps: only spAll is shown, whose G boxes pick one of four quarters.
                        spAll.Visibility = Visibility.Visible;
                        break;
                    default:
                        // Any other count calls Debugger.Break and leaves every panel collapsed.
                        Debugger.Break();
                        break;
                }
            }
        }

        #region events
        /// <summary>
        /// Makes the sixteen C to G boxes behave like one radio group: every box except the sender
        /// is unchecked and the sender's label is captured. Unchecking raises Unchecked, not
        /// Checked, so this handler does not re-enter, and re-checking the sender raises nothing
        /// because it is already true. The A and B boxes are not touched. Example: checking D1
        /// clears the other fifteen and shows "The map will be placed top right."
        /// </summary>
        private void spOther_Check(object sender, RoutedEventArgs e)
        {
            string placement = string.Empty;
            if (sender != chkC0)
            {
                chkC0.IsChecked = false;
            }
            else
                placement = "top";
            if (sender != chkC1)
            {
                chkC1.IsChecked = false;
            }
            else
                placement = "bottom left";
            if (sender != chkC2)
            {
                chkC2.IsChecked = false;
            }
            else
                placement = "bottom right";
            if (sender != chkD0)
            {
                chkD0.IsChecked = false;
            }
            else
                placement = "left";
            if (sender != chkD1)
            {
                chkD1.IsChecked = false;
            }
            else
                placement = "top right";
            if (sender != chkD2)
            {
                chkD2.IsChecked = false;
            }
            else
                placement = "bottom right";
            if (sender != chkE0)
            {
                chkE0.IsChecked = false;
            }
            else
                placement = "bottom";
            if (sender != chkE1)
            {
                chkE1.IsChecked = false;
            }
            else
                placement = "top left";
            if (sender != chkE2)
            {
                chkE2.IsChecked = false;
            }
            else
                placement = "top right";
            if (sender != chkF0)
            {
                chkF0.IsChecked = false;
            }
            else
                placement = "right";
            if (sender != chkF1)
            {
                chkF1.IsChecked = false;
            }
            else
                placement = "left top";
            if (sender != chkF2)
            {
                chkF2.IsChecked = false;
            }
            else
                placement = "left bottom";
            if (sender != chkG0)
            {
                chkG0.IsChecked = false;
            }
            else
                placement = "top left";
            if (sender != chkG1)
            {
                chkG1.IsChecked = false;
            }
            else
                placement = "bottom left";
            if (sender != chkG2)
            {
                chkG2.IsChecked = false;
            }
            else
                placement = "top right";
            if (sender != chkG3)
            {
                chkG3.IsChecked = false;
            }
            else
                placement = "bottom right";

            (sender as CheckBox).IsChecked = true;
            setPlacementText(placement);

        }
        /// <summary>
        /// Returns true only when takenPlaces shares bits with both Left and Right; every other
        /// value gives false, so the Top/Bottom branch yields the same result as the default.
        /// </summary>
        private bool isVerticalSplit(MapPlacement takenPlaces)
        {
            bool vert = false;
            if ((takenPlaces & MapPlacement.Left) != 0 &&
                (takenPlaces & MapPlacement.Right) != 0)
            {
                vert = true;
            }
            // check for the other side
            else if ((takenPlaces & MapPlacement.Top) != 0 &&
                    (takenPlaces & MapPlacement.Bottom) != 0)
            {
                vert = false;
            }
            return vert;
        }
        /// <summary>
        /// Tests Left, Right, Top, Bottom in that fixed order and returns 0 to 3 for the first that
        /// shares a bit with takenPlaces, or -1 if none does; a value with several of these bits
        /// set yields the earliest in that order.
        /// </summary>
        private int remainingPlaces(MapPlacement takenPlaces)
        {
            int remainingPlacement = -1;
            // the placement should be clear by now -> the 3rd place is always 
            // determined by the 2 taken placements. 
            // so simply choose the free one
            if ((takenPlaces & MapPlacement.Left) != 0)
                return 0;
            else if ((takenPlaces & MapPlacement.Right) != 0)
                return 1;
            else if ((takenPlaces & MapPlacement.Top) != 0)
                return 2;
            else if ((takenPlaces & MapPlacement.Bottom) != 0)
                return 3;
            return remainingPlacement;
        }
        /// <summary>
        /// Same exclusivity for the four fill-panel boxes: A0 top, A1 bottom, B0 left, B1 right.
        /// The text is written before the sender is re-checked; the order is harmless because
        /// re-checking a checked box raises no event.
        /// </summary>
        private void spFillChk_Check(object sender, RoutedEventArgs e)
        {
            string placement = string.Empty;
            if (sender != chkA0)
            {
                chkA0.IsChecked = false;
            }
            else
                placement = "top";

            if (sender != chkA1)
            {
                chkA1.IsChecked = false;
            }
            else
                placement = "bottom";

            if (sender != chkB0)
            {
                chkB0.IsChecked = false;
            }
            else
                placement = "left";

            if (sender != chkB1)
            {
                chkB1.IsChecked = false;
            }
            else
                placement = "right";

            setPlacementText(placement);
            (sender as CheckBox).IsChecked = true;
        }
        /// <summary>
        /// Builds the result sentence for both check handlers; an empty placement leaves the
        /// sentence without a side.
        /// </summary>
        private void setPlacementText(string placement)
        {
            tbFinalPlacement.Text = string.Format("The map will be placed {0}.", placement);
        }
        /// <summary>
        /// Validates the input first, then converts the checked box into a MapPlacement. The
        /// placement message overwrites the map message, so when both are missing only the
        /// placement prompt appears.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // check if a map has been selected
            string message = null;
            if (cbMap.SelectedIndex == -1 && !m_reposition)
            {
                message = "Please select a map!";
            }
            // All twenty boxes count, hidden ones included, so a box pre-checked by the
            // constructor satisfies this test; with a count of zero the test is skipped.
            if (m_takenPlacesCount != 0 &&
                chkA0.IsChecked == false &&
                chkA1.IsChecked == false &&
                chkB0.IsChecked == false &&
                chkB1.IsChecked == false &&
                chkC0.IsChecked == false &&
                chkD0.IsChecked == false &&
                chkE0.IsChecked == false &&
                chkF0.IsChecked == false &&
                chkC1.IsChecked == false &&
                chkC2.IsChecked == false &&
                chkD1.IsChecked == false &&
                chkD2.IsChecked == false &&
                chkE1.IsChecked == false &&
                chkE2.IsChecked == false &&
                chkF1.IsChecked == false &&
                chkF2.IsChecked == false &&
                chkG0.IsChecked == false &&
                chkG1.IsChecked == false &&
                chkG2.IsChecked == false &&
                chkG3.IsChecked == false)
            {
                message = "Please select a placement for the new map";
            }
            if (message != null)
            {
                // Shows the message and leaves the dialog open so the choice can be corrected.
                App.MessageBox(message);
            }
            else
            {
                // set the placement according to the set checkboxes
                if (!m_reposition)
                {
                    // m_takenPlaces is tested before the count, so a Fill screen always uses the
                    // A/B boxes.
                    if (m_takenPlaces == MapPlacement.Fill)
                    {
                        if (chkA0.IsChecked ?? false)
                            Placement = MapPlacement.Top;
                        if (chkA1.IsChecked ?? false)
                            Placement = MapPlacement.Bottom;
                        if (chkB0.IsChecked ?? false)
                            Placement = MapPlacement.Left;
                        if (chkB1.IsChecked ?? false)
                            Placement = MapPlacement.Right;
                    }
                    else if (m_takenPlacesCount == 2 || m_takenPlacesCount == 3)
                    {
                        // already placed some maps
                        if (chkC1.IsChecked ?? false)
                            Placement = MapPlacement.BottomLeft;
                        // For counts 2 and 3 only the two-part boxes C1 to F2 are read; C0 to F0
                        // and the G boxes are not consulted here. Each later true test overwrites
                        // Placement, while the handlers keep at most one box in each handler's set
                        // checked.
                        if (chkC2.IsChecked ?? false)
                            Placement = MapPlacement.BottomRight;
                        if (chkD1.IsChecked ?? false)
                            Placement = MapPlacement.TopRight;
                        if (chkD2.IsChecked ?? false)
                            Placement = MapPlacement.BottomRight;
                        if (chkE1.IsChecked ?? false)
                            Placement = MapPlacement.TopLeft;
                        if (chkE2.IsChecked ?? false)
                            Placement = MapPlacement.TopRight;
                        if (chkF1.IsChecked ?? false)
                            Placement = MapPlacement.TopLeft;
                        if (chkF2.IsChecked ?? false)
                            Placement = MapPlacement.BottomLeft;
                    }
                    else if (m_takenPlacesCount == 0)
                    {
                        // With a count of zero the result is always Fill, the same value the
                        // constructor sets when nothing is taken.
                        Placement = MapPlacement.Fill;
                    }
                }
                else
                {
                    // contains the already placed & current map
                    // -> m_takenPlaces && m_takenPlacesCount
                    switch (m_takenPlacesCount)
                    {
                        // Two maps: the four halves shown by the fill panels in the constructor.
                        case 2:
                            if (chkA0.IsChecked ?? false)
                                Placement = MapPlacement.Top;
                            if (chkA1.IsChecked ?? false)
                                Placement = MapPlacement.Bottom;
                            if (chkB0.IsChecked ?? false)
                                Placement = MapPlacement.Left;
                            if (chkB1.IsChecked ?? false)
                                Placement = MapPlacement.Right;
                            break;
                        // Three and four maps share one mapping, because the constructor shows the
                        // split panels for three and spAll for four.
                        case 3:
                        case 4:

                            if (chkC0.IsChecked ?? false)
                                Placement = MapPlacement.Top;
                            if (chkC1.IsChecked ?? false)
                                Placement = MapPlacement.BottomLeft;
                            if (chkC2.IsChecked ?? false)
                                Placement = MapPlacement.BottomRight;
                            if (chkD0.IsChecked ?? false)
                                Placement = MapPlacement.Left;
                            if (chkD1.IsChecked ?? false)
                                Placement = MapPlacement.TopRight;
                            if (chkD2.IsChecked ?? false)
                                Placement = MapPlacement.BottomRight;
                            if (chkE0.IsChecked ?? false)
                                Placement = MapPlacement.Bottom;
                            if (chkE1.IsChecked ?? false)
                                Placement = MapPlacement.TopLeft;
                            if (chkE2.IsChecked ?? false)
                                Placement = MapPlacement.TopRight;
                            if (chkF0.IsChecked ?? false)
                                Placement = MapPlacement.Right;
                            if (chkF1.IsChecked ?? false)
                                Placement = MapPlacement.TopLeft;
                            if (chkF2.IsChecked ?? false)
                                Placement = MapPlacement.BottomLeft;
                            if (chkG0.IsChecked ?? false)
                                Placement = MapPlacement.TopLeft;
                            if (chkG1.IsChecked ?? false)
                                Placement = MapPlacement.BottomLeft;
                            if (chkG2.IsChecked ?? false)
                                Placement = MapPlacement.TopRight;
                            if (chkG3.IsChecked ?? false)
                                Placement = MapPlacement.BottomRight;
                            break;
                        default:
                            // Placement keeps its previous value, None by default, and the code
                            // below still closes the dialog with a true result.
                            Debugger.Break();
                            break;
                    }
                }
                // Read in both modes; in reposition mode the combo is hidden and its selection is
                // not checked, so its index is cast unchanged.
                Map = (SvgMaps)cbMap.SelectedIndex;
                // Closes a window opened with ShowDialog and makes ShowDialog return true.
                this.DialogResult = true;
            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog; Placement and Map keep their current values.
            this.DialogResult = false;
        }
        #endregion
    }
}
