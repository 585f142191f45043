/*
 * Contracts and enums for the ribbon toolbar, declared in the System.Windows.Forms namespace:
 * elements that paint, measure and take bounds, containers of selectable items, drop-down items,
 * and components that list their children. Then come button and size modes, panel layout, and the
 * icon indexes, flags and control codes of the refresh, filter and audit toolbars.
 */
using System;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Text;
using System.Collections.Generic;

namespace System.Windows.Forms
{
    using Size = System.Drawing.Size;
    public interface IRibbonElement
    {

        void OnPaint(object sender, RibbonElementPaintEventArgs e);
        Size MeasureSize(object sender, RibbonElementMeasureSizeEventArgs e);
        void SetBounds(Rectangle bounds);
        Rectangle Bounds { get; }
    }


    public interface IContainsSelectableRibbonItems
    {

        IEnumerable<RibbonItem> GetItems();
        Rectangle GetContentBounds();
    }

    public interface IDropDownRibbonItem
    {

        RibbonItemCollection DropDownItems { get; }
        Rectangle DropDownButtonBounds { get; }
        bool DropDownButtonVisible { get; }
        bool DropDownButtonSelected { get; }
        bool DropDownButtonPressed { get; }
    }

    public interface IContainsRibbonComponents
    {
        IEnumerable<System.ComponentModel.Component> GetAllChildComponents();
    }

    /// <summary>
    /// Another VoidDelegate lives in melleVan.Controls, so a file that imports both namespaces must
    /// qualify the name.
    /// </summary>
    public delegate void VoidDelegate();
    public enum RibbonButtonStyle : int
    {
        Normal,
        DropDown,
        SplitDropDown,
        Highlight
    }
    /// <summary>
    /// Numbered from None 0 to DropDown 5, with Overflow, Compact, Medium and Large rising in that
    /// order.
    /// </summary>
    public enum RibbonElementSizeMode : int
    {
        DropDown = 5,
        Large = 4,
        Medium = 3,
        Compact = 2,
        Overflow = 1,
        None = 0
    }


    public enum RibbonPanelFlowDirection : int
    {
        Right = 1,
        Bottom = 0
    }
    public enum RibbonPanelRow : UInt32
    {
        Whole = 0,
        Top = 1,
        Bot = 2
    }
    public enum PhionaButtonWidthToTextMode: UInt32
    {
        Button = 0,
        Panel = 1
    }
    public enum RefreshFilterKeyCmds : UInt32
    {
        SpaceKey = 0x00010001
    };

    /// <summary>
    /// Consecutive from 0 to 26 with no gaps, so each member can serve as an index into a 27-entry
    /// list.
    /// </summary>
    public enum RefreshFilterIcons : Int32
    {
        RefreshNow = 0,
        RefreshActive = 1,
        RefreshAlways = 2,
        RefreshOff = 3,

        FilterOff = 4,
        FilterOn = 5,
        FilterDown = 6,
        FilterDelete = 7,

        FilterSel = 8,
        FilterSum = 9,

        FilterAdvOff = 10,
        FilterAdvOn = 11,

        TimeSpan0 = 12,
        TimeSpan1 = 13,

        EditTables = 14,

        Block = 15,
        Allow = 16,

        Print = 17,

        FilterManage = 18,
        FilterOnManage = 19,
        FilterSave = 20,
        FilterClear = 21,

        RefreshPause = 22,
        RefreshPlay = 23,
        RefreshActivePaused = 24,
        RefreshAlwaysPaused = 25,
        TableSync = 26,

        // Names the refresh and filter panel uses for the same tiles of idb_RefreshBig.png.
        RefreshBig = RefreshNow,
        Small_Active = RefreshActive,
        Small_Always = RefreshAlways,
        Small_Never = RefreshOff,
        FilterTab1Big = FilterOn,
        FilterMangageBig = FilterManage,
        FilterSaveBig = FilterSave,
        FilterClearBig = FilterClear,
        FilterSyncBig = TableSync,
    };

    public enum RefreshFilterFlags : UInt32
    {
        /// <summary>
        /// SelectPolicy is SelectActive | SelectAlways | SelectNever, 0x2 | 0x4 | 0x8 = 0xE, so
        /// value &amp; SelectPolicy leaves just the select bits.
        /// </summary>
        SelectPolicy        = 0x000E,
        SelectActive        = 0x0002,
        SelectAlways        = 0x0004,
        SelectNever         = 0x0008,

        Refresh             = 0x0080,
        
        EnterMaxEntries     = 0x0010,
        RefreshPanelText    = 0x0020,

        FilterTab1          = 0x0100,
        FilterTab2          = 0x0200,
        FilterTab3          = 0x0400,
        FilterSync          = 0x0040,
        FilterManage        = 0x0800,
        FilterSave          = 0x1000,
        FilterClear         = 0x4000,

        /// <summary>
        /// Flags of a native update for the panel text, as in the ribbon callback flags: Enable,
        /// Disable and SetCaption.
        /// </summary>
        COMMAND_NEWTEXT     = 0x00000001,
        COMMAND_ENABLED     = 0x00010000,
        COMMAND_DISABLED    = 0x00020000,
        /// <summary>
        /// JustCreate takes the top bit, 0x80000000, which fits only because the type is UInt32.
        /// </summary>
        JustCreate          = 0x80000000
    }


    /// <summary>
    /// Values 1 to 9 are codes, not bits: PlayForw | PlayFastForw gives 3, which is PlayFastBack.
    /// Only TimeZoneMask, 0x2000, lies clear of them and can be added to a code.
    /// </summary>
    public enum FWAuditControlFlags : UInt32
    {
        PlayForw = 0x0001,
        PlayFastForw = 0x0002,
        PlayFastBack = 0x0003,
        PlayEnd = 0x0004,
        SelectMode = 0x0005,
        ModeLog = 0x0006,
        ModeAccu = 0x0007,
        TimeFrom = 0x0008,
        TimeTo = 0x0009,

        TimeZoneMask = 0x2000
    };

    /// <summary>
    /// Bit flags, so directions combine: North | West = 5.
    /// </summary>
    [System.Flags]
    public enum TextAlignment
    {
        North = 1,
        South = 2,
        West = 4,
        East = 8
    }

    public delegate void RibbonActivationHandler(RibbonTab tab, bool active);
}
