/*
 * Shows one session group in the favourites panel as a header control and a list of entry controls
 * built from the group's sessions. The parent FavouritesList supplies the title-swap setting and
 * receives every entry event. Collapse state and renames are written into the group object and
 * saved with RecentSessions.Instance.WriteSessionGroupsToRegistry. Dragging a header starts a drag
 * that carries this control under the "Group" format, and dropping it onto another group asks
 * RecentSessions.Instance to move the dragged group above that one. SetMenuOptions must run after
 * the entries exist, because it gives each entry its move-to-group menu.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using melleVan.Controls;
using melleVan.UtilityFunctions;

namespace melleVan.Login
{
    /// <summary>
    /// Interaction-Logik für FavoriteGroup.xaml
    /// </summary>
    public partial class FavoriteGroup : UserControl
    {
        /// <summary>
        /// Raised from OnDeleteGroup_Click with this control as sender, so a listener can tell
        /// which group asked to be deleted.
        /// </summary>
        public delegate void DeleteGroupHandler(object sender, RoutedEventArgs e);
        public event DeleteGroupHandler OnDeleteGroup;

        /// <summary>
        /// The model object shown here; the name and the visibility flag are read from and written
        /// to it, so the other properties need it set in the constructor.
        /// </summary>
        public RecentSessions.SessionGroup SessionGroup { get; private set; }
        private string Header
        {
            get { return SessionGroup.DisplayName; }
            set { SessionGroup.GroupName = value; m_groupHeader.Title = SessionGroup.DisplayName; }
        }

        private FavouritesList m_parent;
        private Point m_dragStart;
        private bool m_entriesVisible;
        private bool m_readonly;
        private bool m_initializeDragging = false;

        /// <summary>
        /// Backed by the group model rather than a field, and each write saves all groups at once,
        /// so the collapse state survives a reload.
        /// </summary>
        private bool EntriesVisible
        {
            get { return SessionGroup.IsVisible; }
            set { SessionGroup.IsVisible = value; RecentSessions.Instance.WriteSessionGroupsToRegistry(false); }
        }
        /// <summary>
        /// Enables or disables every entry; the cast holds because CreateEntries adds only
        /// FavouriteListEntry items.
        /// </summary>
        public bool Readonly
        {
            get { return m_readonly; }
            set
            {
                m_readonly = value;
                foreach (FavouriteListEntry entry in m_favouritesList.Items)
                    entry.IsEnabled = !m_readonly;
            }
        }


        /// <summary>
        /// m_parent is assigned before CreateEntries, which reads its SwapTitles and handlers for
        /// each entry. The default group gets a hidden remove button, and initialRenaming opens the
        /// title editor at once.
        /// </summary>
        public FavoriteGroup(FavouritesList parent, RecentSessions.SessionGroup sessionGroup, bool initialRenaming = false)
        {
            InitializeComponent();
            m_parent = parent;
            SessionGroup = sessionGroup;
            m_groupHeader.Title = sessionGroup.DisplayName;
            m_groupHeader.RemoveButtonVisibility = sessionGroup.IsDefault ? Visibility.Hidden : Visibility.Visible;
            m_groupHeader.m_text.OnRenameFinished += TitleRename_Finished;
            UpdateEntryVisibility();
            CreateEntries();

            if (initialRenaming)
                SetupInitialRenaming();
        }

        private void SetupInitialRenaming()
        {
            m_groupHeader.m_text.TriggerRenaming();
        }

        private void CreateEntries()
        {
            m_favouritesList.Items.Clear();

            foreach (var session in SessionGroup.Sessions)
            {
                FavouriteListEntry entry = new FavouriteListEntry(session, m_parent.SwapTitles);
                entry.OnDeleteEntry += m_parent.OnDeleteEntry;
                entry.OnEntrySelection += m_parent.OnEntrySelection;
                entry.OnRenameFinished += m_parent.OnRenameFinished;

                m_favouritesList.Items.Add(entry);
            }
        }

        public void SetMenuOptions(RecentSessions.SessionGroup[] allGroups)
        {
            foreach (FavouriteListEntry entry in m_favouritesList.Items)
            {
                // Each entry gets a fresh copy without this group; Remove drops the first equal
                // item, or nothing if it is absent. For example, groups A, B and C with this group
                // B give each entry a menu of A and C.
                List<RecentSessions.SessionGroup> groupsWithout = new List<RecentSessions.SessionGroup>(allGroups);
                groupsWithout.Remove(SessionGroup);
                entry.SetGroupMenu(groupsWithout, m_parent.OnMoveToNewGroup, m_parent.OnMoveToGroup);
            }
        }

        private void UpdateEntryVisibility()
        {
            if (EntriesVisible)
                m_favouritesList.Visibility = Visibility.Visible;
            else
                m_favouritesList.Visibility = Visibility.Collapsed;

            // Keeps the header's hide button image in step with the list state.
            m_groupHeader.m_hideButton.CurrentlyHidden = !EntriesVisible;
        }





        private void OnDeleteGroup_Click(object sender, RoutedEventArgs e)
        {
            // Copying the delegate first means an unsubscription between the check and the call
            // cannot leave it null.
            DeleteGroupHandler handle = OnDeleteGroup;
            if (handle != null)
                handle(this, new RoutedEventArgs());
        }



        private void OnVisibilityToggle(object sender, RoutedEventArgs e)
        {
            // The setter saves the new state before the view is updated.
            EntriesVisible = !EntriesVisible;
            UpdateEntryVisibility();
        }






        private void TitleRename_Finished(object sender, EditableTextblock.RenamingEventArgs e)
        {
            // Takes the new name from the event args and saves it right away.
            SessionGroup.GroupName = e.NewName;
            RecentSessions.Instance.WriteSessionGroupsToRegistry(false);
        }






        private void OnGroup_Drop(object sender, DragEventArgs e)
        {
            // Only data stored under "Group", as OnHeader_MouseMove stores it, is handled; other
            // drops give null here.
            FavoriteGroup dragGroup = e.Data.GetData("Group") as FavoriteGroup;
            if (dragGroup != null)
            {
                RecentSessions.Instance.MoveGroupAboveOtherGroup(dragGroup.SessionGroup, this.SessionGroup);
            }
        }

        private void OnHeader_MouseClick(object sender, MouseButtonEventArgs e)
        {
            // While the title is being edited, presses belong to the text box and must not arm a
            // drag.
            if (m_groupHeader.m_text.TextEditing)
                return;

            m_initializeDragging = true;

            m_dragStart = e.GetPosition(this);
        }

        private void OnHeader_MouseMove(object sender, MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (m_groupHeader.m_text.TextEditing)
                return;

            if (!m_initializeDragging)
                return;

            // Checked again on every move, so a released button or the default group disarms the
            // drag until the next press; the default group can never be dragged.
            m_initializeDragging = e.LeftButton == MouseButtonState.Pressed && !SessionGroup.IsDefault;

            if (!m_initializeDragging)
                return;

            Point currentDragPos = e.GetPosition(this);

            // Jitter within the threshold of 3 keeps a plain click from turning into a drag.
            if (Geometry.PointDistance(m_dragStart, currentDragPos) > 3)
            {
                // DoDragDrop returns only when the drag ends, so the flag is cleared after the
                // drop has been handled.
                DragDrop.DoDragDrop(this, new DataObject("Group", this), DragDropEffects.Move);

                m_initializeDragging = false;
            }
        }

        private void OnFavoriteDrop(object sender, FavoriteGroupHeader.FavoriteDropEventArgs e)
        {
            // The dropped session always goes into this group, whichever header received it.
            RecentSessions.Instance.MoveSessionToGroup(e.SessionInfo, SessionGroup);
        }

        private void OnBackgroundMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Forwarded so the parent can still scroll when the wheel turns over a group.
            m_parent.OnChildMouseWheel(sender, e);
        }
    }
}
