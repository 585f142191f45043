/*
 * Builds a bindable list of master entries from the settings registry key "masters_ips". Each
 * value name becomes an entry's Name, and its string value, split on spaces, becomes that entry's
 * IP list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using melleVan.Core;

namespace melleVan.Controls
{
    public class MasterEntry
    {

        public MasterEntry()
        {
            IPs = new List<string>();

        }

        public String Name { get; set; }
        public List<string> IPs { get; set; }

    };

    public class MasterEntryCollection : ObservableCollection<MasterEntry>
    {
        public static MasterEntryCollection get()
        {
            MasterEntryCollection sC = new MasterEntryCollection();
            Microsoft.Win32.RegistryKey k = AppSettings.getKey("masters_ips", false);

            // When the key is absent, the result is an empty collection rather than null.
            if (k == null)
                return sC;

            String[] names = k.GetValueNames();

            foreach (String name in names)
            {
                MasterEntry me = new MasterEntry();
                me.Name = name;

                String ips = k.GetValue(name) as String;
                char[] del = { ' ' };

                String[] ips_spl = ips.Split(del, StringSplitOptions.RemoveEmptyEntries);

                if (ips_spl.Length > 0)
                {
                    foreach (String ip in ips_spl)
                        me.IPs.Add(ip);

                }

                sC.Add(me);

            }

            return sC;

        }
    };

}
