using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Granados.PKI;
using Xunit;

namespace ngadminX.Tests
{
    public class ECDSAPublicKeyTests
    {
        // The key is internal and its constructor needs CNG, which Mono lacks: the signature is
        // unpacked on a key whose algorithm alone is set.
        private static byte[] Unpack(PublicKeyAlgorithm algorithm, byte[] r, byte[] s)
        {
            Type type = typeof(PublicKey).Assembly.GetType("Granados.PKI.ECDSAPublicKey");
            object key = FormatterServices.GetUninitializedObject(type);
            type.GetField("m_algoritm", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(key, algorithm);
            byte[] packed = Packed(r).Concat(Packed(s)).ToArray();
            return (byte[])type.GetMethod("UnpackSignature", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(key, new object[] { packed });
        }

        private static byte[] Packed(byte[] half)
        {
            return new byte[] { 0, 0, 0, (byte)half.Length }.Concat(half).ToArray();
        }

        private static byte[] Bytes(int count, byte value)
        {
            return Enumerable.Repeat(value, count).ToArray();
        }

        [Fact]
        public void SignatureHalvesAreTrimmedOrPaddedToTheCurveSize()
        {
            byte[] r = new byte[] { 0, 0 }.Concat(Bytes(32, 0x81)).ToArray();
            byte[] s = Bytes(31, 0x22);
            byte[] unpacked = Unpack(PublicKeyAlgorithm.ECDSA256, r, s);
            Assert.Equal(Bytes(32, 0x81).Concat(new byte[] { 0 }).Concat(s), unpacked);

            byte[] p521 = Unpack(PublicKeyAlgorithm.ECDSA521, Bytes(65, 1), Bytes(66, 1));
            Assert.Equal(new byte[] { 0 }.Concat(Bytes(65, 1)).Concat(Bytes(66, 1)), p521);
        }

        [Fact]
        public void ZerosThatBelongToTheValueAreKept()
        {
            byte[] r = new byte[] { 0 }.Concat(Bytes(31, 5)).ToArray();
            Assert.Equal(r.Concat(r), Unpack(PublicKeyAlgorithm.ECDSA256, r, r));
        }
    }
}
