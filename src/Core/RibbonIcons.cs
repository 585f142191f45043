/*
 * Tile sizes of the ribbon icon strips: the square tile, and the wider tile of the connect-state
 * and control strips that PhionaRibbonItem fits labelled icons into. They live apart from
 * phionaModule so that the ribbon items load without WPF.
 */
using System.Drawing;

namespace melleVan.Core
{
    public static class RibbonIcons
    {
        public static readonly Size DefaultIconTileSize = new Size(32, 32);
        public static readonly Size WiderIconSize = new Size(40, 32);
    }
}
