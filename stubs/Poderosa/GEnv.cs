/*
 * Stand-in for the Poderosa terminal library's process-wide state and options: GEnv with the
 * options, the main window handle, the open connections and the text selection; the option
 * classes; the enum description attributes; and the library namespaces that the product's
 * Poderosa files import and nothing here fills.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Poderosa.Config;
using Poderosa.Connection;

namespace Poderosa
{
    public static class GEnv
    {
        public static ContainerOptions Options { get; set; }
        public static InterThreadUIService InterThreadUIService { get; private set; }
        public static List<ConnectionTag> Connections { get; private set; }
        public static TextSelection TextSelection { get; private set; }

        public static void Init()
        {
            InterThreadUIService = new InterThreadUIService();
            Connections = new List<ConnectionTag>();
            TextSelection = new TextSelection();
        }
    }

    public class InterThreadUIService
    {
        public IntPtr MainFrameHandle { get; set; }
    }

    /// <summary>
    /// The lines selected in a terminal pane, from the first to the last line dragged over.
    /// </summary>
    public class TextSelection
    {
        private Text.TerminalDocument _document;
        private int _first, _last;

        public bool IsEmpty
        {
            get { return _document == null; }
        }

        internal void Select(Text.TerminalDocument document, int from, int to)
        {
            _document = document;
            _first = Math.Max(0, Math.Min(from, to));
            _last = Math.Max(from, to);
        }

        internal bool Contains(Text.TerminalDocument document, int line)
        {
            return document == _document && line >= _first && line <= _last;
        }

        public string GetSelectedText()
        {
            if (IsEmpty) return string.Empty;
            return string.Join("\r\n", _document.Lines.Skip(_first).Take(_last - _first + 1).Select(l => l.ToString().TrimEnd()));
        }

        public void Clear()
        {
            _document = null;
        }
    }
}

namespace Poderosa.Config
{
    public class CommonOptions
    {
        /// <summary>
        /// Empty draws the caret in the text colour.
        /// </summary>
        public Color CaretColor { get; set; }
        public CaretType CaretType { get; set; }
        public bool BeepOnBellChar { get; set; }

        /// <summary>
        /// A line typed in the terminal that starts with this word downloads the file named after it.
        /// </summary>
        public string SCPCommand { get; set; }

        /// <summary>
        /// Lines kept for scrolling back.
        /// </summary>
        public int TerminalBufferSize { get; set; }
    }

    public class ContainerOptions : CommonOptions
    {
        public void Init()
        {
            CaretColor = Color.Empty;
            CaretType = CaretType.Box | CaretType.Blink;
            BeepOnBellChar = true;
            SCPCommand = string.Empty;
            TerminalBufferSize = 1000;
        }
    }
}

namespace Poderosa.Toolkit
{
    /// <summary>
    /// Marks an enum whose members carry description keys.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public class EnumDescAttribute : Attribute
    {
        public EnumDescAttribute(Type type)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class EnumValueAttribute : Attribute
    {
        public string Description { get; set; }
    }
}

namespace Poderosa.Serializing { }
namespace Poderosa.Commands { }
namespace Poderosa.Util { }
namespace Poderosa.View { }
namespace Poderosa.Forms { }
