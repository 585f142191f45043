/*
 * Image button whose pictures follow a favourite flag. Setting CurrentlyFavorite swaps the normal,
 * pressed and hover images together, and the pressed image always matches the normal one. The
 * constructor applies the false state, so the images are set before the button is first shown.
 */
using melleVan.Controls;

namespace melleVan.Login
{
    public class FavoriteToggleButton : ImageButton
    {
        private bool m_currentlyFavorite;
        /// <summary>
        /// Every assignment reapplies the images, even when the value does not change.
        /// </summary>
        public bool CurrentlyFavorite
        {
            get { return m_currentlyFavorite; }
            set
            {
                m_currentlyFavorite = value;

                if (m_currentlyFavorite)
                    ImagesToFavorite();
                else
                    ImagesToNonFavorite();
            }
        }

        public FavoriteToggleButton()
        {
            CurrentlyFavorite = false;
        }

        private void ImagesToFavorite()
        {
            ImageNormal = "/ngadminX;component/Images/favoriteAdd.png";
            ImagePressed = "/ngadminX;component/Images/favoriteAdd.png";
            ImageHover = "/ngadminX;component/Images/favoriteAddMouseover.png";
        }

        private void ImagesToNonFavorite()
        {
            ImageNormal = "/ngadminX;component/Images/favoriteRemove.png";
            ImagePressed = "/ngadminX;component/Images/favoriteRemove.png";
            ImageHover = "/ngadminX;component/Images/favoriteRemoveMouseover.png";
        }
    }
}
