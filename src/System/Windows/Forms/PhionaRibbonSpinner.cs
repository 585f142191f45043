/*
 * A labelled number box with up and down arrows. The arrows step the value by the step size and
 * typing sets it; the value stays within its range, and each change raises TextBoxTextChanged.
 */
using System.Drawing;
using System.Text.RegularExpressions;

namespace System.Windows.Forms
{
    using Point = System.Drawing.Point;

    public class PhionaRibbonSpinner : PhionaRibbonTextBox
    {
        private const int ArrowWidth = 14;
        private int m_min;
        private int m_max;
        private int m_step;

        public PhionaRibbonSpinner(string label, int value, int min, int max, int step)
            : base(label, value.ToString())
        {
            m_min = min;
            m_max = max;
            m_step = step;
        }

        public int Value
        {
            get
            {
                int value;
                return int.TryParse(TextBoxText, out value) ? value : m_min;
            }
            set
            {
                TextBoxText = Math.Max(m_min, Math.Min(m_max, value)).ToString();
            }
        }

        /// <summary>
        /// Takes the numbers in text as minimum, maximum and, where a third is given, step; a dash
        /// between two numbers separates them ("0-50").
        /// </summary>
        public void SetRange(string text)
        {
            MatchCollection numbers = Regex.Matches(text ?? string.Empty, @"(?<!\d)-?\d+");
            if (numbers.Count < 2) return;
            m_min = int.Parse(numbers[0].Value);
            m_max = int.Parse(numbers[1].Value);
            if (numbers.Count > 2) m_step = int.Parse(numbers[2].Value);
            Value = Value;
        }

        private Rectangle UpBounds
        {
            get { return new Rectangle(m_boxBounds.Right - ArrowWidth, m_boxBounds.Top, ArrowWidth, m_boxBounds.Height / 2); }
        }

        private Rectangle DownBounds
        {
            get { return new Rectangle(m_boxBounds.Right - ArrowWidth, m_boxBounds.Top + m_boxBounds.Height / 2, ArrowWidth, m_boxBounds.Height - m_boxBounds.Height / 2); }
        }

        protected override Rectangle TextBoxBounds
        {
            get { return new Rectangle(m_boxBounds.Left, m_boxBounds.Top, m_boxBounds.Width - ArrowWidth, m_boxBounds.Height); }
        }

        /// <summary>
        /// Typed text counts once it is a number within the range.
        /// </summary>
        protected override void OnEditorText(string text)
        {
            int value;
            if (int.TryParse(text, out value) && value >= m_min && value <= m_max)
                Value = value;
        }

        public override void OnClick(MouseEventArgs e)
        {
            if (Enabled && UpBounds.Contains(e.Location))
                Value = Value + m_step;
            else if (Enabled && DownBounds.Contains(e.Location))
                Value = Value - m_step;
            else
                base.OnClick(e);
        }

        public override void OnPaint(object sender, RibbonElementPaintEventArgs e)
        {
            base.OnPaint(sender, e);
            if (!Visible || Owner == null) return;
            Brush brush = Enabled ? Brushes.Black : Brushes.Gray;
            Rectangle up = UpBounds, down = DownBounds;
            int cx = up.Left + up.Width / 2;
            e.Graphics.FillPolygon(brush, new[] { new Point(cx - 3, up.Bottom - 2), new Point(cx + 4, up.Bottom - 2), new Point(cx, up.Top + 2) });
            e.Graphics.FillPolygon(brush, new[] { new Point(cx - 3, down.Top + 2), new Point(cx + 4, down.Top + 2), new Point(cx, down.Bottom - 2) });
        }
    }
}
