/*
 * Draws one tunnel as a straight line on the parent map's canvas between two favourite appliances.
 * Update is the entry point. It looks both ends up by Id through the map and, when either is gone,
 * removes the line and marks the tunnel removable. Otherwise it creates the line on first use,
 * moves it to the ends' tunnel positions and shows or hides it from the map host's flags.
 * UpdateColor, Show and UpdatePosition work on the line directly, so they need an earlier Update
 * that found both ends.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace melleVan.Controls.SVG {
    public class Tunnel {
        private IMap m_parent;
        private System.Windows.Shapes.Line m_line;
        public int State { get; set; }
        public FavouriteAppliance Start { get; private set; }
        public FavouriteAppliance End { get; private set; }
        public bool CanRemove { get; private set; }

        /// <summary>
        /// State starts at -1, which matches no case in UpdateColor and would paint the line gray
        /// there.
        /// </summary>
        public Tunnel(IMap parent, FavouriteAppliance start, FavouriteAppliance end)
            : this(parent, start, end, -1) { }

        public Tunnel(IMap parent, FavouriteAppliance start, FavouriteAppliance end, int state) {
            Start = start;
            End = end;
            m_parent = parent;
            State = state;
        }

        public void Update() {
            FavouriteAppliance st = m_parent.findElement(Start.Id);
            FavouriteAppliance en = m_parent.findElement(End.Id);

            if(st == null || en == null) {
                // CanRemove turns true only when a line that was actually drawn is taken off the
                // canvas; a tunnel whose ends were missing from its first Update never gets it.
                if (m_line != null && m_parent.Canvas.Children.Contains(m_line)) {
                    m_parent.Canvas.Children.Remove(m_line);
                    CanRemove = true;
                }
            }
            else {
                CanRemove = false;

                if (m_line == null) {
                    m_line = new System.Windows.Shapes.Line();

                    m_line.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(53, 169, 60));
                    m_line.StrokeThickness = 1.5;

                    m_parent.Canvas.Children.Add(m_line);

                    // Z-index 98 keeps the line above children left at the default index of 0.
                    Canvas.SetZIndex(m_line, 98);
                }

                UpdatePosition();
            }

            // The line stays hidden while the host is editing or has tunnel graphics switched off.
            if (m_line != null)
                Show(m_parent.MapHost.ShowTunnelGraphics && !m_parent.MapHost.IsEditing);
        }

        public void Show(bool show) {
            if (show) {
                m_line.Visibility = Visibility.Visible;
            }
            else {
                m_line.Visibility = Visibility.Collapsed;
            }

            m_parent.Canvas.UpdateLayout();
        }

        /// <summary>
        /// state mapping is
        /// 0 - not-connected
        /// 1 - connected
        /// 2 - transitional
        /// 3 - disconnected
        /// </summary>
        /// <param name="state"></param>
        public void UpdateColor(int state) {
            State = state;

            switch (state) {
                case 0: break;
                case 1:
                    m_line.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(53, 169, 60));
                    return;
                case 2:
                    m_line.Stroke = new SolidColorBrush(System.Windows.Media.Colors.Yellow);
                    return;
                case 3:
                    m_line.Stroke = new SolidColorBrush(System.Windows.Media.Colors.Red);
                    return;
            }

            // not-connected
            m_line.Stroke = new SolidColorBrush(System.Windows.Media.Colors.Gray);
        }

        public void UpdatePosition() {
            // Coordinates come from the Start and End held by this tunnel, not from the instances
            // just looked up by Id.
            m_line.X1 = Start.TunnelPosition.X;
            m_line.Y1 = Start.TunnelPosition.Y;

            m_line.X2 = End.TunnelPosition.X;
            m_line.Y2 = End.TunnelPosition.Y;
        }
    }
}
