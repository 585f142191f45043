/*
 * Maps a VPN Tunnelstate to a shared static WPF brush, built once from fixed integer color codes
 * through MFCColorManipulation.ColorFromRgbInt. The four state constants hold the same values as
 * their counterparts in GlobalGDIStore, so both classes give matching colors.
 */
namespace melleVan.Themes
{
using melleVan.Marshalling;
using melleVan.VPN;
using System.Windows.Media;

public class VpnTheme
{
    private const int CI14_COL_GEN_STATE_OK = 5427804;
    private const int CI14_COL_GEN_STATE_WARN = 3380479;
    private const int CI14_COL_GEN_STATE_FAIL = 12533;
    private const int CI14_COL_GEN_STATE_OFF = 11776947;

    public static SolidColorBrush ColorTunnelOk = new SolidColorBrush(MFCColorManipulation.ColorFromRgbInt(CI14_COL_GEN_STATE_OK));
    public static SolidColorBrush ColorTunnelWarning = new SolidColorBrush(MFCColorManipulation.ColorFromRgbInt(CI14_COL_GEN_STATE_WARN));
    public static SolidColorBrush ColorTunnelFail = new SolidColorBrush(MFCColorManipulation.ColorFromRgbInt(CI14_COL_GEN_STATE_FAIL));
    public static SolidColorBrush ColorTunnelDisabled = new SolidColorBrush(MFCColorManipulation.ColorFromRgbInt(CI14_COL_GEN_STATE_OFF));

    /// <summary>
    /// Returns the shared brush for each of the four known states.
    /// </summary>
    public Brush GetColor(Tunnelstate tunnelstate)
    {
        switch (tunnelstate)
        {
            case Tunnelstate.Ok:
                return ColorTunnelOk;
            case Tunnelstate.Warning:
                return ColorTunnelWarning;
            case Tunnelstate.Fail:
                return ColorTunnelFail;
            case Tunnelstate.Disabled:
                return ColorTunnelDisabled;
        }

        // Any other Tunnelstate value, such as an undefined cast integer, gets this fixed brush
        // instead of an exception.
        return Brushes.Orchid;
    }
}
}
