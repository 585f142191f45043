/*
 * Address arithmetic the CC wizard needs beside the IPNetwork package.
 */
using System.Net;

namespace melleVan.CC_Wizard
{
    public static class IPAddressExtensions
    {
        /// <summary>
        /// Whether both addresses lie in the same network under the given netmask.
        /// </summary>
        public static bool IsInSameSubnet(IPAddress address, IPAddress other, IPAddress mask)
        {
            byte[] a = address.GetAddressBytes(), b = other.GetAddressBytes(), m = mask.GetAddressBytes();
            if (a.Length != b.Length || a.Length != m.Length)
                return false;
            for (int i = 0; i < a.Length; i++)
                if ((a[i] & m[i]) != (b[i] & m[i]))
                    return false;
            return true;
        }
    }
}
