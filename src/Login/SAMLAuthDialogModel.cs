/*
 * Holds the dialog's settings (title, start URL and timeout in seconds) and the SAML values taken
 * from a URL-encoded form body. The default of 120 seconds is replaced by the constructor
 * argument. ParseSAMLData acts only when the body mentions SAMLResponse, in any letter case. The
 * dialog closes once IsSAMLValid sees both fields filled.
 */
using System;
using System.Linq;
using System.Text;

namespace melleVan.Login
{
    public class SAMLAuthDialogModel
    {
        public string? WindowTitle { get; set; }
        public Uri? WebsiteURL { get; set; }
        public string? SAMLResponse { get; set; }
        public string? SAMLRelayState { get; set; }
        public int ConnectTimeout { get; set; } = 120;

        public SAMLAuthDialogModel(string windowTitle, Uri websiteUrl, int connectTimeout)
            : base()
        {
            this.WindowTitle = windowTitle;
            this.WebsiteURL = websiteUrl;
            this.ConnectTimeout = connectTimeout;
        }

        /// <summary>
        /// A response without a RelayState counts as invalid, so the dialog keeps waiting.
        /// </summary>
        public bool IsSAMLValid => !string.IsNullOrEmpty(SAMLResponse) &&
            !string.IsNullOrEmpty(this.SAMLRelayState);

        public void ParseSAMLData(byte[] bcontent)
        {
            string content = Encoding.Default.GetString(bcontent);
            // A body without the name leaves earlier values untouched.
            if (!string.IsNullOrEmpty(content) && content.ToUpper().Contains("SAMLRESPONSE"))
            {
                string[] data = content.Split('&');
                foreach (string param in data)
                {
                    // Split at the first '=' only, so the base64 padding stays in the value, and
                    // decode the form encoding.
                    string[] param2 = param.Split(new[] { '=' }, 2);
                    if (param2[0].ToUpper().Equals("SAMLRESPONSE"))
                    {
                        // '+' becomes a space before unescaping, so an encoded plus survives. For
                        // example, "PHNh%2B%3D" decodes to "PHNh+=".
                        this.SAMLResponse = Uri.UnescapeDataString(param2[1].Replace('+', ' '));
                    }
                    else if (param2[0].ToUpper().Equals("RELAYSTATE"))
                    {
                        this.SAMLRelayState = Uri.UnescapeDataString(param2[1].Replace('+', ' '));
                    }
                }
            }
        }
    }
}
