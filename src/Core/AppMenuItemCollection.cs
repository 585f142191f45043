/*
 * The entries of the application menu and of the session switcher's menu.
 */
using System.Collections.ObjectModel;

namespace melleVan.Core
{
    public class AppMenuItemCollection : ObservableCollection<AppMenuItem>
    {
        /// <summary>
        /// App.Instance must already exist when this runs, because the single entry is bound to the
        /// application's OnMenuLogin.
        /// </summary>
        public static AppMenuItemCollection createDefault()
        {
            AppMenuItemCollection items = new AppMenuItemCollection();
            items.Add(new AppMenuItem("New Session", App.Instance.OnMenuLogin, false, ""));
            return items;
        }

        /// <summary>
        /// This gives the same single entry, but choosing it calls the given switcher's OnMenuLogin
        /// instead of the application's.
        /// </summary>
        public static AppMenuItemCollection createForOpenSessions(OpenSessions switcher)
        {
            AppMenuItemCollection items = new AppMenuItemCollection();
            items.Add(new AppMenuItem("New Session", switcher.OnMenuLogin, false, ""));
            return items;
        }
    }
}
