/*
 * Builds a titled group box from a ConfigWSContainer. It sets the header from the container's
 * label and an optional image, and reads an optional "horizontal" attribute to choose the layout
 * direction. It then walks the entries in order and skips disabled ones. Groups become
 * ConfigNGGroup controls, while single nodes, labels, actions and supernodes are each wrapped in
 * their own unnamed group. Images are added to the panel directly, and a nested section stops
 * construction with an exception. addGroup places every group in the content panel and records the
 * keyed ones in the sorted dictionary exposed by Groups.
 */
using melleVan.Core.ConfigWS;
using melleVan.Core;
using System.Windows;
using System.Windows.Controls;

namespace melleVan.Controls
{
    /// <summary>
    /// Interaction logic for ConfigNGSection.xaml
    /// </summary>
    public partial class ConfigNGSection : UserControl
    {
        private WrapPanel			m_devicePanel		= null;
		private StackPanel			m_additionalServers	= null;

		private System.Collections.Generic.SortedDictionary<string, ConfigNGGroup> m_groups = new System.Collections.Generic.SortedDictionary<string, ConfigNGGroup>();
		public System.Collections.Generic.SortedDictionary<string, ConfigNGGroup> Groups
		{ 
			get	{ return m_groups;}
		}

		/// <summary>
		/// Passes string.Empty as the image, so this overload never sets a header image.
		/// </summary>
		public ConfigNGSection(ConfigWSContainer container, ConfigNGElementClicked callback, SessionFrame frame) : this(container, callback, string.Empty, frame)
		{
			
		}
		

		public ConfigNGSection(ConfigWSContainer section, ConfigNGElementClicked callback, string image, SessionFrame frame)
        {
			InitializeComponent();
			m_groupBox.Header = section.Label;
			if (image != string.Empty)
			{
				// The image name is resolved under /Images/, for example "cfg.png" becomes
				// "/Images/cfg.png".
				m_groupBox.HeaderImage = $"/Images/{image}";
			}

			if (section.hasAttribute("horizontal"))
			{
				int h = 0;
				try
				{
					h = System.Convert.ToInt32(section.getAttribute("horizontal"));
				}
				catch (System.Exception ex)				
				{
					// After a failed conversion h stays 0, so the panel keeps its default
					// orientation; only the value 1 switches it to horizontal.
					App.MessageBox($"Error converting value 'horizontal' in Section {section.Key}");
				}
				if (h == 1) m_contentPanel.Orientation = Orientation.Horizontal;
			}
			ConfigWSEntry  went = null;
			ConfigNGGroup  baseGroup =  null;
			for (int i = 0; i < section.EntriesCount; i++)
            { 
				went = section.GetEntry(i); 
				if (went.Disabled)
				{
					continue;
				}

				switch (went.Type)
				{
					case ConfigWSEntry.ConfigWSEntryType.GROUP:
						 addGroup(new ConfigNGGroup(went as ConfigWSContainer, callback, frame));
						break;

						case ConfigWSEntry.ConfigWSEntryType.LABEL:
					case ConfigWSEntry.ConfigWSEntryType.NODE:
					{
						ConfigNGClickable nChild = ConfigNGHelper.create (went, went.Label, callback);
						// Each standalone element gets its own keyless group, so it shares the
						// margin and alignment that addGroup applies to real groups.
						baseGroup = new ConfigNGGroup(string.Empty);
						baseGroup.addElement(nChild);
						addGroup(baseGroup);
					}
					break;
					case ConfigWSEntry.ConfigWSEntryType.ACTION:
					{
						ConfigNGClickable nChild = ConfigNGHelper.createTopAction (went, went.Label, callback);
						baseGroup = new ConfigNGGroup(string.Empty);
						baseGroup.addElement(nChild);
						addGroup(baseGroup);
					}
					break;
					case ConfigWSEntry.ConfigWSEntryType.SECTION:
						// A nested section aborts construction of the whole control rather than
						// being skipped.
						throw new System.NotSupportedException($"ConfigWSSection only allowed in top level!!! Are you missing a ConfigWSEnd ?!");
					case ConfigWSEntry.ConfigWSEntryType.SUPERNODE:
					{
						ConfigNGSuperNode Supernode = new ConfigNGSuperNode(went, callback);						
						baseGroup = new ConfigNGGroup(string.Empty);
						baseGroup.addElement(Supernode);
						addGroup(baseGroup);
						break;
					}
					case ConfigWSEntry.ConfigWSEntryType.IMAGE:
					{
						ConfigWSImage img = went as ConfigWSImage;
						// Images bypass addGroup, so they get no margin, no docking and no entry
						// in Groups.
						m_contentPanel.Children.Add(new ConfigNGImage(img));
						break;
					}
					case ConfigWSEntry.ConfigWSEntryType.NONE: 
						break;
					case ConfigWSEntry.ConfigWSEntryType.END: break;
				}
            }
        }
		public void addGroup(ConfigNGGroup node)
		{
			// Margin is 10 on the left and 5 above and below; nothing on the right.
			node.Margin = new Thickness(10, 5, 0, 5);
			node.HorizontalAlignment = HorizontalAlignment.Left;
			m_contentPanel.Children.Add (node);
			// Groups made for a single element have no key and are not looked up.
			if (node.FullKey != null)
				m_groups.Add (node.FullKey, node);
			DockPanel.SetDock (node, Dock.Top);
		}

	}
}
