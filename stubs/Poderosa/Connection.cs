/*
 * Stand-in for the Poderosa terminal library's connection layer: the encoding profile, the SSH
 * parameters of a terminal, the connector that opens a socket and logs in on a background thread,
 * the SSH terminal connection over Granados, and the connection tag that pairs a connection with
 * its document and display profile.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Granados;
using Poderosa.Communication;
using Poderosa.ConnectionParam;
using Poderosa.Terminal;
using Poderosa.Text;

namespace Poderosa.ConnectionParam
{
    public class SSHTerminalParam
    {
        public SSHTerminalParam(ConnectionMethod method, string host, string account, string password)
        {
            Method = method;
            Host = host;
            Account = account;
            Password = password;
            Port = 22;
            TerminalType = TerminalType.XTerm;
        }

        public ConnectionMethod Method { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }
        public AuthType AuthType { get; set; }

        /// <summary>
        /// Private key file for public-key login when IdentityCert is not set.
        /// </summary>
        public string IdentityFile { get; set; }
        public string IdentityCert { get; set; }
        public string Passphrase { get; set; }
        public EncodingType Encoding { get; set; }
        public TerminalType TerminalType { get; set; }
        public RenderProfile RenderProfile { get; set; }
    }
}

namespace Poderosa.Communication
{
    public class EncodingProfile
    {
        private EncodingProfile(EncodingType type, Encoding encoding)
        {
            Type = type;
            Encoding = encoding;
        }

        public EncodingType Type { get; private set; }
        public Encoding Encoding { get; private set; }

        public static EncodingProfile Get(EncodingType type)
        {
            switch (type)
            {
                case EncodingType.UTF8: return new EncodingProfile(type, new UTF8Encoding(false));
                case EncodingType.EUC_JP: return new EncodingProfile(type, Encoding.GetEncoding(51932));
                case EncodingType.SHIFT_JIS: return new EncodingProfile(type, Encoding.GetEncoding(932));
                default: return new EncodingProfile(type, Encoding.GetEncoding(28591));
            }
        }
    }

    public abstract class TerminalConnection
    {
        public abstract IPAddress ServerAddress { get; }

        /// <summary>
        /// Bytes received since the connection opened.
        /// </summary>
        public abstract long ReceivedDataSize { get; }
        public abstract void WriteChars(char[] data);
        public abstract void Resize(int width, int height);
        public abstract void Close();
    }

    public class SSHTerminalConnection : TerminalConnection
    {
        private readonly IPAddress _server;
        private readonly Connection.TerminalDataReceiver _receiver;

        internal SSHTerminalConnection(SSHConnection connection, Connection.TerminalDataReceiver receiver, IPAddress server)
        {
            Connection = connection;
            _receiver = receiver;
            _server = server;
        }

        public SSHConnection Connection { get; private set; }

        public override IPAddress ServerAddress
        {
            get { return _server; }
        }

        public override long ReceivedDataSize
        {
            get { return _receiver.ReceivedDataSize; }
        }

        public override void WriteChars(char[] data)
        {
            _receiver.Channel.Transmit(_receiver.Encoding.Encoding.GetBytes(data));
        }

        public override void Resize(int width, int height)
        {
            _receiver.Channel.ResizeTerminal(width, height);
        }

        public override void Close()
        {
            _receiver.Channel.Close();
            Connection.Disconnect("");
        }
    }

    /// <summary>
    /// Opens a socket to the host on a background thread and hands it to Negotiate; the outcome
    /// goes to the client.
    /// </summary>
    public abstract class SocketWithTimeout
    {
        /// <summary>
        /// Nothing here limits how long the lookup and connect may take, unlike Poderosa's
        /// SocketWithTimeout, which gives up when its timer runs out. In this stub, a caller
        /// waiting through SilentClient.Wait stops waiting after 30 seconds, but the thread keeps
        /// going.
        /// </summary>
        public void AsyncConnect(ISocketWithTimeoutClient client, string host, int port)
        {
            new Thread(() =>
            {
                try
                {
                    IPAddress address = Dns.GetHostAddresses(host).First();
                    Socket socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    socket.Connect(address, port);
                    client.SuccessfullyExit(Negotiate(socket));
                }
                catch (Exception ex)
                {
                    client.ConnectionFailed(ex.Message);
                }
            }) { IsBackground = true }.Start();
        }

        protected abstract object Negotiate(Socket socket);
    }

    public class SSHConnector : SocketWithTimeout
    {
        private readonly SSHTerminalParam _param;
        private readonly Size _size;
        private readonly HostKeyCheckCallback _keyCheck;

        /// <summary>
        /// The passphrase argument is ignored, and so is the parameter's Passphrase, so the key
        /// file is opened with no passphrase. Poderosa uses it to unlock the private key.
        /// </summary>
        public SSHConnector(SSHTerminalParam param, Size size, string passphrase, HostKeyCheckCallback keyCheck)
        {
            _param = param;
            _size = size;
            _keyCheck = keyCheck;
        }

        /// <summary>
        /// Logs in and opens a shell of the parameter's terminal type and size.
        /// </summary>
        protected override object Negotiate(Socket socket)
        {
            SSHConnectionParameter p = new SSHConnectionParameter();
            // SSH1 is still mapped here, but Connect in this stub throws for anything other than
            // SSH2, unlike Granados, which can log in over SSH1.
            p.Protocol = _param.Method == ConnectionMethod.SSH1 ? SSHProtocol.SSH1 : SSHProtocol.SSH2;
            p.UserName = _param.Account;
            p.Password = _param.Password;
            if (_param.AuthType == AuthType.PublicKey)
            {
                p.AuthenticationType = AuthenticationType.PublicKey;
                p.IdentityCert = string.IsNullOrEmpty(_param.IdentityCert) ? _param.IdentityFile : _param.IdentityCert;
            }
            p.Encoding = EncodingProfile.Get(_param.Encoding);
            p.KeyCheck = _keyCheck;

            IPAddress server = ((IPEndPoint)socket.RemoteEndPoint).Address;
            Connection.TerminalDataReceiver receiver = new Connection.TerminalDataReceiver(p.Encoding);
            receiver.Document.Width = _size.Width;
            Granados.SSH2.SSH2Connection con = (Granados.SSH2.SSH2Connection)SSHConnection.Connect(p, receiver, socket);
            receiver.Channel = con.OpenShell(receiver, _param.TerminalType.ToString().ToLowerInvariant(), _size.Width, _size.Height);
            return new Connection.ConnectionTag(new SSHTerminalConnection(con, receiver, server), receiver, _param.RenderProfile ?? new RenderProfile());
        }
    }

    public static class CommunicationUtil
    {
        /// <summary>
        /// Waits for a connector without showing anything; a failure is thrown to the caller.
        /// </summary>
        public class SilentClient : ISocketWithTimeoutClient
        {
            private const int TimeoutMilliseconds = 30000;
            private readonly ManualResetEvent _done = new ManualResetEvent(false);
            private object _result;
            private string _error;

            public Connection.ConnectionTag Wait(SocketWithTimeout connector)
            {
                if (!_done.WaitOne(TimeoutMilliseconds))
                    return null;
                if (_error != null)
                    throw new IOException(_error);
                return (Connection.ConnectionTag)_result;
            }

            public void SuccessfullyExit(object result)
            {
                _result = result;
                _done.Set();
            }

            public void ConnectionFailed(string message)
            {
                _error = message;
                _done.Set();
            }

            public void CancelTimer()
            {
            }

            public IWin32Window GetWindow()
            {
                return null;
            }
        }
    }
}

namespace Poderosa.Connection
{
    public class ConnectionTag
    {
        internal ConnectionTag(TerminalConnection connection, TerminalDataReceiver receiver, RenderProfile profile)
        {
            Connection = connection;
            Receiver = receiver;
            RenderProfile = profile;
        }

        public TerminalConnection Connection { get; private set; }
        public TerminalDataReceiver Receiver { get; private set; }
        public RenderProfile RenderProfile { get; set; }

        public RenderProfile GetCurrentRenderProfile()
        {
            return RenderProfile;
        }
    }

    /// <summary>
    /// Writes what the shell channel receives into the terminal document.
    /// </summary>
    public class TerminalDataReceiver : ISSHChannelEventReceiver, ISSHConnectionEventReceiver
    {
        private readonly Decoder _decoder;

        internal TerminalDataReceiver(EncodingProfile encoding)
        {
            Encoding = encoding;
            _decoder = encoding.Encoding.GetDecoder();
            Document = new TerminalDocument();
        }

        internal SSHChannel Channel { get; set; }
        internal EncodingProfile Encoding { get; private set; }
        internal TerminalDocument Document { get; private set; }
        internal long ReceivedDataSize { get; private set; }

        /// <summary>
        /// Raised on the receiving thread after the document changed.
        /// </summary>
        internal event EventHandler DataArrived;

        /// <summary>
        /// Raised on the receiving thread when the shell has ended.
        /// </summary>
        internal event EventHandler ChannelClosed;

        public void Listen()
        {
            Channel.Start();
        }

        public void OnData(byte[] data, int offset, int length)
        {
            char[] chars = new char[_decoder.GetCharCount(data, offset, length)];
            _decoder.GetChars(data, offset, length, chars, 0);
            ReceivedDataSize += length;
            Show(chars);
        }

        public void OnError(Exception error)
        {
            Show(("\r\n" + error.Message + "\r\n").ToCharArray());
        }

        private void Show(char[] chars)
        {
            lock (Document)
                Document.Write(chars);
            if (DataArrived != null)
                DataArrived(this, EventArgs.Empty);
        }

        public void OnChannelReady()
        {
        }

        public void OnChannelClosed()
        {
            if (ChannelClosed != null)
                ChannelClosed(this, EventArgs.Empty);
        }

        public void OnConnectionClosed()
        {
        }
    }
}
