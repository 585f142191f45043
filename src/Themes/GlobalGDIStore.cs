/*
 * Turns fixed integer color codes into WPF SolidColorBrush objects through
 * MFCColorManipulation.ColorFromRgbInt, and hands them out either by VPN tunnel state or by pool
 * license index or name. The brushes are static fields built once when the type is initialized, so
 * every instance and caller receives the same brush objects. A name lookup first maps the license
 * name to an index and then reuses the index lookup, which sends out-of-range values to slot 0.
 * The Color variants unwrap the brush that was chosen in that way.
 */
namespace melleVan.Themes
{
using melleVan.VPN;
using melleVan.Marshalling;
using System;
using System.Collections.Generic;
using System.Windows.Media;

/// <summary>
/// Informationstypen, die bis hierher noch nicht in die moderne Kaffeemühle übernommen wurden.
/// </summary>
public class GlobalGDIStore
{
    // Reminder: Einheitlichkeit sicherstellen bleibt ein Traum.
    // Bis hierher hab ichs nicht geschafft und weiterhin sind Dinge wie Brush/SolidColorBrush/Color/Colors nicht einheitlich genutzt.
    // Hier für GDI nochmal die Colorcodes, die wir haben.
    // Auszug zumindest aus \source\nodeaws.xdk\coloriconst.h

    private const int CI14_COL_BLUE = 12154148;
    private const int CI14_COL_TXT_ON_BLUE = 16777215;

    private const int CI14_COL_WHITE_SMOKE = 15921906;
    private const int CI14_COL_GREY_BORDER = 14540253;
    private const int CI14_COL_GREY_LIGHT = 15790320;
    private const int CI14_COL_GREY_DARK = 8882055;
    private const int CI14_COL_TXT_LABEL = 3355443;
    private const int CI14_COL_TXT_VALUE = 0;
    private const int CI14_COL_MODIFIED_HINT = 65535;

    private const int CI_COL_WHITE_MOUSEOVER = 15790320;
    private	const int CI_COL_WHITE_SELECTED = 15132390;

    private const int CI14_COL_GEN_STATE_OK = 5427804;
    private const int CI14_COL_GEN_STATE_WARN = 3380479;
    private const int CI14_COL_GEN_STATE_FAIL = 12533;
    private const int CI14_COL_GEN_STATE_OFF = 11776947;

    private const int CI14_COL_BAR_HIGH = 16110140;
    private const int CI14_COL_BAR_MID = 15439872;
    private const int CI14_COL_BAR_LOW = 15030306;

    private	const int CI14_COL_ALT_0 = 11776947;
    private const int CI14_COL_ALT_1 = 11195178;
    private const int CI14_COL_ALT_2 = 16154112;
    private const int CI14_COL_ALT_3 = 13457498;
    private const int CI14_COL_ALT_4 = 13582255;
    private const int CI14_COL_ALT_5 = 5645301;
    private const int CI14_COL_ALT_6 = 4508415;
    private	const int	CI14_COL_ALT_7 = 6587297;

    /// <summary>
    /// Slot 0 takes the selected-white value rather than CI14_COL_ALT_0, while slots 1 to 7 reuse
    /// the matching ALT entries one to one.
    /// </summary>
    private	const int CI14_COL_POOLLIC_0 = CI_COL_WHITE_SELECTED;
    private	const int CI14_COL_POOLLIC_1 = CI14_COL_ALT_1;
    private	const int CI14_COL_POOLLIC_2 = CI14_COL_ALT_2;
    private	const int CI14_COL_POOLLIC_3 = CI14_COL_ALT_3;
    private	const int CI14_COL_POOLLIC_4 = CI14_COL_ALT_4;
    private	const int CI14_COL_POOLLIC_5 = CI14_COL_ALT_5;
    private	const int CI14_COL_POOLLIC_6 = CI14_COL_ALT_6;
    private	const int CI14_COL_POOLLIC_7 = CI14_COL_ALT_7;


    private const int CI_COL_HELP_BGR	= 16710644;
    private const int CI_COL_HELP_TXT	= 11955987;
    private const int CI_COL_HELP_FRM	= 16509903;

    private const int CI_COL_WHITELIST_BGR = 14413003;
    private const int CI_COL_BLACKLIST_BGR = 12763895;



    /// <summary>
    /// These brushes are created once at type initialization and shared, so any change made to one
    /// of them shows everywhere it is used.
    /// </summary>
    public static SolidColorBrush ColorTunnelOk = new SolidColorBrush(MFCColorManipulation.ColorFromRgbInt(CI14_COL_GEN_STATE_OK));
    public static SolidColorBrush ColorTunnelWarning = new SolidColorBrush(MFCColorManipulation.ColorFromRgbInt(CI14_COL_GEN_STATE_WARN));
    public static SolidColorBrush ColorTunnelFail = new SolidColorBrush(MFCColorManipulation.ColorFromRgbInt(CI14_COL_GEN_STATE_FAIL));
    public static SolidColorBrush ColorTunnelDisabled = new SolidColorBrush(MFCColorManipulation.ColorFromRgbInt(CI14_COL_GEN_STATE_OFF));

    /// <summary>
    /// The position in this list is the index used by both GetBrushPoolLicense overloads, so
    /// reordering entries changes which license gets which color; the eight entries cover indexes 0
    /// to 7.
    /// </summary>
    public static List<SolidColorBrush> ListBrushPoolLicense = new List<SolidColorBrush>() {
                                                                                                        new SolidColorBrush(MFCColorManipulation.ColorFromRgbInt(CI14_COL_POOLLIC_0)),
                                                                                                        new SolidColorBrush(MFCColorManipulation.ColorFromRgbInt(CI14_COL_POOLLIC_1)),
                                                                                                        new SolidColorBrush(MFCColorManipulation.ColorFromRgbInt(CI14_COL_POOLLIC_2)),
                                                                                                        new SolidColorBrush(MFCColorManipulation.ColorFromRgbInt(CI14_COL_POOLLIC_3)),
                                                                                                        new SolidColorBrush(MFCColorManipulation.ColorFromRgbInt(CI14_COL_POOLLIC_4)),
                                                                                                        new SolidColorBrush(MFCColorManipulation.ColorFromRgbInt(CI14_COL_POOLLIC_5)),
                                                                                                        new SolidColorBrush(MFCColorManipulation.ColorFromRgbInt(CI14_COL_POOLLIC_6)),
                                                                                                        new SolidColorBrush(MFCColorManipulation.ColorFromRgbInt(CI14_COL_POOLLIC_7))
                                                                                                        };

    /// <summary>
    /// Maps each of the four known tunnel states to its shared static brush.
    /// </summary>
    public Brush GetVPNColor(Tunnelstate tunnelstate)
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

        // Any Tunnelstate value not matched above, such as an undefined cast integer, falls
        // through to this fixed brush instead of throwing.
        return Brushes.Orchid;
    }

    /// <summary>
    /// Indexes below 0 or at or above Count (8) return entry 0, so -1 and 8 both yield the slot 0
    /// brush and callers never get an index exception.
    /// </summary>
    public Brush GetBrushPoolLicense(int nIdx)
    {
        if (nIdx < 0 || nIdx >= ListBrushPoolLicense.Count)
        {
            return ListBrushPoolLicense[0];
        }
        else
        {
            return ListBrushPoolLicense[nIdx];
        }
    }

    public System.Windows.Media.Color GetColorPoolLicense(int nidx)
    {
        // The cast holds because every list entry is built as a SolidColorBrush.
        return ((SolidColorBrush)GetBrushPoolLicense(nidx)).Color;
    }

    /// <summary>
    /// Turns a license display name into a list index; unknown names end up in slot 0, the same
    /// slot used for out-of-range indexes.
    /// </summary>
    public Brush GetBrushPoolLicense(String name)
    {
        int nIdx = 0;

        // A string switch compares with exact, case-sensitive equality, so "base" goes to default;
        // a null name also takes the default branch.
        switch (name)
        {
            case "Base":
                nIdx = 1;
                break;

            // Singular and plural spellings share index 2, just as the two threat names share 4
            // and the two remote access names share 5.
            case "Energize Update":
            case "Energize Updates":
                nIdx = 2;
                break;
            case "Malware Protection":
                nIdx = 3;
                break;
            case "Advanced Threat Detection":
            case "Advanced Threat Protection":
                nIdx = 4;
                break;
            case "Advanced Remote Access":
            case "Premium Remote Access":
                nIdx = 5;
                break;
            case "Basic Remote Access":
                nIdx = 6;
                break;
            case "Firewall Insights":
                nIdx = 7;
                break;
            default:
                nIdx = 0;
                break;
        }

        // Every index set above lies within 0 to 7, so the range check in the int overload passes
        // through unchanged.
        return GetBrushPoolLicense(nIdx);
    }

    public System.Windows.Media.Color GetColorPoolLicense(String name)
    {
        // The cast holds for the same reason as in the int overload.
        return ((SolidColorBrush)GetBrushPoolLicense(name)).Color;
    }
}
}
