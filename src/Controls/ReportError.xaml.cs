/*
 * Builds and shows a crash-report window, and ends the process once that window closes. A caller
 * first passes in the failure through SetCSharpException or SetCPlusPlusException, which set the
 * error text and an optional dump path. It then calls Create, which loads the XAML controls, works
 * out the log path and report folder, and gathers version, OS, .NET and session details. Create
 * writes these to the log file and fills the expander text boxes. The button handlers reuse the
 * shared path fields to copy, save or email the reports, and closing writes any description beside
 * the log before the Closed handler kills the process.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using System.IO;
using System.Windows.Controls;
using System.ComponentModel;

using melleVan.Themes;

namespace melleVan.Controls
{
    /// <summary>
    /// Interaction logic for ReportError.xaml
    /// </summary>
    public partial class ReportError : Window
    {
        /// <summary>
        /// Stored by SetCSharpException; the report text itself is built from m_errorMessage.
        /// </summary>
        Exception m_exception = null;
        string m_errorMessage = null;
        /// <summary>
        /// Dump and log file names without their folder, shown in the report text and used as
        /// target names when saving copies.
        /// </summary>
        string m_nameDumpfile = null;
        /// <summary>
        /// Full dump and log paths; an empty string means there is no such file, and every handler
        /// checks for that before using a path.
        /// </summary>
        string m_pathDumpfile = null;
        string m_nameLogfile = null;
        string m_pathLogfile = null;
        /// <summary>
        /// Folder of the log file, always kept with a trailing backslash so file names can be
        /// appended directly.
        /// </summary>
        string m_reportDirectory = null;
        /// <summary>
        /// Static guard shared by all instances: Create increments it and nothing here decrements
        /// it, so only the first Create call in the process builds a window.
        /// </summary>
        static int m_reportAlreadyOpen = 0;
        /// <summary>
        /// Set in Create from a registry lookup; decides whether the description box is shown and
        /// whether its text is written out on closing.
        /// </summary>
        bool m_isInternApp = false;
        /// <summary>
        /// Starts every path field as an empty string rather than null, because the rest of the
        /// class tests them against "". InitializeComponent is not called here, so the named
        /// controls do not exist until Create runs.
        /// </summary>
        public ReportError()
        {
            m_nameLogfile = "";
            m_pathLogfile = "";
            m_nameDumpfile = "";
            m_pathDumpfile = "";
            m_reportDirectory = "";
        }

        /// <summary>
        /// Set the data received in the Task CPlusPlusException and pass it down here for the report error dialog!
        /// </summary>
        /// <param name="e">The exception that happened</param>
        public void SetCSharpException(Exception e, string dumpFile = "")
        {
            m_exception = e;
            // ToString gives the type, message and stack trace together, and this is the text
            // shown and logged.
            m_errorMessage = e.ToString();
            m_pathDumpfile = dumpFile;
        }
        /// <summary>
        /// Set the data received in the Task CPlusPlusException and pass it down here for the report error dialog!
        /// </summary>
        /// <param name="errMsg">Detailed Errorinfo extracted from the minidump</param>
        /// <param name="dumpfile">Dumpfile extracted from the minidump parameter</param>
        public void SetCPlusPlusException(string errMsg, string dumpfile)
        {
            // Clears any earlier managed exception so that only the passed message describes this
            // failure.
            m_exception = null;
            m_errorMessage = errMsg;
            m_pathDumpfile = dumpfile;

        }

        /// <summary>
        /// Must run after one of the Set methods, since it reads m_errorMessage and m_pathDumpfile.
        /// Each section is gathered in its own try block, so one failing step still leaves the
        /// others filled.
        /// </summary>
        public void Create()
        {
            // only allow one instance of ReportError window!

            if (m_reportAlreadyOpen != 0)
                return;

            // Marks the window as open before any work, so a second failure raised while building
            // this report returns at the check above.
            m_reportAlreadyOpen++;

            string versions = "";
            string runtime = "";
            string dumps = "";
            string exception = "";

            m_isInternApp = false;

            try
            {
                // Registry.GetValue returns null when the value is absent; any exception, such as
                // a denied key, is also treated as a non-internal install.
                Object nonNull = Registry.GetValue(UploadDumpDialog.RegistryPathAnalyseServer, "DebugAnalyseServer", null);
                if (nonNull != null)
                    m_isInternApp = true;
                else
                    m_isInternApp = false;
            }
            catch
            {
                m_isInternApp = false;
            }
            

            try
            {
                // Creates the named controls; every later access to them depends on this call.
                InitializeComponent();
                if (!m_isInternApp)
                {
                    m_textboxDescription.Visibility = Visibility.Hidden;
                    m_labelDescription.Visibility = Visibility.Hidden;
                    // Shrinks the window for the hidden description rows.
                    Height = 440;
                }
                m_supportMail.Content = "support@vendor.example";
                m_Restart.Content = "Restart " + CI.Product;

                m_staticText1.Text = CI.Product + " has encountered a problem and needs to close. We are sorry for the inconvenience.";
                m_staticText2.Text = "Please verify your last changes on your Example Firewall to ensure no information was lost.";
                m_staticText3.Text = CI.Product + " has created an error report which can help us to improve ngadmin.exe";

                try
                {
                    // With a dump path, the log sits beside it: "C:\R\crash.dmp"
                    // becomes "C:\R\crash.log". Without one, the name is built
                    // from a prefix, the process id, the thread id, the date as yyyyMMdd and the
                    // time as HHmmss under the application's error-report folder.
                    if (m_pathDumpfile != "")
                        m_pathLogfile = Path.ChangeExtension(m_pathDumpfile, ".log");
                    else
                        m_pathLogfile = String.Format("{3}NGADMIN-{0}-{1}-{2:yyyy}{2:MM}{2:dd}-{2:HH}{2:mm}{2:ss}.log", Process.GetCurrentProcess().Id, AppDomain.GetCurrentThreadId(), DateTime.Now, App.ApplicationFolder + "\\ngadmin\\ErrorReports\\");

                    // Any exception from the path calls above falls through to the fallback naming
                    // below.
                    m_reportDirectory = Path.GetDirectoryName(m_pathLogfile) + "\\";
                    m_nameDumpfile = Path.GetFileName(m_pathDumpfile);
                    m_nameLogfile = Path.GetFileName(m_pathLogfile);
                }
                catch
                {
                    //Path could not be generated! Try to use a fallback one!

                    m_reportDirectory = App.ApplicationFolder + "\\ngadmin\\ErrorReports\\";

                    string namebase = "ng_admin_crash_fallback";
                    // Tries indexes 0, 1, 2 and so on until neither a .log nor a .dmp file with
                    // that index exists, so an earlier report is never overwritten.
                    int nameIndex = 0;

                    //now find next file name
                    while (File.Exists(m_reportDirectory + namebase + nameIndex.ToString() + ".log") || File.Exists(m_reportDirectory + namebase + nameIndex.ToString() + ".dmp"))
                    {
                        nameIndex++;
                    }

                    m_pathLogfile = m_reportDirectory + namebase + nameIndex.ToString() + ".log";
                    m_nameLogfile = Path.GetFileName(m_pathLogfile);

                    //Check If Dumpfile exists and retrive the name
                    if (m_pathDumpfile != "")
                    {
                        try
                        {
                            // GetFileName throws on invalid path characters; both dump fields are
                            // then cleared so the copy and save handlers skip the dump.
                            m_nameDumpfile = Path.GetFileName(m_pathDumpfile);
                        }
                        catch
                        {
                            m_pathDumpfile = "";
                            m_nameDumpfile = "";
                        }
                    }
                }

                // Both expanders share one handler that scrolls an opened section into view.
                m_expanderVersion.SizeChanged += m_expander_SizeChanged;
                m_expanderReports.SizeChanged += m_expander_SizeChanged;

                m_supportMail.Click += m_supportMail_Click;

                // Attached here so that closing the window by any route ends the process.
                Closed += ReportError_Closed;

                versions = versions + CI.Product + " - Build Version: " + App.Version + "\r\n";

                String os = "";

                try
                {
                    // For a version matched by none of the cases, os stays empty and the line is
                    // still written with only the numeric version.
                    switch (Environment.OSVersion.Platform)
                    {
                        case System.PlatformID.Win32Windows:
                            {
                                switch (Environment.OSVersion.Version.Minor)
                                {
                                    case 0:
                                        os = "Windows 95";
                                        break;
                                    case 10:
                                        if (Environment.OSVersion.Version.Revision.ToString() == "2222A")
                                            os = "Windows 98 Second Edition";
                                        else
                                            os = "Windows 98";
                                        break;
                                    case 90:
                                        os = "Windows Me";
                                        break;
                                }
                            }
                            break;
                        case System.PlatformID.Win32NT:
                            {
                                switch (Environment.OSVersion.Version.Major)
                                {
                                    case 3:
                                        os = "Windows NT 3.51";
                                        break;
                                    case 4:
                                        os = "Windows NT 4.0";
                                        break;
                                    case 5:
                                        if (Environment.OSVersion.Version.Minor == 0)
                                            os = "Windows 2000";
                                        else if (Environment.OSVersion.Version.Minor == 1)
                                            os = "Windows XP";
                                        else
                                            os = "Windows 2003";
                                        break;
                                    case 6:
                                        {
                                            switch (Environment.OSVersion.Version.Minor)
                                            {
                                                case 0:
                                                    os = "Windows Vista";
                                                    break;
                                                case 1:
                                                    os = "Windows 7";
                                                    break;
                                                case 2:
                                                    os = "Windows 8";
                                                    break;
                                                case 3:
                                                    os = "Windows 8.1";
                                                    break;
                                            }
                                        }
                                        break;
                                    // Major version 10 covers both Windows 10 and 11; only the
                                    // build number tells them apart, with builds from 22000 up
                                    // reported as 11.
                                    case 10:
                                        os = "Windows 10";
                                        if (Environment.OSVersion.Version.Build >= 22000)
                                            os = "Windows 11";
                                        break;
                                }
                            }
                            break;
                    }

                    versions = versions + "Operation System: " + os + " ( " + Environment.OSVersion.Version.ToString() + " )" + "\r\n";
                }
                catch
                {
                    versions += "Could not fully gather Operating System version information!\r\n";
                }

                versions += "Installed .NET Versions: \r\n";

                try
                {
                    // Lists each subfolder whose name starts with 'v' in the fixed Framework
                    // directory as an installed version.
                    System.IO.DirectoryInfo dir1 = new System.IO.DirectoryInfo(@"C:\Windows\Microsoft.NET\Framework");

                    foreach (System.IO.DirectoryInfo dir2 in dir1.GetDirectories())
                    {
                        if (dir2.Name[0] == 'v')
                            versions = versions + "  - " + dir2.Name + "\r\n";
                    }
                    versions += String.Format("Programm running on .NET {0}", App.RuntimeVersion);
                }
                catch
                {
                    versions += "Could not fully gather .NET Framework information!\r\n";
                }

                try
                {
                    runtime = runtime + "Time of crash: " + DateTime.Now.ToLongDateString() + " - " + DateTime.Now.ToLongTimeString() + "\r\n";
                    // The number of tab items is reported as the number of open sessions.
                    runtime = runtime + "Active sessions: " + App.Instance.MainFrameWnd.ChromeTabCtrl.Items.Count.ToString() + "\r\n";
                    // ActiveSession and ActiveModule can be null, so the line is added only when
                    // both exist.
                    if (App.Instance.MainFrameWnd.ActiveSession != null && App.Instance.MainFrameWnd.ActiveSession.ActiveModule != null)
                        runtime = runtime + "Active Module: " + App.Instance.MainFrameWnd.ActiveSession.ActiveModule.ToString() + "\r\n";
                    runtime = runtime + "Firewall Admin operational for:  " + App.Instance.RunningTime.Days.ToString() + " Days, " + App.Instance.RunningTime.Hours.ToString() + " Hours, " + App.Instance.RunningTime.Minutes.ToString() + " Minutes, " + App.Instance.RunningTime.Seconds.ToString() + " Seconds\r\n";
                }
                catch
                {
                    runtime += "Could not fully gather runtime information!\r\n";
                }

                try
                {
                    // Environment.StackTrace records the call path that reached Create, which is
                    // added after the failure text.
                    exception = exception + m_errorMessage + "\r\n";
                    exception = exception + "---------------------------------------------\r\n" + "Global Stacktrace\r\n" + Environment.StackTrace + "\r\n";
                }
                catch
                {
                    exception += "Failed to read Stacktrace!\r\n";
                }

                // Wording is plural when a dump file exists alongside the log.
                if (m_pathDumpfile != "")
                    dumps += "Error Reports have been genereated in:\r\n\t";
                else
                    dumps += "Error Report has been genereated in:\r\n\t";

                dumps += m_reportDirectory;
                dumps += "\r\n";
                dumps = dumps + "System and Runtime info:\r\n\t" + m_nameLogfile;
                dumps += "\r\n";
                dumps = dumps + "Dumpfile:\r\n\t" + m_nameDumpfile;

                // The header buttons and the buttons inside the expander use the same two
                // handlers.
                m_copyDumps.Click += m_copyDumps_Click;
                m_copyDumpsHeader.Click += m_copyDumps_Click;

                m_saveDumps.Click += m_saveDumps_Click;
                m_saveDumpsHeader.Click += m_saveDumps_Click;

                try
                {
                    // CreateDirectory does nothing when the folder already exists; FileMode.Create
                    // below replaces any existing log of the same name.
                    Directory.CreateDirectory(m_reportDirectory);

                    FileStream fs = new FileStream(m_pathLogfile, FileMode.Create);
                    using (StreamWriter res = new StreamWriter(fs))
                    {
                        // Sections are written under bracketed headers in the same order the text
                        // is later shown.
                        res.Write("[Software Versions and System Info]\r\n");
                        res.Write(versions);
                        res.Write("\r\n");

                        res.Write("[Runtime Info]\r\n");
                        res.Write(runtime);
                        res.Write("\r\n");

                        res.Write("[Generated Error Reports]\r\n");
                        res.Write(dumps);
                        res.Write("\r\n");

                        res.Write("[Exception]\r\n");
                        res.Write(exception);
                    }
                }
                catch (Exception ex)
                {
                    // The write error is added to the exception text, which still reaches the
                    // Exception box through the finally block.
                    exception = exception + "Exception while writing log file: " + ex.Message;
                }
            }
            catch
            {
            }
            finally
            {
                // Runs even when a step above threw, so the window shows whatever was gathered up
                // to that point.
                m_Versions.Text = versions;
                m_Runtime.Text = runtime;
                m_Dumpfiles.Text = dumps;
                m_Exception.Text = exception;
            }
        }

        private void m_expander_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is Expander)
                checkExpander((Expander)sender);
        }

        private void checkExpander(Expander expander)
        {
            // The expander's bounds are mapped into scroller coordinates. For example, a bottom at
            // 300 in a scroller 250 high gives 305 - 250 = 55, so the view scrolls 55 further down
            // and the section's bottom, plus a 5-unit margin, comes into view.
            GeneralTransform trans = expander.TransformToAncestor(m_detailScroller);
            Rect rect = trans.TransformBounds(new Rect(new Point(0, 0), expander.RenderSize));
            double contentBottom = 5 + rect.Bottom;

            double diffHeight = contentBottom - m_detailScroller.RenderSize.Height;

            if (diffHeight > 0)
                m_detailScroller.ScrollToVerticalOffset(m_detailScroller.VerticalOffset + diffHeight);
        }

        /// <summary>
        /// Writes the user's text to a .dsc file beside the log; any failure is swallowed because
        /// the window is already closing.
        /// </summary>
        private void WriteDescription(string description)
        {
            //don't try this if no logfile could be created
            if (m_pathLogfile == "")
                return;

            try
            {
                // The description file takes the log name with its extension swapped, so
                // "crash.log" gives "crash.dsc".
                string pathDescriptionfile = Path.ChangeExtension(m_pathLogfile, ".dsc");

                Directory.CreateDirectory(m_reportDirectory);
                FileStream fs = new FileStream(pathDescriptionfile, FileMode.Create);
                using (StreamWriter res = new StreamWriter(fs))
                {
                    res.Write(description);
                }
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// UseShellExecute hands the mailto URI to the default mail handler; if none opens, the
        /// exception text is shown in a message box.
        /// </summary>
        private void m_supportMail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                StringBuilder mymail = new StringBuilder();
                mymail.Append(String.Format("mailto:{0}", "support@vendor.example"));
                mymail.Append("?Subject=Firewall Admin critical error crash details");
                mymail.Append("&body=");
                mymail.Append(String.Format("Please add the generated error reports (you can use the Clipboard) and any information seeming helpfull"));

                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = mymail.ToString();
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.RedirectStandardOutput = false;
                p.Start();
                p.Dispose();
            }
            catch(Exception ex)
            {
                App.MessageBox("Opening default mail client failed:\n" + ex.ToString());
            }
        }

        /// <summary>
        /// The array holds the log first and then the dump: with both paths set it has two entries,
        /// and with only the log it has one.
        /// </summary>
        private void m_copyDumps_Click(object sender, RoutedEventArgs e)
        {
            DataObject data = new DataObject();
            string[] filelist = null;

            if (m_pathDumpfile != "" && m_pathLogfile != "")
                filelist = new string[2];
            else
                filelist = new string[1];

            int cur = 0;

            if (m_pathLogfile != "")
            {
                filelist[cur] = m_pathLogfile;
                cur++;
            }
            if (m_pathDumpfile != "")
            {
                filelist[cur] = m_pathDumpfile;
            }

            // FileDrop puts the files themselves on the clipboard so they can be pasted into a
            // folder; the copy flag keeps the data available after this process ends.
            data.SetData(DataFormats.FileDrop, filelist, true);
            System.Windows.Clipboard.SetDataObject(data, true);
        }

        private void m_saveDumps_Click(object sender, RoutedEventArgs e)
        {

            // A Windows Forms folder picker; each existing file is copied into the chosen folder
            // under its own name.
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();

            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string src;
                string dest;

                if (m_pathLogfile != "" && File.Exists(m_pathLogfile))
                {
                    src = m_pathLogfile;
                    dest = fbd.SelectedPath + "\\" + m_nameLogfile;

                    File.Copy(src, dest, true);
                }
                if (m_pathDumpfile != "" && File.Exists(m_pathDumpfile))
                {
                    src = m_pathDumpfile;
                    dest = fbd.SelectedPath + "\\" + m_nameDumpfile;

                    File.Copy(src, dest, true);
                }
            }
        }

        /// <summary>
        /// Runs last in every closing path, after Window_Closing has saved the description.
        /// </summary>
        private void ReportError_Closed(object sender, EventArgs e)
        {
            //process the way.. we will get no copy problem with the dump.analysis.lock 
            //cause we are still runnung at this time
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Starts a new instance from the entry assembly's location before closing, because closing
        /// kills the current process.
        /// </summary>
        private void m_Restart_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(Assembly.GetEntryAssembly().Location);
            Close();
        }

        private void m_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Wired in the XAML, so it runs before Closed and therefore before the process is killed;
        /// only internal installs with non-empty text write a description file.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_isInternApp && m_textboxDescription.Text.Length > 0)
            {
                WriteDescription(m_textboxDescription.Text);
            }
        }
    }
}
