/*
 * Extends an entry with a path string, which loadObjectData reads from the native object into a
 * 1024-char buffer right after the base fields and attributes. ToString appends that path, so
 * messages about this entry include it once it has been loaded.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace melleVan.Core.ConfigWS
{
    public class ConfigWSNode : ConfigWSEntry
    {
        #region Native PINVOKES

        [DllImport("ngadmin.dll", EntryPoint = "CWSNode_GetObjectData", CallingConvention = CallingConvention.Cdecl)]
        private static extern int xGetObjectData(IntPtr objRef, StringBuilder path, int pathlen);

        #endregion

        #region members

        protected String m_path;
        #endregion

        #region Public Properties

        public String Path
        {
            get { return m_path; }
        }

        #endregion

        public ConfigWSNode(IntPtr objRef) : base(objRef) {}

        protected override void loadObjectData()
        {
            base.loadObjectData();
            StringBuilder path = new StringBuilder(1024);
            xGetObjectData(m_nativeObjRef, path, 1024);
            m_path = path.ToString();
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("\tPath=\"{0}\"", m_path);
        }
    }
}
