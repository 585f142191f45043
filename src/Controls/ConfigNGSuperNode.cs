/*
 * A super node of a configuration page: its title, which opens its first node, over a grid of its
 * nodes, actions and labels.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using melleVan.Core.ConfigWS;

namespace melleVan.Controls
{
    /// <summary>
    /// Each instance is a vertical stack: the clickable title on top and, below it, at most one
    /// grid of the container's usable children.
    /// </summary>
    public class ConfigNGSuperNode : StackPanel
    {
        public ConfigNGSuperNode(ConfigWSEntry entry, ConfigNGElementClicked clickCB)
        {
            // The title is built from the super node's own entry with the same callback, so
            // clicking it reports this entry itself.
            Children.Add(ConfigNGHelper.create(entry, entry.Label, clickCB));
            ConfigWSContainer container = entry as ConfigWSContainer;
            // An entry that is not a container gets only its title and no grid.
            if (container == null) return;
            List<ConfigNGClickable> elements = new List<ConfigNGClickable>();
            for (int i = 0; i < container.EntriesCount; i++)
            {
                ConfigWSEntry child = container.GetEntry(i);
                // Children of any other type are skipped, as are disabled ones, so positions in
                // elements need not match the container's indices.
                switch (child.Type)
                {
                    case ConfigWSEntry.ConfigWSEntryType.NODE:
                    case ConfigWSEntry.ConfigWSEntryType.DIRNODE:
                    case ConfigWSEntry.ConfigWSEntryType.ACTION:
                    case ConfigWSEntry.ConfigWSEntryType.LABEL:
                    case ConfigWSEntry.ConfigWSEntryType.SUPERNODE:
                        if (!child.Disabled)
                            elements.Add(ConfigNGHelper.create(child, child.Label, clickCB));
                        break;
                }
            }
            // When no child qualifies, no empty grid is added.
            if (elements.Count > 0)
                Children.Add(new ConfigNGElementCollection(elements, elements.Count));
        }
    }
}
