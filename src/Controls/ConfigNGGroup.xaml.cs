/*
 * Builds one WPF group tile from a ConfigWSContainer. The constructor reads the container's layout
 * attributes. A single entry goes straight into m_contentPanel. Otherwise the constructor builds a
 * Grid of fixed-size cells, filled left to right and wrapped by the column count; images and
 * non-blind supernodes go to m_contentPanel outside that grid. Each clickable entry is styled by
 * ConfigNGHelper.create, which receives clickCB unchanged. Attribute parse errors are gathered in
 * debugStr and shown in one message at the end of construction, while mouse handlers,
 * toggleCollapse and toggleProcessing change the tile's look afterwards.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using melleVan.Core.ConfigWS;
using melleVan.Core;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace melleVan.Controls
{
	/// <summary>
	/// Interaction logic for ConfigNGGroup.xaml
	/// </summary>
	public partial class ConfigNGGroup : UserControl
	{
		#region Member Attributes

		/// <summary>
		/// The three background brushes share one blue RGB value and differ only in alpha: 0 (fully
		/// transparent) when normal, 63 (about a quarter) while the pointer is over the group, and
		/// 31 once the pointer leaves an expanded group. InitalizeCommon assigns all of them.
		/// </summary>
		private SolidColorBrush m_bckgndNormal;
		private SolidColorBrush m_bckgndHightlight;
		private SolidColorBrush m_bckgndHightlightNotOver;
		private SolidColorBrush m_colLinkDisabled;
		private SolidColorBrush m_colLinkNormal;
		/// <summary>
		/// Starts true here, but InitalizeCommon sets it to false in both constructors, and
		/// toggleCollapse does nothing while it is false.
		/// </summary>
		bool m_hasMoreData = true;
		/// <summary>
		/// True while the lower area is collapsed; toggleCollapse flips it and MouseLeave uses it
		/// to choose the background.
		/// </summary>
		bool m_collapsed = true;
		/// <summary>
		/// Current overlay state, written only inside the dispatched callback of
		/// toggleProcessing(bool).
		/// </summary>
		bool m_processing = false;

		/// <summary>
		/// Duration in seconds of the height animation started by toggleCollapse.
		/// </summary>
		const double ResizeAnimationSpeed = 0.2;

		/// <summary>
		/// ConfigWSContainer this class is representing
		/// </summary>
		public ConfigWSContainer ConfigWSContainer;
		public bool HasMoreData
		{
			get { return m_hasMoreData; }
			private set { m_hasMoreData = value; }
		}
		/// <summary>
		/// Get/Set full container path (for reference)
		/// </summary>
		public string FullKey
		{
			get;
			set;
		}
		#endregion

		#region Constructors
		/// <summary>
		/// C'tor
		/// </summary>
		public ConfigNGGroup(ConfigWSContainer container, ConfigNGElementClicked clickCB, SessionFrame frame)
		{
			// InitializeComponent must run first so the named XAML parts used below exist. Every
			// parse failure below appends a line to debugStr instead of stopping construction.
			InitializeComponent();
			//---
			InitalizeCommon();
			//----------------------
			//get CWS properties
			string debugStr = string.Empty;
			FullKey = container.FullKey;
			ConfigWSContainer = container;
			// The header text block is only filled, bolded and shown when the container has a
			// header attribute.
			if (container.hasAttribute("header"))
			{
				string headerText = container.getAttribute("header");
				m_header.Text = headerText;
				m_header.FontWeight = FontWeights.Bold;
				m_header.VerticalAlignment = System.Windows.VerticalAlignment.Top;

				m_header.Visibility = System.Windows.Visibility.Visible;
			}
			// Only an active value that parses to exactly 1 counts as active, so 0 or 2 make the
			// group inactive. A missing or unparseable value leaves it active. The flag only
			// affects the image opacity below.
			bool active = true;
			if (container.hasAttribute("active"))
			{
				try
				{
					int active_i = Convert.ToInt32(container.getAttribute("active"));
					active = (active_i == 1);
				}
				catch (Exception ex)
				{
					debugStr += string.Format("Error converting value 'active' in Group: {0}.\n", container.Key);
				}
			}

			// Width and height size the control directly; a malformed value leaves the size
			// unchanged.
			if (container.hasAttribute("width"))
			{
				try
				{
					Width = Convert.ToDouble(container.getAttribute("width"));
				}
				catch (Exception ex)
				{
					debugStr += string.Format("Error converting value 'width' in Group: {0}.\n", container.Key);
				}
			}

			if (container.hasAttribute("height"))
			{
				try
				{
					Height = Convert.ToDouble(container.getAttribute("height"));
				}
				catch (Exception ex)
				{
					debugStr += string.Format("Error converting value 'height' in Group: {0}.\n", container.Key);
				}
			}

			double contentOffset_X = 0;
			if (container.hasAttribute("contentoffset"))
			{
				try
				{
					contentOffset_X = Convert.ToDouble(container.getAttribute("contentoffset"));
				}
				catch (Exception ex)
				{
					debugStr += string.Format("Error converting value 'contentoffset' in Group: {0}.\n", container.Key);
				}
			}

			bool entryHasImage = false;
			if (container.hasAttribute("image"))
			{
				// The image is fixed at 32 by 32 and sits in column 0 of m_mainGrid, across rows 1
				// and 2. Its name is resolved to a PNG in the Images resource folder of the pack
				// URI.
				Image img = new Image();
				img.Width = 32;
				img.Height = 32;
				m_mainGrid.Children.Add(img);
				Grid.SetColumn(img, 0);
				Grid.SetRow(img, 1);
				Grid.SetRowSpan(img, 2);
				string imageName = container.getAttribute("image");
				try
				{
					img.Source = new BitmapImage(new Uri(string.Format("pack://application:,,,/ngadminX;component/Images/{0}.png", imageName)));
				}
				catch (Exception)
				{
					// A load failure is reported at once rather than through debugStr, and the
					// empty Image element stays in the layout.
					App.MessageBox(string.Format("Image {0} not found", imageName));
				}
				// An inactive group keeps the image element but makes it fully transparent, so its
				// layout space is still taken.
				if (active)
				{
					img.Opacity = 1.0;
				}
				else
				{
					img.Opacity = 0.0;
				}
				entryHasImage = true;
			}

			// Indention applies only without an image. The content panel moves to column 0 and
			// spans two columns, taking the space an image would use, and the margin supplies the
			// left offset.
			if (container.hasAttribute("indention") && entryHasImage == false)
			{
				try
				{
					double offsetDistanceX = Convert.ToDouble(container.getAttribute("indention"));
					m_contentPanel.Margin = new System.Windows.Thickness(offsetDistanceX, 0, 0, 0);
					Grid.SetColumn(m_contentPanel, 0);
					Grid.SetColumnSpan(m_contentPanel, 2);
				}
				catch (Exception ex)
				{
					debugStr += string.Format("Error converting value 'contentoffset' in Group: {0}.\n", container.Key);
				}
			}
			//----------------------
			//prepare content
			if (container.EntriesCount == 1)
			{
				//factor out, when one entry
				ConfigWSEntry cwsE = container.GetEntry(0);
				// With exactly one entry no grid is built. An IMAGE entry adds nothing in this
				// path, and any unlisted type such as DIRNODE throws NotSupportedException.
				switch (cwsE.Type)
				{
					case ConfigWSEntry.ConfigWSEntryType.SUPERNODE:
						{
							ConfigNGSuperNode nG = new ConfigNGSuperNode(cwsE, clickCB);
							m_contentPanel.Children.Add(nG);
						}
						break;
					case ConfigWSEntry.ConfigWSEntryType.ACTION:
					case ConfigWSEntry.ConfigWSEntryType.NODE:
					case ConfigWSEntry.ConfigWSEntryType.LABEL:
						{
							ConfigNGClickable entry = ConfigNGHelper.create(cwsE, cwsE.Label, clickCB);
							entry.VerticalAlignment = System.Windows.VerticalAlignment.Center;
							m_contentPanel.Children.Add(entry);
						}
						break;
					case ConfigWSEntry.ConfigWSEntryType.IMAGE:
						{

						}
						break;
					default:
						throw new NotSupportedException(string.Format("ConfigWSEntry of type {0} not supported as standalone within ConfigWSGroup", cwsE.Type));
				}
			}
			else
			{
				//count rows and columns
				int rows = 0;
				// For zero or several entries a Grid is built. Missing attributes use the
				// ConfigNGHelper defaults, and malformed ones fall back to them with a note in
				// debugStr.
				int columns = 0;
				double columnWidth = 0;
				double rowHeight = 0;
				//read and convert values
				if (container.hasAttribute("columnwidth"))
				{
					try
					{
						columnWidth = Convert.ToDouble(container.getAttribute("columnwidth"));
					}
					catch (Exception ex)
					{
						columnWidth = ConfigNGHelper.DefaultColumnWidth;
						debugStr += string.Format("Error converting value 'columnwidth' in Group: {0}. Using defaut: {1}\n", container.Key, ConfigNGHelper.DefaultColumnWidth);
					}
				}
				else columnWidth = ConfigNGHelper.DefaultColumnWidth;
				if (container.hasAttribute("columns"))
				{
					try
					{
						columns = Convert.ToInt32(container.getAttribute("columns"));
					}
					catch (Exception ex)
					{
						columns = ConfigNGHelper.DefaultColumns;
						debugStr += string.Format("Error converting value 'columns' in Group: {0}. Using defaut: {1}\n", container.Key, ConfigNGHelper.DefaultColumns);
					}
				}
				else
					columns = ConfigNGHelper.DefaultColumns;
				if (container.hasAttribute("rows") == false)
				{
					// Without a rows attribute the row count is entries divided by columns,
					// rounded up, with at least one row: 7 entries in 5 columns give 7/5 = 1 with
					// remainder 2, so 2 rows; 10 entries give 2; 0 entries give 1. All entries are
					// counted, including disabled ones and those placed outside the grid.
					rows = container.EntriesCount / columns;
					if (rows == 0 || (container.EntriesCount % columns) != 0) rows++;
				}
				else
				{
					try
					{
						rows = Convert.ToInt32(container.getAttribute("rows"));
					}
					catch (Exception ex)
					{
						// A malformed rows value uses the same rounded-up calculation.
						rows = container.EntriesCount / columns;
						if (rows == 0 || (container.EntriesCount % columns) != 0) rows++;
						debugStr += string.Format("Error converting value 'rows' in Group: {0}.\n", container.Key);
					}
				}
				if (container.hasAttribute("rowheight"))
				{
					try
					{
						rowHeight = Convert.ToDouble(container.getAttribute("rowheight"));
					}
					catch (Exception ex)
					{
						rowHeight = ConfigNGHelper.DefaultRowHeight;
						debugStr += string.Format("Error converting value 'rowheight' in Group: {0}. Using defaut: {1}\n", container.Key, ConfigNGHelper.DefaultRowHeight);
					}
				}
				else rowHeight = ConfigNGHelper.DefaultRowHeight;
				// hasheader=1 reserves one extra row for the first entry.
				bool hasHeader = false;
				if (container.hasAttribute("hasheader"))
				{
					try	{
						int hasHeader_i = Convert.ToInt32(container.getAttribute("hasheader"));
						hasHeader = (hasHeader_i == 1);
					}
					catch (Exception ex)	{
						debugStr += string.Format("Error converting value 'hasheader' in Group: {0}. Using defaut: {1}\n", container.Key, false);
						hasHeader = false;
					}
				}
				//create entry grid
				if (hasHeader) rows++;
				// Every column and row gets an absolute size, so the grid does not stretch with
				// its content.
				Grid grid_mat = new Grid();
				for (int x = 0; x < columns; x++)
				{
					ColumnDefinition cDef = new ColumnDefinition();
					cDef.Width = new System.Windows.GridLength(columnWidth);
					grid_mat.ColumnDefinitions.Add(cDef);
				}
				for (int y = 0; y < rows; y++)
				{
					RowDefinition rDef;
					rDef = new RowDefinition();
					rDef.Height = new System.Windows.GridLength(rowHeight);
					grid_mat.RowDefinitions.Add(rDef);
				}
				//populate grid
				int col = 0;
				// col and row mark the next free cell; idx is the first entry still to place once
				// a header has been taken.
				int row = 0;
				int idx = 0;
				if (hasHeader)
				{
					ConfigWSEntry cwsE = container.GetEntry(0);
					// A non-supernode header spans all columns of row 0 and pushes the body down
					// one row. A supernode header goes to m_contentPanel instead, so the body
					// starts in row 0.
					if (cwsE.Type != ConfigWSEntry.ConfigWSEntryType.SUPERNODE)
					{
						ConfigNGClickable entry_hdr = ConfigNGHelper.create(cwsE, cwsE.Label, clickCB);
						grid_mat.Children.Add(entry_hdr);
						Grid.SetColumn(entry_hdr, col);
						Grid.SetColumnSpan(entry_hdr, grid_mat.ColumnDefinitions.Count);
						Grid.SetRow(entry_hdr, row);
						idx++;
						row++;
					}
					else
					{
						ConfigNGSuperNode entry_hdr = new ConfigNGSuperNode(cwsE, clickCB);
						addElement(entry_hdr);
						idx++;
					}
				}
				for (int i = idx; i < container.EntriesCount; i++)
				{
					ConfigWSEntry cwsE = container.GetEntry(i);
					// Disabled entries are skipped without taking a cell.
					if (cwsE.Disabled == true) continue;
					// Types without a case here, such as DIRNODE, are ignored rather than
					// rejected.
					switch (cwsE.Type)
					{
						case ConfigWSEntry.ConfigWSEntryType.SUPERNODE:
							{
								// A supernode with blind="1" takes the next grid cell as a
								// clickable, which create styles as a NODE. Any other supernode
								// becomes a ConfigNGSuperNode in m_contentPanel.
								if (cwsE.hasAttribute("blind") && cwsE.getAttribute("blind") == "1")
								{
									//one box = full column
									ConfigNGClickable entry = ConfigNGHelper.create(cwsE, cwsE.Label, clickCB);									
									grid_mat.Children.Add(entry);
									Grid.SetColumn(entry, col);
									Grid.SetRow(entry, row);
									col++;
									// After the last column the position wraps: with 5 columns,
									// the fifth item leaves col at 5, so row advances and col
									// returns to 0.
									if(col == columns)
									{ 
										row++;
										col = 0;
									}
								}
								else 
								{
									//one box = full column
									ConfigNGSuperNode nG = new ConfigNGSuperNode(cwsE, clickCB);
									m_contentPanel.Children.Add(nG);
								}
							
							}
							break;
						// Images also bypass the grid and go to m_contentPanel.
						case ConfigWSEntry.ConfigWSEntryType.IMAGE:
						{
							ConfigNGImage img = new ConfigNGImage(cwsE as ConfigWSImage);
							m_contentPanel.Children.Add(img);
						}
						break;
					case ConfigWSEntry.ConfigWSEntryType.LABEL:
					case ConfigWSEntry.ConfigWSEntryType.NODE:
					case ConfigWSEntry.ConfigWSEntryType.ACTION:
							{
								ConfigNGClickable entry = ConfigNGHelper.create(cwsE, cwsE.Label, clickCB);
								grid_mat.Children.Add(entry);
								Grid.SetColumn(entry, col);
								Grid.SetRow(entry, row);
								col++;
								if (col == columns)
								{ 
									row++;
									col = 0;
								}
							}
							break;
					}
				}
				//add to UI
				m_contentPanel.Children.Add(grid_mat);
			}
			// All collected parse errors are shown together in one message.
			if (debugStr != string.Empty)
			{
				App.MessageBox(string.Format("An error occured while reading workspace configuration! \n\n{0}", debugStr));
			}
		}

		/// <summary>
		/// Returns false only when the grid attribute parses to 0. With no attribute the result is
		/// true, and a non-numeric value lets Convert.ToInt32 throw FormatException to the caller.
		/// </summary>
		public bool isOnGrid(ConfigWSEntry entry)
		{
			if (entry.hasAttribute("grid"))
			{
				int grid_i = Convert.ToInt32(entry.getAttribute("grid"));
				if (grid_i == 0) return false;
			}
			return true;
		}

		/// <summary>
		/// C'tor for image (not default base for now)
		/// </summary>
		public ConfigNGGroup(string image)
		{
			InitializeComponent();
			//---
			InitalizeCommon();
			//----
			if (image != string.Empty)
			{
				System.Diagnostics.Debugger.Break();
				throw new Exception("Image has to be created in backend!");
			}
			// With an empty name the control is sized from its XAML layout. The height is twice
			// the first row, the same height toggleCollapse collapses to, and the width is the
			// first two columns added together.
			double h = m_mainGrid.RowDefinitions[0].Height.Value;
			Height = h * 2;
			double w = m_mainGrid.ColumnDefinitions[0].Width.Value + m_mainGrid.ColumnDefinitions[1].Width.Value;
			Width = w;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Shared setup for both constructors: it creates the brushes, wires the mouse handlers and
		/// clears m_hasMoreData.
		/// </summary>
		private void InitalizeCommon()
		{
			HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

			m_bckgndNormal = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 0, 106, 179));
			m_bckgndHightlight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(63, 0, 106, 179));
			m_bckgndHightlightNotOver = new SolidColorBrush(System.Windows.Media.Color.FromArgb(31, 0, 106, 179));
			m_colLinkNormal = new SolidColorBrush(Color.FromRgb(0, 0, 255));
			m_colLinkDisabled = new SolidColorBrush(Color.FromRgb(170, 170, 170));

			MouseEnter += new System.Windows.Input.MouseEventHandler(ConfigNGGroup_MouseEnter);
			MouseLeave += new System.Windows.Input.MouseEventHandler(ConfigNGGroup_MouseLeave);
			MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(ConfigNGGroup_MouseDown);

			m_hasMoreData = false;
		}

		/// <summary>
		/// Collapse or Expand the lower area of the Group
		/// </summary>
		private void toggleCollapse()
		{
			// Expanding animates Height to a fixed 100 and shows m_panelMore. Collapsing animates
			// back to twice the first row's height and collapses the panel.
			if (m_hasMoreData == false) return;
			if (m_collapsed)
			{
				//expand!
				double d = 100;
				ConfigNGHelper.AnimateDouble(this, HeightProperty, d, ResizeAnimationSpeed);
				m_panelMore.Visibility = Visibility.Visible;
			}
			else
			{
				//collapse!
				double h = m_mainGrid.RowDefinitions[0].Height.Value;
				ConfigNGHelper.AnimateDouble(this, HeightProperty, h * 2, ResizeAnimationSpeed);
				m_panelMore.Visibility = Visibility.Collapsed;
			}
			// The flag is flipped after the animation starts, so it records the state being moved
			// into.
			m_collapsed = !m_collapsed;
		}
		#endregion

		/// <summary>
		/// The constructor uses this for a supernode header.
		/// </summary>
		public void addElement(FrameworkElement child)
		{
			child.VerticalAlignment = VerticalAlignment.Center;
			m_contentPanel.Children.Add(child);
		}

		public void toggleProcessing()
		{
			// m_processing is read on the calling thread before the dispatched update runs.
			toggleProcessing(!m_processing);
		}

		public void toggleProcessing(bool active)
		{
			// Dispatcher.Invoke runs the update synchronously on the control's thread, so callers
			// on other threads can use it. Hidden keeps the overlay's layout space, unlike
			// Collapsed.
			Dispatcher.Invoke(DispatcherPriority.Normal, (VoidDelegate)(() =>
			{
				m_processing = active;
				if (m_processing == true)
				{
					m_progress.Visibility = Visibility.Visible;
					m_progressOverlay.Visibility = Visibility.Visible;
					m_mainGrid.Opacity = 0.6;
				}
				else
				{
					m_progress.Visibility = Visibility.Hidden;
					m_progressOverlay.Visibility = Visibility.Hidden;
					m_mainGrid.Opacity = 1.0;
				}
			}));
		}

		#region Events
		private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// System.Timers raises Elapsed on a thread-pool thread, which toggleProcessing handles
			// by dispatching.
			toggleProcessing();
		}

		private void ConfigNGGroup_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			toggleCollapse();
			// Left unhandled so the click keeps bubbling to parent elements after the toggle.
			e.Handled = false;
		}

		private void ConfigNGGroup_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// A collapsed group fades back to transparent, while an expanded one gets the lighter
			// highlight brush at once. Later AnimateBrush calls animate whatever brush is the
			// current Background, which can then be that brush instance.
			if (m_collapsed == true) ConfigNGHelper.AnimateBrush(m_bkBorder.Background, SolidColorBrush.ColorProperty, 0.3, m_bckgndNormal.Color);
			else m_bkBorder.Background = m_bckgndHightlightNotOver;
			shine.Opacity = 0;
		}

		private void ConfigNGGroup_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// Fades the current background brush to the highlight colour over 0.3 seconds.
			shine.Opacity = 1;
			ConfigNGHelper.AnimateBrush(m_bkBorder.Background, SolidColorBrush.ColorProperty, 0.3, m_bckgndHightlight.Color);			
		}
		#endregion
	}
}
