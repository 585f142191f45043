/*
 * Supplies the HTML viewer's initial URL, its comment-edit link prefix and the temp folders for
 * WebView2 user data. TempPath appends the current process id to TempPathBase, so each running
 * process gets its own folder. RemoveUserDataFolders deletes the sibling folders that share the
 * base prefix but keeps the current process's folder. Every exception raised during cleanup is
 * swallowed.
 */
using System;
using System.IO;

namespace melleVan.Charting.Charts
{
    public class HtmlViewerConstants
    {
        public const string InitialURL = "about:blank";
        public static string EditUserCommentTag = "https://editcomment.local/?entry=";

        /// <summary>
        /// Own Path for FWAdmin to prevent multiple FWAdmins using the same user-directory
        /// </summary>
        public static string TempPath
        {
            get
            {
                int pid = System.Diagnostics.Process.GetCurrentProcess().Id;
                // For process id 1234 this yields the base path followed by "_1234".
                return TempPathBase + "_" + pid;
            }
        }

        public static string TempPathBase
        {
            get
            {
                // Resolves to a folder named FWAdmin.WebView2 inside the user's temp directory,
                // and GetFullPath normalizes the joined string.
                return Path.GetFullPath(Path.GetTempPath() + "\\FWAdmin.WebView2");
            }
        }

        /// <summary>
        /// Cleanup UserDataFolders of other Fwadmin-instances in the user-directory
        /// </summary>
        public static void RemoveUserDataFolders()
        {
            try
            {
                string BasePathName = TempPathBase;
                // The parent of the base folder is the temp directory, which is scanned for
                // candidate folders.
                string dirName = Path.GetDirectoryName(BasePathName);
                if (Directory.Exists(dirName))
                {
                    string[] folders = Directory.GetDirectories(dirName);
                    foreach (string folder in folders)
                    {
                        // The prefix match also catches the bare base folder and any other name
                        // that starts with it. The exact string comparison with TempPath spares
                        // only this process's folder.
                        if (folder.StartsWith(BasePathName, StringComparison.OrdinalIgnoreCase) && folder != TempPath)
                        {
                            try
                            {
                                // A recursive delete; a failure on one folder is ignored, so the
                                // remaining folders are still tried.
                                Directory.Delete(folder, true);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
