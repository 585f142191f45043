/*
 * Abstract base types for public keys and key pairs, each of which reports its algorithm, plus the
 * exception thrown when a signature fails to verify.
 */
using System;

namespace Granados.PKI
{
    public abstract class PublicKey
    {
        /// <summary>
        /// Writes the public key to the SSH key writer.
        /// </summary>
        public abstract void WriteTo(IKeyWriter writer);

        /// <summary>
        /// Returns the algorithm of the key
        /// </summary>
        public abstract PublicKeyAlgorithm Algorithm { get; }
    }

    public abstract class KeyPair
    {
        public abstract PublicKey PublicKey { get; }

        public abstract PublicKeyAlgorithm Algorithm { get; }

        
    }

    /// <summary>
    /// ECDSAPublicKey.Verify throws this when CNG rejects a signature.
    /// </summary>
    public class VerifyException : System.Exception
    {
        public VerifyException(string msg) 
            : base(msg) { }
    }
}
