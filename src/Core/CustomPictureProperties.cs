/*
 * Finds custom background pictures for a login screen and a main window next to the launching
 * executable, and applies them to WPF controls. GetCustomBackgroundImages scans that folder and
 * builds a CustomPictureProperties for each picture it recognises. Each instance loads its bitmap
 * plus optional layout and colour settings from a sibling INI file. Callers then use SetProperties
 * on an Image and SetBgr on a Control. IniFile wraps the Win32 private-profile calls used to read
 * those settings.
 */
using melleVan.Native;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace melleVan.Core {
    public class CustomPictureProperties {
        #region Fields
        private const string c_LoginImgName = "ngadminLogin";
        private const string c_BgrImgName = "ngadmin";
        private const string c_IniFileSection = "ImageProps";

        /// <summary>
        /// Each has-flag records whether the INI file supplied the matching value, so SetProperties
        /// leaves the Image's own setting alone when it did not.
        /// </summary>
        private BitmapImage m_image;
        private VerticalAlignment m_verAlign;
        private bool m_hasVerAlign;
        private HorizontalAlignment m_horAlign;
        private bool m_hasHorAlign;
        private Stretch m_stretch;
        private bool m_hasStretch;
        private Brush m_bgrBrush;
        #endregion
        #region Properties
        public BitmapImage Image {
            get { return m_image; }
        }
        public Brush BgrBrush {
            get { return m_bgrBrush; }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Refs are replaced only on a match, so callers keep whatever they passed in when no file
        /// matches. A later matching file overwrites an earlier one unless both refs were already
        /// non-null. Example: "NGAdmin.PNG" gives extension "png" and stem "ngadmin", so it becomes
        /// mainBgr.
        /// </summary>
        public static void GetCustomBackgroundImages(ref CustomPictureProperties loginBgr, ref CustomPictureProperties mainBgr) {
            Process parentProcess = ParentProcessUtilities.GetParentProcess();
            string dirPath;
            try {
                dirPath = parentProcess.MainModule.FileName;
                // Keeps the trailing backslash so the folder path ends in a separator.
                dirPath = dirPath.Substring(0, dirPath.LastIndexOf('\\') + 1);
            }
            catch (Exception) {
                // Any exception while reading the parent's module path falls back to the folder of
                // this assembly.
                dirPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            string[] imgFilePaths = Directory.GetFiles(dirPath);
            for (int i = 0; i < imgFilePaths.Length; ++i) {
                string imgFileName = imgFilePaths[i].Substring(imgFilePaths[i].LastIndexOf('\\') + 1);
                // A name with no dot yields the whole name as its extension, which matches no case
                // and is skipped.
                string ext = imgFileName.Substring(imgFileName.LastIndexOf('.') + 1).ToLower();
                switch (ext) {
                    case "jpg":
                    case "jpeg":
                    case "png":
                    case "bmp":
                    case "gif":
                        imgFileName = imgFileName.Substring(0, imgFileName.LastIndexOf('.'));
                        imgFileName = imgFileName.ToLower();
                        if (imgFileName == c_BgrImgName.ToLower()) mainBgr = new CustomPictureProperties(imgFilePaths[i]);
                        else if (imgFileName == c_LoginImgName.ToLower()) loginBgr = new CustomPictureProperties(imgFilePaths[i]);
                        // Non-null refs passed in by the caller also count as found here.
                        if (mainBgr != null && loginBgr != null) return;
                        break;
                }
            }
        }

        public CustomPictureProperties() {
            m_image = null;
            m_bgrBrush = null;
            m_hasVerAlign = false;
            m_hasHorAlign = false;
            m_hasStretch = false;
        }
        /// <summary>
        /// Settings come from the full picture path with ".ini" appended, e.g. "ngadmin.png.ini",
        /// section ImageProps.
        /// </summary>
        public CustomPictureProperties(string imgFilePath) : this() {
            m_image = new BitmapImage(new Uri(imgFilePath));
            if (m_image == null) return;
            imgFilePath += ".ini";
            if (File.Exists(imgFilePath)) {
                IniFile ini = new IniFile(imgFilePath);
                string val = ini.IniReadValue(c_IniFileSection, "VerticalAlignment");
                // Only the first letter is checked, case-insensitively, so "top" or "T" both give
                // Top. Unknown letters leave the flag false.
                if (val.Length > 0) switch (val.ToLower()[0]) {
                    case 'c': m_verAlign = VerticalAlignment.Center; m_hasVerAlign = true; break;
                    case 's': m_verAlign = VerticalAlignment.Stretch; m_hasVerAlign = true; break;
                    case 't': m_verAlign = VerticalAlignment.Top; m_hasVerAlign = true; break;
                    case 'b': m_verAlign = VerticalAlignment.Bottom; m_hasVerAlign = true; break;
                }
                val = ini.IniReadValue(c_IniFileSection, "HorizontalAlignment");
                if (val.Length > 0) switch (val.ToLower()[0]) {
                    case 'c': m_horAlign = HorizontalAlignment.Center; m_hasHorAlign = true; break;
                    case 's': m_horAlign = HorizontalAlignment.Stretch; m_hasHorAlign = true; break;
                    case 'l': m_horAlign = HorizontalAlignment.Left; m_hasHorAlign = true; break;
                    case 'r': m_horAlign = HorizontalAlignment.Right; m_hasHorAlign = true; break;
                }
                val = ini.IniReadValue(c_IniFileSection, "Stretch");
                if (val.Length > 0) switch (val.ToLower()[0]) {
                    case 'f': m_stretch = Stretch.Fill; m_hasStretch = true; break;
                    // Only the exact text "uniformtofill" selects UniformToFill. Any other value
                    // starting with 'u' selects Uniform.
                    case 'u':
                        if (val.ToLower()== "uniformtofill") m_stretch = Stretch.UniformToFill;
                        else m_stretch = Stretch.Uniform;
                        m_hasStretch = true;
                        break;
                    case 'n': m_stretch = Stretch.None; m_hasStretch = true; break;
                }
                val = ini.IniReadValue(c_IniFileSection, "Background");
                if (val.Length > 0) {
                    // The colour is read as HTML colour text. Only its red, green and blue parts
                    // reach the brush, so any alpha is dropped.
                    System.Drawing.Color c = System.Drawing.ColorTranslator.FromHtml(val);
                    m_bgrBrush = new SolidColorBrush(Color.FromRgb(c.R, c.G, c.B));
                }
            }
        }
        /// <summary>
        /// Does nothing when no bitmap was loaded. Otherwise it sets the source and only the layout
        /// values the INI file supplied.
        /// </summary>
        public void SetProperties(Image image) {
            if (m_image == null) return;
            image.Source = m_image;
            if (m_hasVerAlign) image.VerticalAlignment = m_verAlign;
            if (m_hasHorAlign) image.HorizontalAlignment = m_horAlign;
            if (m_hasStretch) image.Stretch = m_stretch;
        }
        /// <summary>
        /// Leaves the control's background unchanged when the INI file gave no Background value.
        /// </summary>
        public void SetBgr(Control ctrl) {
            if (m_bgrBrush != null) ctrl.Background = m_bgrBrush;
        }
        #endregion
    }
    public class IniFile {
        public string path;
        public IniFile(string INIPath) {
            path = INIPath;
        }
        public void IniWriteValue(string Section, string Key, string Value) {
            Kernel32.WritePrivateProfileString(Section, Key, Value, this.path);
        }
        public string IniReadValue(string Section, string Key) {
            // Values longer than the 255-character buffer come back cut short. A missing key
            // yields the "" default, which is why callers test Length.
            System.Text.StringBuilder temp = new System.Text.StringBuilder(255);
            int i = Kernel32.GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            return temp.ToString();
        }
    }
}
