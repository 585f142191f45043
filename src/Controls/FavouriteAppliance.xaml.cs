/*
 * Draws one favourite appliance on a map canvas as a coloured orb with a name label. On hover it
 * expands to a two-row grid of eight status boxes and the IP address. Setting Info runs
 * UpdateInfo, which colours each box, colours the orb from the most severe of six states, and
 * rebuilds the right-click menu. The menu items pass the active session id and the appliance
 * address or name to native launch calls. The parent map owns the world-to-screen transform and
 * scale, so update() must run after Position or the view changes. In offset mode a leader line and
 * pin share the parent canvas and are removed by clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using melleVan.Core;
using System.Windows.Media.Animation;


namespace melleVan.Controls
{
    public partial class FavouriteAppliance : UserControl, melleVan.Controls.SVG.IQuadTreeElement
    {
        /// <summary>
        /// When false, the name label is hidden each time the pointer leaves; ShowLabel sets it,
        /// and offset mode always forces it back to true.
        /// </summary>
        private bool m_showLabel = true;
        private bool m_showOffset = false;
        /// <summary>
        /// Background opacity while hovered versus not; at 0.0 the white brush is invisible but
        /// still present, so the whole control area stays hit-testable.
        /// </summary>
        private const double OpacityOver = 0.7;
        private const double OpacityAway = 0.0;

        // our element cannot be just the button, as only a small part around OrbState button would be sensitive to mouse events...

        // Element id:
        private string m_id;
        public string Id {
            get { return m_id; }
            private set { m_id = value;  }
        }
        /// <summary>
        /// Setting this adds or removes the line and pin on the parent canvas at once; update()
        /// later removes them again without clearing this flag.
        /// </summary>
        public bool ShowOffset {
            get { return m_showOffset; }
            set
            {
                m_showOffset = value;
                showWithOffset(m_showOffset);
            }
        }

        private IMap m_parent;
        private System.Windows.Shapes.Line m_line;
        private MapPin m_pin;
        private ContextMenu m_ctxMenu;
        private double m_offsetAngle;
        private double m_offsetLength;
        private Point m_offset;
        public double OffsetAngle { get { return m_offsetAngle; } set { m_offsetAngle = value; } }
        public double OffsetLength { get { return m_offsetLength; } set { m_offsetLength = value; } }

        // X: Longitude / Lat: Y / in World space
        Point m_position = new Point();
        /// <summary>
        /// Screen-space top-left, computed only in update() by passing Position through the parent
        /// transform, so it is stale after Position or step changes until update() runs.
        /// </summary>
        Point m_renderPosition = new Point();

        // 2 properties of a maplocation access:
        public Point Position { get { return m_position; } set { m_position = value; } }
        public Point RenderPosition { get { return m_renderPosition; } }

        // grapped from image location:
        public Point TunnelPosition
        {
            get
            {
                // The 4.0 is the button's Margin in the XAML, so adding half the button size
                // reaches the orb's centre: a 12x12 orb gives RenderPosition plus (10, 10).
                double offsetX = 4.0 + btnState.ActualWidth / 2;
                double offsetY = 4.0 + btnState.ActualHeight / 2; 
                
                // screen pos
                var pt = m_renderPosition;
                pt.X += offsetX;
                pt.Y += offsetY;
                return pt;
            }
        }

        public Point Center
        {
            get { return new Point(m_position.X + Size.Width / 2, m_position.Y + Size.Height / 2); }
        }
        public Point OffsetToCenter
        {
            get { return new Point(Size.Width / 2, Size.Height / 2); }
        }

        public Point RenderCenter
        {
            get { return new Point(m_renderPosition.X + Size.Width / 2, m_renderPosition.Y + Size.Height / 2); }
        }

        public Rect Bounds
        {
            get {
                return new Rect(m_position.X, m_position.Y, this.Size.Width, this.Size.Height);
            }
        }

        public Rect RenderBounds
        {
            get
            {
                return new Rect(m_renderPosition.X, m_renderPosition.Y, this.Size.Width, this.Size.Height);
            }
        }

        /// <summary>
        /// ActualWidth and ActualHeight are 0 before the first layout pass, so Center, Bounds and
        /// the other size-based values equal the bare position until then.
        /// </summary>
        public Size Size
        {
            get { return new Size(this.ActualWidth, this.ActualHeight); }
        }
        public Point Offset { get { return m_offset; } set { m_offset = value; } }


        private ApplianceInfo m_info = null;
        /// <summary>
        /// Assigning refreshes labels, status colours and the context menu in one step; the value
        /// must be non-null because UpdateInfo reads m_info.Ip directly.
        /// </summary>
        public ApplianceInfo Info { 
            set { 
                m_info = value;
                UpdateInfo();
            } 
            get { 
                return m_info; 
            }
        }
        public Point Location { get { return m_position; } }

        /// <summary>
        /// The line and pin are created here but only reach the canvas through
        /// showWithOffset(true); the control itself is put on the canvas by setup.
        /// </summary>
        public FavouriteAppliance(IMap parent, string id)
        {
            this.InitializeComponent();
            m_id = id;

            m_parent = parent;
            m_line = new System.Windows.Shapes.Line();
            m_line.StrokeThickness = 1;
            m_line.Stroke = System.Windows.Media.Brushes.Black;
            m_pin = new MapPin();
            OffsetAngle = Math.PI;
            OffsetLength = 85;

            this.Background = new SolidColorBrush(Colors.White);
            this.Background.Opacity = OpacityAway;

            this.MouseEnter += new MouseEventHandler(FavouriteAppliance_MouseEnter);
            this.MouseLeave += new MouseEventHandler(FavouriteAppliance_MouseLeave);

            btnState.IsEnabled = false;
            // Starts in compact mode: only the orb and the name are visible.
            updateMode();

            m_name.Text = this.Id;
            m_name2.Text = this.Id;
        }

        /// <summary>
        /// The orb takes the highest of the disk, process, server, network, licence and box states;
        /// the two event states only colour their own boxes. Example: disk 1, net 2, all others 0
        /// give maxState 2 and a yellow orb, even if the security event state is 3.
        /// </summary>
        public void UpdateInfo()
        {
            m_name.Text = Id;
            m_name2.Text = Id;
            m_address.Text = m_info.Ip;

            // Starts below every coloured state so the first Math.Max takes the disk state as it
            // is.
            int maxState = -1;
            updateStateInfoBox(m_stateA0,m_info.DiskState);    
            maxState = Math.Max(maxState, m_info.DiskState);

            updateStateInfoBox(m_stateA1,m_info.ProcState);
            maxState = Math.Max(maxState, m_info.ProcState);
            
            updateStateInfoBox(m_stateA2,m_info.EvtOperativeState);
            
            updateStateInfoBox(m_stateA3,m_info.EvtSecurityState);

            updateStateInfoBox(m_stateB0,m_info.ServerState);
            maxState = Math.Max(maxState, m_info.ServerState);
            
            updateStateInfoBox(m_stateB1,m_info.NetState);
            maxState = Math.Max(maxState, m_info.NetState);
            
            updateStateInfoBox(m_stateB2,m_info.LicState);
            maxState = Math.Max(maxState, m_info.LicState);
            
            updateStateInfoBox(m_stateB3,m_info.BoxState);
            maxState = Math.Max(maxState, m_info.BoxState);
            
            colorOrb(maxState);
            
            // Rebuilt on every refresh so the items follow the current Mods, IsExternal and the
            // map's editing mode at this moment.
            buildContextMenu();
        }

        /// <summary>
        /// 0 is grey, 1 green, 2 yellow, 3 red; any other value matches no case and leaves the orb
        /// opaque black, since only alpha was set. One brush is shared by the background and the
        /// border.
        /// </summary>
        private void colorOrb(int state)
        {
            var color = new Color();
            color.A = 255;

            switch (state)
            {
                case 0:
                    color.R = (Byte)204;
                    color.G = (Byte)204;
                    color.B = (Byte)204;
                    break;
                case 1: 
                    color.R = (Byte)48;
                    color.G = (Byte)255;
                    color.B = (Byte)0;
                    break;
                case 2:
                    color.R = (Byte)255;
                    color.G = (Byte)238;
                    color.B = (Byte)0;
                    break;
                case 3:
                    color.R = (Byte)255;
                    color.G = (Byte)0;
                    color.B = (Byte)0;
                    break;
            }
            SolidColorBrush brush = new SolidColorBrush(color);
            btnState.Background = brush;
            btnState.BorderBrush = brush;
        }

        private void updateMode()
        {
            gridSimple.Visibility = System.Windows.Visibility.Visible;
            gridDetail.Visibility = System.Windows.Visibility.Hidden;
            m_name2.Visibility = System.Windows.Visibility.Hidden;
            m_name.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Same scale as the orb but with a paler green, and every value outside 0..2, negatives
        /// included, falls to red. The brush is frozen because it never changes after assignment.
        /// </summary>
        private void updateStateInfoBox(Border box, int state)
        {
            SolidColorBrush brush;

            Color to;
            switch (state)
            {
                case 0:
                    to = Color.FromRgb(0xcc, 0xcc, 0xcc);
                    break;
                case 1:
                    to = Color.FromRgb(0xbb, 0xff, 0x99);
                    break;
                case 2:
                    to = Color.FromRgb(0xff, 0xff, 0x00);
                    break;
                default:
                    to = Colors.Red;
                    break;
            }
            brush = new SolidColorBrush(to);
            if (brush.CanFreeze) brush.Freeze();
            box.Background = brush;
        }

        /// <summary>
        /// While the map host is editing, hover is ignored so the control keeps its current look.
        /// </summary>
        private void FavouriteAppliance_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.m_parent.MapHost.IsEditing) return;

            // Returns to the invisible background and compact view; the name stays visible unless
            // labels are turned off.
            this.Background = new SolidColorBrush(Colors.White);
            this.Background.Opacity = OpacityAway;
            gridSimple.Visibility = System.Windows.Visibility.Visible;
            gridDetail.Visibility = System.Windows.Visibility.Hidden;
            
            if (!m_showLabel) m_name.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// The detail grid is drawn over the compact one, since both sit in the outer grid's single
        /// cell. The name is always shown, overriding ShowLabel(false) until the pointer leaves.
        /// </summary>
        private void FavouriteAppliance_MouseEnter(object sender, MouseEventArgs e)
        {
            if (this.m_parent.MapHost.IsEditing) return;

            this.Background = new SolidColorBrush(Colors.LightSteelBlue);
            this.Background.Opacity = OpacityOver;

            m_name.Visibility = System.Windows.Visibility.Visible;
            gridSimple.Visibility = System.Windows.Visibility.Visible;
            gridDetail.Visibility = System.Windows.Visibility.Visible;
            if (m_showLabel) m_name.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// External appliances, or an unset Info, get only the Remove entry. Otherwise the menu
        /// opens with a disabled header of short name and IP. Firewall status appears when Mods
        /// contains A or F, VPN status when it contains V, and the fixed launch entries follow.
        /// </summary>
        public void buildContextMenu()
        {
            m_ctxMenu = new ContextMenu();
            if (this.Info != null && !this.Info.IsExternal)
            {
                String applName = String.Format("{0} - IP: {1}", Info.ShortName, Info.Ip);
                createMenuItem(applName, null, false);

                if (this.Info.Mods.Contains("A") || 
                    this.Info.Mods.Contains("F") || 
                    this.Info.Mods.Contains("V"))
                {
                    createSeperator();
                    if (this.Info.Mods.Contains("A") || this.Info.Mods.Contains("F"))
                    {
                        createMenuItem("Launch Firewall Status", new RoutedEventHandler(launchFWStatus));
                    }
                    if (this.Info.Mods.Contains("V"))
                    {
                        createMenuItem("Launch VPN Status", new RoutedEventHandler(launchVPNStatus));
                    }

                }
                createSeperator();
                createMenuItem("Launch SSH", new RoutedEventHandler(launchSSH));
                createMenuItem("Launch Control", new RoutedEventHandler(launchControl));
                createMenuItem("Launch Log", new RoutedEventHandler( launchLog));
                createMenuItem("Launch Statistics", new RoutedEventHandler( launchStats));
                createMenuItem("Launch Event Monitor", new RoutedEventHandler(launchEvt));

                createSeperator();
                createMenuItem("Open CC Configuration", new RoutedEventHandler(launchOpenCC));
                createMenuItem("Alternative Login...", new RoutedEventHandler(launchAltLogin));

                createSeperator();
            }
            // Enabled only if the map was editing when the menu was built; launchRemoveFromFav
            // checks the mode again at click time.
            createMenuItem("Remove From Geo Maps", new RoutedEventHandler(launchRemoveFromFav), m_parent.MapHost.IsEditing);

            this.ContextMenu = m_ctxMenu;
        }

        private void createSeperator()
        {
            m_ctxMenu.Items.Add(new Separator());
        }

        private void createMenuItem(string title, RoutedEventHandler callback)
        {
            createMenuItem(title, callback, true);
        }

        /// <summary>
        /// Items are appended in call order, so call order is menu order; a null callback leaves
        /// the item with no Click handler, as the header uses.
        /// </summary>
        private void createMenuItem(string title, RoutedEventHandler callback, bool enabled)
        {
            var item = new MenuItem();
            item.Header = title;
            item.IsEnabled = enabled;
            if (callback != null) item.Click += new RoutedEventHandler(callback);
            m_ctxMenu.Items.Add(item);
        }

        /// <summary>
        /// Each launch handler only picks a module id and delegates to launchForFav, which adds the
        /// session and IP.
        /// </summary>
        private void launchFWStatus(object sender, RoutedEventArgs e)
        {
            launchForFav((uint)ModuleID.ACCESSOR_Firewall);            
        }
        private void launchVPNStatus(object sender, RoutedEventArgs e)
        {
            launchForFav((uint)ModuleID.VpnAccessor);
        }
        private void launchSSH(object sender, RoutedEventArgs e)
        {
            launchForFav((uint)ModuleID.ACCESSOR_SSHClient);
        }
        private void launchControl(object sender, RoutedEventArgs e)
        {
            launchForFav((uint)ModuleID.ACCESSOR_NGAdmin);
        }
        private void launchLog(object sender, RoutedEventArgs e)
        {
            launchForFav((uint)ModuleID.ACCESSOR_Log);
        }
        private void launchStats(object sender, RoutedEventArgs e)
        {
            launchForFav((uint)ModuleID.ACCESSOR_Statistics);
        }
        private void launchEvt(object sender, RoutedEventArgs e)
        {
            launchForFav((uint)ModuleID.ACCESSOR_Event);
        }

        /// <summary>
        /// Passes the appliance Name rather than its IP; any exception from the native call is
        /// caught and dropped, so a failure ends without feedback.
        /// </summary>
        private void launchOpenCC(object sender, RoutedEventArgs e)
        {
            uint sid = (uint)App.Instance.MainFrameWnd.ActiveSession.SessionId;
            try
            {
                norraTec.LaunchConfigForFavorite(sid, this.Info.Name);
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Passes the active session id and the appliance IP.
        /// </summary>
        private void launchAltLogin(object sender, RoutedEventArgs e)
        {
            uint sid = (uint)App.Instance.MainFrameWnd.ActiveSession.SessionId;
                        
            norraTec.AlternativeFavoriteForLogin(sid, this.Info.Ip);
        }

        /// <summary>
        /// Detaching goes through the parent map by Id; nothing happens if editing mode ended after
        /// the menu was built.
        /// </summary>
        private void launchRemoveFromFav(object sender, RoutedEventArgs e)
        {
            if (m_parent.MapHost.IsEditing)
            {
                m_parent.DetachElement(this.Id);        
            }
        }

        /// <summary>
        /// Shows a wait cursor over this control around the synchronous native call, using the main
        /// frame's active session and the appliance IP.
        /// </summary>
        private void launchForFav(uint moduleID)
        {
            this.Cursor = Cursors.Wait;
            uint sid = (uint)App.Instance.MainFrameWnd.ActiveSession.SessionId;
            norraTec.LaunchModuleForFavorite(sid, moduleID, this.Info.Ip);
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Places the control above the line and pin (z-index 99 against 98), lets the parent
        /// react, and starts without the offset line.
        /// </summary>
        public void setup(string info, Point absolutePosition)
        {
            m_parent.Canvas.Children.Add(this);
            Panel.SetZIndex(this, 99);
            m_parent.NotifyUpdate();

            // no offset when setting up
            this.showWithOffset(false);
        }


        /// <summary>
        /// Takes the canvas explicitly; line and pin are removed only when present, since they are
        /// on the canvas only while offset mode is shown.
        /// </summary>
        public void clear(System.Windows.Controls.Canvas parent)
        {
            parent.Children.Remove(this);

            // these are child elements, but to make it clean we remove them here as well:
            if (parent.Children.Contains(m_line)) parent.Children.Remove(m_line);
            if (parent.Children.Contains(m_pin)) parent.Children.Remove(m_pin);
            
        }

        /// <summary>
        /// Offset mode overrides the request: while ShowOffset is true the label is always shown
        /// and m_showLabel is stored as true.
        /// </summary>
        public void ShowLabel(bool show)
        {
            m_showLabel = show;
            if (this.ShowOffset) m_showLabel = true;

            if (m_showLabel)
            {
                m_name.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                m_name.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Only adds or removes the line and pin and never changes ShowOffset. The Contains checks
        /// stop an element from being added twice, which WPF panels reject.
        /// </summary>
        public void showWithOffset(bool show)
        {

            if (show)
            {
                if (!m_parent.Canvas.Children.Contains(m_line)) m_parent.Canvas.Children.Add(m_line);
                if (!m_parent.Canvas.Children.Contains(m_pin)) m_parent.Canvas.Children.Add(m_pin);
                Panel.SetZIndex(m_pin, 98);
                Panel.SetZIndex(m_line, 98);

                // updateAnchor moves the line and pin only while the ShowOffset flag is set.
                this.updateAnchor(new Point());
                this.ShowLabel(true);
            }
            else
            {
                if (m_parent.Canvas.Children.Contains(m_line)) m_parent.Canvas.Children.Remove(m_line);
                if (m_parent.Canvas.Children.Contains(m_pin)) m_parent.Canvas.Children.Remove(m_pin);
            }
        }

        /// <summary>
        /// Rebuilds the status grid with 21 by 11 pixel totals (5+5+5+6, 5+6); setupBig restores
        /// the 101 by 51 layout declared in the XAML.
        /// </summary>
        public void setupSmall()
        {
            m_statusGrid.ColumnDefinitions.Clear();
            m_statusGrid.ColumnDefinitions.Add(createColumnDef(5));
            m_statusGrid.ColumnDefinitions.Add(createColumnDef(5));
            m_statusGrid.ColumnDefinitions.Add(createColumnDef(5));
            m_statusGrid.ColumnDefinitions.Add(createColumnDef(6));

            m_statusGrid.RowDefinitions.Clear();
            m_statusGrid.RowDefinitions.Add(createRowDef(5));
            m_statusGrid.RowDefinitions.Add(createRowDef(6));
        }

        public void setupBig()
        {
            m_statusGrid.ColumnDefinitions.Clear();
            m_statusGrid.ColumnDefinitions.Add(createColumnDef(25.0));
            m_statusGrid.ColumnDefinitions.Add(createColumnDef(25.0));
            m_statusGrid.ColumnDefinitions.Add(createColumnDef(25.0));
            m_statusGrid.ColumnDefinitions.Add(createColumnDef(26.0));

            m_statusGrid.RowDefinitions.Clear();
            m_statusGrid.RowDefinitions.Add(createRowDef(25.0));
            m_statusGrid.RowDefinitions.Add(createRowDef(26.0));
        }

        public void setupStateBoxes()
        {
            // Same cells as the XAML assigns: A boxes in row 0 and B boxes in row 1, columns 0 to
            // 3 in order.
            Grid.SetColumn (m_stateA0, 0);
            Grid.SetRow (m_stateA0, 0);
            Grid.SetColumn (m_stateA1, 1);
            Grid.SetRow (m_stateA1, 0);
            Grid.SetColumn (m_stateA2, 2);
            Grid.SetRow (m_stateA2, 0);
            Grid.SetColumn (m_stateA3, 3);
            Grid.SetRow (m_stateA3, 0);

            Grid.SetColumn (m_stateB0, 0);
            Grid.SetRow (m_stateB0, 1);
            Grid.SetColumn (m_stateB1, 1);
            Grid.SetRow (m_stateB1, 1);
            Grid.SetColumn (m_stateB2, 2);
            Grid.SetRow (m_stateB2, 1);
            Grid.SetColumn (m_stateB3, 3);
            Grid.SetRow (m_stateB3, 1);
            
        }

        private ColumnDefinition createColumnDef(double width) {
            // GridLength(double) gives fixed pixel sizes, not star or auto sizing.
            return new ColumnDefinition(){Width=new GridLength(width)} ;
        }

        private RowDefinition createRowDef(double height)
        {
            return new RowDefinition() { Height = new GridLength(height) };
        }

        /// <summary>
        /// Hidden or collapsed controls never hit. The box starts at RenderPosition and takes the
        /// actual size scaled by the parent transform, its translation left out, so pt must be in
        /// the same screen coordinates as RenderPosition.
        /// </summary>
        public bool doesIntersect(Point pt)
        {
            if (this.Visibility != System.Windows.Visibility.Visible) return false;
            Vector posSize = m_parent.Transform.Value.Transform(new Vector(this.ActualWidth, this.ActualHeight));

            Rect bbox = new Rect(RenderPosition.X, RenderPosition.Y, posSize.X, posSize.Y);
            return bbox.Contains(pt);
        }

        /// <summary>
        /// Moves the world position only; the canvas placement follows at the next update().
        /// </summary>
        public void step(double x, double y)
        {
            m_position.X += x;
            m_position.Y += y;
        }
        

        /// <summary>
        /// Order matters: the orb is resized and the render position computed before updatePosition
        /// places the control and notifies the parent. It then removes the offset line and pin
        /// whatever ShowOffset says, and returns to compact mode.
        /// </summary>
        public void update()
        {
            resizeOrb();
            var pt = m_parent.Transform.Transform(this.Position);

            m_renderPosition = pt;
            
            updatePosition();

            showWithOffset(false);
            updateMode();
        }

        private void resizeOrb()
        {
            // Orb side is 4 + 8*log6(scale), clamped to 4..32. Scale 1 gives 4, 6 gives 12 and 36
            // gives 20; from about 530 up it stays 32. Scales below 1 give a negative log and
            // clamp to 4.
            double cScale = m_parent.Scale.ScaleX;
            double smallWidth = 4;
            smallWidth += Math.Log(cScale, 6) * 8;
            smallWidth = Math.Min(32, smallWidth);
            smallWidth = Math.Max(4, smallWidth);
            btnState.Width = smallWidth;
            btnState.Height = smallWidth;
        }

        /// <summary>
        /// Hiding also removes the line and pin; showing puts them back only if ShowOffset is set.
        /// </summary>
        private void Show(bool show)
        {
            if (show)
            {
                this.Visibility = System.Windows.Visibility.Visible;
                this.showWithOffset(this.ShowOffset);
            }
            else
            {
                this.Visibility = System.Windows.Visibility.Hidden;
                this.showWithOffset(false);
            }
        }


        // adjust to the position on canvas
        private void updatePosition()
        { 
            // Canvas.Left and Top are in the canvas's own coordinates, so the control's top-left
            // lands on the transformed world position.
            Canvas.SetLeft(this, m_renderPosition.X);
            Canvas.SetTop(this, m_renderPosition.Y);
            m_parent.NotifyUpdate();
        }

        /// <summary>
        /// The line runs from the control's on-screen centre to the transformed Position, the true
        /// map point; the pin goes to the given anchor.
        /// </summary>
        private void updateAnchor(Point anchor)
        {
            
            if (ShowOffset)
            {
                m_line.X1 = this.RenderCenter.X;
                m_line.Y1 = this.RenderCenter.Y;
                Point position = m_parent.Transform.Transform(this.Position);
                m_line.X2 = position.X;
                m_line.Y2 = position.Y;
                m_pin.setPosition(anchor);
            }

        }
    }
}
