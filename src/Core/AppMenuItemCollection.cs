/*
 * The entries of the application menu.
 */
using System.Collections.ObjectModel;

namespace melleVan.Core
{
    public class AppMenuItemCollection : ObservableCollection<AppMenuItem>
    {
        public static AppMenuItemCollection createDefault()
        {
            AppMenuItemCollection items = new AppMenuItemCollection();
            return items;
        }
    }
}
