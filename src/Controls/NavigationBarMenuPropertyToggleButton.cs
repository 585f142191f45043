/*
 * A navigation button of a directory node's page that also names the settings it links to.
 */
using System.Windows.Controls.Primitives;

namespace melleVan.Controls
{
    public class NavigationBarMenuPropertyToggleButton : ToggleButton
    {
        /// <summary>
        /// The settings the button links to, shown as its tooltip.
        /// </summary>
        public string SettingsContent
        {
            get { return ToolTip as string; }
            set { ToolTip = value; }
        }
    }
}
