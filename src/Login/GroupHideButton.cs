/*
 * Image button that shows whether a group's entries are collapsed. Setting CurrentlyHidden applies
 * the closed or the opened image to the normal, pressed and hover states alike, so hovering or
 * pressing changes nothing on screen. The constructor starts in the opened state, and
 * FavoriteGroup then sets it from the group's visibility.
 */
using System.Windows.Controls;
using melleVan.Controls;

namespace melleVan.Login
{
    public class GroupHideButton : ImageButton
    {
        private bool m_currentlyHidden;
        /// <summary>
        /// Every assignment reapplies the images, even when the value does not change.
        /// </summary>
        public bool CurrentlyHidden
        {
            get { return m_currentlyHidden; }
            set
            {
                m_currentlyHidden = value;

                if (m_currentlyHidden)
                    ImagesToHidden();
                else
                    ImagesToVisible();
            }
        }

        public GroupHideButton()
        {
            CurrentlyHidden = false;
        }

        private void ImagesToHidden()
        {
            ImageNormal = "/ngadminX;component/Images/ButtonVisibilityToggleClosed.png";
            ImagePressed = "/ngadminX;component/Images/ButtonVisibilityToggleClosed.png";
            ImageHover = "/ngadminX;component/Images/ButtonVisibilityToggleClosed.png";
        }

        private void ImagesToVisible()
        {
            ImageNormal = "/ngadminX;component/Images/ButtonVisibilityToggleOpened.png";
            ImagePressed = "/ngadminX;component/Images/ButtonVisibilityToggleOpened.png";
            ImageHover = "/ngadminX;component/Images/ButtonVisibilityToggleOpened.png";
        }
    }
}
