/*
 * A container entry that also has a Path. loadObjectData first loads the base data and then has
 * native code fill a 256-capacity buffer, which becomes Path.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace melleVan.Core.ConfigWS
{
    public class ConfigWSDirNode : ConfigWSContainer
    {
        public string Path { get; set; }

        public ConfigWSDirNode(IntPtr nativeRef) : base(nativeRef)
        {
           
        }

        protected override void loadObjectData()
        {
            base.loadObjectData();
            StringBuilder sb = new StringBuilder(256);
            CWSDirNode_GetObjectData(m_nativeObjRef, sb, sb.Capacity);
            Path = sb.ToString();
        }

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int CWSDirNode_GetObjectData(IntPtr ptr, StringBuilder sb, int len);
    }
}
