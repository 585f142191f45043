/*
 * Exposes native key, certificate and fingerprint routines as static P/Invoke methods. Output
 * travels through StringBuilder buffers paired with int lengths, so each caller allocates a buffer
 * of at least that capacity first and reads the text once the call returns. Several imports take
 * only a string or nothing and return void, so no result of theirs reaches managed code. Every
 * string here marshals as ANSI, which is the DllImport default where no CharSet is given.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace melleVan.Core
{
    internal class nativeCrypto
    {
        /// <summary>
        /// fpLen should match the capacity of fingerPrint; the same buffer-and-length pairing
        /// applies to every import below that takes one.
        /// </summary>
        [DllImport("ngadmin.dll",  CharSet = CharSet.Ansi,  CallingConvention = CallingConvention.Cdecl, EntryPoint = "pkFingerprintFromPEMString")]
        public static extern void FingerprintFromPEMString(string cert, StringBuilder fingerPrint, int fpLen);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "cuDoHash")]
        public static extern void DoHash(String cert, StringBuilder sb, int sbLen);

        /// <summary>
        /// ImportFP takes no input string and only fills the name and fingerprint buffers, whereas
        /// ImportSSH and ImportPK first receive fileData.
        /// </summary>
        [DllImport("ngadmin.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "sshImportFP")]
        public static extern void ImportFP(StringBuilder name, int nameLen, StringBuilder fp, int fpLen);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sshImport")]
        public static extern void ImportSSH(string fileData, StringBuilder name, int nameLen, StringBuilder fp, int fpLen);

        [DllImport("ngadmin.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "pkImport")]
        public static extern void ImportPK(string fileData, StringBuilder name, int nameLen, StringBuilder fp, int fpLen);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "cuNewCert")]
        public static extern void NewCert();

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "cuDelCert")]
        public static extern void DeleteCert(String showName);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "cuExportPK2File")]
        public static extern void PKExport2File(String pubkey);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "cuExportPK2Clipboard")]
        public static extern void PKExport2Clip(String pubkey);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "cuShowCert")]
        public static extern void ShowCert(String showName);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "cuShowMasterCert")]
        public static extern void ShowMastersCert(String masterName);

        /// <summary>
        /// val is passed through as a plain int; pubStr and hashStr are both output buffers, each
        /// with its own length.
        /// </summary>
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "cuImportAdminKeyCert")]
        public static extern void ImportAdminKeyCert(int val, String fileData, StringBuilder pubStr, int pubStrLen,
            StringBuilder hashStr, int hashStrLen);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "cuEnumCerts")]
        public static extern void EnumCerts(StringBuilder sb, int sbLen);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "cuShowAdvancedCryptSettings")]
        public static extern void ShowAdvCryptoSettings();

        /// <summary>
        /// These cuSS imports return bool without MarshalAs, so the result is marshalled as a
        /// four-byte Win32 BOOL, unlike the one-byte returns used by the activation imports.
        /// </summary>
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "cuSSNewKey")]
        public static extern bool CreateNewKey(StringBuilder keyBuff, int keyBuffLen, StringBuilder hashBuff, int hashBuffLen);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "cuSSNewCert")]
        public static extern bool CreateCert(string keyStr, StringBuilder certBuff, int certBuffLen, StringBuilder hashBuff,
            int hashBuffLen);

        /// <summary>
        /// CreateSelfSigned fills four buffers in one call: certificate, key, and a hash of each,
        /// every buffer with its own length.
        /// </summary>
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "cuSSCreate")]
        public static extern bool CreateSelfSigned(StringBuilder cerStr, int cerLen, StringBuilder keyStr, int keyLen, StringBuilder hashKeyStr, int hashKeyLen,
            StringBuilder hashCerStr, int hashCerLen);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "cuSSShow")]
        public static extern void ShowSelfSignedCert(string pemStr);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "cuSSExport")]
        public static extern void ExportSelfSigned(string certStr, string keyStr);
    }
}
