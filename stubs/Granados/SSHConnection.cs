/*
 * Stand-in for the Granados SSH library's connection and channel, handed on to SSH.NET: log in
 * with a password or a private key file, ask the host-key callback, open an xterm shell channel,
 * and copy files by SCP with progress and abort. SSH2Connection carries the product's
 * current-directory watcher.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace Granados
{
    public class SSHConnection
    {
        protected readonly SSHConnectionParameter m_param;
        protected readonly ConnectionInfo m_info;
        protected SshClient m_client;
        private ScpClient m_scp;
        private bool m_aborted;

        /// <summary>
        /// Address of the session's unit, where SCP copies go.
        /// </summary>
        public string m_MainSessionIP;

        protected SSHConnection(SSHConnectionParameter param, ConnectionInfo info)
        {
            m_param = param;
            m_info = info;
        }

        public bool AutoDisconnect { get; set; }

        /// <summary>
        /// Logs in to the end point the socket is connected to. SSH.NET opens its own socket, so the
        /// given one only proves the server is reachable and is closed.
        /// </summary>
        public static SSHConnection Connect(SSHConnectionParameter param, ISSHConnectionEventReceiver receiver, Socket socket)
        {
            if (param.Protocol != SSHProtocol.SSH2)
                throw new SSHException("Only SSH2 is supported");
            IPEndPoint server = (IPEndPoint)socket.RemoteEndPoint;
            socket.Close();

            AuthenticationMethod auth = param.AuthenticationType == AuthenticationType.PublicKey
                ? new PrivateKeyAuthenticationMethod(param.UserName, new PrivateKeyFile(param.IdentityCert))
                : (AuthenticationMethod)new PasswordAuthenticationMethod(param.UserName, param.Password);
            ConnectionInfo info = new ConnectionInfo(server.Address.ToString(), server.Port, param.UserName, auth);
            if (param.Encoding != null)
                info.Encoding = param.Encoding.Encoding;

            SSH2.SSH2Connection con = new SSH2.SSH2Connection(param, info);
            con.m_client = new SshClient(info);
            con.m_client.HostKeyReceived += con.CheckHostKey;
            con.m_client.ErrorOccurred += (s, e) => receiver.OnError(e.Exception);
            con.m_client.Connect();
            return con;
        }

        private void CheckHostKey(object sender, HostKeyEventArgs e)
        {
            if (m_param.CaldanorPublicKey != null && m_param.CaldanorPublicKey.SequenceEqual(e.HostKey))
                return;
            e.CanTrust = m_param.KeyCheck == null || m_param.KeyCheck(new SSHConnectionInfo(e.HostKey));
            if (e.CanTrust)
                m_param.CaldanorPublicKey = e.HostKey;
        }

        public void Disconnect(string message)
        {
            m_client.Disconnect();
            m_client.Dispose();
        }

        /// <summary>
        /// Copies one file between the local source and remoteDir; a relative remote name is taken
        /// in remoteDir. Throws on failure or abort.
        /// </summary>
        public void ExecuteSCP(ScpParameter param, string remoteDir)
        {
            string remote = param.RemoteFilename.StartsWith("/") ? param.RemoteFilename : remoteDir.TrimEnd('/') + "/" + param.RemoteFilename;
            SCPProgression progress = param.ProgressionDelegate ?? ((done, total) => { });
            using (ScpClient scp = new ScpClient(m_info))
            {
                scp.HostKeyReceived += CheckHostKey;
                m_scp = scp;
                try
                {
                    scp.Connect();
                    if (param.Direction == SCPCopyDirection.LocalToRemote)
                    {
                        scp.Uploading += (s, e) => progress((int)e.Uploaded, (int)e.Size);
                        using (Stream source = param.LocalSource.OpenRead())
                            scp.Upload(source, remote);
                    }
                    else
                    {
                        scp.Downloading += (s, e) => progress((int)e.Downloaded, (int)e.Size);
                        using (Stream target = param.LocalSource.OpenWrite())
                            scp.Download(remote, target);
                    }
                }
                catch (Exception) when (m_aborted)
                {
                    throw new SSHException("Aborted");
                }
                finally
                {
                    m_scp = null;
                }
            }
        }

        /// <summary>
        /// Ends a running SCP copy, which then fails with "Aborted".
        /// </summary>
        public void AbortOperation()
        {
            m_aborted = true;
            ScpClient scp = m_scp;
            if (scp != null)
                scp.Disconnect();
        }
    }

    /// <summary>
    /// A shell channel: what the server sends goes to the receiver once Start is called.
    /// </summary>
    public class SSHChannel
    {
        private readonly SSH2.SSH2Connection m_connection;
        private readonly ShellStream m_shell;
        private readonly ISSHChannelEventReceiver m_receiver;

        internal SSHChannel(SSH2.SSH2Connection connection, ShellStream shell, ISSHChannelEventReceiver receiver)
        {
            m_connection = connection;
            m_shell = shell;
            m_receiver = receiver;
        }

        public void Start()
        {
            new Thread(Receive) { IsBackground = true }.Start();
            m_receiver.OnChannelReady();
        }

        private void Receive()
        {
            byte[] buffer = new byte[4096];
            try
            {
                int count;
                while ((count = m_shell.Read(buffer, 0, buffer.Length)) > 0)
                {
                    m_connection.WatchCurDir(buffer, count);
                    m_receiver.OnData(buffer, 0, count);
                }
            }
            catch (ObjectDisposedException)
            {
            }
            m_receiver.OnChannelClosed();
        }

        public void Transmit(byte[] data)
        {
            m_shell.Write(data, 0, data.Length);
            m_shell.Flush();
        }

        public void ResizeTerminal(int width, int height)
        {
            m_shell.ChangeWindowSize((uint)width, (uint)height, 0, 0);
        }

        public void Close()
        {
            m_shell.Dispose();
        }
    }
}

namespace Granados.SSH2
{
    public class SSH2Connection : SSHConnection
    {
        /// <summary>
        /// The line TerminalControl.GetCurrentDir echoes before `pwd` and `$SSH_CONNECTION`.
        /// </summary>
        private const string CurDirMarker = "ngadmin SCP - Fetching current directory";
        private readonly StringBuilder m_line = new StringBuilder();

        public string m_CurDir;
        public string m_CurSessionIP;
        public bool m_FoundSCPString;

        /// <summary>
        /// Raised when m_CurDir and m_CurSessionIP have been read after the marker.
        /// </summary>
        public event EventHandler ReceivedCurDir;

        internal SSH2Connection(SSHConnectionParameter param, ConnectionInfo info)
            : base(param, info)
        {
        }

        /// <summary>
        /// The host key accepted for this connection.
        /// </summary>
        public byte[] CaldanorPublicKey
        {
            get { return m_param.CaldanorPublicKey; }
        }

        public SSHChannel OpenShell(ISSHChannelEventReceiver receiver, string terminalType, int width, int height)
        {
            return new SSHChannel(this, m_client.CreateShellStream(terminalType, (uint)width, (uint)height, 0, 0, 4096), receiver);
        }

        /// <summary>
        /// Reads the shell output line by line: after the marker line, the next line is the current
        /// directory and the one after it is $SSH_CONNECTION, whose third field is the server's
        /// address.
        /// </summary>
        internal void WatchCurDir(byte[] data, int count)
        {
            foreach (char c in Encoding.GetEncoding(28591).GetString(data, 0, count))
            {
                if (c == '\r')
                    continue;
                if (c != '\n')
                {
                    m_line.Append(c);
                    continue;
                }
                string line = m_line.ToString();
                m_line.Clear();
                if (!m_FoundSCPString)
                {
                    m_FoundSCPString = line.EndsWith(CurDirMarker);
                    m_CurDir = null;
                }
                else if (m_CurDir == null)
                    m_CurDir = line;
                else
                {
                    string[] fields = line.Split(' ');
                    m_CurSessionIP = fields.Length > 2 ? fields[2] : line;
                    m_FoundSCPString = false;
                    if (ReceivedCurDir != null)
                        ReceivedCurDir(this, EventArgs.Empty);
                }
            }
        }
    }
}
