/*
 * Wraps one native configuration entry held by ngadmin.dll, copying its type, label, key, parent
 * key and disabled flag into managed fields and caching each attribute's key with the length of
 * its value. Construction and setToNewRef always end in loadObjectData, which derived classes
 * override so they can read extra data after the base copy is done. Attribute values themselves
 * are not cached: getAttribute fetches each one from the native object on demand, sizing its
 * buffer from the length that loadAttribInfo cached. A native object is destroyed by this wrapper
 * only when the wrapper created it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace melleVan.Core.ConfigWS
{
    public class ConfigWSEntry
    {
        #region Native PINVOKES

        [DllImport("ngadmin.dll", EntryPoint = "CWSEntry_CheckObjRef", CallingConvention = CallingConvention.Cdecl)]
        private static extern int xCheckValid(IntPtr objRef);

        /// <summary>
        /// Allocates a native entry; each handle obtained here must be released through xDestruct
        /// exactly once, which m_destroyFlag tracks.
        /// </summary>
        [DllImport("ngadmin.dll", EntryPoint = "CWSEntry_Construct", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr xConstruct();

        [DllImport("ngadmin.dll", EntryPoint = "CWSEntry_Destruct", CallingConvention = CallingConvention.Cdecl)]
        private static extern void xDestruct(IntPtr objRef);

        /// <summary>
        /// Fills the caller's buffers, each limited to the length passed with it; loadObjectData
        /// treats a return of -1 as an invalid reference and 1 as a buffer that was too short.
        /// </summary>
        [DllImport("ngadmin.dll", EntryPoint = "CWSEntry_GetObjectData", CallingConvention = CallingConvention.Cdecl)]
        private static extern int xGetObjectData(IntPtr objRef, ref int type, StringBuilder label, int labelLen, StringBuilder key, int keyLen, StringBuilder parentKey, int parentKeyLen, ref int disabled);

        [DllImport("ngadmin.dll", EntryPoint = "CWSEntry_GetAttributeCount", CallingConvention = CallingConvention.Cdecl)]
        private static extern int xGetAttributeCount(IntPtr objRef);

        /// <summary>
        /// Writes all attribute keys into one block of fixed slots of maxKeyLen bytes each, plus
        /// two parallel int arrays holding each key's length and each value's length.
        /// </summary>
        [DllImport("ngadmin.dll", EntryPoint = "CWSEntry_GetAttributeKeys", CallingConvention = CallingConvention.Cdecl)]
        private static extern int xGetAttributeKeys(IntPtr objRef, int maxKeyLen, IntPtr keys, IntPtr keyLengths, IntPtr valueLengths);

        /// <summary>
        /// Copies one attribute value into the buffer; getAttribute treats any nonzero return as
        /// failure.
        /// </summary>
        [DllImport("ngadmin.dll", EntryPoint = "CWSEntry_GetAttribute", CallingConvention = CallingConvention.Cdecl)]
        private static extern int xGetAttribute(IntPtr objRef, String key, StringBuilder attribute, int attributeLen);

        #endregion

        #region Members

        /// <summary>
        /// Native handle, also read by the derived classes' own native calls after the base data
        /// has loaded.
        /// </summary>
        internal IntPtr m_nativeObjRef;
        /// <summary>
        /// True only when this wrapper created the native object with xConstruct, so the finalizer
        /// and setToNewRef destroy only handles it owns; handles passed in are never destroyed
        /// here.
        /// </summary>
        private bool m_destroyFlag = false;
        private ConfigWSEntryType m_type = ConfigWSEntryType.NONE;
        private bool m_disabled = false;
        private String m_label;
        private String m_key;
        private String m_parentKey;
        /// <summary>
        /// Maps each attribute key to the value length reported by the native side, not to the
        /// value itself; it stays null when loading reports an invalid reference, so members that
        /// read it need a successful load first.
        /// </summary>
        private Dictionary<string, int> m_attributes;

        #endregion

        #region Public Properties

        public System.Windows.VerticalAlignment VerticalAlign { get; set; }
        public System.Windows.HorizontalAlignment HorizontalAlign { get; set; }
        public bool IsActive { get; set; }

        private ConfigWSContainer m_parentEntry;
        public ConfigWSContainer ParentEntry
        {
            get { return m_parentEntry; }
            set { m_parentEntry = value; }
        }

        public IntPtr NativeObjRef
        {
            get { return m_nativeObjRef; }
        }

        public ConfigWSEntryType Type
        {
            get { return m_type; }
        }

        public bool Disabled
        {
            get { return m_disabled; }
        }
        
        public String Label
        {
            get { return m_label; }
            set { m_label = value; }
        }

        public String Key
        {
            get { return m_key; }
        }

        public String ParentKey
        {
            get { return m_parentKey; }
        }

        /// <summary>
        /// Joins the parent key and the key with a slash, e.g. parent "net" and key "dns" give
        /// "net/dns"; an empty parent key yields the key alone.
        /// </summary>
        public String FullKey
        {
            get 
            { 
                if(m_parentKey != "") return m_parentKey + "/" + m_key;
                else return m_key;
            }
        }

        public int AttributesCount
        {
            get { return m_attributes.Count; }
        }

        /// <summary>
        /// Builds a new list on each call, so callers can change it without touching the cached
        /// dictionary.
        /// </summary>
        public List<String> AttributKeys
        {
            get 
            {
                List<String> retValue = new List<string>();
                foreach (String key in m_attributes.Keys)
                    retValue.Add(key);
                return retValue;
            }
        }

        #endregion

        #region Ctor / Dtor
        /// <summary>
        /// Creates and owns a new native entry, then loads its data.
        /// </summary>
        public ConfigWSEntry()
        {
            m_nativeObjRef = xConstruct();
            m_destroyFlag = true;
            loadObjectData();
        }

        /// <summary>
        /// Wraps an existing native handle without taking ownership of it.
        /// </summary>
        public ConfigWSEntry(IntPtr objRef)
        {
            m_nativeObjRef = objRef;
            m_destroyFlag = false;
            loadObjectData();
        }

        /// <summary>
        /// Destroys the previous handle first only if this wrapper owned it, then reloads all
        /// fields and attributes from the new handle, which is never owned.
        /// </summary>
        public void setToNewRef(IntPtr objRef)
        {
            if (m_destroyFlag && m_nativeObjRef != IntPtr.Zero) xDestruct(m_nativeObjRef);
            m_nativeObjRef = objRef;
            m_destroyFlag = false;

            loadObjectData();
        }

        /// <summary>
        /// Fields are overwritten only when the native call does not return -1, so an invalid
        /// reference keeps the earlier values and skips the attribute reload; a return of 1 still
        /// copies the strings and loads attributes, after reporting the entry.
        /// </summary>
        protected virtual void loadObjectData()
        {
            // Each buffer holds 1024 chars, and the same limit is passed to the native call; a
            // value that does not fit makes the call return 1.
            StringBuilder label = new StringBuilder(1024);
            StringBuilder key = new StringBuilder(1024);
            StringBuilder parentKey = new StringBuilder(1024);
            int type = 0;
            int disabled = 0;
            int retValue = xGetObjectData(m_nativeObjRef, ref type, label, 1024, key, 1024, parentKey, 1024, ref disabled);

            if (retValue != -1)
            {
                m_type = (ConfigWSEntryType)type;
                m_label = label.ToString();
                m_key = key.ToString();
                m_parentKey = parentKey.ToString();
                m_disabled = disabled == 0 ? false : true;
            }

            switch (retValue)
            {
                case -1: 
                    App.MessageBox("ConfigWSEntry::loadObjectData:\nInvalid ObjectReference"); 
                    break;
                case 1:
                    App.MessageBox(String.Format("ConfigWSEntry::loadObjectData:\n{0}\nString Builder to short.", this.ToString()));
                    break;
            }

            if (retValue != -1) this.loadAttribInfo();
        }

        /// <summary>
        /// Rebuilds the map from scratch so that keys from a previous handle disappear; with no
        /// attributes it returns with an empty map.
        /// </summary>
        protected void loadAttribInfo()
        {
            int count = xGetAttributeCount(m_nativeObjRef);

            m_attributes = new Dictionary<string, int>();
            if (count == 0) return;

            // Keys come back in fixed 256-byte slots and lengths as 4-byte ints, e.g. with count 3
            // the key block is 768 bytes and each length array is 12 bytes.
            int keyLen = 256;
            int intSize = 4;
            IntPtr Keys = Marshal.AllocHGlobal(count * keyLen);
            IntPtr KeyLens = Marshal.AllocHGlobal(count * intSize);
            IntPtr ValueLens = Marshal.AllocHGlobal(count * intSize);

            xGetAttributeKeys(m_nativeObjRef, keyLen, Keys, KeyLens, ValueLens);

            for (int i = 0; i < count; i++)
            {
                int valueLen = Marshal.ReadInt32(new IntPtr(ValueLens.ToInt64() + (i * intSize)));
                int keyLength = Marshal.ReadInt32(new IntPtr(KeyLens.ToInt64() + (i * intSize)));

                // Key i starts at byte i*256 of the block, e.g. key 2 at offset 512, and is read
                // as ANSI for exactly its reported length rather than up to a terminator.
                String key = Marshal.PtrToStringAnsi(new IntPtr(Keys.ToInt64() + (i * keyLen)), keyLength);

                // Dictionary.Add throws on a duplicate key, so the native side must report unique
                // keys.
                m_attributes.Add(key, valueLen);
            }

            // Freeing is safe once the loop ends because PtrToStringAnsi has already copied every
            // key into a managed string.
            Marshal.FreeHGlobal(Keys);
            Marshal.FreeHGlobal(KeyLens);
            Marshal.FreeHGlobal(ValueLens);
        }

        /// <summary>
        /// Runs on the finalizer thread and releases the native object only if this wrapper created
        /// it.
        /// </summary>
        ~ConfigWSEntry()
        {
            if (m_destroyFlag && m_nativeObjRef != IntPtr.Zero) xDestruct(m_nativeObjRef);
        }

        #endregion

        public virtual void debugTrace(int depth)
        {
        }

        /// <summary>
        /// Tab-separated type, full key and label; this class's error messages use it to identify
        /// the entry.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}\tfullKey=\"{1}\"\tlabel=\"{2}\"", Type, FullKey, Label);
        }

        /// <summary>
        /// An unknown key and a native failure both pass a message to App.MessageBox and return an
        /// empty string, so callers cannot tell them from a truly empty value; hasAttribute checks
        /// for a key without that message.
        /// </summary>
        public string getAttribute(string key)
        {
            int retValue;
            if (m_attributes.TryGetValue(key, out retValue) == false)
            {
                App.MessageBox(String.Format("{0}:\nUnkown Key: {1}", this, key));
                return "";
            }
            else
            {

                // Capacity is the cached value length plus 2, e.g. a 10-char value gets a 12-char
                // buffer, and the same size is passed as the native limit.
                StringBuilder builder = new StringBuilder((retValue + 2));
                if (xGetAttribute(m_nativeObjRef, key, builder, (retValue + 2)) != 0)
                {
                    App.MessageBox(String.Format("{0}:\nGetting value for Key {1} failed !", this, key));
                    return "";
                }
                else return builder.ToString();
            }
        }

        public bool hasAttribute(string key)
        {
            return m_attributes.ContainsKey(key);
        }

        #region enums

        public enum ConfigWSEntryType
        {
            NONE = 0,
            LABEL = 1,
            NODE = 2,
            SUPERNODE = 3,
            END = 4,
            ACTION = 5,
            GROUP = 6,
            SECTION = 7,
            IMAGE = 8,
            DIRNODE = 9
        }
        #endregion
    }
}
