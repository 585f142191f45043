/*
 * Enumerations that describe a connection's parameters, namely line-feed handling, terminal type,
 * character encoding, background image placement, newline sequence, connection method,
 * authentication and logging, plus the SSH known-host contract. Most carry description strings in
 * the Enum.Type.Member pattern and explicit numbers that fix their stored values. ISSHKnownHosts
 * takes an SSH parameter set and the server's key as a string: Check grades the key as OK,
 * Different or NotExists, and Update takes the same pair of arguments.
 */
using System;
using Poderosa.Serializing;
using Poderosa.Toolkit;

using System.Windows.Forms;

//APIとして制定するのはパラメータの構造と、host_keyの管理
namespace Poderosa.ConnectionParam
{
    /// <summary>
    /// Normal, LFOnly and CROnly are 0, 1 and 2, while NewLine uses 0, 1 and 2 for CR, LF and CRLF,
    /// so the two types cannot be converted by casting the number.
    /// </summary>
    [EnumDescAttribute(typeof(LineFeedRule))]
    public enum LineFeedRule {
        [EnumValue(Description = "Enum.LineFeedRule.Normal")]
        Normal = 0,
        [EnumValue(Description = "Enum.LineFeedRule.LFOnly")]
        LFOnly = 1,
        [EnumValue(Description = "Enum.LineFeedRule.CROnly")]
        CROnly = 2,
    }

    [EnumDescAttribute(typeof(TerminalType))]
    public enum TerminalType {
        [EnumValue(Description = "Enum.TerminalType.VT100")]
        VT100 = 0,
        [EnumValue(Description = "Enum.TerminalType.XTerm")]
        XTerm = 1,
        [EnumValue(Description = "Enum.TerminalType.KTerm")]
        KTerm = 2,
    }

    [EnumDescAttribute(typeof(EncodingType))]
    public enum EncodingType {
        [EnumValue(Description = "Enum.EncodingType.ISO8859_1")]
        ISO8859_1 = 0,
        [EnumValue(Description = "Enum.EncodingType.UTF8")]
        UTF8 = 1,
        [EnumValue(Description = "Enum.EncodingType.EUC_JP")]
        EUC_JP = 2,
        [EnumValue(Description = "Enum.EncodingType.SHIFT_JIS")]
        SHIFT_JIS = 3,
    }

    [EnumDescAttribute(typeof(ImageStyle))]
    public enum ImageStyle {
        [EnumValue(Description = "Enum.ImageStyle.Center")]
        Center = 0,
        [EnumValue(Description = "Enum.ImageStyle.TopLeft")]
        TopLeft = 1,
        [EnumValue(Description = "Enum.ImageStyle.TopRight")]
        TopRight = 2,
        [EnumValue(Description = "Enum.ImageStyle.BottomLeft")]
        BottomLeft = 3,
        [EnumValue(Description = "Enum.ImageStyle.BottomRight")]
        BottomRight = 4,
        [EnumValue(Description = "Enum.ImageStyle.Scaled")]
        Scaled = 5,
    }


    [EnumDescAttribute(typeof(NewLine))]
    public enum NewLine {
        [EnumValue(Description = "Enum.NewLine.CR")]
        CR = 0,
        [EnumValue(Description = "Enum.NewLine.LF")]
        LF = 1,
        [EnumValue(Description = "Enum.NewLine.CRLF")]
        CRLF = 2,
    }

    /// <summary>
    /// Numbered by order only, Telnet 0 through RS232 3, with no description attribute; inserting a
    /// member shifts every later value.
    /// </summary>
    public enum ConnectionMethod {
        Telnet,
        SSH1,
        SSH2,
        RS232
    }

    /// <summary>
    /// 認証方法
    /// </summary>
    [EnumDescAttribute(typeof(AuthType))]
    public enum AuthType {
        [EnumValue(Description = "Enum.AuthType.Password")]
        Password = 0,
        [EnumValue(Description = "Enum.AuthType.PublicKey")]
        PublicKey = 1,
        [EnumValue(Description = "Enum.AuthType.KeyboardInteractive")]
        KeyboardInteractive = 2,
    }

    /// <summary>
    /// None is 0, so a LogType that was never set means None.
    /// </summary>
    [EnumDescAttribute(typeof(LogType))]
    public enum LogType {
        [EnumValue(Description = "Enum.LogType.None")]
        None = 0,
        [EnumValue(Description = "Enum.LogType.Default")]
        Default = 1,
        [EnumValue(Description = "Enum.LogType.Binary")]
        Binary = 2,
        [EnumValue(Description = "Enum.LogType.Xml")]
        Xml = 3,
    }
}
namespace Poderosa.SSH {
    public interface ISSHKnownHosts {
        KeyCheckResult Check(ConnectionParam.SSHTerminalParam param, string server_key);
        void Update(ConnectionParam.SSHTerminalParam param, string server_key);
    }

    /// <summary>
    /// OK is 0, the default for a field of this type that was never set.
    /// </summary>
    public enum KeyCheckResult {
        OK = 0,
        Different = 1,
        NotExists = 2
    }
}
