/*
 * Hosts a Poderosa terminal pane inside a WinForms control, opens its interactive SSH session, and
 * runs SCP uploads and downloads over separate SSH connections to the same host. A transfer starts
 * in GetCurrentDir, which sends a directory query to the live shell. The connection's
 * ReceivedCurDir event, subscribed in start, lands in con_ReceivedCurDir, which either opens the
 * upload dialog or starts the background worker for a pending download. Uploads start from
 * StartSending once the user has picked files. m_Worker_DoWork performs the copy on the worker
 * thread and reports back through the dispatcher of the WPF host held in m_ssh, which also
 * supplies the file list and progress widgets. ApplyColors turns stored settings into render
 * options, and KeyCheck validates host keys for the terminal and SCP connections alike.
 */
using melleVan.Core;
using Poderosa.Communication;
using Poderosa.ConnectionParam;
using Poderosa.Terminal;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace IxbeZa
{
    public class TerminalControl : Control
    {

        // Fields
        private Stream _identifyStream = null;

        /// <summary>
        /// Host WPF control: its Dispatcher carries UI work from worker threads, and it owns
        /// FilesToSend, the progress bar, the result popup and the send button. It must be assigned
        /// before Connect or any transfer method runs, since those reach it unconditionally.
        /// </summary>
        public melleVan.Controls.SSHControl m_ssh;

        private ConnectionMethod _connectionMethod;
        private TerminalPane _terminalPane;
        /// <summary>
        /// Rebuilt by every GetCurrentDir call but never started there. con_ReceivedCurDir starts
        /// it for a download and StartSending for an upload. AbortSendingFile leaves it null until
        /// the next GetCurrentDir.
        /// </summary>
        private BackgroundWorker m_Worker;
        /// <summary>
        /// SSH connection of the copy in progress, kept in a field so AbortSendingFile and
        /// StopSending can call AbortOperation on it from another thread.
        /// </summary>
        private Granados.SSHConnection m_SCPConnection;
        /// <summary>
        /// Host-key callback handed to SSHConnector by Connect; the SCP connections build their own
        /// callback to the same KeyCheck.
        /// </summary>
        public Granados.HostKeyCheckCallback m_KeyCheckCallback;

        public bool AbortSCP
        {
            get { return m_AbortSCP; }
            set { m_AbortSCP = value; }
        }

        public EncodingProfile EncodingProfile
        {
            get { return m_encoding; }
            set { m_encoding = value; }
        }

        private string _username = "";
        private string _password = "";
        private string _hostname = "";
        private string _identifyFile = "";
        private string _identityCert;
        private AuthType _authType = AuthType.Password;
        /// <summary>
        /// Used by the terminal session and the download connection; uploads always use ISO8859_1
        /// regardless of this value.
        /// </summary>
        private EncodingProfile m_encoding = EncodingProfile.Get(EncodingType.ISO8859_1);

        /// <summary>
        /// Set by the abort methods, cleared at the start of every worker run, and read between
        /// uploaded files and before the final popup is opened.
        /// </summary>
        private bool m_AbortSCP = false;
        /// <summary>
        /// Remote working directory, used as the SCP destination or base directory; it is null
        /// after GetCurrentDir clears it and reset to an empty string after every worker run.
        /// </summary>
        private string m_currentDir = "";
        private string m_currentSessionIP = "";
        private bool m_bIsConnected = false;

        /// <summary>
        /// True from the moment FetchFile gets a save path until the worker starts. It sends
        /// con_ReceivedCurDir down the download branch, and DoWork clears it so the next run
        /// uploads.
        /// </summary>
        private bool m_IsFetchingFile = false;
        private string m_FetchFile = "";
        private string m_FetchFileSaveTo = "";

        public TerminalControl(string UserName, string Password, string Hostname, ConnectionMethod Method)
            : base()
        {
            _connectionMethod = Method;
            _hostname = Hostname;
            _password = Password;
            _username = UserName;

            InitializeTerminalPane();
        }
        public TerminalControl()
            : base()
        {
            InitializeTerminalPane();
        }
        /// <summary>
        /// Both constructors call this, so every new instance reinitialises the process-wide
        /// Poderosa GEnv and replaces its options object, affecting any other instance.
        /// </summary>
        private void InitializeTerminalPane()
        {
            Poderosa.GEnv.Init();
            Poderosa.GEnv.Options = new Poderosa.Config.ContainerOptions();
            Poderosa.GEnv.Options.Init();

            _terminalPane = new Poderosa.Terminal.TerminalPane(this);
            TerminalPane.Dock = DockStyle.Fill;
            Controls.Add(TerminalPane);
            // CreateControl forces the window handle to exist, so Handle is valid when it is
            // registered below as the handle used for inter-thread UI calls.
            CreateControl();
            Poderosa.GEnv.InterThreadUIService.MainFrameHandle = this.Handle;
        }
        public void ApplyNewDisplayDialog()
        {
        }
        /// <summary>
        /// First step of every transfer: it asks the shell for its directory and prepares a worker,
        /// but leaves starting it to con_ReceivedCurDir or StartSending.
        /// </summary>
        public void GetCurrentDir()
        {
            // Any earlier worker is asked to cancel and dropped; its completion handler can still
            // run later.
            if (m_Worker != null && m_Worker.IsBusy) m_Worker.CancelAsync();
            if(m_Worker != null) m_Worker = null;

            m_currentDir = null;
            m_currentSessionIP = null;
            // Without a live connection it returns with m_currentDir null and no worker, so
            // StartSending cannot proceed afterwards.
            if (TerminalPane.Connection == null) return;
            Granados.SSH2.SSH2Connection con = (Granados.SSH2.SSH2Connection)((SSHTerminalConnection)this.TerminalPane.Connection).Connection;
            if (con == null) return;

            // The current input line is cleared first so the query below runs as a command of its
            // own and not appended to whatever the user had typed.
            TerminalPane.ClearLine();
            
            // Runs in the interactive shell: it prints a marker line, the working directory and
            // the contents of $SSH_CONNECTION.
            SendText("echo ngadmin SCP - Fetching current directory;pwd;echo $SSH_CONNECTION\n");
            // The answer fields are cleared before the reply arrives, so values left from an
            // earlier query are not mistaken for this one.
            con.m_CurDir = null;
            con.m_CurSessionIP = null;
            con.m_FoundSCPString = false;

            m_Worker = new BackgroundWorker();
            m_Worker.DoWork += new DoWorkEventHandler(m_Worker_DoWork);
            m_Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_Worker_RunWorkerCompleted);
            // Without this flag, the CancelAsync calls in the abort methods would throw
            // InvalidOperationException.
            m_Worker.WorkerSupportsCancellation = true;
        }
        /// <summary>
        /// Only records the pending download; cancelling the save dialog changes nothing and sends
        /// no query. The copy itself starts once the directory answer reaches con_ReceivedCurDir.
        /// </summary>
        public void FetchFile(string File)
        {
            System.Windows.Forms.SaveFileDialog Saveas = new System.Windows.Forms.SaveFileDialog();
            Saveas.AutoUpgradeEnabled = true;
            Saveas.CheckPathExists = true;
            Saveas.FileName = File;
            if(Saveas.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                m_IsFetchingFile = true;
                m_FetchFile = File;
                m_FetchFileSaveTo = Saveas.FileName;
                GetCurrentDir(); 
            }
        }
        /// <summary>
        /// Runs on whatever thread raises ReceivedCurDir, which is why the progress widgets below
        /// are changed through the dispatcher.
        /// </summary>
        private void con_ReceivedCurDir(object sender, EventArgs e)
        {
            Granados.SSH2.SSH2Connection con = (Granados.SSH2.SSH2Connection)((SSHTerminalConnection)this.TerminalPane.Connection).Connection;
            if (con == null) return;
            
            m_currentDir = con.m_CurDir;
            if(m_IsFetchingFile == false)
            {
                // show scp
                string currentSessionMessage = null;
                // When the address the connection reports differs from the pane's server address,
                // the dialog explains that files still go to the main session. m_MainSessionIP is
                // set to that main address so it is the one used.
                if(con.m_CurSessionIP != this.TerminalPane.Connection.ServerAddress.ToString())
                {
                    con.m_MainSessionIP = this.TerminalPane.Connection.ServerAddress.ToString();
                    currentSessionMessage = "Your current SSH session is with " + con.m_CurSessionIP + ". Files will be sent to the main session " + this.TerminalPane.Connection.ServerAddress.ToString();
                }
                // Caption is the server address, a colon and the remote directory.
                m_ssh.ShowSCPDialog(this.TerminalPane.Connection.ServerAddress.ToString() + ":" + m_currentDir, currentSessionMessage);
            }
            else
            {
                // download
                if(m_Worker.IsBusy == false)
                {
                    m_ssh.Dispatcher.Invoke(DispatcherPriority.Normal, new VoidDelegate(
                        delegate
                        {
                            m_ssh.m_Abort.Visibility = Visibility.Visible;
                            m_ssh.m_ProgressBorder.Visibility = Visibility.Visible;
                            // Maximum is zeroed because the size of the remote file is not known
                            // here.
                            m_ssh.m_SCPProgress.Maximum = 0;
                            melleVan.App.Instance.MainFrameWnd.Activate();
                        }
                     ));
                    m_Worker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// On success DoWork has already shown the result popup, so only the file list is cleared.
        /// e.Error is set only when an exception escaped DoWork, such as a failed DNS lookup or
        /// socket connect; then the error popup is shown and sending is re-enabled.
        /// </summary>
        void m_Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_ssh.Dispatcher.Invoke(DispatcherPriority.Normal, new VoidDelegate(
                delegate
                {
                    m_ssh.FilesToSend.Clear();
                    if (e.Error == null) return;
                    m_ssh.m_ProgressBorder.Visibility = Visibility.Hidden;
                    m_ssh.m_PopupSCPPicture.Source = new BitmapImage(new Uri("pack://application:,,,/ngadminX;component/Images/delete64.png"));
                    m_ssh.m_PopupSCPMessage.Text = e.Error.Message;
                    m_ssh.m_PopupSCP.IsOpen = true;
                    m_ssh.SSHModule.m_SendFile.Enabled = true;
                }
             ));
            
           
        }
        /// <summary>
        /// Can be called from any thread. It stops the worker and the running SCP operation, marks
        /// the batch as aborted so the result popup stays closed, and enables the send button
        /// through the dispatcher. StartSending needs a fresh GetCurrentDir afterwards, because the
        /// worker reference is dropped.
        /// </summary>
        public void AbortSendingFile()
        {
            if (m_Worker != null) m_Worker.CancelAsync();
            if (m_SCPConnection != null) m_SCPConnection.AbortOperation();
            m_AbortSCP = true;
            m_Worker = null;
            m_SCPConnection = null;

            m_ssh.Dispatcher.Invoke(DispatcherPriority.Normal, new VoidDelegate(
                delegate
                {
                    m_ssh.SSHModule.m_SendFile.Enabled = true;
                }
             ));     
        }
        /// <summary>
        /// Worker body: a download when m_IsFetchingFile is set, otherwise one upload per entry in
        /// FilesToSend. Each copy uses a new SSH2 connection on port 22 to the same host with the
        /// stored credentials. The outcome is then shown in the popup on the UI thread.
        /// </summary>
        void m_Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            m_AbortSCP = false;
            m_SCPConnection = null;
             
            // Only the first address returned by DNS is used. An exception here escapes to
            // RunWorkerCompleted.
            IPAddress ip = Dns.GetHostAddresses(this._hostname)[0];
            // Copied before the copy starts, because GetCurrentDir can clear the field while the
            // worker runs.
            string destDir = m_currentDir;

            string Message = "";
            Granados.ScpParameter scp_param = new Granados.ScpParameter();
            if (m_IsFetchingFile)
            {
                // Cleared first so the next worker run uploads whatever the outcome of this one.
                m_IsFetchingFile = false;
                scp_param.Direction = Granados.SCPCopyDirection.RemoteToLocal;
                scp_param.RemoteFilename = m_FetchFile;
                scp_param.LocalSource = new Granados.ScpLocalSource(m_FetchFileSaveTo);
                scp_param.ProgressionDelegate = new Granados.SCPProgression(m_ssh.SCPProgression);
                Message = "Downloaded: " + m_FetchFile;
                Message += "\n\nSaved to: " + m_FetchFileSaveTo;

                m_ssh.Dispatcher.Invoke(DispatcherPriority.Normal, new VoidDelegate(
                    delegate
                    {
                        m_ssh.m_SCPProgress.Value = 0;
                        m_ssh.m_lastProcessed = 0;
                        m_ssh.m_TotalProcessed = 0;
                        m_ssh.m_SCPProgress.Maximum = 0;     
                    }
                  ));

                Granados.SSHConnectionParameter param = new Granados.SSHConnectionParameter();
                param.EventTracer = new Tracer();
                Socket socket = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                param.Protocol = Granados.SSHProtocol.SSH2;
                param.UserName = this._username;
                param.Password = this._password;
                param.Encoding = EncodingProfile;
                param.KeyCheck = new Granados.HostKeyCheckCallback(KeyCheck);
                // Password is the default; it is switched to PublicKey with the stored certificate
                // when _authType asks for it.
                param.AuthenticationType = Granados.AuthenticationType.Password;
                if(_authType == AuthType.PublicKey)
                {
                    param.AuthenticationType = Granados.AuthenticationType.PublicKey;
                    param.IdentityCert = _identityCert;
                }
                // When the pane's live session is SSH2, its CaldanorPublicKey is carried over to
                // the download connection.
                if(TerminalPane.ConnectionTag != null && TerminalPane.Connection is Poderosa.Communication.SSHTerminalConnection
                    && ((Poderosa.Communication.SSHTerminalConnection)TerminalPane.ConnectionTag.Connection).Connection is Granados.SSH2.SSH2Connection)
                        param.CaldanorPublicKey = ((Granados.SSH2.SSH2Connection)((Poderosa.Communication.SSHTerminalConnection)TerminalPane.ConnectionTag.Connection).Connection).CaldanorPublicKey;

                // The connect sits outside the try, so a refused connection reaches
                // RunWorkerCompleted as e.Error instead of the popup at the end.
                socket.Connect(ip, 22);
                try
                {
                    Reader rec = new Reader(this);
                    Granados.SSHConnection con = Granados.SSHConnection.Connect(param, rec, socket);
                    if (con != null)
                    {
                        m_SCPConnection = con;
                        m_SCPConnection.m_MainSessionIP = ip.ToString();
                        // With AutoDisconnect off, the connection stays open for ExecuteSCP and is
                        // closed explicitly right after it returns.
                        con.AutoDisconnect = false;
                        m_ssh.m_lastProcessed = 0;
                        con.ExecuteSCP(scp_param, destDir);
                        con.Disconnect("");
                    }
                    else
                    {
                        // A null connection is reported through the same Success and ErrorMessage
                        // pair that ExecuteSCP uses.
                        scp_param.Success = false;
                        scp_param.ErrorMessage = "Could not establish connection";
                    }
                }
                catch (Exception ex)
                {
                    scp_param.Success = false;
                    scp_param.ErrorMessage = ex.Message;
                }
            }
            else
            {
                Message = "Uploaded: ";
                // Each file opens and closes its own SSH connection. An abort is noticed here only
                // between files; a copy already running is stopped by AbortOperation in the abort
                // methods. A failure is caught per file and the loop moves on to the next one.
                foreach (string f in m_ssh.FilesToSend)
                {

                    try
                    {
                        if (m_AbortSCP == true) break;
                        // A fresh parameter per file; a failed one is kept to report the batch.
                        if (scp_param.Success) scp_param = new Granados.ScpParameter();

                        scp_param.Direction = Granados.SCPCopyDirection.LocalToRemote;
                        // Only the leaf name is sent, so "C:\data\a.txt" is written as "a.txt"
                        // inside destDir.
                        scp_param.RemoteFilename = Path.GetFileName(f);
                        scp_param.LocalSource = new Granados.ScpLocalSource(f);
                        scp_param.ProgressionDelegate = new Granados.SCPProgression(m_ssh.SCPProgression);
                        Message += "\n - " + Path.GetFileName(f);


                        Granados.SSHConnectionParameter param = new Granados.SSHConnectionParameter();
                        param.EventTracer = new Tracer();
                        Socket socket = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                        param.Protocol = Granados.SSHProtocol.SSH2;
                        param.UserName = this._username;
                        param.Password = this._password;
                        // For uploads, CaldanorPublicKey is copied only under public-key
                        // authentication.
                        if (_authType == AuthType.PublicKey)
                        {
                            param.AuthenticationType = Granados.AuthenticationType.PublicKey;
                            param.IdentityCert = _identityCert;
                            if(TerminalPane.ConnectionTag != null && TerminalPane.Connection is Poderosa.Communication.SSHTerminalConnection
                                && ((Poderosa.Communication.SSHTerminalConnection)TerminalPane.ConnectionTag.Connection).Connection is Granados.SSH2.SSH2Connection)
                                    param.CaldanorPublicKey = ((Granados.SSH2.SSH2Connection)((Poderosa.Communication.SSHTerminalConnection)TerminalPane.ConnectionTag.Connection).Connection).CaldanorPublicKey;
                        }
                        else
                            param.AuthenticationType = Granados.AuthenticationType.Password;

                        param.Encoding = Poderosa.Communication.EncodingProfile.Get(Poderosa.ConnectionParam.EncodingType.ISO8859_1);
                        param.KeyCheck = new Granados.HostKeyCheckCallback(KeyCheck);
                        socket.Connect(ip, 22);
                        Reader rec = new Reader(this);
                        Granados.SSHConnection con = Granados.SSHConnection.Connect(param, rec, socket);
                        m_SCPConnection = con;
                        m_SCPConnection.m_MainSessionIP = ip.ToString();
                        con.AutoDisconnect = false;
                        m_ssh.m_lastProcessed = 0;
                        con.ExecuteSCP(scp_param, destDir);
                        con.Disconnect("");

                        // Added once per file that gets this far, so two uploads add two "Saved
                        // to" lines.
                        Message += ("\n\nSaved to: " + destDir);
                    }
                    catch (Exception ex)
                    {
                        scp_param.Success = false;
                        scp_param.ErrorMessage = ex.Message;
                    }
                }
            }
            // Final UI update, run synchronously on the dispatcher before the worker completes.
            m_ssh.Dispatcher.Invoke(DispatcherPriority.Normal, new VoidDelegate(
                delegate
                {
                    m_ssh.FilesToSend.Clear();
                    m_ssh.m_ProgressBorder.Visibility = Visibility.Hidden;
                    m_ssh.UpdateLayout();
                    m_ssh.Terminal.Refresh();
                    m_ssh.m_PopupSCP.IsOpen = false;
                    if (scp_param.Success == true) m_ssh.m_PopupSCPPicture.Source = new BitmapImage(new Uri("pack://application:,,,/ngadminX;component/Images/check.png"));
                    else
                    {
                        m_ssh.m_PopupSCPPicture.Source = new BitmapImage(new Uri("pack://application:,,,/ngadminX;component/Images/delete64.png"));
                        // On failure, the list of files is replaced by the last recorded error
                        // text.
                        Message = scp_param.ErrorMessage;
                    }
                    m_ssh.m_PopupSCPMessage.Text = Message;
                    // After an abort no result popup is shown, but the send button is still
                    // re-enabled.
                    if(!m_AbortSCP) m_ssh.m_PopupSCP.IsOpen = true;
                    m_ssh.SSHModule.m_SendFile.Enabled = true;
                    m_ssh.Terminal.Refresh();
                    // The pane size is sent again to the live session after the layout change
                    // above.
                    if(m_ssh.Terminal.TerminalPane.Connection != null) m_ssh.Terminal.TerminalPane.Connection.Resize(m_ssh.Terminal.TerminalPane.TerminalSize.Width, m_ssh.Terminal.TerminalPane.TerminalSize.Height);
                }
              ));
            // Reset so the next transfer has to obtain a fresh directory through GetCurrentDir.
            m_currentDir = "";
        }

        /// <summary>
        /// Clears the global text selection and redraws the pane so the highlight disappears.
        /// </summary>
        public void UnselectAll()
        {

            Poderosa.GEnv.TextSelection.Clear();
            this.TerminalPane.CommitTransientScrollBar();
            this.TerminalPane.Invalidate();
        }
        /// <summary>
        /// Sums the local file sizes to scale the progress bar; files of 1000 and 2500 bytes give a
        /// Maximum of 3500. A missing file throws from FileInfo.Length before the send button is
        /// enabled again. m_Worker must come from GetCurrentDir.
        /// </summary>
        public void StartSending()
        {
            long size = 0;
            m_ssh.SSHModule.m_SendFile.Enabled = false;
            foreach (string f in m_ssh.FilesToSend)
            {
                FileInfo fi = new FileInfo(f);
                size += fi.Length;
            }
            m_ssh.m_SCPProgress.Maximum = size;
            m_ssh.m_SCPProgress.Value = 0;
            melleVan.App.Instance.MainFrameWnd.Activate();
            this.TerminalPane.Focus();
            if (m_Worker.IsBusy == false) m_Worker.RunWorkerAsync();
        }
        /// <summary>
        /// Unlike AbortSendingFile, it touches the send button directly and so must run on the UI
        /// thread. It keeps the worker reference, so a later StartSending reuses it.
        /// </summary>
        public void StopSending()
        {
            if (m_SCPConnection != null) m_SCPConnection.AbortOperation();
            m_AbortSCP = true;
            m_SCPConnection = null;
            m_Worker.CancelAsync();
            m_ssh.SSHModule.m_SendFile.Enabled = true;
        }

        /// <summary>
        /// Does nothing before a connection is attached. It first applies white on black in Courier
        /// New 9, then overrides these with stored SSHSettings values when that section exists.
        /// </summary>
        public void ApplyColors()
        {
            if (TerminalPane.ConnectionTag == null) return;
            Poderosa.Terminal.RenderProfile p = new Poderosa.Terminal.RenderProfile();
            this.BackColor = System.Drawing.Color.White;
            this.TerminalPane.BackColor = System.Drawing.Color.White;
            this.TerminalPane.ConnectionTag.RenderProfile.BackColor = System.Drawing.Color.White;
            p.BackColor = System.Drawing.Color.White;
            this.TerminalPane.ConnectionTag.RenderProfile.ForeColor = System.Drawing.Color.Black;
            this.ForeColor = System.Drawing.Color.Black;
            p.ForeColor = System.Drawing.Color.Black;
            TerminalPane.ConnectionTag.RenderProfile.FontName = "Courier New";
            TerminalPane.ConnectionTag.RenderProfile.FontSize = 9;
            Poderosa.GEnv.Options.SCPCommand = "[down]";
            if (melleVan.Core.AppSettings.CreateSection("SSHSettings") == true)
            {
                // Any failed read or parse, such as a colour string that is too short, skips the
                // remaining settings; those already applied are kept.
                try
                {
                    string s = "";
                    s = melleVan.Core.AppSettings.read<string>("SSHSettings", "Background", "");
                    if (s != "")
                    {
                        System.Drawing.Color backc = this.ParseRegString(s);
                        this.BackColor = backc;

                        this.TerminalPane.BackColor = backc;
                        this.TerminalPane.ConnectionTag.RenderProfile.BackColor = backc;
                        p.BackColor = backc;
                    }
                    s = melleVan.Core.AppSettings.read<string>("SSHSettings", "Foreground", "");
                    if (s != "")
                    {
                        System.Drawing.Color forec = this.ParseRegString(s);
                        this.TerminalPane.ConnectionTag.RenderProfile.ForeColor = forec;
                        this.ForeColor = forec;
                        p.ForeColor = forec;
                    }
                    s = melleVan.Core.AppSettings.read<string>("SSHSettings", "Caret", "");
                    if (s != "") Poderosa.GEnv.Options.CaretColor = this.ParseRegString(s);
                    s = melleVan.Core.AppSettings.read<string>("SSHSettings", "FontFamily", "");
                    if (s != "")
                    {
                        this.TerminalPane.ConnectionTag.GetCurrentRenderProfile().FontName = s;
                        this.TerminalPane.ConnectionTag.GetCurrentRenderProfile().JapaneseFontName = s;

                    }
                    // The default of 10 replaces the size 9 set above whenever the settings
                    // section exists.
                    int size = melleVan.Core.AppSettings.read<int>("SSHSettings", "FontSize", 10);
                    this.TerminalPane.ConnectionTag.GetCurrentRenderProfile().FontSize = size;

                    int cstyle = melleVan.Core.AppSettings.read<int>("SSHSettings", "CaretStyle", 0);
                    // Any value other than 0, 1 or 2 leaves the current caret type unchanged.
                    switch (cstyle)
                    {
                        case 0:
                            Poderosa.GEnv.Options.CaretType = Poderosa.Config.CaretType.Box;
                            break;
                        case 1:
                            Poderosa.GEnv.Options.CaretType = Poderosa.Config.CaretType.None;
                            break;
                        case 2:
                            Poderosa.GEnv.Options.CaretType = Poderosa.Config.CaretType.Underline;
                            break;
                    }

                    int enablebl = melleVan.Core.AppSettings.read<int>("SSHSettings", "EnableBlink", 1);
                    if (enablebl == 1)
                    {
                        // Blink is a flag bit on top of the caret shape, set or cleared without
                        // touching the shape.
                        Poderosa.GEnv.Options.CaretType |= Poderosa.Config.CaretType.Blink;
                    }
                    else Poderosa.GEnv.Options.CaretType &= (~Poderosa.Config.CaretType.Blink);
                    int enablebell = melleVan.Core.AppSettings.read<int>("SSHSettings", "EnableBell", 1);
                    Poderosa.GEnv.Options.BeepOnBellChar = (enablebell == 1 ? true : false);
                    // Unlike the other values, this command option is set even outside the
                    // section, to "[down]" above.
                    Poderosa.GEnv.Options.SCPCommand = melleVan.Core.AppSettings.read<string>("SSHSettings", "DownloadCommand", "[down]");


                }
                catch (Exception) { }
            }
            
            // p carries only the two colours and the ClearType switch; font name and size go onto
            // the connection's current render profile instead.
            p.UseClearType = false;
            TerminalPane.ApplyRenderProfile(p);
        }
        /// <summary>
        /// Expects "#AARRGGBB": the first three characters are skipped and alpha is dropped, so
        /// "#ff1a2b3c" gives red 26, green 43 and blue 60. Shorter strings throw
        /// ArgumentOutOfRangeException, and non-hex digits throw FormatException.
        /// </summary>
        public System.Drawing.Color ParseRegString(string s)
        {
            //"#ff000000"
            s = s.Substring(3);
            int r = Int32.Parse(s.Substring(0, 2), NumberStyles.HexNumber);
            s = s.Substring(2);
            int g = Int32.Parse(s.Substring(0, 2), NumberStyles.HexNumber);
            s = s.Substring(2);
            int b = Int32.Parse(s.Substring(0, 2), NumberStyles.HexNumber);

            return System.Drawing.Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// Same layout and parsing as ParseRegString, but it returns a WPF colour with alpha forced
        /// to 0xFF.
        /// </summary>
        public System.Windows.Media.Color ParseRegStringWPF(string s)
        {
            //"#ff000000"
            s = s.Substring(3);
            byte r = (byte)Int32.Parse(s.Substring(0, 2), NumberStyles.HexNumber);
            s = s.Substring(2);
            byte g = (byte)Int32.Parse(s.Substring(0, 2), NumberStyles.HexNumber);
            s = s.Substring(2);
            byte b = (byte)Int32.Parse(s.Substring(0, 2), NumberStyles.HexNumber);

            return System.Windows.Media.Color.FromArgb(0xFF, r, g, b);

        }
        /// <summary>
        /// Formats the server's MD5 host-key fingerprint as colon-separated lowercase hex pairs;
        /// bytes 0xAB and 0x01 give "ab:01".
        /// </summary>
        public bool KeyCheck(Granados.SSHConnectionInfo connectionInfo)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            byte[] fp = connectionInfo.HostKeyMD5FingerPrint();
            for (int i = 0; i < fp.Length; i++)
            {
                if (sb.Length > 0)
                    sb.Append(':');
                sb.Append(fp[i].ToString("x2"));
            }
            // The key is accepted only when CheckPubSSH returns exactly 1 for this fingerprint and
            // Host.
            return norraTec.CheckPubSSH("", sb.ToString(), this.Host) == 1 ? true : false;
        }
        /// <summary>
        /// Replaces any current session with a new SSH session to Host on port 22 with an XTerm
        /// terminal. It returns true once the connection tag is attached to the pane. start must be
        /// called afterwards for the directory query to be answered.
        /// </summary>
        public bool Connect()
        {
            string xx = null;
            if (TerminalPane.Connection != null)
            {
                // Close and Detach run on the pane's own thread, because Connect may be called
                // from a background thread.
                if (TerminalPane.InvokeRequired)
                {
                    TerminalPane.Invoke(new VoidDelegate(
                        delegate
                        {
                            TerminalPane.Connection.Close();
                            TerminalPane.Detach();
                        }
                     ));
                }
                else
                {
                    TerminalPane.Connection.Close();
                    TerminalPane.Detach();
                }
            }

            try
            {
                Poderosa.ConnectionParam.SSHTerminalParam param = new SSHTerminalParam(
                                                (Poderosa.ConnectionParam.ConnectionMethod)this.Method, this.Host, this.UserName, this.Password);
                param.AuthType = this.AuthType;
                param.IdentityFile = this.IdentifyFile;
                param.IdentityCert = this.IdentityCert;
                param.Encoding = this.EncodingProfile.Type;
                param.Port = 22;
                param.RenderProfile = new RenderProfile();
                param.TerminalType = TerminalType.XTerm;

                Poderosa.Communication.CommunicationUtil.SilentClient connector = new Poderosa.Communication.CommunicationUtil.SilentClient();
                // Initial terminal size of 80 columns by 40 rows.
                System.Drawing.Size termsize = new System.Drawing.Size(80, 40);
                param.Host = this._hostname;

                m_KeyCheckCallback = new Granados.HostKeyCheckCallback(KeyCheck);

                Poderosa.Communication.SocketWithTimeout con = new SSHConnector(param, termsize, param.Passphrase, m_KeyCheckCallback);
                
                con.AsyncConnect(connector, param.Host, param.Port);
                // Wait blocks until AsyncConnect finishes; a null tag means the connection failed
                // and nothing is attached.
                Poderosa.Connection.ConnectionTag ct = connector.Wait(con);
                if (ct == null)
                {
                    IsConnected = false;
                    return false;
                }
                IsConnected = true;
                Poderosa.GEnv.Connections.Add(ct);

                // The attach goes through the WPF host's dispatcher, so m_ssh must be set by this
                // point.
                m_ssh.Dispatcher.Invoke(DispatcherPriority.Normal, new VoidDelegate(
                    delegate
                    {
                        TerminalPane.Attach(ct);
                    }
                 ));
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including a null m_ssh, leaves IsConnected false and shows its
                // message in a message box.
                IsConnected = false;
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Must follow a successful Connect: the casts require the pane's connection to be an SSH2
        /// session. Each call adds another ReceivedCurDir subscription, so calling it twice runs
        /// con_ReceivedCurDir twice per answer.
        /// </summary>
        public void start(Poderosa.Connection.ConnectionTag ct)
        {
                ct.Receiver.Listen();
                Granados.SSH2.SSH2Connection con = (Granados.SSH2.SSH2Connection)((SSHTerminalConnection)this.TerminalPane.Connection).Connection;
                con.ReceivedCurDir += new EventHandler(con_ReceivedCurDir);
            
        }
        public void Close()
        {
            if (TerminalPane.Connection != null)
            {
                TerminalPane.Connection.Close();
                TerminalPane.Detach();
            }
        }
        /// <summary>
        /// Writes the characters straight to the session; callers add their own newline to run a
        /// command.
        /// </summary>
        public void SendText(string command)
        {
            TerminalPane.Connection.WriteChars(command.ToCharArray());
        }
        public string GetLastLine()
        {
            // Converts the character buffer of the document's last line into a string.
            return new string(TerminalPane.Document.LastLine.Text);
        }
        /// <summary>
        /// Loops on the calling thread with no sleep or timeout, returning only once the connection
        /// has received some data.
        /// </summary>
        public void WaitConnected()
        {
            while (TerminalPane.Connection.ReceivedDataSize == 0)
            { }
        }
        public void CopySelectedTextToClipboard()
        {
            if (Poderosa.GEnv.TextSelection.IsEmpty) return;
            String s = Poderosa.GEnv.TextSelection.GetSelectedText();
            // Passing false means the text is not kept on the clipboard after the application
            // exits.
            if (s.Length > 0) System.Windows.Forms.Clipboard.SetDataObject(s, false);
        }
        public void PasteTextFromClipboard()
        {
            // GetData returns null when the clipboard holds no text, which the check below treats
            // like an empty paste.
            string text = (string)System.Windows.Forms.Clipboard.GetDataObject().GetData("Text");
            if (text != null && text.Length != 0 && this.TerminalPane != null && this.TerminalPane.ConnectionTag != null)
            {
                // PasteProcessor sends the text through the connection tag instead of typing it
                // into the pane.
                Poderosa.Terminal.PasteProcessor paster = new Poderosa.Terminal.PasteProcessor(this.TerminalPane.ConnectionTag, text);
                paster.Perform();
            }
        }
        public AuthType AuthType
        {
            get { return _authType; }
            set { _authType = value; }
        }
        public string IdentifyFile
        {
            get { return _identifyFile; }
            set { _identifyFile = value; }
        }
        public string IdentityCert
        {
            get { return _identityCert; }
            set { _identityCert = value; }
        }

        public TerminalPane TerminalPane
        {
            get { return _terminalPane; }
        }
        public string UserName
        {
            get { return _username; }
            set { _username = value; }
        }
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }
        public string Host
        {
            get { return _hostname; }
            set { _hostname = value; }
        }
        public ConnectionMethod Method
        {
            get { return _connectionMethod; }
            set { _connectionMethod = value; }
        }
        /// <summary>
        /// Static and backed by the global GEnv options, so it applies to every instance at once.
        /// </summary>
        public static int ScrollBackBuffer
        {
            get { return Poderosa.GEnv.Options.TerminalBufferSize; }
            set { Poderosa.GEnv.Options.TerminalBufferSize = value; }
        }
        public bool IsConnected
        {
            get { return m_bIsConnected; }
            set { m_bIsConnected = value; }
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
        }
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            // Focus is passed on to the pane so keystrokes reach the terminal and not this
            // container.
            TerminalPane.Focus();
        }

        /// <summary>
        /// Event tracer for SCP connections that discards every transmission and reception record.
        /// </summary>
        class Tracer : Granados.ISSHEventTracer
        {
            public void OnTranmission(string type, string detail)
            {
            }

            public void OnReception(string type, string detail)
            {
            }
        }

        /// <summary>
        /// Event sink for the SCP connections. Only OnData, OnChannelReady, OnChannelEOF and the
        /// port-forwarding members act; every other event is ignored.
        /// </summary>
        class Reader : Granados.ISSHConnectionEventReceiver, Granados.ISSHChannelEventReceiver
        {
            public Granados.SSHConnection _conn;
            public bool _ready;
            public Granados.SSHChannel _pf;

            private TerminalControl m_Terminal = null;

            bool first = true;
            public Reader(TerminalControl t)
            {
                m_Terminal = t;
            }

            public void OnData(byte[] data, int offset, int length)
            {
                // Incoming bytes are decoded as ASCII and written to the console.
                Console.Write(System.Text.Encoding.ASCII.GetString(data, offset, length));
            }

            public void OnDebugMessage(bool always_display, byte[] data)
            {
            }

            public void OnIgnoreMessage(byte[] data)
            {
            }

            public void OnAuthenticationPrompt(string[] msg)
            {
            }

            public void OnError(Exception error)
            {
            }

            public void OnChannelClosed()
            {
            }

            public void OnChannelEOF()
            {
                // _pf is assigned only in EstablishPortforwarding, so this close relies on that
                // having run first.
                _pf.Close();
            }

            public void OnExtendedData(int type, byte[] data)
            {
            }

            public void OnConnectionClosed()
            {
            }

            public void OnUnknownMessage(byte type, byte[] data)
            {
            }

            public void OnChannelReady()
            {
                _ready = true;
            }

            public void OnChannelError(Exception error)
            {
            }

            public void OnMiscPacket(byte type, byte[] data, int offset, int length)
            {
            }

            public Granados.PortForwardingCheckResult CheckPortForwardingRequest(string host, int port, string originator_host, int originator_port)
            {
                // Every forwarding request is allowed, with this reader as the channel's event
                // receiver.
                return new Granados.PortForwardingCheckResult() { allowed = true, channel = this };
            }

            public void EstablishPortforwarding(Granados.ISSHChannelEventReceiver rec, Granados.SSHChannel channel)
            {
                _pf = channel;
            }
        }
    }
}
