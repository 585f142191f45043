/*
 * Shows one stored session as a two-line list item holding the description and the server, in an
 * order set by swapTitles. When either line is wider than the "displayWidth" resource, a tooltip
 * shows both lines. A double click edits the description in place, and Return or the finish
 * handler writes the trimmed text into SessionInformation.Desc and raises OnRenameFinished.
 * Pressing and moving more than 3 units starts a drag under "Entry", and dropping one entry onto
 * another asks RecentSessions.Instance to place it below the target. SetGroupMenu builds a context
 * menu whose clicks go to handlers the owner passes in.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using melleVan.Controls;
using melleVan.Core;
using melleVan.UtilityFunctions;

namespace melleVan.Login
{
    /// <summary>
    /// Interaction-Logik für FavouriteListEntry.xaml
    /// </summary>
    public partial class FavouriteListEntry : ListBoxItem
    {
        /// <summary>
        /// User, IP, Description and Mode read straight through to SessionInfo and throw if it is
        /// null.
        /// </summary>
        public string User
        {
            get { return SessionInfo.UserName; }
        }
        public string IP
        {
            get { return SessionInfo.Server; }
        }
        public string Description
        {
            get { return SessionInfo.Desc; }
        }
        public SessionMode Mode
        {
            get { return SessionInfo.Type; }
        }
        public DateTime Timestamp { get; set; } 

        /// <summary>
        /// The setter refreshes the image and text, but both calls guard on IsInitialized, so it
        /// can run before the named parts exist; Initialize draws them again afterwards.
        /// </summary>
        public SessionInformation SessionInfo
        {
            get { return m_sessionInformation; }
            set
            {
                m_sessionInformation = value;
                SetApplicationImage();
                SetDisplayText();
            }
        }

        public double GetEntryHeight
        {
            get
            {
                // Adds 4 to the height resource; a displayHeight of 30, for example, gives 34.
                // FindResource throws when the key is missing, and the cast needs the value to be
                // a double.
                return (double)this.FindResource("displayHeight") + 4;
            }
        }

        public event RoutedEventHandler OnDeleteEntry;
        public event RoutedEventHandler OnEntrySelection;
        public event RoutedEventHandler OnRenameFinished;

        private ContextMenu m_contextMenu;
        private Point m_dragStart;
        private SessionInformation m_sessionInformation;
        private bool m_initializeDragging = false;
        private bool m_swapTitles;

        public FavouriteListEntry(SessionInformation sessionInfo, bool swapTitles)
        {
            // Set before m_swapTitles; the guarded refreshes do nothing yet, and Initialize
            // repeats them once the flag is in place.
            SessionInfo = sessionInfo;
            m_swapTitles = swapTitles;
            Initialize();
        }

        private void Initialize()
        {
            InitializeComponent();
            InitializeContextMenu();
            SetDisplayText();
            SetApplicationImage();
            // Puts the edit box in the grid row that shows the description: row 1 when the titles
            // are swapped and the description is the bottom line, row 0 otherwise.
            m_textboxNameEdit.SetValue(Grid.RowProperty, m_swapTitles ? 1 : 0);
        }

        private void InitializeContextMenu()
        {
            m_contextMenu = new ContextMenu();
            this.ContextMenu = m_contextMenu;
        }

        private void AddContextMenuEntry(string header, RoutedEventHandler handle)
        {
            MenuItem item = new MenuItem();
            item.Header = header;
            item.Click += handle;
            m_contextMenu.Items.Add(item);
        }

        /// <summary>
        /// Appends to the context menu: "New group" first, then one separator and one move item per
        /// group. With an empty list only "New group" is added. FavoriteGroup passes the groups
        /// without the entry's own group.
        /// </summary>
        public void SetGroupMenu(List<RecentSessions.SessionGroup> allGroups, RoutedEventHandler newHandle, RoutedEventHandler moveHandle)
        {
            AddNewGroupEntryToMenu(newHandle);

            bool separatorAdded = false;

            foreach (RecentSessions.SessionGroup group in allGroups)
            {
                if (!separatorAdded)
                {
                    m_contextMenu.Items.Add(new Separator());
                    separatorAdded = true;
                }

                AddGroupToMenu(group, moveHandle);
            }
        }

        /// <summary>
        /// Menu item that carries the session, so one shared click handler can tell which entry the
        /// menu belongs to.
        /// </summary>
        public class NewGroupMenuItem : MenuItem
        {
            public SessionInformation SessionInfo { get; private set; }

            public NewGroupMenuItem(SessionInformation session)
            {
                SessionInfo = session;
            }
        }

        private void AddNewGroupEntryToMenu(RoutedEventHandler newHandle)
        {
            NewGroupMenuItem item = new NewGroupMenuItem(SessionInfo);
            item.Header = "New group";
            item.Click += newHandle;
            m_contextMenu.Items.Add(item);
        }

        /// <summary>
        /// Like NewGroupMenuItem, but it also carries the target group for the move.
        /// </summary>
        public class MoveToGroupMenuItem : MenuItem
        {
            public SessionInformation SessionInfo { get; private set; }
            public RecentSessions.SessionGroup SessionGroup { get; private set; }

            public MoveToGroupMenuItem(SessionInformation session, RecentSessions.SessionGroup group)
            {
                SessionGroup = group;
                SessionInfo = session;
            }
        }

        private void AddGroupToMenu(RecentSessions.SessionGroup group, RoutedEventHandler handle)
        {
            MoveToGroupMenuItem item = new MoveToGroupMenuItem(SessionInfo, group);
            item.Header = group.DisplayName;
            item.Click += handle;
            m_contextMenu.Items.Add(item);
        }

        public bool IsEqual(SessionInformation info)
        {
            // Equality is whatever SessionInformation.IsEqual decides; the entry controls
            // themselves are not compared.
            return SessionInfo.IsEqual(info);
        }

        public bool IsEqual(FavouriteListEntry compare)
        {
            return IsEqual(compare.SessionInfo);
        }

        private void ButtonRemove_Click(object sender, RoutedEventArgs e)
        {
            if (OnDeleteEntry != null)
                OnDeleteEntry(this, new RoutedEventArgs());
        }

        private void SetApplicationImage()
        {
            if (!this.IsInitialized) return;

            // The image name from the session is appended to the fixed image folder path.
            m_applianceSymbol.Source = new BitmapImage(new Uri("/ngadminX;component/Images/" + SessionInfo.ImageSrc, UriKind.RelativeOrAbsolute));
        }

        private void SetDisplayText()
        {
            if (!this.IsInitialized) return;

            string topLine = m_swapTitles ? IP : Description;
            string bottomLine = m_swapTitles ? Description : IP;
            double maxWidth = (double)this.TryFindResource("displayWidth");

            m_displayTopLine.Text = topLine;
            m_displayBottomLine.Text = bottomLine;
            // Measuring with unlimited space gives each text its natural width, which is then
            // compared with the resource. For example, with a width of 200, a top line measuring
            // 250 puts both lines, joined by a newline, into the tooltip.
            m_displayTopLine.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            m_displayBottomLine.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            bool topToolTip = m_displayTopLine.DesiredSize.Width > maxWidth;
            bool bottomToolTip = m_displayBottomLine.DesiredSize.Width > maxWidth;

            // When both lines fit, the tooltip is cleared, so a tooltip left from an earlier,
            // longer text goes away after a rename.
            if (topToolTip || bottomToolTip)
            {
                ToolTip tooltip = new ToolTip();
                tooltip.Content = topLine + "\n" + bottomLine;
                this.ToolTip = tooltip;
            }
            else
                this.ToolTip = null;
        }



        /// <summary>
        /// A double click on the text edits the description in place.
        /// </summary>
        private void OnEntry_Rename(object sender, MouseButtonEventArgs e)
        {
            // Single clicks pass through to the selection and drag handlers.
            if (e.ClickCount != 2) return;
            m_textboxNameEdit.Text = Description;
            m_textboxNameEdit.Visibility = Visibility.Visible;
            m_displayTopLine.Visibility = Visibility.Hidden;
            m_textboxNameEdit.Focus();
            // The list item would take the focus from the edit box.
            e.Handled = true;
        }

        private void OnEntry_RenameKey(object sender, KeyEventArgs e)
        {
            // Only Return commits; every other key leaves the edit box open.
            if (e.Key == Key.Return)
                OnEntry_RenameFinished(sender, e);
        }

        private void OnEntry_RenameFinished(object sender, RoutedEventArgs e)
        {
            // This guard means a second finishing call after the box has closed, such as Return
            // followed by another finish event, does not commit twice.
            if (m_textboxNameEdit.Visibility != Visibility.Visible) return;
            m_textboxNameEdit.Visibility = Visibility.Collapsed;
            m_displayTopLine.Visibility = Visibility.Visible;
            // The trimmed text replaces the description in the shared SessionInformation object
            // before the text and tooltip are rebuilt.
            SessionInfo.Desc = m_textboxNameEdit.Text.Trim();
            SetDisplayText();
            if (OnRenameFinished != null)
                OnRenameFinished(this, new RoutedEventArgs());
        }

        private void OnEntrySelected(object sender, RoutedEventArgs e)
        {
            if (OnEntrySelection != null)
                OnEntrySelection(this, new RoutedEventArgs());
        }

        private void OnEntry_MouseClick(object sender, MouseButtonEventArgs e)
        {
            // Arms a possible drag and records the start point relative to this item.
            m_initializeDragging = true;

            m_dragStart = e.GetPosition(this);
        }

        private void OnEntry_MouseMove(object sender, MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (!m_initializeDragging)
                return;

            // Checked again on every move, so releasing the button before passing the threshold
            // cancels the drag until the next press.
            m_initializeDragging = e.LeftButton == MouseButtonState.Pressed;

            if (!m_initializeDragging)
                return;

            Point currentDragPos = e.GetPosition(this);

            if (Geometry.PointDistance(m_dragStart, currentDragPos) > 3)
            {
                // Exceptions from the drag are caught and dropped, and the flag below is cleared
                // either way; DoDragDrop returns only when the drag ends.
                try 
                {
                    DragDrop.DoDragDrop(this, new DataObject("Entry", this), DragDropEffects.Move);
                }
                catch { }
                m_initializeDragging = false;
            }
        }

        private void OnEntry_Drop(object sender, DragEventArgs e)
        {
            FavouriteListEntry dragEntry = e.Data.GetData("Entry") as FavouriteListEntry;
            // A drop of an entry onto itself is ignored; the reference comparison picks out that
            // case.
            if (dragEntry != null && dragEntry != this)
            {
                RecentSessions.Instance.MoveSessionBelowOtherSession(dragEntry.SessionInfo, SessionInfo);
            }
        }
    }
}
