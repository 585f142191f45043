/*
 * Checks of the addresses and names typed into the wizards. The overloads taking a text box write
 * their message into the box's error box (and clear it when the input is fine); allowEmpty lets an
 * empty field pass, for checks made while the user is still typing.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using melleVan.CustomUserControls;

namespace melleVan.Validation
{
    public static class InputDataValidator
    {
        /// <summary>
        /// Accepts an IPv4 address written as four decimal numbers from 0 to 255.
        /// </summary>
        public static bool CheckIpAddress(string text, bool allowEmpty, out string error)
        {
            error = string.Empty;
            text = (text ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                if (!allowEmpty) error = "Please enter an IP address";
                return allowEmpty;
            }
            IPAddress address;
            if (!Regex.IsMatch(text, @"^\d{1,3}(\.\d{1,3}){3}$") || !IPAddress.TryParse(text, out address) || address.AddressFamily != AddressFamily.InterNetwork)
            {
                error = "Not a valid IP address";
                return false;
            }
            return true;
        }

        internal static bool CheckIpAddress(TextBoxWithErrorBox textBox, bool allowEmpty)
        {
            string error;
            bool ok = CheckIpAddress(textBox.Text, allowEmpty, out error);
            Report(textBox, error);
            return ok;
        }

        /// <summary>
        /// True when the box holds more than blanks.
        /// </summary>
        internal static bool CheckIfEmpty(TextBoxWithErrorBox textBox)
        {
            bool ok = (textBox.Text ?? string.Empty).Trim().Length != 0;
            Report(textBox, ok ? string.Empty : "Please enter a value");
            return ok;
        }

        public static bool InputMatchesRegEx(string text, string pattern)
        {
            return Regex.IsMatch(text ?? string.Empty, pattern);
        }

        /// <summary>
        /// Accepts a network as address/prefix, such as 10.0.0.0/8, whose address has no host
        /// bits set.
        /// </summary>
        public static bool CheckNetworkCIDR(string text)
        {
            string[] parts = (text ?? string.Empty).Trim().Split('/');
            string error;
            int prefix;
            if (parts.Length != 2 || !CheckIpAddress(parts[0], false, out error) || !int.TryParse(parts[1], out prefix) || prefix < 0 || prefix > 32)
                return false;
            IPNetwork network = IPNetwork.Parse(parts[0], (byte)prefix);
            return network.Network.Equals(IPAddress.Parse(parts[0]));
        }

        internal static bool CheckNetworkCIDR(TextBoxWithErrorBox textBox, bool allowEmpty)
        {
            bool ok = (allowEmpty && (textBox.Text ?? string.Empty).Trim().Length == 0) || CheckNetworkCIDR(textBox.Text);
            Report(textBox, ok ? string.Empty : "Not a valid network (address/bits)");
            return ok;
        }

        private static void Report(TextBoxWithErrorBox textBox, string error)
        {
            if (textBox.MyErrorBox != null)
                textBox.MyErrorBox.ErrorText = error;
        }
    }
}
