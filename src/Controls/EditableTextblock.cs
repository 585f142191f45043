/*
 * A text that can be renamed in place: TriggerRenaming or a double click swaps it for a text box;
 * Return or leaving the box ends the renaming and reports the new name, Escape drops it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace melleVan.Controls
{
    public class EditableTextblock : UserControl
    {
        public class RenamingEventArgs : EventArgs
        {
            public RenamingEventArgs(string newName)
            {
                NewName = newName;
            }

            public string NewName { get; private set; }
        }

        public delegate void RenameFinishedHandler(object sender, RenamingEventArgs e);
        public event RenameFinishedHandler OnRenameFinished;

        /// <summary>
        /// The text and the box share one grid cell; TriggerRenaming and FinishRenaming keep
        /// exactly one of them visible.
        /// </summary>
        private readonly TextBlock m_block = new TextBlock();
        private readonly TextBox m_box = new TextBox();

        public EditableTextblock()
        {
            Grid grid = new Grid();
            m_block.VerticalAlignment = VerticalAlignment.Center;
            m_box.Visibility = Visibility.Collapsed;
            grid.Children.Add(m_block);
            grid.Children.Add(m_box);
            Content = grid;
            // Only a double click, ClickCount 2, starts renaming; single clicks on the text do
            // nothing here.
            m_block.MouseLeftButtonDown += (s, e) => { if (e.ClickCount == 2) TriggerRenaming(); };
            m_box.KeyDown += Box_KeyDown;
            // Leaving the box keeps the edit, the same as pressing Return.
            m_box.LostKeyboardFocus += (s, e) => FinishRenaming(true);
        }

        public string Text
        {
            get { return m_block.Text; }
            set { m_block.Text = value; }
        }

        /// <summary>
        /// True while the text box is shown.
        /// </summary>
        public bool TextEditing { get; private set; }

        public void TriggerRenaming()
        {
            TextEditing = true;
            m_box.Text = m_block.Text;
            m_block.Visibility = Visibility.Collapsed;
            m_box.Visibility = Visibility.Visible;
            // The box has only just been made visible, so focusing it and selecting its text is
            // queued on the dispatcher at Input priority instead of being done at once.
            Dispatcher.BeginInvoke(new Action(() => { m_box.Focus(); m_box.SelectAll(); }), System.Windows.Threading.DispatcherPriority.Input);
        }

        private void Box_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                FinishRenaming(true);
            else if (e.Key == Key.Escape)
                FinishRenaming(false);
        }

        private void FinishRenaming(bool keep)
        {
            // This guard stops a second finish: hiding the focused box raises LostKeyboardFocus,
            // which calls FinishRenaming(true) again. Without it, Escape would be followed by a
            // keep, and Return would report the name twice.
            if (!TextEditing) return;
            TextEditing = false;
            m_box.Visibility = Visibility.Collapsed;
            m_block.Visibility = Visibility.Visible;
            // A blank or whitespace-only entry is dropped like Escape: the old text stays and no
            // event is raised. Otherwise the text is trimmed, so " VPN 2 " is stored and reported
            // as "VPN 2".
            if (!keep || m_box.Text.Trim().Length == 0) return;
            m_block.Text = m_box.Text.Trim();
            if (OnRenameFinished != null)
                OnRenameFinished(this, new RenamingEventArgs(m_block.Text));
        }
    }
}
