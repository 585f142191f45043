/*
 * Turns the point of an SSH ECDSA host key into a CNG public key.
 */
using System;
using System.Security.Cryptography;

namespace melleVan.Modules.SSH.Granados
{
    internal static class MicrosoftEllipticKeyConversions
    {
        /// <summary>
        /// point is 0x04, then X and Y of ceil(bits/8) bytes each; the CNG blob is the magic of the
        /// curve (ECS1, ECS3, ECS5 for 256, 384, 521 bits), the coordinate size, then X and Y.
        /// </summary>
        public static CngKey CreateECDSAPublicKey(byte[] point, int bits)
        {
            int size = (bits + 7) / 8;
            if (point.Length != 1 + 2 * size || point[0] != 4)
                throw new CryptographicException("Unsupported ECDSA point");
            int magic = bits == 256 ? 0x31534345 : bits == 384 ? 0x33534345 : 0x35534345;
            byte[] blob = new byte[8 + 2 * size];
            BitConverter.GetBytes(magic).CopyTo(blob, 0);
            BitConverter.GetBytes(size).CopyTo(blob, 4);
            Array.Copy(point, 1, blob, 8, 2 * size);
            return CngKey.Import(blob, CngKeyBlobFormat.EccPublicBlob);
        }
    }
}
