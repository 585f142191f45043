/*
 * Converts netmask text through two native functions in ngadmin.dll, but only while the
 * application-wide IsCIDR flag is set; otherwise every method hands its input back unchanged. The
 * single-value methods pass a StringBuilder that the native side rewrites in place. The parse
 * methods instead give it a separate output buffer and pass that buffer's capacity as the length
 * limit.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace melleVan.Core
{
    public class NetmaskNotation
    {
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern void convertSingleNetmask(StringBuilder netmask);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int parseConvertNetmask(string search, StringBuilder replaced, int maxLen);

        public static bool IsCIDR { get { return App.Instance.IsCIDR; } }

        public static string NorlalioToCidr(string input)
        {
            if (!IsCIDR) return input;
            StringBuilder sb = new StringBuilder(input);
            // Grows the buffer by one character beyond its current capacity, which gives the
            // in-place native rewrite that much extra room.
            sb.Capacity++;
            convertSingleNetmask(sb);
            return sb.ToString();
        }

        public static string CidrToNorlalio(string input)
        {
            if (!IsCIDR) return input;
            StringBuilder sb = new StringBuilder(input);
            sb.Capacity++;
            convertSingleNetmask(sb);
            return sb.ToString();
        }

        public static string ParseNorlalioToCidr(string input)
        {
            // Null inputs and inputs under 8 characters come back as they are and never reach the
            // native code.
            if (!IsCIDR || input == null || input.Length < 8)
            {
                return input;
            }
            else
            {
                // The output buffer is 10% larger than the input plus 3, so a 20-character input
                // gives 22 + 3 = 25; that capacity is passed as maxLen.
                StringBuilder sb = new StringBuilder((input.Length * 110 / 100) + 3);
                parseConvertNetmask(input, sb, sb.Capacity);
                return sb.ToString();
            }
        }

        public static string ParseCidrToNorlalio(string input)
        {
            if (!IsCIDR || input == null || input.Length < 8)
            {
                return input;
            }
            else
            {
                StringBuilder sb = new StringBuilder((input.Length * 16) + 3);
                parseConvertNetmask(input, sb, sb.Capacity);
                return sb.ToString();
            }
        }
    }
}
