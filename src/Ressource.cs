/*
 * Display texts of the client's values.
 */
using melleVan.VPN;

namespace melleVan
{
    public static class Ressource
    {
        /// <summary>
        /// Maps a tunnel state to the text shown for it; Fail reads as "Failed".
        /// </summary>
        public static string GetString(Tunnelstate state)
        {
            switch (state)
            {
                case Tunnelstate.Ok: return "OK";
                case Tunnelstate.Warning: return "Warning";
                case Tunnelstate.Fail: return "Failed";
                // Every other state, including values outside the enum, reads as "Disabled".
                default: return "Disabled";
            }
        }
    }
}
