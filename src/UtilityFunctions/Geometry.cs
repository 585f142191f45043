/*
 * Plane geometry the drag and drop of the favourites list needs.
 */
using System;
using System.Windows;

namespace melleVan.UtilityFunctions
{
    public static class Geometry
    {
        public static double PointDistance(Point a, Point b)
        {
            return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
        }
    }
}
