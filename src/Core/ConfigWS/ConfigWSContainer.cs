/*
 * Wraps a native container entry held by ngadmin.dll and exposes its children. Each child read
 * goes back to native code: GetEntry fetches the child pointer, reads its Type through a plain
 * ConfigWSEntry, and then builds the matching managed subclass over the same pointer. The new
 * wrapper gets this container as its ParentEntry. debugTrace and GetFirstNode are built on
 * EntriesCount and GetEntry, so every loop step makes fresh native calls and gets fresh wrapper
 * objects.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace melleVan.Core.ConfigWS
{
    public class ConfigWSContainer : ConfigWSEntry
    {
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int CWSContainer_GetEntriesCount(IntPtr objRef);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CWSContainer_GetEntry(IntPtr objRef, int idx);

        public int EntriesCount
        {
            // Not cached: every read calls into native code, including each loop-condition check
            // in the methods below.
            get { return CWSContainer_GetEntriesCount(m_nativeObjRef); }
        }

        /// <summary>
        /// Poor overhead. Gets objects from C++ each time.
        /// </summary>
        /// <param name="idx">Index to entrie</param>
        public ConfigWSEntry GetEntry(int idx)
        {
            IntPtr ptr = CWSContainer_GetEntry(m_nativeObjRef, idx);
            if (ptr == IntPtr.Zero)
                return null;

            // This first wrapper exists only to read Type. LABEL and END keep it, while the other
            // known types replace it with a subclass built on the same pointer.
            ConfigWSEntry entry = new ConfigWSEntry(ptr);
            switch (entry.Type)
            {
                case ConfigWSEntry.ConfigWSEntryType.LABEL:
                case ConfigWSEntry.ConfigWSEntryType.END:
                    break;
                case ConfigWSEntry.ConfigWSEntryType.IMAGE:
                    entry = new ConfigWSImage(ptr);
                    break;
                case ConfigWSEntry.ConfigWSEntryType.NODE:
                    entry = new ConfigWSNode(ptr);
                    break;
                case ConfigWSEntry.ConfigWSEntryType.ACTION:
                    entry = new ConfigWSAction(ptr);
                    break;
                case ConfigWSEntry.ConfigWSEntryType.DIRNODE:
                    entry = new ConfigWSDirNode(ptr);
                    break;
                case ConfigWSEntry.ConfigWSEntryType.SUPERNODE:
                case ConfigWSEntry.ConfigWSEntryType.GROUP:
                case ConfigWSEntry.ConfigWSEntryType.SECTION:
                    entry = new ConfigWSContainer(ptr);
                    break;
                case ConfigWSEntry.ConfigWSEntryType.NONE:
                    // NONE and unrecognised types show a message box and return null instead of
                    // throwing, so callers get null just as for a zero pointer.
                    App.MessageBox("Type NONE should be only for Workspace Object.");
                    return null;
                default:
                    App.MessageBox("Unkown ConfigWSEntry Type");
                    return null;
            }
            entry.ParentEntry = this;
            return entry;
        }

        public override void debugTrace(int depth)
        {
            base.debugTrace(depth);
            for (int i = 0; i < EntriesCount; i++)
            {
                ConfigWSEntry entry = GetEntry(i);
                entry.debugTrace(depth + 1);
            }
        }

        /// <summary>
        /// First pass: returns the first NODE whose "active" attribute equals "1". If a SUPERNODE
        /// comes before any such node, it returns that supernode's child 0 instead and does not
        /// look further. For example, with children [NODE inactive, SUPERNODE, NODE active=1], the
        /// supernode's first child is returned. Second pass, reached only when the first pass
        /// returns nothing: the first NODE, whatever its attributes.
        /// </summary>
        public ConfigWSNode GetFirstNode()
        {
            if (this.EntriesCount == 0)
                return null;

            // first preferred: active

            for (int i = 0; i < this.EntriesCount; i++)
            {
                ConfigWSEntry entry = this.GetEntry(i);
                if( entry.Type == ConfigWSEntry.ConfigWSEntryType.NODE &&
                    entry.hasAttribute("active")
                    && entry.getAttribute("active")=="1")
                    return entry as ConfigWSNode;
                else if(entry.Type == ConfigWSEntry.ConfigWSEntryType.SUPERNODE)
                {
                    // The as-cast gives null when the supernode's first child is not a NODE, and
                    // that null is returned without trying the second pass.
                    return (((ConfigWSContainer)entry).GetEntry(0)) as ConfigWSNode;
                }
            }

            // otherwise the first node
            for (int i = 0; i < this.EntriesCount; i++)
            {
                ConfigWSEntry entry = this.GetEntry(i);
                if (entry.Type == ConfigWSEntry.ConfigWSEntryType.NODE)
                    return entry as ConfigWSNode;
            }
            return null;
        }

        public ConfigWSContainer(IntPtr objRef)
            : base(objRef)
        {
        }
    }
}
