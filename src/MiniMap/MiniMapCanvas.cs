/*
 * Canvas for the mini-map that adds one BoxGroupControl child for each requested group, beginning
 * with a single group named test.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace melleVan.MiniMap
{
    public class MiniMapCanvas: Canvas
    {
        private List<BoxGroup> m_groups;
        
        public MiniMapCanvas()
        {
            this.m_groups = new List<BoxGroup>();
            this.addNewGroup("test");
        }

        public void addNewGroup(string name)
        {
            // Every new group starts at the origin with a 100 by 100 size.
            BoxGroup g = new BoxGroup(){ Name = name, X = 0, Y = 0, W = 100, H = 100 };
            this.m_groups.Add(g);
            BoxGroupControl bgc = new BoxGroupControl();
            bgc.DataContext = g;
            this.Children.Add(bgc);
        }

    }
}
