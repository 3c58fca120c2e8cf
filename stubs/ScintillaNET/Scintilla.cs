// Stand-in for the ScintillaNET editor control (the library is not served). Only the members the
// generic file editor (086 ScintillaTextEditor, MainForm) calls: a multi-line WinForms TextBox that
// keeps the text, the selection, indicator marks, fold state, undo snapshots and the display
// settings as plain data. It has no lexer and colours nothing; the one thing a lexer gives its
// callers, the fold level of a line, is worked out from the RAPID block keywords when the language
// is "rapid" (every other language has no folds).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ScintillaNET.Configuration;

namespace ScintillaNET
{
    public enum SmartIndent { None, Simple }
    public enum WhitespaceMode { Invisible, VisibleAlways }
    public enum IndicatorStyle { Plain, Squiggle, Box }
    public enum Lexer { Null, Sql }
    public enum EndOfLineMode { Crlf, CR, LF }

    [Flags]
    public enum SearchFlags { Empty = 0, WholeWord = 2, MatchCase = 4 }

    public class Scintilla : TextBox
    {
        /// <summary>Indicator number, start and length of every indicator mark.</summary>
        internal readonly List<int[]> IndicatorMarks = new List<int[]>();
        internal readonly HashSet<int> CollapsedLines = new HashSet<int>();
        private int _lastStart = -1, _lastLength = -1;

        public event EventHandler SelectionChanged;

        public Scintilla()
        {
            Multiline = true;
            AcceptsReturn = true;
            WordWrap = false;
            ScrollBars = ScrollBars.Both;
            HideSelection = false;
            Selection = new Selection(this);
            Lines = new LineCollection(this);
            UndoRedo = new UndoRedo(this);
            FindReplace = new FindReplace(this);
            GoTo = new GoTo(this);
            NativeInterface = new NativeInterface(this);
        }

        public Selection Selection { get; }
        public new LineCollection Lines { get; }
        public UndoRedo UndoRedo { get; }
        public FindReplace FindReplace { get; }
        public GoTo GoTo { get; }
        public NativeInterface NativeInterface { get; }
        public Indentation Indentation { get; } = new Indentation();
        public Whitespace Whitespace { get; } = new Whitespace();
        public MarginCollection Margins { get; } = new MarginCollection();
        public IndicatorCollection Indicators { get; } = new IndicatorCollection();
        public StyleCollection Styles { get; } = new StyleCollection();
        public Lexing Lexing { get; } = new Lexing();
        public ConfigurationManager ConfigurationManager { get; } = new ConfigurationManager();
        public EndOfLine EndOfLine { get; } = new EndOfLine();
        public CallTip CallTip { get; } = new CallTip();

        /// <summary>The caret position.</summary>
        public int CurrentPos
        {
            get { return SelectionStart + SelectionLength; }
            set { Select(Math.Max(0, Math.Min(value, TextLength)), 0); }
        }

        public Range GetRange()
        {
            return new Range(this, 0, TextLength);
        }

        /// <summary>The word (letters, digits, '_') around the position, or "".</summary>
        public string GetWordFromPosition(int position)
        {
            string text = Text;
            int start = Math.Max(0, Math.Min(position, text.Length)), end = start;
            while (start > 0 && IsWordChar(text[start - 1])) start--;
            while (end < text.Length && IsWordChar(text[end])) end++;
            return text.Substring(start, end - start);
        }

        internal static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        protected virtual void OnSelectionChanged(EventArgs e)
        {
            SelectionChanged?.Invoke(this, e);
        }

        private void CheckSelection()
        {
            if (SelectionStart != _lastStart || SelectionLength != _lastLength)
            {
                _lastStart = SelectionStart;
                _lastLength = SelectionLength;
                OnSelectionChanged(EventArgs.Empty);
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            UndoRedo.TextChanged();
            base.OnTextChanged(e);
            CheckSelection();
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            CheckSelection();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            CheckSelection();
        }

        /// <summary>
        /// Fold level of every line: 1024 at the top, one more inside each RAPID routine or
        /// statement block; the closing line and ELSE/CASE lines stand at the level of their
        /// opening line. MODULE does not fold.
        /// </summary>
        internal int[] FoldLevels(out bool[] headers)
        {
            string[] lines = Lines.Select(l => l.Text.Trim()).ToArray();
            int[] levels = new int[lines.Length];
            headers = new bool[lines.Length];
            int level = 1024;
            for (int i = 0; i < lines.Length; i++)
            {
                string first = Regex.Match(lines[i], @"^[A-Za-z_]+").Value.ToUpperInvariant();
                if (ConfigurationManager.Language != "rapid" || first.Length == 0)
                {
                    levels[i] = level;
                }
                else if (first.StartsWith("END") && first != "ENDMODULE" && level > 1024)
                {
                    levels[i] = --level;
                }
                else if (first == "ELSE" || first == "ELSEIF" || first == "CASE" || first == "DEFAULT")
                {
                    levels[i] = Math.Max(1024, level - 1);
                }
                else
                {
                    levels[i] = level;
                    bool opens = Regex.IsMatch(first, "^(PROC|FUNC|TRAP|RECORD|FOR|WHILE|TEST)$")
                        || (first == "IF" && Regex.IsMatch(lines[i], @"\bTHEN\s*$", RegexOptions.IgnoreCase))
                        || (Regex.IsMatch(first, "^(LOCAL|TASK)$") && Regex.IsMatch(lines[i], @"^\w+\s+(PROC|FUNC|TRAP|RECORD)\b", RegexOptions.IgnoreCase));
                    if (opens)
                    {
                        headers[i] = true;
                        level++;
                    }
                }
            }
            return levels;
        }
    }

    /// <summary>One line of the text, its line ending included; it follows the text as it changes.</summary>
    public class Line
    {
        private readonly Scintilla _editor;

        internal Line(Scintilla editor, int number)
        {
            _editor = editor;
            Number = number;
        }

        public int Number { get; }
        public int StartPosition => _editor.Lines.Bounds()[Number][0];
        public int Length => _editor.Lines.Bounds()[Number][1];
        public int EndPosition => StartPosition + Length;
        public string Text => _editor.Text.Substring(StartPosition, Length);

        /// <summary>Position of the first character after the leading blanks.</summary>
        public int IndentPosition => StartPosition + LeadingBlanks().Length;

        /// <summary>Columns of the leading blanks (a tab goes to the next tab stop); setting it rewrites them.</summary>
        public int Indentation
        {
            get
            {
                int columns = 0, tab = Math.Max(1, _editor.Indentation.TabWidth);
                foreach (char c in LeadingBlanks())
                {
                    columns = c == '\t' ? (columns / tab + 1) * tab : columns + 1;
                }
                return columns;
            }
            set
            {
                int columns = Math.Max(0, value), tab = Math.Max(1, _editor.Indentation.TabWidth);
                string blanks = _editor.Indentation.UseTabs
                    ? new string('\t', columns / tab) + new string(' ', columns % tab)
                    : new string(' ', columns);
                string text = _editor.Text;
                int blanksLength = LeadingBlanks().Length;
                _editor.Text = text.Substring(0, StartPosition) + blanks + text.Substring(StartPosition + blanksLength);
            }
        }

        public int FoldLevel => _editor.FoldLevels(out _)[Number];
        public bool IsFoldPoint
        {
            get
            {
                _editor.FoldLevels(out bool[] headers);
                return headers[Number];
            }
        }
        public bool FoldExpanded => !_editor.CollapsedLines.Contains(Number);

        public void ToggleFoldExpanded()
        {
            if (!_editor.CollapsedLines.Remove(Number))
            {
                _editor.CollapsedLines.Add(Number);
            }
        }

        private string LeadingBlanks()
        {
            string text = Text;
            int i = 0;
            while (i < text.Length && (text[i] == ' ' || text[i] == '\t')) i++;
            return text.Substring(0, i);
        }
    }

    public class LineCollection : IEnumerable<Line>
    {
        private readonly Scintilla _editor;

        internal LineCollection(Scintilla editor)
        {
            _editor = editor;
        }

        public int Count => Bounds().Count;
        public Line this[int index] => new Line(_editor, index);

        public Line FromPosition(int position)
        {
            List<int[]> bounds = Bounds();
            int number = bounds.FindLastIndex(b => b[0] <= position);
            return new Line(_editor, Math.Max(0, number));
        }

        /// <summary>
        /// Start and length of each line: the text split after each "\r\n", "\n" or lone "\r";
        /// the last line may be empty.
        /// </summary>
        internal List<int[]> Bounds()
        {
            string text = _editor.Text;
            var bounds = new List<int[]>();
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\n' || (text[i] == '\r' && (i + 1 == text.Length || text[i + 1] != '\n')))
                {
                    bounds.Add(new[] { start, i + 1 - start });
                    start = i + 1;
                }
            }
            bounds.Add(new[] { start, text.Length - start });
            return bounds;
        }

        public IEnumerator<Line> GetEnumerator()
        {
            return Enumerable.Range(0, Count).Select(i => new Line(_editor, i)).ToList().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A stretch of the text; indicators are kept as marks over it.</summary>
    public class Range
    {
        private readonly Scintilla _editor;

        internal Range(Scintilla editor, int start, int end)
        {
            _editor = editor;
            Start = start;
            End = end;
        }

        public int Start { get; }
        public int End { get; }
        public int Length => End - Start;
        public string Text => _editor.Text.Substring(Start, Length);

        public void SetIndicator(int indicator)
        {
            _editor.IndicatorMarks.Add(new[] { indicator, Start, Length });
        }

        public void ClearIndicator(int indicator)
        {
            _editor.IndicatorMarks.RemoveAll(m => m[0] == indicator && m[1] < End && m[1] + m[2] > Start);
        }
    }

    public class Selection
    {
        private readonly Scintilla _editor;

        internal Selection(Scintilla editor)
        {
            _editor = editor;
        }

        public Color BackColor { get; set; } = SystemColors.Highlight;
        public Color BackColorUnfocused { get; set; }
        public int Start => _editor.SelectionStart;
        public int Length => _editor.SelectionLength;
        public string Text => _editor.SelectedText;
        public Range Range => new Range(_editor, Start, Start + Length);
    }

    /// <summary>Undo and redo over snapshots of the text; an undo action is one step.</summary>
    public class UndoRedo
    {
        private readonly Scintilla _editor;
        private readonly Stack<string> _undo = new Stack<string>();
        private readonly Stack<string> _redo = new Stack<string>();
        private string _last = string.Empty;
        private int _action;
        private bool _restoring;

        internal UndoRedo(Scintilla editor)
        {
            _editor = editor;
        }

        public bool CanUndo => _undo.Count > 0;
        public bool CanRedo => _redo.Count > 0;

        internal void TextChanged()
        {
            string text = _editor.Text;
            if (!_restoring && _action == 0 && text != _last)
            {
                _undo.Push(_last);
                _redo.Clear();
            }
            if (_action == 0)
            {
                _last = text;
            }
        }

        public void BeginUndoAction()
        {
            _action++;
        }

        public void EndUndoAction()
        {
            if (_action > 0 && --_action == 0)
            {
                TextChanged();
            }
        }

        public void EmptyUndoBuffer()
        {
            _undo.Clear();
            _redo.Clear();
            _last = _editor.Text;
        }

        public void Undo()
        {
            if (CanUndo)
            {
                _redo.Push(_editor.Text);
                Restore(_undo.Pop());
            }
        }

        public void Redo()
        {
            if (CanRedo)
            {
                _undo.Push(_editor.Text);
                Restore(_redo.Pop());
            }
        }

        private void Restore(string text)
        {
            _restoring = true;
            try
            {
                _editor.Text = text;
                _editor.Modified = true;
            }
            finally
            {
                _restoring = false;
            }
            _last = text;
        }
    }

    /// <summary>Finds text; the find window searches forward from the caret and selects the hit.</summary>
    public class FindReplace
    {
        private readonly Scintilla _editor;
        private readonly TextBox _what = new TextBox { Dock = DockStyle.Fill };

        internal FindReplace(Scintilla editor)
        {
            _editor = editor;
            var findNext = new Button { Text = "Find next", Dock = DockStyle.Right };
            findNext.Click += (s, e) => FindNext(_what.Text);
            Window = new Form { Text = "Find", Size = new Size(360, 70), FormBorderStyle = FormBorderStyle.FixedToolWindow, ShowInTaskbar = false };
            Window.Controls.Add(_what);
            Window.Controls.Add(findNext);
            Window.AcceptButton = findNext;
            Window.FormClosing += (s, e) =>
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    Window.Hide();
                }
            };
        }

        public Form Window { get; }

        public List<Range> FindAll(string text, SearchFlags flags)
        {
            var found = new List<Range>();
            if (string.IsNullOrEmpty(text))
            {
                return found;
            }
            string pattern = Regex.Escape(text);
            if ((flags & SearchFlags.WholeWord) != 0)
            {
                pattern = @"(?<![\w])" + pattern + @"(?![\w])";
            }
            RegexOptions options = (flags & SearchFlags.MatchCase) != 0 ? RegexOptions.None : RegexOptions.IgnoreCase;
            foreach (Match m in Regex.Matches(_editor.Text, pattern, options))
            {
                found.Add(new Range(_editor, m.Index, m.Index + m.Length));
            }
            return found;
        }

        public void ShowFind()
        {
            _what.Text = _editor.SelectedText;
            if (!Window.Visible)
            {
                Window.Show(_editor.FindForm());
            }
            Window.Activate();
        }

        private void FindNext(string text)
        {
            Range next = FindAll(text, SearchFlags.Empty).FirstOrDefault(r => r.Start >= _editor.CurrentPos)
                ?? FindAll(text, SearchFlags.Empty).FirstOrDefault();
            if (next != null)
            {
                _editor.Select(next.Start, next.Length);
                _editor.ScrollToCaret();
            }
        }
    }

    public class GoTo
    {
        private readonly Scintilla _editor;

        internal GoTo(Scintilla editor)
        {
            _editor = editor;
        }

        /// <summary>Puts the caret at the start of the 0-based line.</summary>
        public void Line(int number)
        {
            if (number >= 0 && number < _editor.Lines.Count)
            {
                _editor.Select(_editor.Lines[number].StartPosition, 0);
                _editor.ScrollToCaret();
            }
        }
    }

    /// <summary>The direct calls the editor makes: indicator fills on the current indicator.</summary>
    public class NativeInterface
    {
        private readonly Scintilla _editor;
        private int _indicator;

        internal NativeInterface(Scintilla editor)
        {
            _editor = editor;
        }

        public void SetIndicatorCurrent(int indicator)
        {
            _indicator = indicator;
        }

        public void IndicatorFillRange(int position, int length)
        {
            _editor.IndicatorMarks.Add(new[] { _indicator, position, length });
        }
    }

    /// <summary>The tip text and where it was asked for; nothing pops up.</summary>
    public class CallTip
    {
        public string Message { get; private set; }
        public int Position { get; private set; }

        public void Show(string message, int position, int highlightStart, int highlightEnd)
        {
            Message = message;
            Position = position;
        }
    }

    public class Indentation
    {
        public SmartIndent SmartIndentType { get; set; }
        public bool UseTabs { get; set; }
        public bool TabIndents { get; set; }
        public int IndentWidth { get; set; } = 4;
        public int TabWidth { get; set; } = 4;
    }

    public class Whitespace
    {
        public WhitespaceMode Mode { get; set; }
        public Color ForeColor { get; set; }
    }

    public class Margin
    {
        public int Width { get; set; }
        public int AutoToggleMarkerNumber { get; set; } = -1;
        public bool IsClickable { get; set; }
    }

    public class MarginCollection
    {
        public Margin Margin0 { get; } = new Margin();
        public Margin Margin1 { get; } = new Margin();
        public Margin Margin2 { get; } = new Margin();
    }

    public class Indicator
    {
        public IndicatorStyle Style { get; set; }
        public Color Color { get; set; }
    }

    public class IndicatorCollection
    {
        private readonly Dictionary<int, Indicator> _indicators = new Dictionary<int, Indicator>();

        public Indicator this[int number]
        {
            get
            {
                if (!_indicators.TryGetValue(number, out Indicator indicator))
                {
                    _indicators[number] = indicator = new Indicator();
                }
                return indicator;
            }
        }
    }

    public class Style
    {
        public float Size { get; set; }
        public Color BackColor { get; set; }
    }

    public class StyleCollection
    {
        public Style BraceBad { get; } = new Style();
        public Style BraceLight { get; } = new Style();
        public Style ControlChar { get; } = new Style();
        public Style Default { get; } = new Style();
        public Style IndentGuide { get; } = new Style();
        public Style LastPredefined { get; } = new Style();
        public Style LineNumber { get; } = new Style();
        public Style Max { get; } = new Style();
    }

    public class Lexing
    {
        public Lexer Lexer { get; set; }
    }

    public class EndOfLine
    {
        public EndOfLineMode Mode { get; set; }
    }
}

namespace ScintillaNET.Configuration
{
    public enum ConfigurationLoadOrder { BuiltInCustomUser, BuiltInUserCustom }

    /// <summary>The language set by the editor and the custom language file it points at.</summary>
    public class ConfigurationManager
    {
        public ConfigurationLoadOrder LoadOrder { get; set; }
        public string Language { get; set; } = "null";
        public string CustomLocation { get; set; }
    }
}
