/*
 * Enumerations for text handling: how characters are grouped by byte width, which line ending
 * closed a line, how far a selection extends, where a colour comes from, and the stages of a
 * selection.
 */
using System;
using Poderosa.View;

namespace Poderosa.Text {
    //対象文字の区切り方
    public enum CharGroup {
        SingleByte, //1byte character
        TwoBytes,   //JIS X 0208 etc
    }

    public enum EOLType {
        /// <summary>
        /// 改行でない
        /// </summary>
        Continue,
        /// <summary>
        /// CRLF
        /// </summary>
        CRLF,
        /// <summary>
        /// CR
        /// </summary>
        CR,
        /// <summary>
        /// LF
        /// </summary>
        LF
    }

    #region IViewLayout
    /// <summary>
    /// Numbered by order from 0, so Char is the default range.
    /// </summary>
    public enum RangeType {
        /// <summary>
        /// 先頭文字のみ
        /// </summary>
        Char,

        /// <summary>
        /// 単語
        /// </summary>
        Word,

        /// <summary>
        /// 行全体
        /// </summary>
        Line
    }
    #endregion

    #region Color system
    internal enum ColorType {
        DefaultBack, DefaultText,Custom
    }
    #endregion

    /// <summary>
    /// Empty is 0 by order, so a SelectionState that was never set means no selection.
    /// </summary>
    public enum SelectionState {
        /// <summary>
        /// 選択が起きていない
        /// </summary>
        Empty,
        /// <summary>
        /// 選択開始位置が決まっている 終了位置は可変
        /// </summary>
        Pivot,
        /// <summary>
        /// 選択終了位置は可変
        /// </summary>
        Expansion,
        /// <summary>
        /// 選択範囲が決定
        /// </summary>
        Fixed
    }
}
