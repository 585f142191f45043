/*
 * Stand-in for the Granados SSH library's parameters, callbacks and receiver contracts: the login
 * parameters of a connection, the host-key callback, the SCP parameters and the event receivers.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Granados
{
    public enum SSHProtocol
    {
        SSH1,
        SSH2
    }

    public enum AuthenticationType
    {
        PublicKey,
        Password
    }

    /// <summary>
    /// Asked once per connection with the server's host key; false refuses the connection.
    /// </summary>
    public delegate bool HostKeyCheckCallback(SSHConnectionInfo info);

    public class SSHConnectionInfo
    {
        private readonly byte[] _hostKey;

        public SSHConnectionInfo(byte[] hostKey)
        {
            _hostKey = hostKey;
        }

        /// <summary>
        /// MD5 of the host key blob, as shown in "aa:bb:..." fingerprints.
        /// </summary>
        public byte[] HostKeyMD5FingerPrint()
        {
            using (MD5 md5 = MD5.Create())
                return md5.ComputeHash(_hostKey);
        }
    }

    public class SSHConnectionParameter
    {
        public SSHConnectionParameter()
        {
            Protocol = SSHProtocol.SSH2;
            AuthenticationType = AuthenticationType.Password;
        }

        public ISSHEventTracer EventTracer { get; set; }
        public SSHProtocol Protocol { get; set; }
        public AuthenticationType AuthenticationType { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Private key file used for public-key authentication.
        /// </summary>
        public string IdentityCert { get; set; }
        public Poderosa.Communication.EncodingProfile Encoding { get; set; }
        public HostKeyCheckCallback KeyCheck { get; set; }

        /// <summary>
        /// Host key blob already accepted for this server; a connection presenting the same key is
        /// not asked about again.
        /// </summary>
        public byte[] CaldanorPublicKey { get; set; }
    }

    public interface ISSHEventTracer
    {
        void OnTranmission(string type, string detail);
        void OnReception(string type, string detail);
    }

    public interface ISSHConnectionEventReceiver
    {
        void OnError(Exception error);
        void OnConnectionClosed();
    }

    public interface ISSHChannelEventReceiver
    {
        void OnData(byte[] data, int offset, int length);
        void OnChannelReady();
        void OnChannelClosed();
    }

    public class PortForwardingCheckResult
    {
        public bool allowed;
        public ISSHChannelEventReceiver channel;
    }

    public enum SCPCopyDirection
    {
        LocalToRemote,
        RemoteToLocal
    }

    /// <summary>
    /// Bytes copied so far and the size of the file.
    /// </summary>
    public delegate void SCPProgression(int processed, int total);

    public class ScpLocalSource
    {
        public ScpLocalSource(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        internal Stream OpenRead()
        {
            return File.OpenRead(Path);
        }

        /// <summary>
        /// A download replaces the whole file.
        /// </summary>
        internal Stream OpenWrite()
        {
            return new FileStream(Path, FileMode.Create, FileAccess.Write);
        }
    }

    public class ScpParameter
    {
        public ScpParameter()
        {
            Success = true;
        }

        public SCPCopyDirection Direction { get; set; }
        public string RemoteFilename { get; set; }
        public ScpLocalSource LocalSource { get; set; }
        public SCPProgression ProgressionDelegate { get; set; }

        /// <summary>
        /// True until a copy fails.
        /// </summary>
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class SSHException : Exception
    {
        public SSHException(string message)
            : base(message)
        {
        }
    }
}
