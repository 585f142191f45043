/*
 * Brushes made from a colour, for the chart series.
 */
using System.Windows;
using System.Windows.Media;

namespace melleVan.UtilityFunctions
{
    public static class ColorExtensions
    {
        /// <summary>
        /// The colour at the top fading to transparent at the bottom.
        /// </summary>
        public static Brush CreateVerticalGradient(this Color color)
        {
            Color bottom = color;
            bottom.A = 0;
            return new LinearGradientBrush(color, bottom, new Point(0, 0), new Point(0, 1));
        }
    }
}
