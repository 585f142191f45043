/*
 * Turns native certificate output and registry-stored key data into observable collections for
 * display. The certificate reader has a native call fill a text buffer, splits it into
 * CRLF-separated records of pipe-separated fields, and picks a status icon from each record's
 * expiry date. The public-key and SSH-key readers list the value names under subkeys of
 * AppSettings.RegistryRoot in the current-user hive and use each name as the IP. Public-key PEM
 * values are hashed and fingerprinted by native calls, while SSH fingerprints are taken as stored.
 */
using System;
using System.Text;
using System.Collections.ObjectModel;
using melleVan.Core;

namespace melleVan.Controls
{
    public class phionaCert
    {
        public String ImagePath { get; set; }
        public String ShowName { get; set; }
        public String IssuedFor { get; set; }
        public String Issuer { get; set; }
        public String ValidTo { get; set; }
        public String Hash { get; set; }
        public String KeyContainer { get; set; }

        public String PublicKey { get; set; }

        public String PublicKeyFormated
        {
            get
            {
                // Newlines are removed so the PEM text displays as a single line.
                return PublicKey.Replace("\n", "");
            }

        }

    }

    public class phionaCertCollection : ObservableCollection<phionaCert>
    {

        public static phionaCertCollection get()
        {
            phionaCertCollection pCs = new phionaCertCollection();

            // The builder's capacity, 65536, is passed to the native call as the largest amount of
            // text it may write.
            StringBuilder sb = new StringBuilder(65536);

            nativeCrypto.EnumCerts(sb, sb.Capacity);

            if (sb.Length > 0)
            {
                string[] del = { "\r\n" };
                string[] delsub = { "|" };
                string[] certs = sb.ToString().Split(del, StringSplitOptions.None);

                foreach (string c in certs)
                {

                    // Seven pipes are needed to separate eight fields, so shorter lines cannot be
                    // valid records. This also drops the empty string that follows a trailing
                    // CRLF.
                    if (c.Length < 7)
                        continue;

                    string[] elems = c.Split(delsub, StringSplitOptions.None);

                    // Exactly eight fields are required, for example "a|b|c|d|e|f|g|h". Only the
                    // first seven are stored, and index 7 is ignored.
                    if (elems.Length != 8)
                        continue;

                    phionaCert pc = new phionaCert();

                    pc.ShowName = elems[0];
                    pc.IssuedFor = elems[1];
                    pc.Issuer = elems[2];
                    pc.ValidTo = elems[3];
                    pc.KeyContainer = elems[4];
                    pc.Hash = elems[5];
                    pc.PublicKey = elems[6];

                    DateTime dt;
                    // If ValidTo does not parse as a date, ImagePath stays null and the
                    // certificate is still added. Otherwise, a date in the past selects the error
                    // icon.
                    if (DateTime.TryParse(pc.ValidTo, out dt))
                    {

                        if (dt > DateTime.Now)
                            pc.ImagePath = "../Images/cert64.png";
                        else
                            pc.ImagePath = "../Images/certerror64.png";
                    }

                    pCs.Add(pc);

                }

            }

            return pCs;

        }

    }

    public class SSHKey
    {
        public String IP { get; set; }
        public String FingerPrint { get; set; }
    }

    public class PublicKey
    {
        public String IP { get; set; }
        public String Hash { get; set; }
        public String Fingerprint { get; set; }
    }

    public class PublicKeyCollection : ObservableCollection<PublicKey>
    {
        public static PublicKeyCollection getFromRegistry()
        {
            PublicKeyCollection pkc = new PublicKeyCollection();

            Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.CurrentUser;

            string subkeylocation = String.Format("{0}\\pubkey", AppSettings.RegistryRoot);

            k = k.OpenSubKey(subkeylocation, false);

            // A missing subkey returns null, not an empty collection, so callers must check for
            // null.
            if (k == null)
                return null;

            String[] valnames = k.GetValueNames();

            foreach (String valname in valnames)
            {
                PublicKey skey = new PublicKey();
                StringBuilder sb = new StringBuilder(256);
                StringBuilder sh = new StringBuilder(128);

                String pem = k.GetValue(valname) as String;

                // The fingerprint and the hash are written into separate buffers of 256 and 128
                // characters, each passing its own capacity as the limit.
                nativeCrypto.FingerprintFromPEMString(pem, sb, sb.Capacity);

                nativeCrypto.DoHash(pem, sh, sh.Capacity);

                skey.Hash = sh.ToString();
                skey.Fingerprint = sb.ToString();
                skey.IP = valname;

                pkc.Add(skey);
            }

            // The subkey is closed only after every value has been read. The early-return path has
            // no opened key to close.
            k.Close();

            return pkc;
        }
    }

    public class SSHKeyCollection : ObservableCollection<SSHKey>
    {
        public static SSHKeyCollection getFromRegistry()
        {
            SSHKeyCollection skc = new SSHKeyCollection();

            Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.CurrentUser;

            string subkeylocation = String.Format("{0}\\sshfp", AppSettings.RegistryRoot);

            k = k.OpenSubKey(subkeylocation, false);

            // Like the public-key reader, this returns null when the "sshfp" subkey does not
            // exist.
            if (k == null)
                return null;

            String[] valnames = k.GetValueNames();

            foreach (String valname in valnames)
            {
                SSHKey skey = new SSHKey();

                skey.IP = valname;
                skey.FingerPrint = k.GetValue(valname) as String;

                skc.Add(skey);
            }

            k.Close();

            return skc;
        }
    }
}
