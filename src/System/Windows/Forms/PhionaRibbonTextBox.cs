/*
 * A labelled input box on the ribbon. Clicking the box lays a text box over it for editing; every
 * change of the text raises TextBoxTextChanged, and Return, Escape or leaving the box ends the
 * edit.
 */
using System.Drawing;

namespace System.Windows.Forms
{
    using Size = System.Drawing.Size;

    /// <summary>
    /// Draws a label and a fixed 80 by 20 box at the right end of the item, and a click in the
    /// box's text part lays a real TextBox over it on the canvas. Each edit passes through the
    /// virtual OnEditorText, which by default stores the text through TextBoxText. That setter
    /// ignores unchanged text, updates an open editor, redraws and raises the event. Subclasses can
    /// narrow TextBoxBounds to keep room inside the box, and EndEdit clears the editor field before
    /// removing the control.
    /// </summary>
    public class PhionaRibbonTextBox : PhionaRibbonItem
    {
        protected const int BoxWidth = 80;
        protected const int BoxHeight = 20;
        protected Rectangle m_boxBounds;
        private string m_text;
        private TextBox m_editor;

        public event EventHandler TextBoxTextChanged;

        public PhionaRibbonTextBox(string label, string text)
        {
            Text = label;
            m_text = text ?? string.Empty;
            CalcIndividualWidth = true;
            TextAlignment = TextAlignment.West;
        }

        public string TextBoxText
        {
            get { return m_text; }
            set
            {
                value = value ?? string.Empty;
                // Equal text returns here, so assigning the current value raises no event and
                // causes no redraw.
                if (m_text == value) return;
                m_text = value;
                // Keeps an open editor in step with the value that was stored, which a subclass
                // may have changed from what was typed.
                if (m_editor != null && m_editor.Text != value) m_editor.Text = value;
                RedrawItem();
                if (TextBoxTextChanged != null) TextBoxTextChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The part of the box that shows the text.
        /// </summary>
        protected virtual Rectangle TextBoxBounds
        {
            get { return m_boxBounds; }
        }

        public override Size MeasureSize(object sender, RibbonElementMeasureSizeEventArgs e)
        {
            if (!Visible) return base.MeasureSize(sender, e);
            int label = DisplayText ? MeasureTextSize(e.Graphics).Width : 0;
            // Label width plus the box plus both margins counted twice; a 40-pixel label with left
            // and right margins of 3 gives 40 + 80 + 12 = 132.
            SetLastMeasuredSize(new Size(label + BoxWidth + Owner.ItemMargin.Horizontal * 2, DefItemSize.Height));
            return LastMeasuredSize;
        }

        public override void SetBounds(Rectangle bounds)
        {
            base.SetBounds(bounds);
            if (!Visible || Owner == null) return;
            // The box sits against the right margin and is centred vertically; for an item 30 high
            // at top 10, the 20-high box starts at top 15.
            m_boxBounds = new Rectangle(Bounds.Right - Owner.ItemMargin.Right - BoxWidth, Bounds.Top + (Bounds.Height - BoxHeight) / 2, BoxWidth, BoxHeight);
            // The label's area ends one left margin before the box, so long text stops short of
            // the box instead of running under it.
            _textBounds = Rectangle.FromLTRB(_textBounds.Left, _textBounds.Top, m_boxBounds.Left - Owner.ItemMargin.Left, _textBounds.Bottom);
            if (m_editor != null) m_editor.Bounds = TextBoxBounds;
        }

        public override void OnPaint(object sender, RibbonElementPaintEventArgs e)
        {
            base.OnPaint(sender, e);
            if (!Visible || Owner == null) return;
            e.Graphics.FillRectangle(Enabled ? Brushes.White : SystemBrushes.Control, m_boxBounds);
            e.Graphics.DrawRectangle(Pens.Gray, m_boxBounds.X, m_boxBounds.Y, m_boxBounds.Width - 1, m_boxBounds.Height - 1);
            TextRenderer.DrawText(e.Graphics, m_text, Owner.Font, TextBoxBounds, Enabled ? Color.Black : System.Drawing.SystemColors.GrayText,
                                  TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        public override void OnClick(MouseEventArgs e)
        {
            base.OnClick(e);
            if (Enabled && !Static && TextBoxBounds.Contains(e.Location))
                StartEdit();
        }

        /// <summary>
        /// Takes text typed into the box.
        /// </summary>
        protected virtual void OnEditorText(string text)
        {
            TextBoxText = text;
        }

        private void StartEdit()
        {
            // A click while an editor is already open, or with no canvas to host it, does nothing.
            if (m_editor != null || Canvas == null) return;
            m_editor = new TextBox();
            m_editor.Bounds = TextBoxBounds;
            m_editor.Font = Owner.Font;
            m_editor.Text = m_text;
            // The null check drops text changes that arrive after EndEdit has cleared the field.
            m_editor.TextChanged += delegate { if (m_editor != null) OnEditorText(m_editor.Text); };
            m_editor.KeyDown += delegate(object s, KeyEventArgs k)
            {
                if (k.KeyCode == Keys.Return || k.KeyCode == Keys.Escape) EndEdit();
            };
            m_editor.LostFocus += delegate { EndEdit(); };
            Canvas.Controls.Add(m_editor);
            m_editor.Focus();
        }

        private void EndEdit()
        {
            if (m_editor == null) return;
            TextBox editor = m_editor;
            // The field is cleared before the control is removed, so any EndEdit re-entered during
            // removal finds no editor and returns at once.
            m_editor = null;
            if (editor.Parent != null) editor.Parent.Controls.Remove(editor);
            editor.Dispose();
            // The box shows the value kept, which a spinner may have corrected.
            RedrawItem();
        }
    }
}
