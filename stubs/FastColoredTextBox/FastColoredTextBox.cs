// Stand-in for the FastColoredTextBox code editor control (the library is not served). Only the
// members 054 CcControl and 034 CcEditor call: a RichTextBox whose text ranges can be coloured by regular
// expression, and whose TextChanged event hands the changed range to the handler.
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace FastColoredTextBoxNS
{
    public class FastColoredTextBox : RichTextBox
    {
        private bool _styling;

        public FastColoredTextBox()
        {
            Multiline = true;
            WordWrap = false;
            AcceptsTab = true;
            Font = new Font(FontFamily.GenericMonospace, 9.75f);
        }

        /// <summary>Layout settings the 034 CcEditor designer assigns; kept, as the text box has no glyph grid.</summary>
        public Size AutoScrollMinSize { get; set; }
        public Brush BackBrush { get; set; }
        public int CharHeight { get; set; } = 14;
        public int CharWidth { get; set; } = 8;
        public Color DisabledColor { get; set; }
        public bool IsReplaceMode { get; set; }
        public Padding Paddings { get; set; }

        /// <summary>Zoom in percent.</summary>
        public int Zoom
        {
            get { return (int)Math.Round(ZoomFactor * 100); }
            set { ZoomFactor = value / 100f; }
        }

        /// <summary>Brackets the editor pairs; '\0' switches a pair off.</summary>
        public char LeftBracket { get; set; } = '(';
        public char RightBracket { get; set; } = ')';
        public char LeftBracket2 { get; set; } = '{';
        public char RightBracket2 { get; set; } = '}';

        /// <summary>Raised after each text change with the range that changed (the whole text).</summary>
        public new event EventHandler<TextChangedEventArgs> TextChanged;

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (!_styling)
            {
                TextChanged?.Invoke(this, new TextChangedEventArgs(new Range(this, 0, TextLength)));
            }
        }

        /// <summary>
        /// Colours [start, start+length) with the style, keeping the caret and selection.
        /// </summary>
        internal void Colour(int start, int length, TextStyle style)
        {
            int selStart = SelectionStart, selLength = SelectionLength;
            _styling = true;
            try
            {
                Select(start, length);
                SelectionColor = style?.ForeColor ?? ForeColor;
                SelectionBackColor = style?.BackgroundColor ?? BackColor;
                SelectionFont = new Font(Font, style?.FontStyle ?? FontStyle.Regular);
                Select(selStart, selLength);
            }
            finally
            {
                _styling = false;
            }
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(Range changedRange)
        {
            ChangedRange = changedRange;
        }

        public Range ChangedRange { get; private set; }
    }

    public abstract class Style
    {
    }

    public class TextStyle : Style
    {
        public TextStyle(Brush foreBrush, Brush backgroundBrush, FontStyle fontStyle)
        {
            ForeColor = (foreBrush as SolidBrush)?.Color;
            BackgroundColor = (backgroundBrush as SolidBrush)?.Color;
            FontStyle = fontStyle;
        }

        public Color? ForeColor { get; private set; }
        public Color? BackgroundColor { get; private set; }
        public FontStyle FontStyle { get; private set; }
    }

    /// <summary>
    /// A span of the editor's text.
    /// </summary>
    public class Range
    {
        private readonly FastColoredTextBox _textBox;
        private readonly int _start;
        private readonly int _end;

        public Range(FastColoredTextBox textBox, int start, int end)
        {
            _textBox = textBox;
            _start = start;
            _end = end;
        }

        public string Text => _textBox.Text.Substring(_start, _end - _start);

        /// <summary>
        /// Takes the given styles off the range (back to the editor's plain text).
        /// </summary>
        public void ClearStyle(params Style[] styles)
        {
            _textBox.Colour(_start, _end - _start, null);
        }

        /// <summary>
        /// Colours every match of the pattern in the range; where the pattern has a group named
        /// "range", only that group.
        /// </summary>
        public void SetStyle(Style style, string regexPattern, RegexOptions options = RegexOptions.None)
        {
            var regex = new Regex(regexPattern, options);
            var rangeGroup = regex.GroupNumberFromName("range");
            foreach (Match match in regex.Matches(Text))
            {
                var group = rangeGroup >= 0 && match.Groups[rangeGroup].Success ? (Capture)match.Groups[rangeGroup] : match;
                if (group.Length > 0)
                {
                    _textBox.Colour(_start + group.Index, group.Length, style as TextStyle);
                }
            }
        }
    }
}
