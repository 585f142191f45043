/*
 * Groups appliances that overlap on a map and spreads them on a circle around the centre of their
 * positions, enlarging the circle while any member still collides. align lays the members out at a
 * given radius and pulls colliding outsiders into the group. It then calls itself with a larger
 * radius. detach turns off the offset for every member and shows its label again. update ties the
 * radius limit to the view size and re-runs align from radius zero while CollideAbs still reports
 * an overlap, recording the outcome in IsRequired. CCWComparer orders appliances by the angle of
 * their position seen from a centre point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;

namespace melleVan.Controls.SVG
{
    public class CollidingGroup
    {
        /// <summary>
        /// This is the caller's list itself, since a List is a reference; align appends newly
        /// colliding appliances to it.
        /// </summary>
        private List<FavouriteAppliance> m_elements;
        public List<FavouriteAppliance> Elements
        {
            get { return m_elements; }
        }

        /// <summary>
        /// Midpoint of the members' Bounds corners; NaN until align runs with at least two members.
        /// </summary>
        private Point m_center;
        private double m_radius;
        /// <summary>
        /// Upper limit for radius growth in align; 400 until update derives it from the view size.
        /// </summary>
        private double m_maxRadius;
        private IMap m_parent;
        private Point m_offset;
        private double m_lastScale;
        private Ellipse m_dbgCricle;

        /// <summary>
        /// displays whether this class is required
        /// </summary>
        public bool IsRequired
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets/Sets the center of this Group
        /// </summary>
        public Point Center
        {
            get { return m_center; }
            set { m_center = value; }
        }

        /// <summary>
        /// Gets the last radius that was calculated.
        /// </summary>
        public double Radius
        {
            get { return m_radius; }
        }

        private bool m_sorted = false;

        /// <summary>
        /// align runs at once, so a group of two or more is laid out, and grown if needed, as soon
        /// as it is built.
        /// </summary>
        public CollidingGroup(IMap map, List<FavouriteAppliance> applicances)
        {
            m_parent = map;
            m_elements = applicances;
            m_offset = new Point(0, 0);
            m_maxRadius = 400;
            m_center = new Point(double.NaN, double.NaN);
            align();
            m_lastScale = double.NaN;
        }
        public void align()
        {
            align(0);
        }
        /// <summary>
        /// Lays out every member at the given radius, then tests for collisions and, if any exist,
        /// calls itself with a larger radius. The recursion ends when nothing collides or the
        /// radius reaches m_maxRadius. With one member or none, only m_radius is stored.
        /// </summary>
        public void align(double radius)
        {
            m_radius = radius;

            if (m_elements.Count <= 1)
                return;

            Point topLeft = new Point();
            double minX = double.NegativeInfinity;
            double maxX = double.PositiveInfinity;
            double minY = double.NegativeInfinity;
            double maxY = double.PositiveInfinity;
            foreach (FavouriteAppliance ap in m_elements)
            {
                FavouriteAppliance app = ap;
                // maxX and maxY end up holding the smallest X and Y, while minX and minY hold the
                // largest; only each Bounds' X and Y corner is used, not its size.
                maxX = Math.Min(app.Bounds.X, maxX);
                maxY = Math.Min(app.Bounds.Y, maxY);
                minX = Math.Max(app.Bounds.X, minX);
                minY = Math.Max(app.Bounds.Y, minY);
            }
            topLeft.X = maxX;
            topLeft.Y = maxY;
            Point bottomRight = new Point(minX, minY);

            // calculate this groups center
            m_center.X = topLeft.X + (bottomRight.X - topLeft.X) / 2;
            // Example: corners spanning X 0 to 100 and Y 0 to 40 give a centre of (50, 20).
            m_center.Y = topLeft.Y + (bottomRight.Y - topLeft.Y) / 2;
            double width = minX - maxX;
            double height = minY - maxY;
            // assume max radius for no collisions to check radius
            double size = Math.Max(width, height);
            double dbgR = m_radius * 2;
            // the open appliances are the elements
            double rad = m_radius * 2;

            // Members are spaced evenly: four members step by 90 degrees, so at radius 10 their
            // offsets are (0,10), (10,0), (0,-10) and (-10,0).
            double degreeIncrement = 360.0 / m_elements.Count;
            double currentDegree = 0;
            if (!m_sorted)
            {
                m_sorted = true;
            }
            foreach (FavouriteAppliance ap in m_elements)
            {
                FavouriteAppliance app = ap;
                // calculate the absolute positioning of this appliances
                Point calcPosition = calcAnglePos(m_radius, currentDegree);
                currentDegree += degreeIncrement;

                // Each member gets its circle point as Offset with ShowOffset on and its label
                // hidden; detach reverses the flag and the label.
                app.ShowOffset = true;
                // get the screen coords relative to the current map scaling 
                // set the offset like this
                Point absPos = new Point(calcPosition.X + m_center.X, calcPosition.Y + m_center.Y);
                app.Offset = absPos;
                app.update();
                app.ShowLabel(false);
            }

            // Growth stops once the limit is reached, leaving the last layout in place.
            if (m_radius >= m_maxRadius)
                return;
            // Newcomers are gathered separately and added after the loop, because adding to
            // m_elements while it is enumerated would throw; the Contains checks add each
            // appliance only once. A collision between two members also sets requireColl.
            List<FavouriteAppliance> elements = new List<FavouriteAppliance>();
            // calculate that again
            bool requireColl = false;
            foreach (FavouriteAppliance ap in m_elements)
            {
                foreach (FavouriteAppliance c in m_parent.Collide(ap))
                {
                    FavouriteAppliance fav = c as FavouriteAppliance;
                    if (!m_elements.Contains(fav) && !elements.Contains(fav))
                    {
                        elements.Add(fav);
                    }
                    requireColl = true;
                }
            }
            m_elements.AddRange(elements);
            if (requireColl)
            {
                // The step is 50 divided by ScaleX, so it shrinks as the scale grows: at ScaleX 2
                // the radius grows by 25. The recursive call recomputes the centre and the
                // spacing, so newcomers join the circle.
                double increase = 50 / m_parent.Scale.ScaleX;
                double newRad = m_radius + increase;
                align(newRad);
            }
        }

        // check overlapping with other appliances
        private bool areOverlapping
        {
            // True when Collide reports anything for any member.
            get
            {
                foreach (FavouriteAppliance ap in m_elements)
                {
                    if (m_parent.Collide(ap).Count > 0)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// True when CollideAbs reports a collision for any member; update uses it to decide
        /// whether the group is still required.
        /// </summary>
        private bool wouldBeOverlapping
        {
            get
            {
                foreach (FavouriteAppliance ap in m_elements)
                {
                    int count = m_parent.CollideAbs(ap).Count;
                    if (count > 0)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Converts degrees to radians and returns (radius·sin, radius·cos), so 0 degrees points
        /// along +Y and 90 degrees along +X.
        /// </summary>
        private Point calcAnglePos(double radius, double angle)
        {
            double a = angle * Math.PI / 180;
            return new Point(radius * Math.Sin(a), radius * Math.Cos(a));
        }
        /// <summary>
        /// Detaches each appliance and repositions it to fit
        /// on the correct map. This may be called if the app is
        /// not colliding anymore or if the min. scale is reached.
        /// </summary>
        public void detach()
        {
            foreach (FavouriteAppliance app in m_elements)
            {
                app.ShowOffset = false;
                app.update();
                app.ShowLabel(true);
            }
        }

        /// <summary>
        /// When a size is given, sets the limit to half its smaller side; for example, 800 by 600
        /// gives 300, while Size.Empty keeps the old limit. While an overlap remains, align
        /// restarts from radius zero and rebuilds the circle at the current scale.
        /// </summary>
        public void update(Size viewSize)
        {
            if (viewSize.IsEmpty == false)
            {
                double minviewSize = Math.Min(viewSize.Width, viewSize.Height);
                m_maxRadius = minviewSize / 2;
            }
            if (!wouldBeOverlapping)
            {
                IsRequired = false;
            }
            else
            {
                IsRequired = true;
                align();
            }
        }

        public bool Contains(FavouriteAppliance app)
        {
            return m_elements.Contains(app);
        }
    }

    /// <summary>
    /// Compares by the angle of each Position from the centre, built from absolute X and Y
    /// distances, so every angle lies between 0 and π/2 and points mirrored across the centre
    /// compare equal.
    /// </summary>
    class CCWComparer : IComparer<FavouriteAppliance>
    {
        Point m_center;
        
        public CCWComparer(Point center)
        {
            m_center = center;
        }

        #region IComparer<FavouriteAppliance> Members

        /// <summary>
        /// Example: offsets (10, 0) and (0, 10) give angles 0 and π/2, so a sorts before b.
        /// </summary>
        public int Compare(FavouriteAppliance a, FavouriteAppliance b)
        {
            double dXa = Math.Abs(a.Position.X - m_center.X);
            double dXb = Math.Abs(b.Position.X - m_center.X);
            double dYa = Math.Abs(a.Position.Y - m_center.Y);
            double dYb = Math.Abs(b.Position.Y - m_center.Y);
            double angleA = Math.Atan2(dYa, dXa);
            double angleB = Math.Atan2(dYb, dXb);
            if (angleA == angleB)
                return 0;
            if (angleA < angleB)
                return -1;
            return 1;
        }

        #endregion
    }
}
