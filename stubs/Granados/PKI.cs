/*
 * Stand-in for the Granados SSH library's key support that src/Granados/PKI builds on: the key
 * algorithms, the key writer and verifier contracts, the big integer of the key blobs and the
 * SSH wire-format reader.
 */
using System;

namespace Granados.PKI
{
    public enum PublicKeyAlgorithm
    {
        ECDSA256,
        ECDSA384,
        ECDSA521
    }

    public interface IKeyWriter
    {
        void Write(BigInteger value);
    }

    public interface IVerifier
    {
        void Verify(byte[] signature, byte[] data);
    }
}

namespace Granados
{
    /// <summary>
    /// An unsigned big-endian integer as the key blobs carry it.
    /// </summary>
    public class BigInteger
    {
        private readonly byte[] _data;

        public BigInteger(byte[] data)
        {
            _data = data;
        }
    }
}

namespace Granados.IO.SSH2
{
    /// <summary>
    /// Reads SSH wire format: big-endian uint32 and length-prefixed strings.
    /// </summary>
    public class SSH2DataReader
    {
        private readonly byte[] _data;
        private int _offset;

        public SSH2DataReader(byte[] data)
        {
            _data = data;
        }

        public int ReadInt32()
        {
            byte[] b = Read(4);
            return (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
        }

        public byte[] Read(int length)
        {
            if (length < 0 || _offset + length > _data.Length)
                throw new SSHException("Unexpected end of data");
            byte[] result = new byte[length];
            Array.Copy(_data, _offset, result, 0, length);
            _offset += length;
            return result;
        }

        public byte[] ReadString()
        {
            return Read(ReadInt32());
        }

        public byte[] ReadAll()
        {
            return Read(_data.Length - _offset);
        }
    }
}
