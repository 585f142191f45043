/*
 * A sample event tracer that discards every sent and received protocol event, and a sample
 * agent-forwarding client. The client always accepts forwarding and offers one key, which it loads
 * once from a fixed file and then caches.
 */
using System;
using Granados;
using Granados.SSH2;
using Granados.SSH;

namespace Granados.Tutorial
{
    class Tracer : ISSHEventTracer
    {
        public void OnTranmission(string type, string detail)
        {
        }

        public void OnReception(string type, string detail)
        {
        }
    }

    class AgentForwardClient : IAgentForward
    {
        private SSH2UserAuthKey[] _keys = null;

        public SSH2UserAuthKey[] GetAvailableSSH2UserAuthKeys()
        {
            // The key file is read only on the first call. Later calls return the same one-element
            // array, so a load failure surfaces on that first call.
            if (_keys == null)
            {
                SSH2UserAuthKey oKey = SSH2UserAuthKey.FromSECSHStyleFile("C:\\P4\\Tools\\keys\\aaa", "<passphrase>");
                _keys = new SSH2UserAuthKey[] { oKey };
            }

            return _keys;
        }

        public void NotifyPublicKeyDidNotMatch()
        { }

        public bool CanAcceptForwarding()
        { return true; }

        public void Close()
        { }

        public void OnError(Exception ex)
        { }
    }
}
