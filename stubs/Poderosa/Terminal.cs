/*
 * Stand-in for the Poderosa terminal library's view: the document that keeps what the shell sent
 * as lines (control characters and the line-editing escape sequences applied, the others
 * dropped), the display profile, the terminal pane that draws the document and sends what is
 * typed, and the paste processor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Media;
using System.Text;
using System.Windows.Forms;
using Poderosa.Communication;
using Poderosa.Config;
using Poderosa.Connection;
using Poderosa.Text;

namespace Poderosa.Text
{
    public class GLine
    {
        internal GLine(string text)
        {
            Text = text.ToCharArray();
        }

        public char[] Text { get; private set; }
    }

    public class TerminalDocument
    {
        private enum State { Text, Escape, ControlSequence, OperatingSystemCommand }

        private readonly List<StringBuilder> _lines = new List<StringBuilder> { new StringBuilder() };
        private readonly StringBuilder _parameters = new StringBuilder();
        private State _state;

        internal List<StringBuilder> Lines
        {
            get { return _lines; }
        }

        /// <summary>
        /// The cursor's column in the last line.
        /// </summary>
        internal int Column { get; private set; }

        /// <summary>
        /// Columns of the screen: a character written past the last one starts a new line.
        /// </summary>
        internal int Width { get; set; }

        public GLine LastLine
        {
            get { lock (this) return new GLine(Current.ToString()); }
        }

        private StringBuilder Current
        {
            get { return _lines[_lines.Count - 1]; }
        }

        /// <summary>
        /// This stub acts only on the control characters below and on the few sequences Control
        /// handles. Colours, cursor addressing and every other escape sequence are read and
        /// dropped, unlike Poderosa, which emulates an xterm screen.
        /// </summary>
        internal void Write(char[] chars)
        {
            foreach (char c in chars)
            {
                switch (_state)
                {
                    case State.Escape:
                        _state = c == '[' ? State.ControlSequence : c == ']' ? State.OperatingSystemCommand : State.Text;
                        _parameters.Clear();
                        continue;
                    case State.ControlSequence:
                        if (c >= '@' && c <= '~')
                        {
                            _state = State.Text;
                            Control(c, _parameters.ToString());
                        }
                        else
                            _parameters.Append(c);
                        continue;
                    case State.OperatingSystemCommand:
                        if (c == '\a') _state = State.Text;
                        else if (c == '\x1b') _state = State.Escape;
                        continue;
                }
                switch (c)
                {
                    case '\x1b': _state = State.Escape; break;
                    case '\n': NewLine(); break;
                    case '\r': Column = 0; break;
                    case '\b': if (Column > 0) Column--; break;
                    case '\t': do Put(' '); while (Column % 8 != 0); break;
                    case '\a': if (GEnv.Options.BeepOnBellChar) SystemSounds.Beep.Play(); break;
                    default: if (c >= ' ') Put(c); break;
                }
            }
        }

        private void Put(char c)
        {
            if (Width > 0 && Column >= Width)
            {
                NewLine();
                Column = 0;
            }
            StringBuilder line = Current;
            while (line.Length < Column) line.Append(' ');
            if (Column < line.Length) line[Column] = c;
            else line.Append(c);
            Column++;
        }

        private void NewLine()
        {
            _lines.Add(new StringBuilder());
            if (_lines.Count > Math.Max(1, GEnv.Options.TerminalBufferSize))
                _lines.RemoveAt(0);
        }

        /// <summary>
        /// The sequences a shell's line editing sends: cursor left and right, erase in line, delete
        /// and insert characters, and clear screen.
        /// </summary>
        private void Control(char final, string parameters)
        {
            int n;
            if (!int.TryParse(parameters, out n) || n < 1) n = 1;
            StringBuilder line = Current;
            switch (final)
            {
                case 'C': Column += n; break;
                case 'D': Column = Math.Max(0, Column - n); break;
                case 'K':
                    if (parameters == "2") line.Clear();
                    else if (line.Length > Column) line.Length = Column;
                    break;
                case 'P': if (Column < line.Length) line.Remove(Column, Math.Min(n, line.Length - Column)); break;
                case '@': if (Column < line.Length) line.Insert(Column, new string(' ', n)); break;
                case 'J':
                    if (parameters == "2" || parameters == "3")
                    {
                        _lines.Clear();
                        _lines.Add(new StringBuilder());
                        Column = 0;
                    }
                    break;
            }
        }
    }
}

namespace Poderosa.Terminal
{
    /// <summary>
    /// Colours and font of a pane; an empty FontName or a FontSize of 0 leaves the pane's font as it is.
    /// </summary>
    public class RenderProfile
    {
        public RenderProfile()
        {
            BackColor = Color.White;
            ForeColor = Color.Black;
        }

        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public string FontName { get; set; }
        public string JapaneseFontName { get; set; }
        public float FontSize { get; set; }
        public bool UseClearType { get; set; }
    }

    public class TerminalPane : Control
    {
        private readonly IxbeZa.TerminalControl _control;
        private readonly RenderProfile _profile = new RenderProfile { FontName = "Courier New", FontSize = 9 };
        private readonly StringBuilder _typed = new StringBuilder();
        private ConnectionTag _tag;
        private int _scrollBack;
        private int _firstShown;
        private int _selectFrom = -1;
        private Font _font;
        private Size _cell;

        public TerminalPane(IxbeZa.TerminalControl control)
        {
            _control = control;
            DoubleBuffered = true;
            SetStyle(ControlStyles.Selectable, true);
            UpdateFont();
        }

        public ConnectionTag ConnectionTag
        {
            get { return _tag; }
        }

        public TerminalConnection Connection
        {
            get { return _tag == null ? null : _tag.Connection; }
        }

        public TerminalDocument Document
        {
            get { return _tag == null ? null : _tag.Receiver.Document; }
        }

        private RenderProfile Profile
        {
            get { return _tag == null ? _profile : _tag.RenderProfile; }
        }

        /// <summary>
        /// Columns and rows that fit the pane.
        /// </summary>
        public Size TerminalSize
        {
            get { return new Size(Math.Max(1, ClientSize.Width / _cell.Width), Math.Max(1, ClientSize.Height / _cell.Height)); }
        }

        public void Attach(ConnectionTag tag)
        {
            if (string.IsNullOrEmpty(tag.RenderProfile.FontName)) tag.RenderProfile.FontName = _profile.FontName;
            if (tag.RenderProfile.FontSize <= 0) tag.RenderProfile.FontSize = _profile.FontSize;
            _tag = tag;
            tag.Receiver.DataArrived += OnDataArrived;
            tag.Receiver.ChannelClosed += OnChannelClosed;
            UpdateFont();
            OnResize(EventArgs.Empty);
        }

        public void Detach()
        {
            if (_tag != null)
            {
                _tag.Receiver.DataArrived -= OnDataArrived;
                _tag.Receiver.ChannelClosed -= OnChannelClosed;
            }
            _tag = null;
            UpdateFont();
            Invalidate();
        }

        private void OnDataArrived(object sender, EventArgs e)
        {
            if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(Invalidate));
        }

        /// <summary>
        /// After `exit` the pane lets its connection go, so typing sends nothing and the next
        /// activation connects again.
        /// </summary>
        private void OnChannelClosed(object sender, EventArgs e)
        {
            if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(() =>
                {
                    if (_tag != null && _tag.Receiver == sender)
                        _control.Close();
                }));
        }

        /// <summary>
        /// Drops what was typed on the shell's command line (Ctrl+U).
        /// </summary>
        public void ClearLine()
        {
            _typed.Clear();
            if (Connection != null)
                Connection.WriteChars(new[] { '\x15' });
        }

        /// <summary>
        /// Ends scrolling back: the newest lines show again.
        /// </summary>
        public void CommitTransientScrollBar()
        {
            _scrollBack = 0;
        }

        public void ApplyRenderProfile(RenderProfile profile)
        {
            RenderProfile current = Profile;
            current.BackColor = profile.BackColor;
            current.ForeColor = profile.ForeColor;
            current.UseClearType = profile.UseClearType;
            if (!string.IsNullOrEmpty(profile.FontName)) current.FontName = profile.FontName;
            if (profile.FontSize > 0) current.FontSize = profile.FontSize;
            UpdateFont();
            OnResize(EventArgs.Empty);
        }

        /// <summary>
        /// Takes the current profile's font and measures its character cell, once per profile
        /// change rather than at every paint.
        /// </summary>
        private void UpdateFont()
        {
            if (_font != null) _font.Dispose();
            _font = new Font(Profile.FontName ?? _profile.FontName, Profile.FontSize > 0 ? Profile.FontSize : _profile.FontSize);
            Size size = TextRenderer.MeasureText("W", _font, Size.Empty, TextFormatFlags.NoPadding);
            _cell = new Size(Math.Max(1, size.Width), Math.Max(1, size.Height));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _font != null) _font.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            RenderProfile profile = Profile;
            e.Graphics.Clear(profile.BackColor);
            TerminalDocument document = Document;
            if (document == null) return;
            lock (document)
            {
                int last = Math.Max(0, document.Lines.Count - 1 - _scrollBack);
                _firstShown = Math.Max(0, last - TerminalSize.Height + 1);
                for (int i = _firstShown; i <= last; i++)
                {
                    Point at = new Point(0, (i - _firstShown) * _cell.Height);
                    Color color = profile.ForeColor;
                    if (GEnv.TextSelection.Contains(document, i))
                    {
                        using (Brush selected = new SolidBrush(profile.ForeColor))
                            e.Graphics.FillRectangle(selected, 0, at.Y, ClientSize.Width, _cell.Height);
                        color = profile.BackColor;
                    }
                    TextRenderer.DrawText(e.Graphics, document.Lines[i].ToString(), _font, at, color, TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix);
                }
                if (_scrollBack == 0)
                    DrawCaret(e.Graphics, new Rectangle(document.Column * _cell.Width, (last - _firstShown) * _cell.Height, _cell.Width, _cell.Height));
            }
        }

        private void DrawCaret(Graphics g, Rectangle cell)
        {
            ContainerOptions options = GEnv.Options;
            using (Pen pen = new Pen(options.CaretColor.IsEmpty ? Profile.ForeColor : options.CaretColor, 2))
            {
                // The Blink flag is masked off and ignored, so the caret here never blinks, unlike
                // Poderosa's pane, which blinks it when that flag is set.
                switch (options.CaretType & CaretType.StyleMask)
                {
                    case CaretType.Box: g.DrawRectangle(pen, cell.X, cell.Y, cell.Width - 1, cell.Height - 1); break;
                    case CaretType.Underline: g.DrawLine(pen, cell.Left, cell.Bottom - 1, cell.Right, cell.Bottom - 1); break;
                    default: g.DrawLine(pen, cell.Left + 1, cell.Top, cell.Left + 1, cell.Bottom); break;
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (Connection != null)
            {
                Document.Width = TerminalSize.Width;
                Connection.Resize(TerminalSize.Width, TerminalSize.Height);
            }
            Invalidate();
        }

        private int LineAt(int y)
        {
            return _firstShown + y / _cell.Height;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            if (e.Button == MouseButtons.Left && Document != null)
            {
                GEnv.TextSelection.Clear();
                _selectFrom = LineAt(e.Y);
                Invalidate();
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_selectFrom >= 0 && e.Button == MouseButtons.Left)
            {
                // Selection here covers whole lines from the line pressed to the line under the
                // mouse, not single characters as in Poderosa.
                GEnv.TextSelection.Select(Document, _selectFrom, Math.Min(LineAt(e.Y), Document.Lines.Count - 1));
                Invalidate();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _selectFrom = -1;
            base.OnMouseUp(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (Document != null)
            {
                _scrollBack = Math.Max(0, Math.Min(Document.Lines.Count - TerminalSize.Height, _scrollBack + e.Delta / 40));
                Invalidate();
            }
            base.OnMouseWheel(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right: case Keys.Tab: return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            string sequence = null;
            switch (e.KeyCode)
            {
                case Keys.Up: sequence = "\x1b[A"; break;
                case Keys.Down: sequence = "\x1b[B"; break;
                case Keys.Right: sequence = "\x1b[C"; break;
                case Keys.Left: sequence = "\x1b[D"; break;
                case Keys.Home: sequence = "\x1b[H"; break;
                case Keys.End: sequence = "\x1b[F"; break;
                case Keys.Delete: sequence = "\x1b[3~"; break;
            }
            if (sequence != null && Connection != null)
            {
                Send(sequence);
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Sends the typed character. A line that starts with the download command is not sent:
        /// the file named after the command is downloaded instead.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (Connection == null) return;
            char c = e.KeyChar;
            if (c == '\r')
            {
                string command = GEnv.Options.SCPCommand;
                string line = _typed.ToString().Trim();
                _typed.Clear();
                if (!string.IsNullOrEmpty(command) && line.StartsWith(command + " "))
                {
                    _control.FetchFile(line.Substring(command.Length).Trim());
                    e.Handled = true;
                    return;
                }
            }
            else if (c == '\b')
            {
                if (_typed.Length > 0) _typed.Length--;
            }
            else if (c >= ' ')
                _typed.Append(c);
            Send(c.ToString());
            e.Handled = true;
        }

        private void Send(string text)
        {
            CommitTransientScrollBar();
            Connection.WriteChars(text.ToCharArray());
        }
    }

    public class PasteProcessor
    {
        private readonly ConnectionTag _tag;
        private readonly string _text;

        public PasteProcessor(ConnectionTag tag, string text)
        {
            _tag = tag;
            _text = text;
        }

        /// <summary>
        /// Sends the text with each line ending as the Enter key.
        /// </summary>
        public void Perform()
        {
            _tag.Connection.WriteChars(_text.Replace("\r\n", "\r").Replace('\n', '\r').ToCharArray());
        }
    }
}
