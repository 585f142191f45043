/*
 * Shows a map image in a canvas that the user can pan and zoom, and places appliance markers and
 * tunnel connectors on top of it. Each pan or zoom changes one shared TransformGroup (scale, then
 * translation) that is set as the RenderTransform of the image and every appliance. Setup must run
 * before any of that works: until it has built the transform, Update does nothing and the pan and
 * zoom paths have no transform to use. Mouse and keyboard input change the transform. In editing
 * mode, appliances can be dragged between map canvases through WPF drag and drop, and tunnels are
 * rebuilt from name-keyed TunnelInfo records whenever elements or tunnel data change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Ink;



using System.IO.Packaging;
using Microsoft.Win32;
using melleVan.Controls;
using melleVan.Core;
using System.Windows.Threading;
using melleVan.Controls.SVG;
using System.Windows.Markup;

namespace melleVan.Controls
{
	/// <summary>
	/// Interaction logic for WorldCanvas.xaml
	/// </summary>
	public partial class WorldCanvas : UserControl, IMap
	{
        #region Fields
        /// <summary>
        /// Canvas point where the last pan step ended; onMouseMove pans by the distance from here
        /// to the mouse and then moves it to the mouse, so each step adds only the new movement.
        /// </summary>
        private Point m_start;
        private bool m_dragging = false;
        private bool m_editing;
        private TranslateTransform m_translation;
        private ScaleTransform m_scale;
        private TransformGroup m_transform;
        private List<FavouriteAppliance> m_elements;
        private List<CollidingGroup> m_elementGroups;
        /// <summary>
        /// Appliance that is being moved by the mouse, or the preview created in DragEnter during
        /// an external drag; null when nothing is being dragged.
        /// </summary>
        private FavouriteAppliance m_dragElement;
        /// <summary>
        /// Where the pointer grabbed the dragged appliance, relative to the appliance, so the
        /// appliance keeps that grab point under the cursor instead of jumping to put its origin
        /// there.
        /// </summary>
        private Point m_dragElementOffset;

        private IMapHost m_parent;

        private Point m_lastPoint;

        /// <summary>
        /// Map-space point used as the ScaleTransform center for the next animated zoom; the zoom
        /// helpers set it to the map point under the cursor or under the canvas center.
        /// </summary>
        private Point m_zoomCenter;

        private DoubleAnimation m_panX;
        private DoubleAnimation m_panY;

        private Storyboard m_storyboard;

        private SvgMaps m_map;

        private string m_masterName = string.Empty;

        private bool m_customImage = false;

        private bool m_animatedZoom = true;
        private double m_zoomFactor = 1.6;

        /// <summary>
        /// m_findBestFit is set by Setup; m_foundBestFit makes findBestFit run only once, even
        /// though SizeChanged calls it on every large enough resize.
        /// </summary>
        private bool m_findBestFit;
        private bool m_foundBestFit;

        private Size m_intialSize;

        private double m_lastPanX = 0;
        private double m_lastPanY = 0;

        private bool m_shouldFocus = false;
        private bool m_hasFocused = false;

        private QuadTree m_quadTree;

        /// <summary>
        /// Live tunnels keyed by TunnelInfo.Name, so each name has at most one Tunnel on this
        /// canvas.
        /// </summary>
        private SortedList<string, Tunnel> m_tunnels = new SortedList<string, Tunnel>();
        /// <summary>
        /// Copy of the latest tunnel records passed to UpdateTunnels; LayoutTunnels reads it again
        /// each time an element is added.
        /// </summary>
        private List<TunnelInfo> m_tunnelInfo = new List<TunnelInfo>();

        private DisplayMode m_mode;

        private const double ZoomSpeed = 1024;

        #endregion

        #region Getters & Setters

        /// <summary>
        /// Returns the live list, not a copy; removing entries here skips the tunnel and canvas
        /// cleanup that removeElement does.
        /// </summary>
        public List<FavouriteAppliance> Elements
        {
            get { return m_elements; }
        }

        public List<CollidingGroup> ElementGroups
        {
            get { return m_elementGroups; }
        }

        public bool Editing
        {
            get { return m_editing; }
            set { m_editing = value; }
        }

        /// <summary>
        /// The zoom factor (1 = 100%)
        /// </summary>
        public double Zoom
        {
            // ScaleY is always set together with ScaleX, so one value gives the uniform zoom;
            // while a zoom animation holds its end value, this reads the animated value.
            get { return m_scale.ScaleX; }
        }

        public Point TranslationPoint
        {
            // Returns a snapshot of the current offsets; later pans do not change the returned
            // point.
            get { return new Point(m_translation.X, m_translation.Y); }
        }

        public TranslateTransform Translation
        {
            get { return m_translation; }
        }

        public ScaleTransform Scale
        {
            get { return m_scale; }
        }

        public Point Center
        {
            // Half of the image's layout size, without the render transform applied, so this is a
            // point in map space.
            get { return new Point(m_imgMap.ActualWidth/2, m_imgMap.ActualHeight/2); }
        }
        #endregion

        /// <summary>
        /// Wires all input, focus, size and lifetime handlers and creates the element lists; the
        /// transform is not built here, so Setup must be called afterwards.
        /// </summary>
        private WorldCanvas()
        {
			InitializeComponent();

            m_findBestFit = false;
            m_foundBestFit = false;
            m_intialSize = Size.Empty;

            SizeChanged += new SizeChangedEventHandler(WorldCanvas_SizeChanged);

            m_rootCanvas.MouseWheel += new MouseWheelEventHandler(onMouseWheel);
            m_rootCanvas.MouseMove += new MouseEventHandler(onMouseMove);
            m_rootCanvas.MouseDown += new MouseButtonEventHandler(onMouseDown);
            m_rootCanvas.MouseUp += new MouseButtonEventHandler(onMouseUp);
            m_rootCanvas.MouseEnter += new MouseEventHandler(m_rootCanvas_MouseEnter);
            m_rootCanvas.MouseLeave += new MouseEventHandler(m_rootCanvas_MouseLeave);
            KeyDown += new KeyEventHandler(WorldCanvas_KeyDown);
            m_rootCanvas.DragLeave += new DragEventHandler(m_rootCanvas_DragLeave);
            m_rootCanvas.DragOver += new DragEventHandler(m_rootCanvas_DragOver);
            m_rootCanvas.DragEnter += new DragEventHandler(m_rootCanvas_DragEnter);
            m_rootCanvas.Drop += new DragEventHandler(m_rootCanvas_Drop);     

            m_elements = new List<FavouriteAppliance>();
            m_elementGroups = new List<CollidingGroup>();

            m_dragElement = null;

            Initialized += new EventHandler(WorldCanvas_Initialized);
            Loaded += new RoutedEventHandler(WorldCanvas_Loaded);

            GotFocus += new RoutedEventHandler(WorldCanvas_GotFocus);
            LostFocus += new RoutedEventHandler(WorldCanvas_LostFocus);
            GotKeyboardFocus += new KeyboardFocusChangedEventHandler(WorldCanvas_GotFocus);
            LostKeyboardFocus += new KeyboardFocusChangedEventHandler(WorldCanvas_LostFocus);

            SizeChanged += new SizeChangedEventHandler(WorldCanvas_SizeChanged);

            IsVisibleChanged += new DependencyPropertyChangedEventHandler(WorldCanvas_IsVisibleChanged);

            LayoutUpdated += new EventHandler(WorldCanvas_LayoutUpdated);

            // At an angle of 90 degrees, the gradient runs from the lighter blue at the top to the
            // darker blue at the bottom of the canvas.
            LinearGradientBrush backgroundBrush = new LinearGradientBrush(
                Color.FromRgb(0, 165, 217),
                Color.FromRgb(0, 70, 127),
                90);

            m_rootCanvas.Background = backgroundBrush;

            m_imgMap.Loaded += new RoutedEventHandler(m_imgMap_Loaded);

            // Loads the key overlay image from a pack URI into the application's resource
            // assembly; it stays collapsed until the control gets focus.
            string uri = string.Format("pack://application:,,,/ngadminX;component/Images/{0}", "Key.png");
            Uri u = new Uri(uri);

            imgKeyboard.Source = new BitmapImage(u);
            imgKeyboard.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Takes focus only the first time the control becomes visible; m_hasFocused stays false
        /// when Focus fails, so the next time it becomes visible it tries again.
        /// </summary>
        void WorldCanvas_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool && (bool)e.NewValue == true)
            {
                if (!m_hasFocused)
                {
                    m_hasFocused = Focus();
                    if (m_hasFocused)
                    {
                        // Focus may not raise the focus events in time to show the overlay, so the
                        // handler is called directly here to position and show the key image.
                        WorldCanvas_GotFocus(null, new RoutedEventArgs());
                    }
                }
            }
        }

        void WorldCanvas_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        { 
        }

        private void WorldCanvas_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        void m_imgMap_Loaded(object sender, RoutedEventArgs e)
        {
        }

        void WorldCanvas_LayoutUpdated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Pins the key image 10 pixels from the top and right edges: with ActualWidth 800 and an
        /// image width of 32, Left becomes 800 - 32 - 10 = 758; Z-index 99 keeps it above the map,
        /// whose Z-index is 1.
        /// </summary>
        void WorldCanvas_GotFocus(object sender, RoutedEventArgs e)
        {
            // show half transparent key button to return to main ui
            Point pt = new Point(ActualWidth, 10);

            pt.X -= imgKeyboard.Width + 10;

            Canvas.SetLeft(imgKeyboard, pt.X);
            Canvas.SetTop(imgKeyboard, pt.Y);
            Panel.SetZIndex(imgKeyboard, 99);

            imgKeyboard.Visibility = Visibility.Visible;
        }

        void WorldCanvas_LostFocus(object sender, RoutedEventArgs e)
        {
            imgKeyboard.Visibility = Visibility.Collapsed;
        }

		/// <summary>
		/// On first load, refreshes the elements and, when no zoom center has been set (still 0,0),
		/// sets it to the map point now shown under the image's center. Any exception, including
		/// when Setup has not yet built the transform, is swallowed.
		/// </summary>
		void WorldCanvas_Loaded(object sender, RoutedEventArgs e)
		{
            try
            {
                if (m_imgMap == null) return;

                Update(true);

                if (m_zoomCenter.X == 0 && m_zoomCenter.Y == 0)
                {
                    Point ptCenter = new Point(m_imgMap.ActualWidth / 2, m_imgMap.ActualHeight / 2);

                    // Inverting the transform turns a screen point back into map coordinates; this
                    // is the same conversion that zoomIn and the drag handlers use.
                    ptCenter = m_transform.Inverse.Transform(ptCenter);

                    m_zoomCenter = ptCenter;
                }
            }
            catch (Exception)
            {

            }
		}

		/// <summary>
		/// Runs before Setup in the usual order, and then Update returns at once because
		/// m_transform is still null.
		/// </summary>
		void WorldCanvas_Initialized(object sender, EventArgs e)
		{
			Update(true);
		}

        /// <summary>
        /// If the image center, moved by the current translation, lies past the control's right or
        /// bottom edge, the map is pulled back so that center lands in the middle of the control.
        /// Example: width 800 and a shifted center x of 1000 give remX = 800 - 1000 - 400 = -600,
        /// which moves the center to x 400. Scale is not part of this calculation.
        /// </summary>
        public void centerFit()
        {
            Point center = new Point(m_translation.X, m_translation.Y);
            Point mapCenter = new Point(m_imgMap.ActualWidth / 2, m_imgMap.ActualHeight / 2);

            mapCenter.X += center.X;
            mapCenter.Y += center.Y;

            Size size = new Size(ActualWidth, ActualHeight);

            double remX = 0;
            double remY = 0;

            if (mapCenter.X >= size.Width)
            {
                // move to left by difference
                remX = size.Width - mapCenter.X - size.Width / 2;
            }

            if (mapCenter.Y >= size.Height)
            {
                // move down by difference
                remY = size.Height - mapCenter.Y - size.Height / 2;
            }

            // Only negative corrections exist here, so the map is moved left or up only, never
            // right or down.
            if (remX < 0 || remY < 0)
            {
                translate2(remX, remY);
            }
        }
        
        public void findBestFit(Size size)
        {
            findBestFit(size, true);
        }

        /// <summary>
        /// One-shot fit that scales the whole map source into the given size. It does nothing
        /// unless Setup enabled it and both sides are positive, and it marks itself done before
        /// zooming, so later resizes do not fit again.
        /// </summary>
        public void findBestFit(Size size, bool offset)
        {
            if (m_foundBestFit) return;

            if (m_findBestFit && size.Width > 0 && size.Height > 0)
            {
                m_foundBestFit = true;

                Point container = new Point(size.Width, size.Height);
                Point map = new Point(m_imgMap.Source.Width, m_imgMap.Source.Height);

                double xdiff = container.X - map.X;
                double ydiff = container.Y - map.Y;

                // The smaller ratio makes both axes fit: a 1000x600 container and a 2000x1000 map
                // give min(0.5, 0.6) = 0.5.
                double newScale = Math.Min(container.X / map.X, container.Y / map.Y);

                // This local point is handed to zoomTo as the screen target; zoomTo still uses the
                // field m_zoomCenter as the scale center.
                Point m_zoomCenter;
               
                if (offset)
                 m_zoomCenter = new Point(container.X / 2, container.Y / 2);
                else
                 m_zoomCenter = new Point();

                zoomTo(newScale, m_zoomCenter);                
            }
        }

        /// <summary>
        /// Keyboard zoom centers on the middle of the canvas; arrow and numpad keys pan by 4 pixels
        /// in screen space, and the remaining keys listed are accepted but do nothing.
        /// </summary>
        void WorldCanvas_KeyDown(object sender, KeyEventArgs e)
        {
            Point center = new Point(m_rootCanvas.ActualWidth / 2, m_rootCanvas.ActualHeight / 2);

            switch (e.Key)
            {
                // Tab is marked handled so that WPF's own focus navigation does not also run; the
                // host decides which control gets focus next.
                case Key.Tab:
                    m_parent.FocusNext();
                    e.Handled = true;
                    break;
                case Key.Subtract:
                case Key.OemMinus:
                    zoomOutKeyboard(center);
                    break;
                case Key.Add:
                case Key.OemPlus:
                    zoomInKeyboard(center);
                    break;
                case Key.NumPad3:
                    break;
                case Key.NumPad5:
                    break;
                case Key.NumPad7:
                    break;
                // The map moves opposite to the key: Up shifts the map down 4 pixels, which shows
                // more of the area above.
                case Key.Up:
                case Key.NumPad8:
                    translate2(0, 4);
                    break;
                case Key.Down:
                case Key.NumPad2:
                    translate2(0, -4);
                    break;
                case Key.Left:
                case Key.NumPad4:
                    translate2(4, 0);
                    break;
                case Key.Right:
                case Key.NumPad6:
                    translate2(-4, 0);
                    break;
                case Key.Escape:
                    break;
                case Key.Decimal:
                    break;
                default:
                    break;
            }
        }

        void m_rootCanvas_KeyDown(object sender, KeyEventArgs e)
        {
        }

        public WorldCanvas(SvgMaps map, IMapHost parent)
            :this(map, parent, false)
        {
        }

        /// <summary>
        /// Picks the map drawing and title from the enum, then builds the context menu and a
        /// QuadTree sized to the map source. An enum value that is not listed leaves the resource
        /// key empty.
        /// </summary>
        public WorldCanvas(SvgMaps selectedMap, IMapHost parent, bool focus)
            : this()
        {
            string localized = string.Empty;

            m_map = selectedMap;

            m_parent = parent;

            try
            {
                string mapName = string.Empty;

                switch (selectedMap)
                {
                    case SvgMaps.Europe:
                        mapName = "svgMapEurope";
                        localized = "Europe";
                        break;
                    case SvgMaps.NorthAmerica:
                        mapName = "svgMapNorthAmerica";
                        localized = "America";
                        break;
                    case SvgMaps.DACH:
                        mapName = "svgMapDACH";
                        localized = "D-A-CH";
                        break;
                    case SvgMaps.Morocco:
                        mapName = "svgMapMarrocco";
                        localized = "Morocco";
                        break;
                    case SvgMaps.MiddleEast:
                        mapName = "svgMapMiddleEast";
                        localized = "Middle East";
                        break;
                    case SvgMaps.Turkey:
                        mapName = "svgMapTurkey";
                        localized = "Turkey";
                        break;
                    case SvgMaps.Poland:
                        mapName = "svgMapPoland";
                        localized = "Poland";
                        break;
                    case SvgMaps.Asia:
                        mapName = "svgMapAsia";
                        localized = "Asia";
                        break;
                    case SvgMaps.WestAfrica:
                        mapName = "svgMapWestAfrica";
                        localized = "West Africa";
                        break;
                    case SvgMaps.World_All:
                        mapName = "svgMapWorld";
                        localized = "World";
                        break;
                }

                txtTitle.Text = localized;

                // The map is a DrawingImage stored in application resources under the chosen key;
                // the try/catch swallows a failed lookup or cast.
                DrawingImage final = Application.Current.Resources[mapName] as DrawingImage;

                // Freezing makes the shared resource read-only, which lets WPF render it without
                // tracking changes.
                if (final.CanFreeze)
                    final.Freeze();

                m_imgMap.Source = final;

            }
            catch (Exception)
            {

            }

            UpdateContextMenu();

            Size size = new Size(m_imgMap.Source.Width, m_imgMap.Source.Height);
            Point ptCenter = new Point(size.Width / 2, size.Height / 2);

            // The quad tree covers the whole map source and is centered on its midpoint; Collide
            // looks up candidate elements in it.
            m_quadTree = new QuadTree(ptCenter, size, 0, 6);
        }

        private void swichImageMode(object sender, RoutedEventArgs e)
        {
            m_parent.SwitchMode();
        }

        /// <summary>
        /// Rebuilds the whole context menu from scratch, so call it again when the host's placement
        /// count changes; "Change Placement" only appears when the host reports more than one taken
        /// place.
        /// </summary>
        public void UpdateContextMenu()
        {
            ContextMenu cm = new ContextMenu();
            MenuItem mi = new MenuItem();

            mi.Header = "Zoom In";

            mi.Click += new RoutedEventHandler((sender, rea) =>
            {
                // The pointer position is read when the menu item is clicked, so the zoom centers
                // on where the menu was used, in canvas coordinates.
                Point mouse = Mouse.GetPosition(m_rootCanvas);
                zoomIn(mouse);
            });

            cm.Items.Add(mi);
            mi = new MenuItem();

            mi.Header = "Zoom Out";
            mi.Click += new RoutedEventHandler((sender, rea) =>
            {
                Point mouse = Mouse.GetPosition(m_rootCanvas);
                zoomOut(mouse);
            });

            cm.Items.Add(mi);

            mi = new MenuItem();
            mi.Header = "Reset Zoom ( 100 % )";
            mi.Click += new RoutedEventHandler((sender, rea) =>
            {
                zoomTo(1);
            });

            cm.Items.Add(mi);

            cm.Items.Add(new Separator());

            MenuItem mi2 = new MenuItem();
            mi2.Header = "Remove map";

            mi2.Click += new RoutedEventHandler((sender, rea) =>
            {
                // Asks for confirmation in a Yes/No box owned by the application's main window;
                // the map is removed only when the user answers Yes.
                if (MessageBox.Show(App.Instance.MainFrameWnd, "Are you sure to remove the map?", "ngAdmin",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    m_parent.RemoveMap(this);
                }
            });

            cm.Items.Add(mi2);

            if (m_parent.TakenPlacesCount > 1)
            {
                MenuItem mi3 = new MenuItem();
                mi3.Header = "Change Placement ...";
                mi3.Click += new RoutedEventHandler((sender, rea) =>
                {
                    m_parent.RepositionMap(this);
                });

                cm.Items.Add(new Separator());

                cm.Items.Add(mi3);
            }

            cm.Items.Add(new Separator());

            mi = new MenuItem();
            mi.Header = "Switch to Bitmap mode";
            mi.Click += new RoutedEventHandler(swichImageMode);

            cm.Items.Add(mi);

            ContextMenu = cm;
        }
        
		public void Setup(double transX, double transY, double scaleCenterX,
			double scaleCenterY, double scaleVal)
		{
            Setup(transX, transY, scaleCenterX, scaleCenterY, scaleVal, false);
		}

        /// <summary>
        /// Builds a new scale and translation from the saved view state and installs them on the
        /// map image and every element. Dispatcher.Invoke runs this on the UI thread and blocks the
        /// caller until it is done, so it may be called from another thread.
        /// </summary>
        public void Setup(double transX, double transY, double scaleCenterX, 
            double scaleCenterY, double scaleVal, bool findBestFit)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new VoidDelegate(() =>
            {
                m_findBestFit = findBestFit;

                m_zoomCenter = new Point(scaleCenterX, scaleCenterY);
                m_scale = new ScaleTransform();
                m_translation = new TranslateTransform();

                m_scale.ScaleX = scaleVal;
                m_scale.ScaleY = scaleVal;
                m_scale.CenterX = scaleCenterX;
                m_scale.CenterY = scaleCenterY;
                m_translation.X = transX;
                m_translation.Y = transY;

                // The order in the group matters: a point is scaled about the center first and
                // then translated. Example: scale 2 about (100,100) with translation (10,0) sends
                // map point (150,100) to (200,100) and then to (210,100).
                m_transform = new TransformGroup();
                m_transform.Children.Add(m_scale);
                m_transform.Children.Add(m_translation);

                m_imgMap.RenderTransform = m_transform;

                // Each change to the new group refreshes the elements and tunnels through
                // Update(false); a later Setup call subscribes on its own new group.
                Transform.Changed += new EventHandler(Transform_Changed);

                // Elements share the same TransformGroup instance, so one pan or zoom moves the
                // image and all markers together.
                foreach (FavouriteAppliance app in m_elements)
                    app.RenderTransform = m_transform;
            
                Update(false);
            }));
        }

        /// <summary>
        /// Lets every element and tunnel recompute its placement from the current transform; does
        /// nothing before Setup.
        /// </summary>
        public void Update(bool collisionCheck)
        {
            if (m_transform == null) return;

            foreach (FavouriteAppliance app in m_elements)
            {
                app.update();
            }

            foreach (Tunnel tunnel in m_tunnels.Values)
            {
                tunnel.Update();
            }

            if (!collisionCheck) return;
        }

        private void resolveCollisions(List<FavouriteAppliance> colliding)
        {
            if (colliding.Count == 0) return;

            Point second = new Point();

            double maxX = Double.NegativeInfinity;
            double minX = Double.PositiveInfinity;
            double maxY = Double.NegativeInfinity;
            double minY = Double.PositiveInfinity;

			foreach (FavouriteAppliance fav in colliding)
			{
				minX = Math.Min(fav.Bounds.X, minX);
				minY = Math.Min(fav.Bounds.Y, minY);
				maxX = Math.Max(fav.Bounds.X, maxX);
				maxY = Math.Max(fav.Bounds.Y, maxY);
			}

            double range = 100;
			Point anchor = m_transform.Transform(new Point(minX, minY));
			Point anchor2 = m_transform.Transform(new Point(maxX, maxY));

			Point diff = new Point(anchor2.X - anchor.X, anchor2.Y - anchor.Y);
			diff.X /= 2;
			diff.Y /= 2;
			diff.X += anchor.X;
			diff.Y += anchor.Y;

            second.X = range * 2;
			second.Y = range * 2;

			double totAngle = 360 / colliding.Count;
			double curAngle = 0;

			// 2 elements per line
			if (colliding.Count % 2 == 0)
			{
				curAngle = totAngle / 2;
			}

			if (colliding.Count > 0)
			{
				foreach (FavouriteAppliance app in colliding)
				{
					FavouriteAppliance elem = app as FavouriteAppliance;
					Point x = calcAnglePos(range, curAngle);

					curAngle += totAngle;

					elem.ShowOffset = true;
					Point pt = new Point();

					pt.X = x.X + diff.X;
					pt.Y = x.Y + diff.Y;

					elem.Offset = pt;
				}
			}

			CollidingGroup group1 = new CollidingGroup(this, colliding);
        }

		public void showTunnels(bool show)
		{
			foreach (Tunnel tunnel in m_tunnels.Values)
			{
				tunnel.Update();
				tunnel.Show(show);
			}
		}

        private void resolveCollisionGroup(FavouriteAppliance a, List<FavouriteAppliance> colliding)
        {
            if (colliding.Count == 0) return;

            double maxX = a.Bounds.Left;
            double minX = a.Bounds.Left;
            double maxY = a.Bounds.Top;
            double minY = a.Bounds.Top;

            foreach (FavouriteAppliance elem in colliding)
            {
				if (a == elem) continue;

                if (elem.Bounds.Left > maxX)
                    maxX = elem.Bounds.Left;
                if (elem.Bounds.Left < minX)
                    minX = elem.Bounds.Left;

                if (elem.Bounds.Top < minY)
                    minY = elem.Bounds.Top;
                if (elem.Bounds.Top > maxY)
                    maxY = elem.Bounds.Top;
            }

            Point p1 = m_transform.Transform(new Point(minX, minY));
            Point p2 = m_transform.Transform(new Point(maxX, maxY));

            double xDiff = p2.X - p1.X;
            double yDiff = p2.Y - p1.Y;

            double avgDiff = (xDiff + yDiff) / 2;

            double totAngle = 360 / colliding.Count;
            double curAngle = 0;

			// 2 elements per line
			if (colliding.Count % 2 == 0)
			{
				curAngle = totAngle / 2;
			}

			if (colliding.Count > 4) return;
			{
                foreach (FavouriteAppliance app in colliding)
                {
                    FavouriteAppliance elem = app as FavouriteAppliance;
                    Point x = calcAnglePos(avgDiff, curAngle);

                    curAngle += totAngle;

                    elem.ShowOffset = true;
                    Point pt = x;

                    elem.Offset = pt;
				}
			}
        }

        private Point calcAnglePos(double radius, double angle)
        {
            double r = angle * Math.PI / 180;
            double x = radius * Math.Sin(r);
            double y = radius * Math.Cos(r);

            return new Point(x, y);
        }

		private Rect getViewRect()
		{
			Point xy = m_transform.Inverse.Transform(new Point(0, 0));
			Point wh = m_transform.Inverse.Transform(new Point(m_rootCanvas.ActualWidth, m_rootCanvas.ActualHeight));

			return new Rect(xy.X, xy.Y, wh.X - xy.X, wh.Y - xy.Y);
		}

        private IEnumerable<FavouriteAppliance> collideAbsolute(FavouriteAppliance a)
        {
            foreach (FavouriteAppliance b in m_elements)
            {
                if (b == a) continue;

                Rect r1 = new Rect();
                Point x = m_transform.Transform(a.Position);
                r1.X = x.X;
                r1.Y = x.Y;
                r1.Width = a.Bounds.Width;
                r1.Height = a.Bounds.Height;

                Rect r2 = new Rect();
                Point y = m_transform.Transform(b.Position);
                r2.X = y.X;
                r2.Y = y.Y;
                r2.Width = b.Bounds.Width;
                r2.Height = b.Bounds.Height;

                Rect r3 = Rect.Intersect(r2, r1);

                if (r3 != Rect.Empty)
                {
                    yield return b;
                }
            }
        }

        private IEnumerable<FavouriteAppliance> collideRender(FavouriteAppliance a)
        {
            List<IQuadTreeElement> result = m_quadTree.getElementsFromQuad(a.Position);
            foreach (IQuadTreeElement fav in result)
            {
                FavouriteAppliance other = fav as FavouriteAppliance;

                if (other == a)
                    continue;

                Rect r3 = Rect.Intersect(other.RenderBounds, a.RenderBounds);

                if (r3 != Rect.Empty)
                {
                    yield return other;
                }
            }
        }

        private IEnumerable<FavouriteAppliance> collideRender(Rect r)
        {
            foreach (FavouriteAppliance b in m_elements)
            {
                Rect r3 = Rect.Intersect(b.RenderBounds, r);

                if (r3 != Rect.Empty)
                {
                    yield return b;
                }
            }
        }

		/// <summary>
		/// Creates a Tunnel for each record whose two endpoint elements both exist on this canvas,
		/// updates the color and visibility of tunnels that already exist, and drops tunnels that
		/// report CanRemove. Records whose endpoints are missing are skipped until a later call
		/// finds them.
		/// </summary>
		public void LayoutTunnels()
		{
			foreach (TunnelInfo tunnel in m_tunnelInfo)
			{
				string fromBox = tunnel.FromBox;
				string toBox = tunnel.ToBox;
				// Tunnels are drawn only when the host enables tunnel graphics and is not in
				// editing mode.
				bool show = m_parent.ShowTunnelGraphics && !m_parent.IsEditing;

				FavouriteAppliance from = findElement(fromBox);
				FavouriteAppliance to = findElement(toBox);
				if (from != null && to != null)
				{
					// A name already present keeps its Tunnel object and only gets the new status
					// color, so repeated calls never create duplicates.
					if (m_tunnels.ContainsKey(tunnel.Name) == false)
					{
						Tunnel newTunnel = new Tunnel(this, from, to);

						m_tunnels.Add(tunnel.Name, newTunnel);

						newTunnel.Update();
						newTunnel.Show(show);
					}
					else
					{
						m_tunnels[tunnel.Name].UpdateColor(tunnel.Status);
						m_tunnels[tunnel.Name].Show(show);
					}
				}
			}

			// Keys are collected first because removing from the SortedList while enumerating it
			// would throw InvalidOperationException.
			List<string> removables = new List<string>();

			foreach (var kp in m_tunnels)
			{
				kp.Value.Update();

				if (kp.Value.CanRemove)
					removables.Add(kp.Key);
			}

			foreach (string remove in removables)
				m_tunnels.Remove(remove);
		}

		/// <summary>
		/// Copies the records into the internal list, so later changes to the caller's list do not
		/// affect it, then lays out the tunnels right away.
		/// </summary>
		public void UpdateTunnels(List<TunnelInfo> info)
		{
			m_tunnelInfo.Clear();

			foreach (TunnelInfo t in info)
				m_tunnelInfo.Add(t);

			LayoutTunnels();
		}

		/// <summary>
		/// Matches records to elements by comparing the name with the element Id; records with no
		/// matching element are ignored. Then every element's context menu is rebuilt, including
		/// elements that got no new data.
		/// </summary>
		public void UpdateData(List<ApplianceInfo> info)
		{
			foreach (ApplianceInfo inf in info)
			{
				FavouriteAppliance fav = findElement(inf.Name);

				if (fav != null)
				{
					fav.Info = inf;
				}
			}

			BuildAllContextMenus();
		}

		private void BuildAllContextMenus()
		{
			foreach (FavouriteAppliance fav in m_elements)
			{
				fav.buildContextMenu();
			}
		}

        private void Transform_Changed(object sender, EventArgs e)
        {
            Update(false);
        }

        /// <summary>
        /// Linear search with ordinal, case-sensitive string equality; returns the first element
        /// with the Id, or null when there is none.
        /// </summary>
        public FavouriteAppliance findElement(string name)
        {
            foreach (FavouriteAppliance fav in m_elements)
            {
                if (fav.Id == name)
                    return fav;
            }

            return null;
        }

        /// <summary>
        /// Adds a new appliance and lays out tunnels again, so tunnels waiting for this Id are
        /// created.
        /// </summary>
        public void addElement(FavouriteAppliance appliance)
        {
			// When an element with the same Id is already present, the passed instance is only
			// made visible and is not added, so each Id appears in the list at most once.
			if (findElement(appliance.Id) != null)
			{
				appliance.Visibility = Visibility.Visible;
				return;
			}

            // Called with an empty string and the origin point before the appliance joins the
            // list.
            appliance.setup(string.Empty, new Point());
            m_elements.Add(appliance);

            Update(true);
			// New elements can complete tunnel endpoints that LayoutTunnels skipped before.
			LayoutTunnels();
        }

        /// <summary>
        /// Does nothing for an unknown name; otherwise drops the tunnels attached to the element
        /// first, then takes it off the canvas and out of the list.
        /// </summary>
        public void removeElement(string name)
        {
            FavouriteAppliance element = findElement(name);

            if (element == null) return;

            checkIfInTunnel(name);

            m_rootCanvas.Children.Remove(element);
            m_elements.Remove(element);
        }

        /// <summary>
        /// Removes every tunnel whose start or end element has the given Id.
        /// </summary>
        public void checkIfInTunnel(string name)
        {
            List<Tunnel> removables = new List<Tunnel>();

            foreach (Tunnel t in m_tunnels.Values)
            {
                if (t.Start.Id == name || t.End.Id == name)
                {
                    removables.Add(t);
                }
            }

            // Removal happens after the scan because SortedList cannot change during enumeration;
            // IndexOfValue finds the position of each collected tunnel.
            foreach (Tunnel t in removables)
            {
                int pos = m_tunnels.IndexOfValue(t);

                if (pos != -1)
                    m_tunnels.RemoveAt(pos);
            }
        }

        public void SetMasterName(string name)
        {
            m_masterName = name;
        }

        /// <summary>
        /// Skips the first sizing, when the previous size is zero, and any size below 790x525;
        /// otherwise tries the one-shot best fit and keeps the key image 10 pixels from the new
        /// right edge.
        /// </summary>
        void WorldCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.PreviousSize.Width == 0 || e.PreviousSize.Height == 0)
                return;


            // These early returns also leave the key image where it was.
            if (e.NewSize.Width < 790 || e.NewSize.Height < 525)
                return;


            findBestFit(e.NewSize);
            
            Point pt = new Point(e.NewSize.Width, 10);

            pt.X -= imgKeyboard.Width + 10;

            Canvas.SetLeft(imgKeyboard, pt.X);
            Canvas.SetTop(imgKeyboard, pt.Y);
        }

        private void parseRegistry()
        { 
            string root = AppSettings.RegistryRoot;
            RegistryKey key = null;
            RegistryKey reg = null;
            string bitmap = null;
            bool useSmallElements = true;

            try
            {
                string regkey = string.Format("mastermap-{0}", m_masterName);

                reg = Registry.CurrentUser;
                reg = reg.OpenSubKey(root, false);
                key = reg.OpenSubKey(regkey);

                if (key == null)
                    return;

                bitmap = key.GetValue("-BITMAP") as string;
   
                string[] names = key.GetValueNames();

                foreach (String subKeyName in names)
                {
                    switch (subKeyName)
                    { 
                        case "-BITMAP":
                            string value = key.GetValue(subKeyName) as string;
                            bitmap = value;
                            m_customImage = true;
                            break;
                        case "-FAVSIZE":
                            string favsize = key.GetValue("-FAVSIZE") as string;

                            if (favsize == "small")
                                useSmallElements = true;
                            else
                                useSmallElements = false;

                            break;
                        default:
                            string subKeyData = key.GetValue(subKeyName) as string;
                            break;
                    }
                }

                if (bitmap != null)
                {
                    m_imgMap.Source = null;
                    m_imgMap.Source = new BitmapImage(new Uri(bitmap));
                }
            }
            catch (Exception)
            {

            }
        }

		/// <summary>
		/// Places the image at the canvas origin with Z-index 1, under the key overlay, which uses
		/// 99.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
            Canvas.SetLeft(m_imgMap, 0);
            Canvas.SetTop(m_imgMap, 0);
            Canvas.SetRight(m_imgMap, m_imgMap.ActualWidth);
            Canvas.SetBottom(m_imgMap, m_imgMap.ActualHeight);
            Panel.SetZIndex(m_imgMap, 1);		
		}

        void m_rootCanvas_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Leaving the canvas while dragging an element in editing mode turns the drag into a WPF
        /// drag and drop that carries the element's Info. DoDragDrop blocks until the drop ends,
        /// and the local element is removed only if the target reports Move.
        /// </summary>
        void m_rootCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
			if (m_dragElement != null && m_parent.IsEditing)
			{
				string id = m_dragElement.Id;

				// A drop back onto this canvas finds the existing Id and sets Effects to None, so
				// the element stays here and is not removed.
				if (DragDrop.DoDragDrop(m_rootCanvas, m_dragElement.Info, DragDropEffects.Move) == DragDropEffects.Move)
					removeElement(id);

				m_dragElement = null;
			}
        }

        /// <summary>
        /// Moves the dragged or preview element to follow the pointer, converted from canvas to map
        /// coordinates.
        /// </summary>
        void m_rootCanvas_DragOver(object sender, DragEventArgs e)
        {
			if (m_dragElement != null)
			{				
				Point pt = e.GetPosition(m_rootCanvas);
				Point converted = Transform.Inverse.Transform(pt);

                m_dragElement.Position = converted;
				m_dragElement.update();

			}
        }

        /// <summary>
        /// Clears the drag state first, then adds a new element at the drop point in map
        /// coordinates, but only when no element with that name is on this canvas yet.
        /// </summary>
        void m_rootCanvas_Drop(object sender, DragEventArgs e)
        {
            m_dragElement = null;

            ApplianceInfo obj = e.Data.GetData(typeof(ApplianceInfo)) as ApplianceInfo;

            if (obj != null)
            {
                FavouriteAppliance add = findElement(obj.Name);

                if (add == null)
                {
                    Point pt = e.GetPosition(m_rootCanvas);
                    Point converted = Transform.Inverse.Transform(pt);

                    add = new FavouriteAppliance(this, obj.Name);
                    add.Info = obj;

                    add.Position = converted;
                    add.update();

                    addElement(add);
                }
                else
                {
                    // Reporting None tells the source canvas the move did not happen, so it keeps
                    // its own copy.
                    e.Effects = DragDropEffects.None;
                }
            }
        }

        /// <summary>
        /// In editing mode, creates a preview appliance for the incoming data, or reuses the
        /// element with that name, and sets it as m_dragElement so that DragOver can move it. The
        /// preview is not added to m_elements; Drop creates the element that is actually added.
        /// </summary>
        void m_rootCanvas_DragEnter(object sender, DragEventArgs e)
        {
			if (MapHost.IsEditing == false)
				return;

            ApplianceInfo obj = e.Data.GetData(typeof(ApplianceInfo)) as ApplianceInfo;

            if (obj != null)
            {
				FavouriteAppliance add = findElement(obj.Name);

				if (add == null)
				{
					add = new FavouriteAppliance(this, obj.Name);
					add.Info = obj;
				}

				Point pt = e.GetPosition(m_rootCanvas);
                Point converted = Transform.Inverse.Transform(pt);

				m_dragElement = add;
                m_dragElement.Position = converted;
				m_dragElement.update();
            }
        }

        void m_rootCanvas_DragLeave(object sender, DragEventArgs e)
        {
            ApplianceInfo obj = e.Data.GetData(typeof(ApplianceInfo)) as ApplianceInfo;

            if (obj != null)
            {
            }
        }

        /// <summary>
        /// A positive wheel delta zooms in and anything else zooms out, one 1.25 step each time,
        /// centered on the pointer.
        /// </summary>
        private void onMouseWheel(object sender, MouseWheelEventArgs e)
        {
            Point mouse1 = e.GetPosition(m_rootCanvas);
            Point mouse2 = e.GetPosition(null);

            if (e.Delta > 0)
                zoomIn(mouse1);
            else
                zoomOut(mouse1);
        }

        /// <summary>
        /// Ends both kinds of drag: releases the image's mouse capture that the pan needs and
        /// forgets the dragged element.
        /// </summary>
        private void onMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_imgMap.ReleaseMouseCapture();

            if (m_dragging)
            {
                m_dragging = false;
            }
            if (m_dragElement != null)
            {
                m_dragElement = null;
            }
        }

        /// <summary>
        /// Moves a grabbed element in editing mode, or else pans while the image holds mouse
        /// capture; nothing happens before Setup has built the transform.
        /// </summary>
        private void onMouseMove(object sender, MouseEventArgs e)
        {
            if (Transform != null)
            {
                Point mouse = e.GetPosition(m_rootCanvas);
                Point converted = Transform.Inverse.Transform(mouse);

                if (m_dragElement != null && m_parent.IsEditing)
                {
                    // Subtracting the grab offset gives the element's top-left on screen: a grab
                    // at (5,8) with the mouse at (205,108) places the origin at (200,100), which
                    // is then inverted into map space.
                    Point drag = mouse;
                    drag.X -= m_dragElementOffset.X;
                    drag.Y -= m_dragElementOffset.Y;

                    drag = Transform.Inverse.Transform(drag);

                    m_dragElement.Position = drag;
                    m_dragElement.update();
                }
                else if (m_imgMap.IsMouseCaptured && m_dragging)
                {
                    // Pans by the distance moved since the last event; resetting m_start
                    // afterwards keeps each step incremental.
                    double x = mouse.X - m_start.X;
                    double y = mouse.Y - m_start.Y;                    

                    translate2(x, y);
                    m_start = mouse;
                }
            }
        }

        /// <summary>
        /// Hit-tests the press, then walks up the visual tree until it finds a FavouriteAppliance
        /// or reaches the root canvas. Only the left button is handled.
        /// </summary>
        private void onMouseDown(object sender, MouseButtonEventArgs e)
        {
            Point mouse = e.GetPosition(m_rootCanvas);
            Point converted = m_transform.Inverse.Transform(mouse);

            UIElement target = m_rootCanvas.InputHitTest(mouse) as UIElement;
            m_start = mouse;

            while (!(target is FavouriteAppliance))
            {
                if (target == m_rootCanvas)
                {
                    break;
                }
                target = VisualTreeHelper.GetParent(target) as UIElement;
            }

            if (e.ChangedButton == MouseButton.Left)
            {
                if (target is FavouriteAppliance)
                {
                    // Any left press on an appliance grabs it, but onMouseMove moves it only while
                    // the host is in editing mode.
                    m_dragElement = target as FavouriteAppliance;
                    m_dragElementOffset = e.GetPosition(m_dragElement);
                }
                else
                {
                    // A double-click on empty map zooms in one step at the pointer; a single click
                    // starts panning.
                    if (e.ClickCount == 2)
                    {
                        zoomIn(mouse);
                    }
                    else
                    {
                        // Capturing the mouse on the image keeps move events coming while the
                        // pointer is outside it; onMouseMove pans only while this capture and
                        // m_dragging are both set.
                        m_imgMap.CaptureMouse();
                        m_dragging = true;
                    }
                }
            }
        }

        /// <summary>
        /// One zoom step multiplies or divides the current scale by 1.25: 1.0 becomes 1.25 and then
        /// 1.5625; 0.3 zoomed out gives 0.24, which zoomTo raises to 0.25.
        /// </summary>
        private double calcZoomFactor(bool increase)
        {
            double factor = 0;

            if (increase)
                factor = Zoom * 1.25;
            else
                factor = Zoom / 1.25;

            return factor;
        }

        /// <summary>
        /// Stores the map point under the given screen point as the scale center; the zoomTo
        /// overload used here reads the pointer position again as its target.
        /// </summary>
        private void zoomIn(Point mouse)
        {
            if (m_transform != null)
            {
                Point converted = m_transform.Inverse.Transform(mouse);

                m_zoomCenter = converted;

                zoomTo(calcZoomFactor(true));
            }
        }

        /// <summary>
        /// Unlike zoomIn, passes the given point itself as the target, so keyboard zoom keeps the
        /// canvas center fixed.
        /// </summary>
        private void zoomInKeyboard(Point mouse)
        {
            if (m_transform != null)
            {
                Point converted = m_transform.Inverse.Transform(mouse);

                m_zoomCenter = converted;

                zoomTo(calcZoomFactor(true), mouse);
            }
        }

        private void zoomOut(Point mouse)
        {
            if (m_transform != null)
            {
                Point converted = m_transform.Inverse.Transform(mouse);

                m_zoomCenter = converted;

                zoomTo(calcZoomFactor(false));
            }
        }

        private void zoomOutKeyboard(Point mouse)
        {
            if (m_transform != null)
            {
                Point converted = m_transform.Inverse.Transform(mouse);

                m_zoomCenter = converted;

                zoomTo(calcZoomFactor(false), mouse);
            }
        }

        /// <summary>
        /// These overloads default to a 500 ms animation and, when no point is given, to the
        /// current pointer position on the canvas.
        /// </summary>
        private void zoomTo(double val)
        {
            zoomTo(val, 500, Mouse.GetPosition(m_rootCanvas));
        }

        private void zoomTo(double val, Point mouse)
        {
           zoomTo(val, 500, mouse);

        }

        private void zoomTo(double v, double ms)
        {
             zoomTo(v, ms, Mouse.GetPosition(m_rootCanvas));
        }

        /// <summary>
        /// Animates the scale to the new value about m_zoomCenter and moves the translation so that
        /// the map point stays under the given screen point. Example: center (100,50) and target
        /// (300,200) give translation (200,150); (100,50) is unchanged by the scale and then lands
        /// on (300,200).
        /// </summary>
        private void zoomTo(double v, double ms, Point mouse)
        {
            double val = v;

            // Zoom is clamped below at 0.25.
            if (val <= 0.25)
                val = 0.25;

            if (m_animatedZoom)
            {
                DoubleAnimation da = new DoubleAnimation(Zoom, val, new Duration(TimeSpan.FromMilliseconds(ms)));
                DoubleAnimation da2 = new DoubleAnimation(Zoom, val, new Duration(TimeSpan.FromMilliseconds(ms)));

                Point m_from = m_zoomCenter;

                // Moving the scale center together with the scale value keeps the zoom anchored on
                // the new map point instead of the previous one.
                DoubleAnimation daCenterX = new DoubleAnimation(m_scale.CenterX, m_zoomCenter.X, new Duration(TimeSpan.FromMilliseconds(ms)));
                DoubleAnimation daCenterY = new DoubleAnimation(m_scale.CenterY, m_zoomCenter.Y, new Duration(TimeSpan.FromMilliseconds(ms)));

                Point m_to = mouse;

                // This difference is an absolute end value for the translation, not an offset
                // added to the current one.
                double x = (m_to.X - m_from.X);
                double y = (m_to.Y - m_from.Y);

                DoubleAnimation daX = new DoubleAnimation(m_translation.X, x, new Duration(TimeSpan.FromMilliseconds(ms)), FillBehavior.HoldEnd);
                DoubleAnimation daY = new DoubleAnimation(m_translation.Y, y, new Duration(TimeSpan.FromMilliseconds(ms)), FillBehavior.HoldEnd);

                // Refreshes the elements once the scale animation ends; the animations use
                // HoldEnd, so the transform keeps reporting their end values.
                da.Completed += new EventHandler((sender, e) => { Update(true); });

                m_scale.BeginAnimation(ScaleTransform.ScaleXProperty, da);
                m_scale.BeginAnimation(ScaleTransform.ScaleYProperty, da2);
                m_scale.BeginAnimation(ScaleTransform.CenterXProperty, daCenterX);
                m_scale.BeginAnimation(ScaleTransform.CenterYProperty, daCenterY);

                m_translation.BeginAnimation(TranslateTransform.XProperty, daX);
                m_translation.BeginAnimation(TranslateTransform.YProperty, daY);
            }
            else
            {
                m_scale.ScaleX = val;
                m_scale.ScaleY = val;

                Update(true);
            }
        }

        private void panX2_Completed(object sender, EventArgs e)
        {
            m_translation.BeginAnimation(TranslateTransform.XProperty, null);
        }

        private void panY2_Completed(object sender, EventArgs e)
        {
            m_translation.BeginAnimation(TranslateTransform.YProperty, null);
        }

        private void translate(double x, double y)
        {
            translate(new Point(x, y));
        }

        /// <summary>
        /// Pans by a screen offset without animation. The current values are read first because
        /// they include any held animation result; clearing the animations would otherwise put the
        /// old base values back. Example: an animated X of 200 plus x 4 sets X to 204.
        /// </summary>
        public void translate2(double x, double y)
        {
            double x1 = m_translation.X;
            double y1 = m_translation.Y;

            // Passing null removes the running or held animation, so the plain assignments below
            // take effect.
            m_translation.BeginAnimation(TranslateTransform.XProperty, null);
            m_translation.BeginAnimation(TranslateTransform.YProperty, null);

            m_translation.X = x1 + x;
            m_translation.Y = y1 + y;

            // need to update the map
            Update(false);
        }

        private void translate(Point pt)
        {

            double x1 = m_translation.X;
            double x2 = m_translation.X + pt.X;

            double y1 = m_translation.Y;
            double y2 = m_translation.Y + pt.Y;

            // if no animation is active
            if (m_panX == null && m_panY == null)
            {
                m_panX = new DoubleAnimation(x2, new Duration(TimeSpan.FromMilliseconds(16)), FillBehavior.HoldEnd);
                m_panY = new DoubleAnimation(y2, new Duration(TimeSpan.FromMilliseconds(16)), FillBehavior.HoldEnd);

                m_panX.Completed += new EventHandler(delegate(Object sender, EventArgs e)
                {
                    m_panX = null;
                    m_translation.BeginAnimation(TranslateTransform.XProperty, null);
                });

                m_panY.Completed += new EventHandler(delegate(Object sender, EventArgs e)
                {
                    m_panY = null;                    
                    m_translation.BeginAnimation(TranslateTransform.YProperty, null);
                });

                m_translation.BeginAnimation(TranslateTransform.XProperty, m_panX);
                m_translation.BeginAnimation(TranslateTransform.YProperty, m_panY);
            }
            else
            {
                // animation is busy; just change value
                x2 = (double)m_panX.To + pt.X;
                y2 = (double)m_panY.To + pt.Y;

                m_panX.To = x2;
                m_panY.To = y2;
            }
        }

        /// <summary>
        /// Sets the base offsets directly; unlike translate2, it neither clears running translation
        /// animations nor calls Update.
        /// </summary>
        public void translateTo(double x, double y)
        {
            m_translation.X = x;
            m_translation.Y = y;
        }

        #region InternalInterface

        public IMapHost MapHost
        {
            get { return m_parent; }
        }

        public SvgMaps Map
        {
            get { return m_map; }
        }

        public Canvas Canvas
        {
            get { return m_rootCanvas; }
        }

        /// <summary>
        /// Null until Setup has run; FavouriteAppliance and Tunnel objects reach the shared
        /// transform through this property.
        /// </summary>
        public TransformGroup Transform
        {
            get { return m_transform; }
        }

        /// <summary>
        /// Compares screen rectangles: each element's Position through the transform, with its
        /// unscaled Bounds size. Rect.Intersect returns Rect.Empty only when there is no overlap,
        /// so rectangles that only touch at an edge count as colliding.
        /// </summary>
        public List<FavouriteAppliance> CollideAbs(FavouriteAppliance a)
        {
            return new List<FavouriteAppliance>(collideAbsolute(a));
        }

        /// <summary>
        /// Takes the candidates from the quad tree cell for the element's Position, then keeps
        /// those whose RenderBounds overlap the element's RenderBounds; elements stored in other
        /// cells are not checked.
        /// </summary>
        public List<FavouriteAppliance> Collide(FavouriteAppliance a)
        {
            return new List<FavouriteAppliance>(collideRender(a));
        }

        public bool CheckBounds(FavouriteAppliance app, Rect r)
        {
            Rect r2 = Rect.Empty;

            foreach (FavouriteAppliance b in m_elements)
            {
                if (app == b)
                    continue;

                r2 = Rect.Intersect(r, b.RenderBounds);
            }

            return true;
        }

		public void NotifyUpdate()
		{
		}
        #endregion

		/// <summary>
		/// Removes the element and its tunnels by Id; unknown Ids are ignored.
		/// </summary>
		public void DetachElement(string id)
		{
			FavouriteAppliance app = findElement(id);

			if (app == null) return;

			removeElement(id);
		}
	}
}
