/*
 * Connection method and log type enums whose numbers match the same-named types in
 * Poderosa.ConnectionParam for every member both have; RS232 exists only there.
 */
using System;
using Poderosa.Toolkit;

namespace IxbeZa
{
    public enum ConnectionMethod {
        Telnet,
        SSH1,
        SSH2
    }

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
