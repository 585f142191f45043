/*
 * Imports native calls that send a command string, either through a client handle or per call with
 * username, password and device address. GetConfigClient turns a window handle into the client
 * pointer that Command then takes, while the Sessionless variants need no such handle. Results
 * come back as an int return value, an int written through ref retCmd, or text written into a
 * StringBuilder sized by the caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace melleVan.Core
{
    internal class nativeConfigClient
    {
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CWS_GetConfigClient")]
        public static extern IntPtr GetConfigClient(IntPtr hwnd);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int CommandSessionless(string username, string password, string deviceIp, 
            int peerIsCC, string command, ref int retCmd, StringBuilder error, int
            errorLen);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "ChangePassword")]
        public static extern int SessionlessChangePassword(string username, string oldPwd, string newPwd, string deviceIp, 
            int peerIsCC, StringBuilder reply, int replyLen);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "ChangePubKey")]
        public static extern int SessionlessChangePubKey(string username, string password, string deviceIp, int peerIsCC,
            string newPubKey, StringBuilder reply, int replyLen);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int Command(IntPtr client, string command, ref int retCmd, StringBuilder error, int errorLen);
    }
}
