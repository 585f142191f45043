/*
 * Enumerations for the user-facing option settings, from caret shape and language to pane layout,
 * warnings, Alt-key handling, where options are kept, disconnect notices, right-click action and
 * tab bar style. Those marked with EnumDescAttribute give each member a description string of the
 * form Enum.Type.Member, so a new member should get one in the same pattern. Explicit numbers fix
 * each member's stored value. The second namespace adds a predicate over connection tags.
 */
using System;
using System.Windows.Forms;

using Poderosa.Toolkit;
using Poderosa.Commands;

using Poderosa.Util;
using Poderosa.Terminal;
using Poderosa.View;

namespace Poderosa.Config
{
    //カーソル形状
    [Flags]
    public enum CaretType {
        /// <summary>
        /// Blink is a bit of its own, and the style lives in the two bits of StyleMask; Line shares
        /// 0 with None, so a value with neither Box nor Underline set is a line caret. Example:
        /// Blink | Box = 0x3, and 0x3 &amp; StyleMask = 0x2, which is Box.
        /// </summary>
        None = 0x0,
        Blink = 0x1,
        Line = 0x0,
        Box = 0x2,
        Underline = 0x4,
        StyleMask = 0x6,
        /// <summary>
        /// Max covers every defined bit, Blink | StyleMask = 0x7.
        /// </summary>
        Max = 0x7
    }

    //全体設定
    [EnumDescAttribute(typeof(Language))]
    public enum Language {
        [EnumValue(Description = "Enum.Language.English")]
        English = 0,
        [EnumValue(Description = "Enum.Language.Japanese")]
        Japanese = 1,
    }

    /// <summary>
    /// No explicit numbers: First is 0 and Second is 1, and a member added before them would
    /// renumber them.
    /// </summary>
    public enum PanePosition {
        First,
        Second,
    }

    /// <summary>
    /// Empty is 0 and so is the default value of a LateBindColors field.
    /// </summary>
    public enum LateBindColors {
        Empty,
        /// <summary>
        /// Windows環境の窓色
        /// </summary>
        Window,
        /// <summary>
        /// Windows環境の窓テキスト色
        /// </summary>
        WindowText
    }

    [EnumDescAttribute(typeof(GFrameStyle))]
    public enum GFrameStyle {
        [EnumValue(Description = "Enum.GFrameStyle.Single")]
        Single = 0,
        [EnumValue(Description = "Enum.GFrameStyle.DivVertical")]
        DivVertical = 1,
        [EnumValue(Description = "Enum.GFrameStyle.DivHorizontal")]
        DivHorizontal = 2,
        [EnumValue(Description = "Enum.GFrameStyle.DivVertical3")]
        DivVertical3 = 3,
        [EnumValue(Description = "Enum.GFrameStyle.DivHorizontal3")]
        DivHorizontal3 = 4,
        [EnumValue(Description = "Enum.GFrameStyle.DivQuad")]
        DivQuad = 5,
    }
    
    [EnumDescAttribute(typeof(WarningOption))]
    public enum WarningOption {
        [EnumValue(Description = "Enum.WarningOption.Ignore")]
        Ignore = 0,
        [EnumValue(Description = "Enum.WarningOption.StatusBar")]
        StatusBar = 1,
        [EnumValue(Description = "Enum.WarningOption.MessageBox")]
        MessageBox = 2,
    }

    //Altキー
    [EnumDescAttribute(typeof(AltKeyAction))]
    public enum AltKeyAction {
        [EnumValue(Description = "Enum.AltKeyAction.Menu")]
        Menu = 0,
        [EnumValue(Description = "Enum.AltKeyAction.ESC")]
        ESC = 1,
        [EnumValue(Description = "Enum.AltKeyAction.Meta")]
        Meta = 2,
    }

    [EnumDescAttribute(typeof(OptionPreservePlace))]
    public enum OptionPreservePlace {
        [EnumValue(Description = "Enum.OptionPreservePlace.InstalledDir")]
        InstalledDir = 0,
        [EnumValue(Description = "Enum.OptionPreservePlace.AppData")]
        AppData = 1,
    }

    [EnumDescAttribute(typeof(DisconnectNotification))]
    public enum DisconnectNotification {
        [EnumValue(Description = "Enum.DisconnectNotification.MessageBox")]
        MessageBox = 0,
        [EnumValue(Description = "Enum.DisconnectNotification.StatusBar")]
        StatusBar = 1,
    }

    /// <summary>
    /// 右ボタンのアクション
    /// </summary>
    [EnumDescAttribute(typeof(RightButtonAction))]
    public enum RightButtonAction {
        [EnumValue(Description = "Enum.RightButtonAction.ContextMenu")]
        ContextMenu = 0,
        [EnumValue(Description = "Enum.RightButtonAction.Paste")]
        Paste = 1,
    }

    /// <summary>
    /// タブバーの様式
    /// </summary>
    [EnumDescAttribute(typeof(TabBarStyle))]
    public enum TabBarStyle {
        [EnumValue(Description = "Enum.TabBarStyle.MultiRow")]
        MultiRow = 0,
        [EnumValue(Description = "Enum.TabBarStyle.ScrollButton")]
        ScrollButton = 1,
    }
}

namespace Poderosa.Connection
{
    /// <summary>
    /// Predicate over a connection tag, for picking out the tags that meet a condition.
    /// </summary>
    public delegate bool TagCondition(ConnectionTag pane);
}
