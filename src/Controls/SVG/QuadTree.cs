/*
 * Splits a 2D region into a tree of quadrants with a fixed depth, so elements can be bucketed by
 * location and the elements near a point can be fetched without scanning all of them. The
 * constructor builds every level down to MaxLevel at once, so the shape of the tree never changes
 * afterwards. addElement and getElementsFromQuad walk the same comparisons against each node's
 * Center, so a lookup point lands in the same leaf as elements stored at that spot. addElement
 * stores elements only in the leaves, and clearElements empties them while keeping the node
 * structure.
 */
using System.Windows.Shapes;
using System.Windows;
using System.Collections.Generic;

namespace melleVan.Controls.SVG
{
    public class QuadTree
    {
        /// <summary>
        /// Child quadrants. The constructor creates them while Level is below MaxLevel and leaves
        /// them null at the deepest level.
        /// </summary>
        QuadTree upperLeft;
        QuadTree lowerLeft;
        QuadTree upperRight;
        QuadTree lowerRight;

        private Rectangle DebugView;
        public List<IQuadTreeElement> TreeElements { get; private set; }
        public Point Center { get; private set; }
        public Size Size { get; private set; }
        public int Level { get; private set; }
        /// <summary>
        /// Depth of the leaves. Nodes at this level hold the elements and have no children.
        /// </summary>
        public int MaxLevel { get; private set; }


        public QuadTree(Point center, Size size, int level, int maxLevel)
        {
            this.Center = center;
            this.Size = size;
            this.Level = level;
            this.MaxLevel = maxLevel;
            this.TreeElements = new List<IQuadTreeElement>();

            // Each child centre sits half of this node's Size away on each axis and gets half its
            // Size. For center (0,0) and size (100,100), the upper-left child is at (-50,50) with
            // size (50,50). "Upper" means larger Y here. The node count grows fourfold per level,
            // so MaxLevel bounds memory.
            if (level < maxLevel)
            {

                Size newSize = new Size(size.Width / 2.0d, size.Height / 2.0d);

                Point newCenter = new Point(this.Center.X - size.Width / 2.0d, this.Center.Y + size.Height / 2.0d);
                upperLeft = new QuadTree(newCenter, newSize, Level + 1, MaxLevel);

                newCenter = new Point(Center.X - size.Width / 2.0d, Center.Y - size.Height / 2.0);
                lowerLeft = new QuadTree(newCenter, newSize, Level + 1, MaxLevel);

                newCenter = new Point(Center.X + size.Width / 2.0d, Center.Y + size.Height / 2.0d);
                upperRight = new QuadTree(newCenter, newSize, Level + 1, MaxLevel);

                newCenter = new Point(this.Center.X + size.Width / 2.0, this.Center.Y - size.Height / 2.0);
                lowerRight = new QuadTree(newCenter, newSize, Level + 1, MaxLevel);
            }
            else
            {
                upperLeft = null;
                upperRight = null;
                lowerLeft = null;
                lowerRight = null;

            }
        }

        /// <summary>
        /// Count all elements stored in all subtrees of this tree
        /// </summary>
        public int CountAllLevels()
        {
            int count = TreeElements.Count;
            // Only nodes above the leaf level have children to recurse into.
            if (Level != MaxLevel)
            {
                count += upperRight.CountAllLevels();
                count += upperLeft.CountAllLevels();
                count += lowerLeft.CountAllLevels();
                count += lowerRight.CountAllLevels();
            }

            return count;
        }
        /// <summary>
        /// Add an element to this tree. Will be transparently added to the correct subtree until reaching the max depth.
        /// </summary>
        public void addElement(IQuadTreeElement elem)
        {
            // Elements are kept only at the deepest level. Inner nodes just route them onward.
            if (Level == MaxLevel)
            {
                TreeElements.Add(elem);
            }
            else
            {
                // Ties go left and up: a location exactly on Center.X counts as left, and one
                // exactly on Center.Y counts as upper. With the root at (0,0) and MaxLevel 1, an
                // element at (-10,20) goes to the upper-left leaf.
                if (elem.Location.X <= Center.X)
                {
                    if (elem.Location.Y >= Center.Y)
                    {
                        upperLeft.addElement(elem);
                    }
                    else
                    {
                        lowerLeft.addElement(elem);
                    }
                }
                else
                {
                    if (elem.Location.Y >= Center.Y)
                    {
                        upperRight.addElement(elem);
                    }
                    else
                    {
                        lowerRight.addElement(elem);
                    }
                }
            }
        }

        public void clearElements()
        {
            TreeElements.Clear();

            // Only the element lists are emptied; the child nodes stay, so the tree can be
            // refilled without rebuilding it.
            if (Level < MaxLevel)
            {
                upperLeft.clearElements();
                upperRight.clearElements();
                lowerLeft.clearElements();
                lowerRight.clearElements();
            }
        }

        /// <summary>
        /// Get a list of all elements in the quadrant where the point is located.
        /// </summary>
        /// <param name="pt">the point to search</param>
        /// <returns>A list with all elements in the desired tree depth</returns>
        public List<IQuadTreeElement> getElementsFromQuad(Point pt)
        {
            // Returns the leaf's own list rather than a copy, so a caller that changes the list
            // changes the tree's contents.
            if (Level == MaxLevel)
            {
                return TreeElements;
            }
            else
            {
               
                // Uses the same tie rules as addElement, so points on a centre line find the leaf
                // their elements were stored in.
                if (pt.X <= Center.X)
                {
                    if (pt.Y >= Center.Y)
                    {
                        return upperLeft.getElementsFromQuad(pt);
                    }
                    else
                    {
                        return lowerLeft.getElementsFromQuad(pt);
                    }
                }
                else
                {
                    if (pt.Y >= Center.Y)
                    {
                        return upperRight.getElementsFromQuad(pt);
                    }
                    else
                    {
                        return lowerRight.getElementsFromQuad(pt);
                    }
                }
            }
        }

        /// <summary>
        /// Remove an element from the tree
        /// </summary>
        /// <param name="elem">element to remove</param>
        private void removeElement(IQuadTreeElement elem)
        {
            // Removes the element from this node's own list only, without descending into the
            // subtrees.
            TreeElements.Remove(elem);
        }

    }
}
