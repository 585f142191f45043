/*
 * Checks ECDSA signatures against a host key given as an SSH wire-format blob. The constructor
 * pulls the raw point out of the blob, builds a CNG public key sized for the curve, and sets the
 * hash that matches the algorithm. Verify takes the server's signature, which holds two
 * length-prefixed integers, and turns it into the fixed-width concatenation CNG expects by
 * trimming or left-padding each half to the curve's byte size. Any algorithm other than the three
 * ECDSA variants raises SSHException from the size and hash lookups.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using melleVan.Modules.SSH.Granados;




using Granados.IO.SSH2;

namespace Granados.PKI
{
    internal class ECDSAPublicKey : PublicKey, IVerifier
    {
        protected ECDsaCng m_ECDSACrypto;
        protected byte[] m_pubKeyWithOverhead; //this is what is actually pointed to by server (has curve name and such)
        protected byte[] m_pubKeyData; //this is the actual key
        protected PublicKeyAlgorithm m_algoritm;




        public override PublicKeyAlgorithm Algorithm
        {
            get { return m_algoritm; }
        }


        
        public ECDSAPublicKey(byte[] pubkey, PublicKeyAlgorithm algoritm) : base()
        {
            // This must be set first, because CreateCryptoKey and GetHashForAlgorithm both switch
            // on Algorithm.
            m_algoritm = algoritm;
            m_pubKeyWithOverhead = pubkey;
            // Skips the algorithm-name and curve-name strings and keeps the third string, the
            // encoded point.
            m_pubKeyData = GetPublicKeyRaw(pubkey);
            
            m_ECDSACrypto = new ECDsaCng(CreateCryptoKey());
            // VerifyData hashes its input with this algorithm, so the bytes given to Verify are
            // treated as the message, not as a finished digest.
            m_ECDSACrypto.HashAlgorithm = GetHashForAlgorithm();
        }



        public override void WriteTo(IKeyWriter writer)
        {
            // Skips only the leading 4-byte integer, then writes every remaining byte of the
            // stored blob as one big integer.
            SSH2DataReader reader = new SSH2DataReader(m_pubKeyWithOverhead);
            reader.ReadInt32();
            writer.Write(new BigInteger(reader.ReadAll()));
        }


        

        /// <summary>
        /// Returns normally on a match and throws VerifyException otherwise.
        /// </summary>
        public void Verify(byte[] signaturePacked, byte[] hash)
        {
            byte[] signatureUnpacked = UnpackSignature(signaturePacked);
            if(!m_ECDSACrypto.VerifyData(hash, signatureUnpacked))
                throw new VerifyException("Failed to verify");
        }



        public byte[] GetPublicKeyWithOverhead()
        {
            return m_pubKeyWithOverhead;
        }



        private byte[] GetPublicKeyRaw(byte[] pubKeyWithOverhead)
        {
            SSH2DataReader reader = new SSH2DataReader(pubKeyWithOverhead);
            reader.ReadString();    //algorithm name
            reader.ReadString();    //curve name
            return reader.ReadString();
        }



        private CngKey CreateCryptoKey()
        {
            return MicrosoftEllipticKeyConversions.CreateECDSAPublicKey(m_pubKeyData, PublicKeyLength);
        }



        private byte[] UnpackSignature(byte[] signaturePacked)
        {
            SSH2DataReader reader = new SSH2DataReader(signaturePacked);

            // Each half is a length-prefixed integer that may carry extra leading zeros or be
            // shorter than the curve size. For ECDSA256, a 33-byte half starting with 0x00 becomes
            // 32 bytes, and a 31-byte half gets one zero in front. Either way the result is 64
            // bytes.
            byte[] firstHalfTodo = reader.Read(reader.ReadInt32());
            firstHalfTodo = TrimSignatureSingle(firstHalfTodo);
            firstHalfTodo = PadSignatureSingle(firstHalfTodo);
            byte[] secondHalfTodo = reader.Read(reader.ReadInt32());
            secondHalfTodo = TrimSignatureSingle(secondHalfTodo);
            secondHalfTodo = PadSignatureSingle(secondHalfTodo);

            
            
            byte[] signatureRead = new byte[firstHalfTodo.Length + secondHalfTodo.Length];
            firstHalfTodo.CopyTo(signatureRead, 0);
            secondHalfTodo.CopyTo(signatureRead, firstHalfTodo.Length);

            return signatureRead;
        }



        private byte[] TrimSignatureSingle(byte[] untrimmed)
        {
            int retLength = untrimmed.Length;
            int leadingZero = 0;
            // Drops leading zero bytes only while the array is still longer than the curve's byte
            // size, so it never shortens a value below that size. For example, 34 bytes with two
            // leading zeros become 32 bytes.
            while(untrimmed[leadingZero] == 0 && retLength > GetSignatureSingleLength())
            {
                ++leadingZero;
                --retLength;
            }

            //isn't padded
            if(leadingZero <= 0)
                return untrimmed;

            //is padded
            byte[] trimmed = new byte[retLength];
            // Copies the tail of the array, keeping the least significant bytes.
            Array.Copy(untrimmed, untrimmed.Length - retLength, trimmed, 0, retLength);
            return trimmed;
        }



        private byte[] PadSignatureSingle(byte[] unpadded)
        {
            int sigSingleLengthExpected = GetSignatureSingleLength();
            // Values already at or above the expected size are returned unchanged.
            int diff = sigSingleLengthExpected - unpadded.Length;

            //is padded correctly
            if(diff <= 0)
                return unpadded;

            //isn't padded - must be padded
            byte[] retVal = new byte[sigSingleLengthExpected];
            for(int i = 0; i < diff; ++i)
            {
                retVal[i] = 0;
            }

            // Right-aligns the value so its big-endian meaning is kept. For ECDSA521, a 65-byte
            // half gets one leading zero and becomes 66 bytes.
            Array.Copy(unpadded, 0, retVal, diff, unpadded.Length);
            return retVal;
        }



        /// <summary>
        /// The curve size in bits, as passed to the CNG key conversion.
        /// </summary>
        private int PublicKeyLength
        {
            get
            {
                switch (Algorithm)
                {
                    case PublicKeyAlgorithm.ECDSA256:
                        return 256;

                    case PublicKeyAlgorithm.ECDSA384:
                        return 384;

                    case PublicKeyAlgorithm.ECDSA521:
                        return 521;

                    default:
                        throw new SSHException("Invalid ECDSA algoritm!");
                }
            }


        }



        /// <summary>
        /// The byte width of each signature half, rounded up from the curve size: 256/8 = 32, 384/8
        /// = 48, and 521/8 rounded up = 66.
        /// </summary>
        private int GetSignatureSingleLength()
        {
            switch (Algorithm)
            {
                case PublicKeyAlgorithm.ECDSA256:
                    return 32;

                case PublicKeyAlgorithm.ECDSA384:
                    return 48;

                case PublicKeyAlgorithm.ECDSA521:
                    return 66;

                default:
                    throw new SSHException("Invalid ECDSA algoritm!");
            }
        }



        /// <summary>
        /// The 521-bit curve is paired with SHA-512.
        /// </summary>
        private CngAlgorithm GetHashForAlgorithm()
        {
            switch (Algorithm)
            {
                case PublicKeyAlgorithm.ECDSA256:
                    return CngAlgorithm.Sha256;

                case PublicKeyAlgorithm.ECDSA384:
                    return CngAlgorithm.Sha384;

                case PublicKeyAlgorithm.ECDSA521:
                    return CngAlgorithm.Sha512;

                default:
                    throw new SSHException("Invalid ECDSA hash!");
            }
        }
    }
}
