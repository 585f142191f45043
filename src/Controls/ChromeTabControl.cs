/*
 * The tab strip of the main window, one tab per session and one per login. SwitchTab steps through
 * the tabs round the end; MakeTabVisible scrolls a tab's header into view.
 */
namespace melleVan.Controls
{
    public class ChromeTabControl : System.Windows.Controls.TabControl
    {
        /// <summary>
        /// Selects the tab step places after the selected one (before it for a negative step),
        /// wrapping at either end, and hands it back.
        /// </summary>
        public void SwitchTab(int step, out TabItem item)
        {
            item = null;
            int count = Items.Count;
            if (count == 0) return;
            int index = ((SelectedIndex + step) % count + count) % count;
            SelectedIndex = index;
            item = Items[index] as TabItem;
        }

        public void MakeTabVisible(TabItem item)
        {
            if (item != null)
                item.BringIntoView();
        }
    }
}
