/*
 * Loads, saves and deletes mini-map entries kept as string values under a boxmap subkey of the
 * application's registry root in the current user hive. Each value's name is the entry's full
 * name, and its data is a pipe-separated line of address, group, description, master and master
 * IP. get splits each line back into a MiniMapItem and can filter by group, while set writes the
 * fields in the same order, so the two must change together.
 */
using System.Collections.ObjectModel;
using Microsoft.Win32;

namespace melleVan.MiniMap
{
    public class MiniMapItems : ObservableCollection<MiniMapItem>
    {
        /// <summary>
        /// Opens the subkey for writing, and creates it first when it is missing.
        /// </summary>
        static RegistryKey getRegKey()
        {
            var key = Registry.CurrentUser;
            string regPath = string.Format(@"{0}\boxmap", Core.AppSettings.RegistryRoot);
            key = key.OpenSubKey(regPath, true);
            if (key == null)
            {
                key = Registry.CurrentUser;
                using (key.CreateSubKey(regPath)) { }
                key = key.OpenSubKey(regPath, true);
            }
            return key;
        }

        public static MiniMapItems get()
        {
            // An empty group means no filter, so every entry is returned.
            return get(string.Empty);
        }

        public static MiniMapItems get(string group)
        {
            MiniMapItems items = new MiniMapItems();
            using (var key = getRegKey())
            if (key  != null)
            {
                MiniMapItem item;
                string name = string.Empty;
                string range = string.Empty;
                string[] names = key.GetValueNames();
                foreach (var n in names)
                {
                    string line = key.GetValue( n ) as string;
                    // At least three fields are required, since indexes 0 to 2 are read without a
                    // length check.
                    var splitted = line.Split('|');
                    parseName(n, ref name, ref range);
                    item = new MiniMapItem();
                    item.FullName = n;
                    item.Name = name;
                    item.Address = splitted[0];
                    item.Group = splitted[1];
                    item.Desc = splitted[2];
                    // Three fields mean neither master value was saved and four mean only the
                    // master name; five or more take master and master IP from indexes 3 and 4.
                    if (splitted.Length == 3)
                    {
                        item.Master = string.Empty;
                        item.MasterIP = string.Empty;
                    }
                    else if (splitted.Length == 4)
                    {
                        item.MasterIP = string.Empty;
                        item.Master = splitted[3];
                    }
                    else
                    {
                        item.Master = splitted[3];
                        item.MasterIP = splitted[4];
                    }
                    if (group == string.Empty || group == item.Group) items.Add( item ); 
                }
            }
            return items;
        }

        static void parseName(string line, ref string name, ref string range)
        {
            // Strips every square bracket and then splits at the last underscore, so
            // "[core_fw]_10" gives name "core_fw" and range "10".
            line = line.Replace("[", "");
            line = line.Replace("]", "");
            int p = line.LastIndexOf('_');
            if (p == -1)
            {
                name = line;
            }
            else
            {
                name = line.Substring(0, p);
                range = line.Substring(p + 1);
            }
        }

        public static void set(MiniMapItem item)
        {
            using (var key = getRegKey())
            if (key != null)
            {
                // All five fields are always written, even when the master values are empty.
                string line = string.Format("{0}|{1}|{2}|{3}|{4}", item.Address, item.Group, item.Desc, item.Master, item.MasterIP);
                key.SetValue(item.FullName, line, RegistryValueKind.String);
            }
        }

        public static void move(string name, string newgroup)
        {
        }

        public static void remove(string name)
        {
            using (var key = getRegKey())
            if (key != null)
            {
                // The single-argument DeleteValue throws when no value has this name.
                key.DeleteValue(name);
            }
        }
    }
}
