/*
 * Extends an entry with an embedded image: after the base fields and attributes are loaded, it
 * reads the image name and its Base64 text from the native object. It then decodes the text and
 * writes the bytes to a .png file in a temp folder under App.ApplicationFolder, whose path
 * TempFile exposes. Exceptions raised while decoding or writing are caught inside loadObjectData
 * and do not propagate.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

namespace melleVan.Core.ConfigWS
{
    public class ConfigWSImage : ConfigWSEntry
    {
        #region pinvokes
        [DllImport("ngadmin.dll", EntryPoint = "CWSImage_GetObjectData", CallingConvention = CallingConvention.Cdecl)]
        private static extern void xGetObjectData(IntPtr objRef, StringBuilder image, int imageLen);

        [DllImport("ngadmin.dll", EntryPoint = "CWSImage_GetObjectName", CallingConvention = CallingConvention.Cdecl)]
        private static extern void xGetObjectName(IntPtr objRef, StringBuilder name, int nameLen);
        #endregion

        private String m_tempFile;
        private String m_imageName;
        protected String m_imageData;

        public ConfigWSImage(IntPtr objRef) : base(objRef) {}

        ~ConfigWSImage()
        {
        }

        public String ImageName
        {
            get { return m_imageName; }
        }

        public String TempFile
        {
            get { return m_tempFile; }
        }
        
        protected override void loadObjectData()
        {
            // The base load must run first because the nameext lookup below reads the attribute
            // map it builds.
            base.loadObjectData();

            StringBuilder filename = new StringBuilder(64);
            xGetObjectName(m_nativeObjRef, filename, filename.Capacity);
            m_imageName = filename.ToString();

            // A buffer of 1 << 19 = 524288 chars bounds the Base64 text, which decodes to at most
            // 393216 bytes.
            StringBuilder builder = new StringBuilder(1 << 19);
            xGetObjectData(m_nativeObjRef, builder, builder.Capacity);
            m_imageData = builder.ToString();

            string strExt = string.Empty;
            if (this.hasAttribute("nameext"))
            {
                strExt = this.getAttribute("nameext");
            }
           
          
            try
            {
                byte[] data = Convert.FromBase64String(m_imageData);
                
                String tempDir = String.Format("{0}\\{1}\\{2}", App.ApplicationFolder, "ngadmin", "temp");
                if (!Directory.Exists(tempDir)) Directory.CreateDirectory(tempDir);

                // The file name is the key plus the optional nameext suffix, e.g. key "logo" with
                // suffix "_small" gives temp\logo_small.png; entries sharing key and suffix write
                // to the same file.
                m_tempFile = String.Format("{0}\\{1}{2}.png", tempDir, this.Key, strExt);

                // TempFile is already set at this point, so an entry with no image data still
                // reports a path even though nothing is written.
                if (m_imageData == String.Empty)
                {
                    return;
                }
                try
                {
                    FileStream fstream = new FileStream(m_tempFile, FileMode.Create);
                    fstream.Write(data, 0, data.Length);
                    fstream.Close();
                }
                catch (Exception jj)
                {
                    // A failed write is tolerated when the file already exists, for instance one
                    // written by an earlier load; otherwise the thrown exception ends in the outer
                    // catch.
                    if (!File.Exists(m_tempFile))
                        throw new System.Exception(String.Format("File not found '{0}'", m_tempFile));
                }
            }
            catch (Exception ii)
            {

            }

        }
    }
}
