/*
 * Shows the recent-session groups held by the shared RecentSessions instance as a stack of
 * FavoriteGroup controls, and turns clicks on their entries into input on the parent login tab.
 * LoadRecentListEntries discards every group and rebuilds them from RecentSessions. It runs at
 * construction and whenever RecentSessionRegistryChangedEvent fires. The delete, move and rename
 * handlers do not edit the children directly; they call into RecentSessions, so the visible list
 * only changes on the next rebuild. Selecting an entry highlights it across all groups and copies
 * its server, mode and user into ParentLogin, which stays null until a LoginTab assigns itself.
 */
using melleVan.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
namespace melleVan.Login
{
    public partial class FavouritesList : UserControl
    {
        /// <summary>
        /// reference to the parent login UI element
        /// </summary>
        public melleVan.LoginTab ParentLogin { get; set; }

        private int m_itemCount;
        private int m_favCount;
        /// <summary>
        /// Counts groups, not the entries inside them, so a list with one empty group still reports
        /// 1.
        /// </summary>
        public int ItemCount => FavouriteCount;
        private int FavouriteCount => m_favoriteGroups.Children.Count;
        private Visibility FavouriteVisibility => FavouriteCount > 0 ? Visibility.Visible : Visibility.Collapsed;
        /// <summary>
        /// if you put Box segments first and SI Info second
        /// </summary>
        public bool SwapTitles { get; private set; }

        // whether the items in the list should be editable (false) or display a popup on click (true)
        private bool m_readonly;
        /// <summary>
        /// Setting this pushes the value into every group that is in the panel at that moment.
        /// </summary>
        public bool Readonly
        {
            get { return m_readonly; }
            set
            {
                m_readonly = value;
                foreach(FavoriteGroup child in m_favoriteGroups.Children)
                {
                    child.Readonly = m_readonly;
                }
            }
        }



        public FavouritesList()
        {
            InitializeComponent();

            // In the designer no sessions are loaded and no event is subscribed.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // do not load a preview #57212
            }
            else
            {
                ParentLogin = null;

                // A stored value of 0, which is also the default when nothing is stored, makes
                // SwapTitles true; any other value makes it false.
                SwapTitles = AppSettings.read("Settings", "swapTitles", 0) == 0;

                LoadRecentListEntries();

                // The shared RecentSessions instance holds a reference to this handler until
                // UnregisterFromRecentSessionEvent removes it.
                RecentSessions.Instance.RecentSessionRegistryChangedEvent += LoadRecentListEntries;
            }
        }

        ~FavouritesList()
        {
            UnregisterFromRecentSessionEvent();
        }

        /// <summary>
        /// Detaches the rebuild handler from RecentSessions; the finalizer calls it as well.
        /// </summary>
        public void UnregisterFromRecentSessionEvent()
        {
            RecentSessions.Instance.RecentSessionRegistryChangedEvent -= LoadRecentListEntries;
        }
        public void ResetList()
        {
            m_favoriteGroups.Children.Clear();
        }
        public void LoadRecentListEntries()
        {
            // Clearing first makes every rebuild start empty, so the panel ends with one group per
            // element of GetSessionGroups, in that order.
            ResetList();

            RecentSessions.SessionGroup[] groups = RecentSessions.Instance.GetSessionGroups;
            foreach (var group in groups)
            {
                var groupUi = AddGroup(group);
                // Each group receives the full group array for its menu options, not just its own
                // group.
                groupUi.SetMenuOptions(groups);
            }

            UpdateDisplaying();
        }

        private FavoriteGroup AddGroup(RecentSessions.SessionGroup sessionGroup)
        {
            // If RecentSessions reports a pending rename for this list and group, the group is
            // built in rename mode, and the pending state is reset right after it has been read.
            bool isInRenaming = RecentSessions.Instance.GroupRenameActive(this, sessionGroup);
            if(isInRenaming) RecentSessions.Instance.ResetFreshRenaming();

            FavoriteGroup favGroup = new FavoriteGroup(this, sessionGroup, isInRenaming);
            // Docking each group to the top stacks the groups downward in the order they are
            // added.
            DockPanel.SetDock(favGroup, Dock.Top);
            favGroup.OnDeleteGroup += OnDeleteGroup;

            m_favoriteGroups.Children.Add(favGroup);
            
            return favGroup;
        }
        public void OnDeleteGroup(object sender, RoutedEventArgs e)
        {
            FavoriteGroup groupToDelete = sender as FavoriteGroup;
            if (groupToDelete == null) return;
            // The handler is detached before the removal, so the group no longer reports back to
            // this list.
            groupToDelete.OnDeleteGroup -= OnDeleteGroup;

            DeleteGroup(groupToDelete);
        }

        private void DeleteGroup(FavoriteGroup group)
        {
            RecentSessions.Instance.RemoveGroup(group.SessionGroup);
        }

        public void OnDeleteEntry(object sender, RoutedEventArgs e)
        {
            RemoveEntry(sender as FavouriteListEntry);
        }
        public void OnEntrySelection(object sender, RoutedEventArgs e)
        {
            SetInputFromFavourite(sender as FavouriteListEntry);
        }
        /// <summary>
        /// sole entry for the changed renaming to save the new names
        /// </summary>
        public void OnRenameFinished(object sender, RoutedEventArgs e)
        {
            RecentSessions.Instance.WriteSessionGroupsToRegistry(false);
        }

        public void OnMoveToGroup(object sender, RoutedEventArgs e)
        {
            FavouriteListEntry.MoveToGroupMenuItem menuItem = sender as FavouriteListEntry.MoveToGroupMenuItem;
            if (menuItem == null) return;

            // Only the stored data changes here; the panel shows the move once it is rebuilt from
            // RecentSessions.
            RecentSessions.Instance.MoveSessionToGroup(menuItem.SessionInfo, menuItem.SessionGroup);
        }
        public void OnMoveToNewGroup(object sender, RoutedEventArgs e)
        {
            FavouriteListEntry.NewGroupMenuItem menuItem = sender as FavouriteListEntry.NewGroupMenuItem;
            if (menuItem == null) return;

            // The list itself is passed along, just as AddGroup passes it to GroupRenameActive
            // when deciding which group opens in rename mode.
            RecentSessions.Instance.AppendSessionToFreshGroup(this, menuItem.SessionInfo);
        }

        public void SelectFirstEntry()
        {
            FavouriteListEntry firstEntry = null;
            // Despite its name, the search picks the entry with the latest LoginTime across all
            // groups; with no entries, nothing is selected or copied.
            CheckListForFirstEntry(m_favoriteGroups.Children, ref firstEntry);
            if(firstEntry != null)
            {
                firstEntry.IsSelected = true;
                SetInputFromFavourite(firstEntry);
            }
        }
        public void CheckListForFirstEntry(UIElementCollection elements, ref FavouriteListEntry firstEntry)
        {
            // Every child must be a FavoriteGroup or the foreach cast throws; the null check only
            // skips null children.
            foreach (FavoriteGroup group in elements)
            {
                if (group == null) continue;
                foreach (FavouriteListEntry entry in group.m_favouritesList.Items)
                {
                    if (firstEntry == null)
                    {
                        firstEntry = entry;
                        continue;
                    }
                    // Strictly greater keeps the earlier entry on a tie. For example, login times
                    // 10, 30, 20 end with the 30 entry chosen.
                    if(entry.SessionInfo.LoginTime > firstEntry.SessionInfo.LoginTime)
                        firstEntry = entry;
                }
            }
        }

        private bool HasEntryInList(FavouriteListEntry entry)
        {
            foreach (FavouriteListEntry listEntry in m_favoriteGroups.Children)
            {
                if (listEntry.IsEqual(entry)) return true;
            }
            return false;
        }

        public void SetInputFromFavourite(FavouriteListEntry entry)
        {
            // Without a parent, the entry is not even highlighted.
            if (ParentLogin == null)
                return;

            HighlightSingleEntry(entry);

            // set values
            ParentLogin.SetIP(entry.IP);
            // LoginTab.SetModeInput also reloads this whole list, which rebuilds every group.
            ParentLogin.SetModeInput(entry.Mode);
            ParentLogin.SetUserName(entry.User);

            // Focus goes to the first empty field of the login input, as
            // LoginInput.SetKeyboardFocus decides.
            ParentLogin.SetKeyboardFocus();
        }

        public void HighlightSingleEntry(FavouriteListEntry entry)
        {
            foreach (FavoriteGroup group in m_favoriteGroups.Children)
            {
                if (group == null) continue;
                foreach (FavouriteListEntry child in group.m_favouritesList.Items)
                {
                    if (child == null) continue;
                    // Reference comparison leaves exactly one entry selected, or none if the given
                    // entry is in no group.
                    child.IsSelected = (child == entry);
                }
            }
        }

        private void UpdateDisplaying()
        {
            UpdateListVisibility();
            // The whole control collapses when there are no groups, not only the inner panel.
            if (ItemCount > 0)
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }
        }

        private void UpdateListVisibility()
        {
            m_favoriteGroups.Visibility = FavouriteVisibility;
        }

        public void RemoveEntry(FavouriteListEntry entry)
        {
            // Both handlers are detached before the session is removed from RecentSessions; the
            // entry control itself is not taken out of its group here.
            entry.OnEntrySelection -= OnEntrySelection;
            entry.OnDeleteEntry -= OnDeleteEntry;
            RecentSessions.Instance.RemoveSingleEntry(entry.SessionInfo);
        }
        public void OnChildMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // calculate movement
            int cellSize = 3; // conversion
            // A standard wheel notch reports a Delta of 120, so one notch scrolls 40 units.
            // Integer division drops any remainder, and because Delta is subtracted, a positive
            // Delta scrolls up.
            m_scollViewer.ScrollToVerticalOffset(m_scollViewer.VerticalOffset - (e.Delta / cellSize));
            // Marking the event handled keeps child controls from also scrolling on it.
            e.Handled = true;
        }
    }
}
