/*
 * Draws the header strip of a favourite group, made of a title text, a remove button and a
 * visibility toggle. Each of these is re-raised as an event of this control, with the header as
 * sender. An entry dragged under the "Entry" format and dropped here is raised as
 * OnFavoriteEntryDrop, carrying that entry's SessionInformation and leaving the actual move to the
 * listener.
 */
using System.Windows;
using System.Windows.Controls;
using melleVan.Controls;
using melleVan.Core;

namespace melleVan.Login
{
    /// <summary>
    /// Interaction-Logik für FavoriteGroupHeader.xaml
    /// </summary>
    public partial class FavoriteGroupHeader : UserControl
    {
        public delegate void DeleteGroupHandler(object sender, RoutedEventArgs e);
        public delegate void VisibilityToggleHandler(object sender, RoutedEventArgs e);
        public delegate void FavoriteEntryDropHandler(object sender, FavoriteDropEventArgs e);
        
        public event DeleteGroupHandler OnDeleteGroup;
        public event VisibilityToggleHandler OnVisibilityToggle;
        public event RoutedEventHandler OnTitleRenameFinished;
        public event FavoriteEntryDropHandler OnFavoriteEntryDrop;

        /// <summary>
        /// Carries the dropped session, so listeners need not know about the entry control.
        /// </summary>
        public class FavoriteDropEventArgs : RoutedEventArgs
        {
            public SessionInformation SessionInfo { get; private set; }

            public FavoriteDropEventArgs(SessionInformation session)
            {
                SessionInfo = session;
            }
        }

        /// <summary>
        /// Passes through to the remove button; the constructor makes it visible, and the owner
        /// hides it for groups that must not be removed.
        /// </summary>
        public Visibility RemoveButtonVisibility
        {
            get { return m_clearEntryButton.Visibility; }
            set { m_clearEntryButton.Visibility = value; }
        }
   
        public FavoriteGroupHeader()
        {
            InitializeComponent();
            RemoveButtonVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Passes through to the editable text; setting it does not raise OnTitleRenameFinished.
        /// </summary>
        public string Title
        {
            get
            {
                return m_text.Text;
            }
            set
            {
                m_text.Text = value;
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            DeleteGroupHandler handle = OnDeleteGroup;
            if (handle != null)
                handle(this, new RoutedEventArgs());
        }

        private void VisibilityToggle_Click(object sender, RoutedEventArgs e)
        {
            VisibilityToggleHandler handle = OnVisibilityToggle;
            if (handle != null)
                handle(this, new RoutedEventArgs());
        }

        private void Title_RenameFinished(object sender, EditableTextblock.RenamingEventArgs e)
        {
            // The new name from the rename args is not passed on; a listener that needs it must
            // read Title or subscribe to the text control itself.
            RoutedEventHandler handle = OnTitleRenameFinished;
            if (handle != null)
                handle(this, new RoutedEventArgs());
        }

        private void OnGroup_Drop(object sender, DragEventArgs e)
        {
            // Drags in other formats, such as "Group", give null and are ignored here.
            FavouriteListEntry entry = e.Data.GetData("Entry") as FavouriteListEntry;
            if (entry != null)
            {
                FavoriteEntryDropHandler handle = OnFavoriteEntryDrop;
                if (handle != null)
                    handle(this, new FavoriteDropEventArgs(entry.SessionInfo));
            }
        }
    }
}
