/*
 * Implements a text-editing control that draws the document into an offscreen bitmap and draws a
 * blinking caret over it. Mouse and keyboard input become selection moves and document edits.
 * Pixel and text positions are converted by dividing by the character cell size and adding the
 * scrollbar values. A 333 ms timer drives the caret blink and measures how long the pointer has
 * rested. After a second the control shows a hover description, and Ctrl+Space opens completion or
 * argument popups. m_IntellisenseType records which popup is open, so keys reach it instead of the
 * caret. Most changes set m_bIsDirty and call Invalidate so that the next paint rebuilds the
 * bitmap.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.Controls.Editor;
using DRAVEVIO.Robotics.Paint.Collections;
using DRAVEVIO.Robotics.Paint.Rapid;
using Clipboard = System.Windows.Forms.Clipboard;

namespace DRAVEVIO.Robotics.Paint.Controls.Editor
{
    /// <summary>
    /// Windows.Forms control for source code edit. This control provide
    /// multi-line text editing with RAPID syntax highlighting with a very 
    /// light code parse. Within the RAPID module, the control implements
    /// document outline. 
    /// Intellisence features within the editor is limited to identify context,
    /// parameter tooltips and declared variables depending on the type of
    /// the instruction.
    /// </summary>
    public class EditorView : Rapid.Editor
    {
        /// <summary>
        /// Milliseconds the pointer must rest before ShowToolTip runs. With the 333 ms timer the
        /// counter first exceeds this on the fourth tick, at 1332 ms.
        /// </summary>
        private const int _ToolTipInitialDelay = 1000;

        /// <summary>
        /// The characters OnKeyPress inserts into the document. Any other typed character except
        /// Enter is ignored there.
        /// </summary>
        private const string Characters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ 01234567890" +
            "+-!\"§$%&/()[]{}=?'*':;,.<>_\\";

        /// <summary>
        /// Editor scroll directions.
        /// </summary>
        public enum ScrollDirection
        {
            Up,
            Down
        }

        /// <summary>
        /// Direction for ToggleHeaderFooter. Up only jumps from a footer to its header, Down only
        /// from a header to its footer, and Toggle jumps either way.
        /// </summary>
        private enum ToogleHeaderFooterStyle
        {
            Up,
            Down,
            Toggle
        }

        /// <summary>
        /// Popup list filled and positioned by ShowIntellisenseCombo. It is a child control laid
        /// over the text area and is hidden until a completion is requested.
        /// </summary>
        private IntellisenseListBox m_IntellisenseCombo;
        // Made with the object: the base constructor already resizes and paints this view.
        private ScrollBar _scrollbarV = new VScrollBar();
        /// <summary>
        /// Both scrollbars count in character cells, not pixels. Their values are the first visible
        /// column and line, and the ValueChanged handlers copy them into m_ViewOffset.
        /// </summary>
        private ScrollBar _scrollbarH = new HScrollBar();
        protected int m_WordSpacing;
        /// <summary>
        /// Cached image of the text area. Paint rebuilds it only while m_bIsDirty is set, and
        /// OnResize recreates it at the new client size.
        /// </summary>
        protected Bitmap m_bmpOffscreen;
        protected Timer m_Timer;
        /// <summary>
        /// Caret blink state. Each timer tick flips it, and input handlers force it to true so the
        /// caret appears immediately after a key or click.
        /// </summary>
        protected bool m_bCursorOn;
        protected ListView m_lvIntelliSense;
        protected string m_strToolTip;
        private bool m_bCtrl;
        private ToolTip m_toolTip;
        private System.ComponentModel.IContainer components;
        private bool m_bShift;
        /// <summary>
        /// Milliseconds the pointer has rested, counted up by the timer. Pointer movement resets it
        /// to 0. While a hover tooltip is shown it is -1, which stops counting and lets the next
        /// movement close the tooltip.
        /// </summary>
        private int m_nMouseStop;
        /// <summary>
        /// Last screen position of the pointer. MouseMove ignores events that report the same
        /// position, so they neither reset the hover counter nor change the selection.
        /// </summary>
        private Point m_MousePositionOld;
        /// <summary>
        /// The item the argument tip was built for. After every key press, UpdateIntellisenseInfo
        /// compares the context at the caret against it and closes the tip once the caret leaves
        /// it.
        /// </summary>
        private RapidItem m_IntellienseContext;
        /// <summary>
        /// Which popup is open: None, a hover ToolTip, a ParameterToolTip or the IntellisenseCombo
        /// list. Key handling and ShowToolTip read it to decide whether input goes to the popup or
        /// to the caret.
        /// </summary>
        private IntellisenseType m_IntellisenseType;

        /// <summary>
        /// Handles position changes within the text area.
        /// </summary>
        public event Handler<EditorView, TextPosition> CursorPositionChanged;

        /// <summary>
        /// Constructor for the editor.
        /// </summary>
        public EditorView()
        {
            // Creates m_toolTip, which HideToolTip uses, so this runs before any code that may
            // close popups.
            InitializeComponent();

            m_IntellisenseType = IntellisenseType.None;
            m_IntellisenseCombo = new IntellisenseListBox();
            this.Controls.Add(m_IntellisenseCombo);
            m_IntellisenseCombo.BringToFront();
            m_IntellisenseCombo.Hide();
            m_StringFormat = new StringFormat(StringFormat.GenericTypographic);
            EditorInitialize();
            // Records the current pointer position so a first MouseMove without real movement is
            // ignored.
            m_MousePositionOld = new Point(MousePosition.X, MousePosition.Y);
            m_bCtrl = false;
            m_bShift = false;
            this.Controls.Add(_scrollbarV);
            this.Controls.Add(_scrollbarH);
            _scrollbarH.ValueChanged += new EventHandler(m_ScrollbarH_ValueChanged);
            _scrollbarV.ValueChanged += new EventHandler(m_ScrollbarV_ValueChanged);
            m_nMouseStop = 0;
            this.MouseMove += new MouseEventHandler(EditorView_MouseMove);
            // UpdateScrollbars divides by the character width and height, so it runs here after
            // EditorInitialize and after both scrollbars are child controls.
            UpdateScrollbars();
            m_Timer = new Timer();
            // One 333 ms tick serves both the caret blink (about three toggles a second) and the
            // hover-delay counter in m_Timer_Tick.
            m_Timer.Interval = 333;
            m_Timer.Tick += new EventHandler(m_Timer_Tick);
            m_Timer.Enabled = true;
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            m_Timer.Stop();
        }

        /// <summary>
        /// Defines a control in read only mode. This mode will prevent all HID input.
        /// Default value is false.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool ReadOnly { get; set; }

        private void EditorView_MouseMove(object sender, MouseEventArgs e)
        {
            // A read-only view ignores pointer movement entirely: no hover reset and no drag
            // selection.
            if (this.ReadOnly) return;

            if (m_MousePositionOld == MousePosition) return;
            m_MousePositionOld = new Point(MousePosition.X, MousePosition.Y);
            // A negative counter means a hover tooltip is showing. Real movement closes it, and
            // resetting to 0 restarts the delay.
            if (m_nMouseStop < 0)
            {
                if (m_IntellisenseType == IntellisenseType.ToolTip)
                    HideToolTip();
            }
            m_nMouseStop = 0;

            // if left mouse button is down, drag is selected.
            if ((e.Button & MouseButtons.Left) != 0)
            {
                UpdateScrollbars();
                Point cursor = this.PointToClient(MousePosition);
                TextRange r = Selection;
                // While the left button is held only the selection end follows the pointer; the
                // start stays where the mouse went down. The row is y divided by the cell height
                // plus the first visible line. The column rounds the x offset past the margins
                // over the cell width, so a point past a cell's middle lands after it. For
                // example, with 8 px cells and a 40 px margin, x = 61 gives 21 / 8 = 2.625, which
                // rounds to 3, plus the horizontal scroll.
                r.End.Line = cursor.Y / m_sizeCharacter.Height + _scrollbarV.Value;
                r.End.Column = (int)Math.Round((double)(cursor.X - m_nIndicatorWidth - GetLineNumbersOffset()) /
                    m_sizeCharacter.Width ) + _scrollbarH.Value;
                Selection = r;
                m_bCursorOn = true;
                m_bIsDirty = true;
                // Listeners receive the selection start, which stays fixed during a drag.
                if (CursorPositionChanged != null)
                    CursorPositionChanged(this, Selection.Start);
            }
        }

        /// <inheritdoc />
        protected override bool IsInputKey(Keys keyData)
        {
            // Returning true makes WinForms deliver these keys to OnKeyDown instead of using the
            // arrows and Tab for focus navigation.
            if ((keyData == (Keys.Shift | Keys.Left)) || (keyData == (Keys.Shift | Keys.Right)) ||
                (keyData == (Keys.Shift | Keys.Up)) || (keyData == (Keys.Shift | Keys.Down)) ||
                (keyData == (Keys.Shift | Keys.Home)) || (keyData == (Keys.Shift | Keys.End)) ||
                (keyData == Keys.Tab) || (keyData == Keys.Delete) ||
                (keyData == Keys.Down) || (keyData == Keys.Up) ||
                (keyData == Keys.Left) || (keyData == Keys.Right))
            {
                return true;
            }

            return base.IsInputKey(keyData);
        }

        /// <inheritdoc />
        protected override void OnPaint(PaintEventArgs e)
        {
            // This is an extension to the OnPaint method which takes
            // care of the drawing of the editor cursor.
            if (m_bmpOffscreen == null)
                m_bmpOffscreen = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);
            Graphics offscreen;
            // The drawing rectangle excludes the vertical scrollbar strip on the right and the
            // horizontal strip at the bottom.
            Rectangle r = this.ClientRectangle;
            r.Height -= _scrollbarH.Height;
            r.Width -= _scrollbarV.Width;

            // if dirty draw editor content (not cursor!) on an offscreen bitmap as background
            if (m_bIsDirty)
            {
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

                offscreen = Graphics.FromImage(m_bmpOffscreen);
                offscreen.Clear(Color.White);
                PaintEditor(offscreen, r);

                // draw catch for scrollbars.
                r = this.ClientRectangle;

                // The square where the two scrollbars meet is not covered by either, so it is
                // filled with the control's back color.
                r.Y = r.Bottom - this._scrollbarH.Height;
                r.X = r.Right - this._scrollbarV.Width;
                r.Width = this._scrollbarV.Width;
                r.Height = this._scrollbarH.Height;
                offscreen.FillRectangle(new SolidBrush(this.BackColor), r);
                // With the flag cleared, later paints such as blink ticks only copy the bitmap and
                // draw the caret, without redrawing text.
                m_bIsDirty = false;
            }
            e.Graphics.DrawImage(m_bmpOffscreen, 0, 0);

            // The caret is drawn straight onto the screen over the copied bitmap, so blinking
            // never redraws the text.
            if (m_bCursorOn && Focused)
            {
                string strLine;
                int comments, iPoint;
                bool quotes;
                int iArgCorrection, iParCorrection;
                if (Selection.Start.Line < _document.Lines)
                {
                    comments = 0;
                    quotes = false;
                    iArgCorrection = 0;
                    iParCorrection = 0;
                    strLine = _document.GetLine(Selection.Start.Line);
                    // With outlining on and the caret before any '!' on the line, the caret x is
                    // shifted for text inside brackets. The loop walks the characters before the
                    // caret, flips the quote state on '"' and tracks bracket depth outside quotes.
                    // Every character at depth above zero adds to iParCorrection, and when the
                    // depth returns to zero that count moves into iArgCorrection. For example, in
                    // "Foo [ab], x" with the caret at column 10, '[', 'a' and 'b' count 3, so the
                    // caret is drawn three cells further left.
                    if (m_bDoOutlining && (strLine.IndexOf('!') == -1 || strLine.IndexOf('!') > Selection.Start.Column))
                    {
                        for (iPoint = 0; iPoint < Selection.Start.Column && iPoint < strLine.Length; iPoint++)
                        {
                            switch (strLine[iPoint])
                            {
                                case '"':
                                    quotes = !quotes;
                                    break;
                                case '[':
                                    if (!quotes)
                                        comments++;
                                    break;
                                case ']':
                                    if (!quotes)
                                    {
                                        comments--;
                                        if (comments == 0)
                                        {
                                            iArgCorrection += iParCorrection;
                                            iParCorrection = 0;
                                        }
                                    }
                                    break;
                                case '\\':
                                    break;
                            }
                            if (comments > 0)
                                iParCorrection++;
                        }
                        // set cursor position according to plain text string. Offsets due to outline artifacts have to be considered.
                        if (Selection.Start.Column > _document.GetLine(Selection.Start.Line).Length)
                            // make caret visible even when it should be beyond the end of line
                            r.X = (_document.GetLine(Selection.Start.Line).Length - (iArgCorrection + iParCorrection)) * m_sizeCharacter.Width;
                        else
                            r.X = (Selection.Start.Column - this._scrollbarH.Value - (iArgCorrection + iParCorrection)) * m_sizeCharacter.Width;
                    }
                    else
                    {
                        // set cursor position according to plain text string.
                        if (Selection.Start.Column > _document.GetLine(Selection.Start.Line).Length)
                            // make caret visible even when it should be beyond the end of line
                            r.X = (_document.GetLine(Selection.Start.Line).Length) * m_sizeCharacter.Width;
                        else
                            r.X = (Selection.Start.Column - this._scrollbarH.Value) * m_sizeCharacter.Width;
                    }
                }
                else
                    r.X = 0;

                // The caret x so far is relative to the text. Both left margins are added here,
                // and y counts rows from the first visible line.
                r.X += GetIndicatorOffset();
                r.X += GetLineNumbersOffset();
                r.Y = (Selection.Start.Line - this._scrollbarV.Value) * m_sizeCharacter.Height;
                // The caret is a 2 px wide black bar, one character row high.
                r.Width = 2;
                r.Height = m_sizeCharacter.Height;
                if (r.X >= (ClientRectangle.Left + GetIndicatorOffset() + GetLineNumbersOffset())) // no drawing over text area border
                    e.Graphics.FillRectangle(new SolidBrush(Color.Black), r);
            }
        }

        /// <inheritdoc />
        protected override void OnResize(EventArgs e)
        {
            // A minimized or zero-sized control is skipped because a Bitmap cannot have a zero
            // width or height. The base constructor's first resize comes before the character size
            // is measured; the constructor lays the scrollbars out itself afterwards.
            if (m_sizeCharacter.Width != 0 && base.ClientRectangle.Height != 0 && base.ClientRectangle.Width != 0)
            {
                // The old bitmap is released before it is replaced. The new one matches the client
                // size, so the paint blit covers the whole control.
                if (m_bmpOffscreen != null)
                    m_bmpOffscreen.Dispose();
                m_bmpOffscreen = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
                // Resizing changes the visible rows and columns, so the bitmap is redrawn and the
                // scrollbar ranges are recomputed.
                m_bIsDirty = true;
                UpdateScrollbars();
                Invalidate();
            }
        }

        /// <inheritdoc />
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        void m_ScrollbarH_ValueChanged(object sender, EventArgs e)
        {
            // The horizontal value becomes the view's first visible column, and the whole bitmap
            // is marked for redraw.
            m_ViewOffset.X = _scrollbarH.Value;
            m_bIsDirty = true;
            this.Invalidate();
        }

        void m_ScrollbarV_ValueChanged(object sender, EventArgs e)
        {
            // The vertical value becomes the view's first visible line, and the whole bitmap is
            // marked for redraw.
            m_ViewOffset.Y = _scrollbarV.Value;
            m_bIsDirty = true;
            this.Invalidate();
        }
        /// <summary>
        /// Updates scrollbars according to size and extension of the document inside the control.
        /// </summary>
        private void UpdateScrollbars()
        {
            // Every line is scanned for the longest length. This runs on each key press through
            // EnsureCursorIsVisible, so the cost grows with document size.
            string strLine = "";
            _maxCharacters = 0;
            if (_document != null)
            {
                for (int i = 0; i < _document.Lines; i++)
                {
                    strLine = _document.GetLine(i);
                    if (strLine.Length > _maxCharacters)
                        _maxCharacters = strLine.Length;
                }
            }

            // The bars sit along the right and bottom edges, each shortened by the other's
            // thickness so they do not overlap.
            _scrollbarV.Left = this.ClientSize.Width - _scrollbarV.Width;
            _scrollbarV.Height = this.ClientSize.Height - this._scrollbarH.Height;
            _scrollbarH.Top = this.ClientSize.Height - _scrollbarH.Height;
            _scrollbarH.Width = this.ClientSize.Width - _scrollbarV.Width;

            // update scrollbars
            if (_maxCharacters > (ClientRectangle.Width - this._scrollbarV.Width) / m_sizeCharacter.Width)
            {
                // The horizontal bar is enabled only when the longest line exceeds the visible
                // columns. For example, 800 px minus a 17 px bar is 783 px; with 8 px cells that
                // gives 97 columns, so a 120-character line enables it with Maximum 120.
                _scrollbarH.Enabled = true;
                _scrollbarH.Maximum = _maxCharacters;
            }
            else
            {
                _scrollbarH.Enabled = false;
                _scrollbarH.Maximum = 0;
            }
            if (_document != null)
            {
                if (_document.Lines > (ClientRectangle.Height - this._scrollbarH.Height) / m_sizeCharacter.Height)
                {
                    // The vertical bar works the same way with rows. For example, 600 px minus a
                    // 17 px bar with 16 px rows shows 36 full rows, so a 37-line document enables
                    // scrolling.
                    _scrollbarV.Enabled = true;
                    _scrollbarV.Maximum = _document.Lines;
                }
                else
                {
                    _scrollbarV.Enabled = false;
                    _scrollbarV.Maximum = 0;
                }
            }
            else
            {
                _scrollbarV.Enabled = false;
                _scrollbarV.Maximum = 0;
            }
        }

        /// <inheritdoc />
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Modifier flags are refreshed on release so OnKeyPress no longer treats later
            // characters as Ctrl combinations.
            m_bCtrl = e.Control;
            m_bShift = e.Shift;
        }

        /// <inheritdoc />
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // All key handling runs inside this try. An exception from a document call is logged
            // and the editor keeps running.
            try
            {
                m_bCtrl = e.Control;
                m_bShift = e.Shift;

                string insert;
                // Receives the range that an insert or replace actually changed, which then sets
                // the new caret.
                TextRange rchanged = TextRange.None;
                TextRange snew = this.Selection;

                switch (e.KeyCode)
                {
                    // The new caret goes to the end of the inserted range.
                    case Keys.Tab:     // insert two spaces if there is no selection
                        // Tab with a selection does nothing.
                        if (Selection.Start == Selection.End)
                        {
                            _document.Insert(Selection.Start, "  ", out rchanged);
                            Selection = new TextRange(rchanged.End, rchanged.End);
                            m_bIsDirty = true;
                            Fire_SelectionChanged();
                        }
                        break;

                    case Keys.Back:
                    case Keys.Delete:
                        // The selection is clamped first so the single-character step below starts
                        // from positions that exist.
                        CheckCursor();
                        if (Selection.Start.Line >= _document.Lines)
                            break;
                        // A bare caret is widened to one character before deleting. Delete moves
                        // the start forward, or across the line break to the next line's start
                        // when at line end. Backspace moves it back, or to the end of the previous
                        // line when at column 0. At the very start or end of the document the
                        // range stays empty and DeleteSelection removes nothing.
                        if (snew.Start == snew.End)  // if no range has been selected, erase one char
                        {
                            if (e.KeyCode == Keys.Delete)
                            {
                                if (snew.Start.Column < _document.GetLine(snew.Start.Line).Length)
                                    snew.Start.Column++;
                                else if (snew.Start.Line < _document.Lines - 1)
                                {
                                    snew.Start.Line++;
                                    snew.Start.Column = 0;
                                }
                            }
                            else
                            {
                                if (snew.Start.Column > 0)
                                    snew.Start.Column--;
                                else if (snew.Start.Line > 0)
                                {
                                    snew.Start.Line--;
                                    snew.Start.Column = _document.GetLine(snew.Start.Line).Length;
                                }
                            }
                            Selection = snew;
                        }
                        DeleteSelection();
                        e.Handled = true;
                        m_bIsDirty = true;
                        break;

                    case Keys.Enter:
                        // Enter with the completion list open and an item selected replaces the
                        // word at the caret with that item and puts the caret after it. Otherwise
                        // Enter falls through to OnKeyPress, which inserts the line break or
                        // closes the list.
                        if (this.m_IntellisenseType == IntellisenseType.IntellisenseCombo &&
                            this.m_IntellisenseCombo.SelectedIndex >= 0)
                        {
                            insert = this.m_IntellisenseCombo.Items[m_IntellisenseCombo.SelectedIndex].ToString();
                            _document.SelectWord(Selection.Start, out rchanged);
                            _document.Replace(rchanged, insert);
                            // Collapses the changed range to its end so the caret sits after the
                            // inserted word.
                            rchanged.Start.SetFrom(rchanged.End);
                            Selection = rchanged;
                            e.Handled = true;
                            Fire_SelectionChanged();
                        }
                        break;

                    case Keys.End:
                        if (_document.Lines > 0)
                        {
                            // Ctrl+End goes to the end of the last line; plain End goes to the end
                            // of the current line.
                            if (e.Control)
                            {
                                snew.Start.Line = _document.Lines - 1;
                                snew.Start.Column = _document.GetLine(snew.Start.Line).Length;
                            }
                            else
                                snew.Start.Column = _document.GetLine(Selection.Start.Line).Length;
                            // Moving the caret collapses any selection to a single point.
                            snew.End.SetFrom(snew.Start);
                            this.Selection = snew;
                            Fire_SelectionChanged();
                            OnSelectionChanged();
                        }
                        break;

                    case Keys.Home:
                        if (e.Control)
                        {
                            snew.Start.Column = 0;
                            snew.Start.Line = 0;
                        }
                        else
                            snew.Start.Column = 0;
                        snew.End.SetFrom(snew.Start);
                        this.Selection = snew;
                        Fire_SelectionChanged();
                        OnSelectionChanged();
                        break;

                    case Keys.Up:
                        // Alt+Up jumps from a routine or module footer to its header. With the
                        // completion list open, Up moves the list selection and stops at the first
                        // item.
                        if (e.Modifiers == Keys.Alt)
                        {
                            ToggleHeaderFooter(ToogleHeaderFooterStyle.Up);
                            Fire_SelectionChanged();
                        }
                        else if (this.m_IntellisenseType == IntellisenseType.IntellisenseCombo)
                        {
                            if (this.m_IntellisenseCombo.SelectedIndex > 0)
                                this.m_IntellisenseCombo.SelectedIndex--;
                        }
                        else
                        {
                            // The column is kept when changing lines, so it can exceed a shorter
                            // line. Painting then draws the caret at that line's end.
                            if (Selection.Start.Line > 0)
                            {
                                snew.Start.Line--;
                                snew.End.SetFrom(snew.Start);
                                this.Selection = snew;
                            }
                            Fire_SelectionChanged();
                            OnSelectionChanged();
                        }
                        break;

                    case Keys.Down:
                        if (e.Modifiers == Keys.Alt)
                            ToggleHeaderFooter(ToogleHeaderFooterStyle.Down);
                        else if (this.m_IntellisenseType == IntellisenseType.IntellisenseCombo)
                        {
                            // With the list open, Down moves to the next item and stops at the
                            // last one.
                            if (this.m_IntellisenseCombo.Items.Count > (this.m_IntellisenseCombo.SelectedIndex + 1))
                                this.m_IntellisenseCombo.SelectedIndex++;
                        }
                        else
                        {
                            if (Selection.Start.Line < _document.Lines - 1)
                            {
                                snew.Start.Line++;
                                snew.End.SetFrom(snew.Start);
                                this.Selection = snew;
                            }
                            OnSelectionChanged();
                        }
                        break;

                    case Keys.Left:
                        if (_document.Lines > Selection.Start.Line)
                        {
                            if (Selection.Start.Column > 0)
                            {
                                snew.Start.Column--;
                                snew.End.SetFrom(snew.Start);
                                this.Selection = snew;
                            }
                            else if (Selection.Start.Line > 0)
                            {
                                snew.Start.Line--;
                                snew.Start.Column = _document.GetLine(snew.Start.Line).Length;
                                snew.End.SetFrom(snew.Start);
                                Selection = snew;
                            }
                        }
                        Fire_SelectionChanged();
                        OnSelectionChanged();
                        break;

                    case Keys.Right:
                        if (_document.Lines > Selection.Start.Line)
                        {
                            // Right at a line's end wraps to the start of the next line. At the
                            // end of the last line the caret stays.
                            if (_document.GetLine(Selection.Start.Line).Length > Selection.Start.Column)
                                snew.Start.Column++;
                            else if (snew.Start.Line < _document.Lines - 1)
                            {
                                snew.Start.Column = 0;
                                snew.Start.Line++;
                            }
                            snew.End.SetFrom(snew.Start);
                            this.Selection = snew;
                        }
                        Fire_SelectionChanged();
                        OnSelectionChanged();
                        break;

                    case Keys.PageUp:
                        // With the list open, PageUp jumps ten items back and floors at the first
                        // item.
                        if (this.m_IntellisenseType == IntellisenseType.IntellisenseCombo)
                        {
                            if (m_IntellisenseCombo.SelectedIndex > 0)
                                m_IntellisenseCombo.SelectedIndex = Math.Max(0, m_IntellisenseCombo.SelectedIndex - 10);
                            break;
                        }
                        if (snew.Start.Line > ClientSize.Height / m_sizeCharacter.Height)
                            snew.Start.Line -= ClientSize.Height / m_sizeCharacter.Height;
                        else
                            snew.Start.Line = 0;
                        snew.End.SetFrom(snew.Start);
                        this.Selection = snew;
                        this.HideToolTip();
                        Fire_SelectionChanged();
                        OnSelectionChanged();
                        break;

                    case Keys.PageDown:
                        if (this.m_IntellisenseType == IntellisenseType.IntellisenseCombo)
                        {
                            if (m_IntellisenseCombo.Items.Count > (m_IntellisenseCombo.SelectedIndex + 1))
                                m_IntellisenseCombo.SelectedIndex = Math.Min(m_IntellisenseCombo.Items.Count - 1, m_IntellisenseCombo.SelectedIndex + 10);
                            break;
                        }
                        // PageDown moves a screenful down but never past the last line.
                        if (snew.Start.Line + ClientSize.Height / m_sizeCharacter.Height < _document.Lines)
                            snew.Start.Line += ClientSize.Height / m_sizeCharacter.Height;
                        else
                            snew.Start.Line = _document.Lines - 1;
                        snew.End.SetFrom(snew.Start);
                        this.Selection = snew;
                        this.HideToolTip();
                        Fire_SelectionChanged();
                        OnSelectionChanged();
                        break;

                    case Keys.Escape:
                        // Escape closes only the completion list; hover and argument tips stay
                        // open.
                        if (this.m_IntellisenseType == IntellisenseType.IntellisenseCombo)
                            this.HideToolTip();
                        e.Handled = true;
                        break;

                    case Keys.Space:
                        // Ctrl+Shift+Space shows the argument signature of the instruction at the
                        // caret. Ctrl+Space alone opens the completion list.
                        if (this.m_bCtrl && this.m_bShift)
                        {
                            this.ShowIntellisenseInfo();
                            e.Handled = true;
                            break;
                        }
                        if (this.m_bCtrl && !this.m_bShift)
                        {
                            this.ShowIntellisenseCombo();
                            e.Handled = true;
                            break;
                        }
                        break;

                    case Keys.Insert:
                        // Ctrl+Insert copies and Shift+Insert pastes; any other Insert combination
                        // does nothing.
                        if (e.Modifiers == Keys.Control)
                            Copy();
                        else if (e.Modifiers == Keys.Shift)
                            Paste();
                        e.Handled = true;
                        break;

                    case Keys.OemCloseBrackets:
                        // Ctrl with the close-bracket key toggles between the header and footer of
                        // the enclosing routine or module.
                        if (m_bCtrl)
                        {
                            ToggleHeaderFooter(ToogleHeaderFooterStyle.Toggle);
                            Fire_SelectionChanged();
                        }
                        break;
                }

                // Every key press, handled or not and including a lone modifier, runs this tail.
                // It fires the selection change, scrolls the caret into view (a full
                // UpdateScrollbars scan), redraws, and refreshes the argument tip.
                this.Fire_SelectionChanged();
                if (this.CursorPositionChanged != null)
                    this.CursorPositionChanged(this, this.Selection.Start);
                this.EnsureCursorIsVisible();
                Invalidate();
                // Forces the caret visible right after input instead of waiting for the next
                // blink.
                m_bCursorOn = true;
                this.UpdateIntellisenseInfo();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        private void DeleteSelection()
        {
            // An empty selection deletes nothing. Otherwise the caret collapses to the lower end
            // given by TextRange.StartOf, which also covers Delete's range whose start lies after
            // its end.
            if (this.Selection.Start != this.Selection.End)
            {
                this._document.Delete(Selection);
                TextPosition caret = TextRange.StartOf(Selection);
                Selection = new TextRange(caret, caret);
                this.Fire_SelectionChanged();
            }
        }

        /// <inheritdoc />
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            string firstLine;

            if (_document.Lines > Selection.Start.Line)
                firstLine = _document.GetLine(Selection.Start.Line);
            else
                firstLine = "";

            // Ctrl combinations arrive here as control characters. Returning keeps them out of the
            // document.
            if (m_bCtrl) return;

            // Enter closes the completion list if it is open, because OnKeyDown has already
            // inserted any chosen item. Otherwise it inserts CRLF and puts the caret at column 0
            // of the next line.
            if (e.KeyChar == '\r')  // insert cariage return and crlf in document
            {
                if (this.m_IntellisenseType == IntellisenseType.IntellisenseCombo)
                    this.HideToolTip();
                else
                {
                    TextRange r;
                    _document.Insert(Selection.Start, "\r\n", out r);
                    TextRange s = Selection;
                    s.Start.Column = 0;
                    s.Start.Line++;
                    s.End = s.Start;
                    this.Selection = s;
                }
            }
            else if (!ReadOnly && Characters.IndexOf(e.KeyChar) != -1)
            {
                // A dragged selection may end past its line, so it is clamped first (as for Backspace),
                // and the caret goes after the letter at its lower end.
                if (Selection.Start != Selection.End)
                    CheckCursor();
                // The typed character replaces the selection, and the caret lands just after it.
                // For example, selecting (2,5) to (2,9) and typing 'x' leaves "x" at (2,5) with
                // the caret at (2,6).
                TextPosition caret = TextRange.StartOf(Selection);
                _document.Replace(Selection, e.KeyChar.ToString());
                caret.Column++;
                this.Selection = new TextRange(caret, caret);
            }
            else
                return;

            // Typing shares the tail of OnKeyDown: notify listeners, scroll the caret into view
            // and redraw.
            if (CursorPositionChanged != null) CursorPositionChanged(this, this.Selection.Start);
            EnsureCursorIsVisible();
            m_bIsDirty = true;

            Invalidate();
        }

        /// <inheritdoc />
        protected override void OnLoad(Document sender, string value)
        {
            // After new content is loaded, the selection is reset, the scrollbar ranges are
            // recomputed for the new line count, and the whole bitmap is redrawn.
            Loaded(value);
            Selection = TextRange.None;
            m_bIsDirty = true;
            UpdateScrollbars();
            Invalidate(); // trigger redraw as content has changed
        }

        /// <summary>
        /// Handles blinking cursor.
        /// </summary>
        private void m_Timer_Tick(object sender, EventArgs e)
        {
            // Only a focused editor blinks and counts hover time; an unfocused one keeps its
            // state.
            if (Focused)
            {
                m_bCursorOn = !m_bCursorOn;
                Invalidate();
                // A counter of zero or more means no hover tooltip is open. Once it passes the
                // delay, ShowToolTip sets it to -1 if it shows something. Otherwise ShowToolTip
                // sets it to 0 so it tries again a second later.
                if (m_nMouseStop >= 0)
                {
                    m_nMouseStop += m_Timer.Interval;
                    if (m_nMouseStop > _ToolTipInitialDelay)
                        ShowToolTip();
                }
            }
        }

        /// <summary>
        /// Moves cursor relative to actual position in plain text.
        /// Used for key strokes like up/down.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void MoveCursor(int x, int y)
        {
            // Only the start moves. The end is left as it was, and the column is not clamped to
            // the line length.
            TextRange r = Selection;
            r.Start.Column += x;
            if (r.Start.Line + y < _document.Lines)
                r.Start.Line += y;
            this.Selection = r;
            Invalidate();
        }

        /// <summary>
        /// Ensures that the cursor is inside visible client area of the editor.
        /// </summary>
        protected void EnsureCursorIsVisible()
        {
            try
            {
                // Edits may have added lines or columns, so the scrollbar maxima are refreshed first.
                UpdateScrollbars();
                if ((Selection.Start.Line + 1) > (this._scrollbarV.Value + (ClientRectangle.Height - this._scrollbarH.Height) / m_sizeCharacter.Height))
                    _scrollbarV.Value = Selection.Start.Line - (ClientRectangle.Height - this._scrollbarH.Height) / m_sizeCharacter.Height + 1;
                else if (Selection.Start.Line < this._scrollbarV.Value)
                    _scrollbarV.Value = Selection.Start.Line;

                // Columns work the same way. With 97 visible columns and the caret at column 120,
                // the first visible column becomes 23.
                if ((Selection.Start.Column) > (this._scrollbarH.Value + (ClientRectangle.Width - this._scrollbarV.Width) / m_sizeCharacter.Width))
                    _scrollbarH.Value = Selection.Start.Column - (ClientRectangle.Width - this._scrollbarV.Width) / m_sizeCharacter.Width;
                else if (Selection.Start.Column < this._scrollbarH.Value)
                    this._scrollbarH.Value = Selection.Start.Column;
            }
            catch { }
        }

        /// <inheritdoc />
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The base call runs first, so MouseDown subscribers are notified even in read-only
            // mode.
            base.OnMouseDown(e);

            if (this.ReadOnly) return;

            // Taking focus lets keys reach this control and lets the caret blink and draw.
            Focus();
            UpdateScrollbars();
            if ((e.Button & MouseButtons.Left) != 0)
            {
                Trace.WriteLine("OnClick");
                // Set Selectionmarkers
                System.Drawing.Point cursor = this.PointToClient(MousePosition);
                TextRange sNew = Selection;
                // Same pixel-to-cell mapping as a drag: row from y and the vertical scroll, and
                // column rounded from x past the margins plus the horizontal scroll.
                sNew.Start.Line = cursor.Y / m_sizeCharacter.Height + _scrollbarV.Value;
                sNew.Start.Column = (int)Math.Round((double)(cursor.X - m_nIndicatorWidth - this.GetLineNumbersOffset()) /
                    this.m_sizeCharacter.Width) + _scrollbarH.Value;
                // The column is clamped to the length of the clicked line; a click below the last
                // line is the end of the text.
                string line = this.Document.GetLine(sNew.Start.Line);
                if (sNew.Start.Column > line.Length)
                    sNew.Start.Column = line.Length;
                // A click collapses the selection to the clicked point; a following drag moves
                // only the end.
                sNew.End.SetFrom(sNew.Start);
                Selection = sNew;
                CheckCursor();
                m_bCursorOn = true;
                m_bIsDirty = true;
                Fire_SelectionChanged();
                if (CursorPositionChanged != null)
                    CursorPositionChanged(this, Selection.Start);
            }
        }

        /// <summary>
        /// Creates the tooltip shared by hover descriptions and argument tips. The constructor runs
        /// this first.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this.m_toolTip = new ToolTip();
            this.Controls.Add(this.m_toolTip);

            // EditorView
            this.SuspendLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Converts a matrix-based position (line, column) to the corresponding
        /// pixel coordinates (x,y) of the editor in client space.
        /// </summary>
        /// <param name="cursor">Matrix-based position.</param>
        /// <returns>Pixel position.</returns>
        private System.Drawing.Point PositionFromCursor(System.Drawing.Point cursor)
        {
            cursor.X -= this._scrollbarH.Value;
            cursor.Y -= this._scrollbarV.Value;
            cursor.X *= this.m_sizeCharacter.Width;
            cursor.X += this.m_nIndicatorWidth;
            cursor.Y *= this.m_sizeCharacter.Height;
            return cursor;
        }

        private void ShowToolTip()
        {
            try
            {
                #region Check whether a RobotWare Tooltip should be shown or not

                // An open argument tip or completion list takes priority, and the hover check is
                // skipped while either is showing.
                if (m_IntellisenseType == IntellisenseType.ParameterToolTip)
                {
                    // leave active intellisense tip untouched
                    return;
                }

                if (m_IntellisenseType == IntellisenseType.IntellisenseCombo)
                {
                    // leave active intellisense combo untouched
                    return;
                }

                // With the pointer outside the control, the counter restarts so nothing shows
                // until it rests inside again.
                if (!ClientRectangle.Contains(PointToClient(MousePosition)))
                {
                    m_nMouseStop = 0;
                    return;
                }

                // text is not empty, position is in editor -> show tooltip
                m_nMouseStop = -1;

                // The point is shifted 20 px down and 8 px right, then converted to a text cell,
                // and the one-cell corrections below cancel the shift. For example, with 8x16
                // cells, a 20 px margin and no scrolling, the pointer at (100,50) gives cell
                // (11,4) and then (10,3). Row 3 is the row under the pointer.
                System.Drawing.Point cursorProspect = PointToClient(MousePosition);
                cursorProspect.Y += 20;
                cursorProspect.X += 8;

                Point textPos = new Point( // current mouse position converted to text position
                (int)(Math.Round((double)(cursorProspect.X - this.GetIndicatorOffset() - this.GetLineNumbersOffset()) / this.m_sizeCharacter.Width)
                + _scrollbarH.Value), (cursorProspect.Y / m_sizeCharacter.Height) + _scrollbarV.Value);

                // Because tooltip is shown one line below last used position offsets have to be corrected.
                textPos.X -= 1;
                textPos.Y -= 1;
                // GetToolTip may move X to the start of the word it found, so the tooltip lines up
                // with that word.
                String strTmp = GetToolTip(ref textPos);  // do some correct and try to find a valid information for position

                // check if retrieved data is valid
                textPos.Y += 1;
                // Y is back to the row below the word, where the tooltip is placed. An empty
                // result shows nothing and restarts the counter.
                if (strTmp.Length == 0)
                {
                    m_nMouseStop = 0;
                    return; // do nothing if data is not valid
                }

                #endregion

                #region Actual rendering code (show/update the tooltip)

                // Marking the state as ToolTip lets the next real pointer movement close it,
                // through the -1 counter.
                m_IntellisenseType = IntellisenseType.ToolTip; // tooltip keeps displayed as long as it is type ToolTip

                // set position for tooltip according to actual plain text position
                textPos = PositionFromCursor(textPos); // correct position using x and y scrollbar values

                // show tooltip
                m_toolTip.Show(strTmp, this, textPos);

                #endregion
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        private void ShowIntellisenseTip(string text, TextPosition position)
        {
            // An open completion list takes priority, so no argument tip is shown over it.
            if (m_IntellisenseType == IntellisenseType.IntellisenseCombo)
                return; // do nothing if Combobox is active
            // The argument tip is anchored one row below the instruction's start, not below the
            // caret.
            m_IntellisenseType = IntellisenseType.ParameterToolTip;

            // get position
            System.Drawing.Point pNew = this.PositionFromCursor(new Point(position.Column, position.Line + 1));
            // show text
            this.m_toolTip.Show(text, this, pNew);
        }

        private void HideToolTip()
        {
            // Closes every popup kind at once and resets the state. m_IntellienseContext is left
            // as it is, so callers clear it themselves when needed.
            m_IntellisenseType = IntellisenseType.None;
            m_toolTip.Hide(this);
            m_IntellisenseCombo.Hide();
        }

        /// <summary>
        /// Returns a string applicable for a tooltip that contains information for the object at 
        /// specific location.
        /// </summary>
        /// <param name="cursor">Plain text cursor location</param>
        /// <returns></returns>
        public string GetToolTip(ref System.Drawing.Point cursor)
        {
            // Rows outside the document give an empty string, which means no tooltip.
            if (cursor.Y < 0 || cursor.Y >= _document.Lines)
                return "";

            // For an argument context, the tooltip is the argument type name, followed by its
            // inline value or the value of the variable it names. If that variable cannot be
            // found, the type name appears alone.
            RapidItem context = _document.GetContext(new TextPosition(cursor.Y, cursor.X));

            if (context is InstructionArgument)
            {
                // check if it is an variable
                InstructionArgument ia = context as InstructionArgument;
                if (ia.Value.Inline)
                    return ia.ArgumentType.Name + " := " + ia.Value.Value;
                else
                {
                    Variable var;

                    var = _document.GetVariable(ia.Value.Value, ia);
                    if (var != null)
                        return ia.ArgumentType.Name + " := " + var.Value.Value;
                    else
                        return ia.ArgumentType.Name;
                }
            }

            // Any other context falls back to the plain word under the position.
            string nowCursor = _document.GetLine(cursor.Y); // current line
            if (nowCursor.Length == 0) return ""; // nothing to do with empty line

            // search left and right
            int iFrom;

            // The search starts one column left, clamped to the line, because pointer columns
            // round to cell boundaries. It walks back to a separator or column 0, then forward to
            // the next separator. For example, if space is a separator, "MoveL p10" with X = 3
            // starts at index 2, stops at 0, and yields the word "movel".
            iFrom = Math.Min(cursor.X - 1, nowCursor.Length - 1);
            // usually position has to be corrected because of the cursor being behind the text and not over it
            if (iFrom < 0)
                iFrom = 0;
            while (iFrom > 0 && this.m_strSeparators.IndexOf(nowCursor[iFrom]) == -1)
                iFrom--;
            if (this.m_strSeparators.IndexOf(nowCursor[iFrom]) != -1)
                iFrom++; // we stopped on separator, continue on next char

            int iTo = iFrom; // iTo = iFrom to get correct value if no end is found (right column, last char,...)
            while (iTo < nowCursor.Length && this.m_strSeparators.IndexOf(nowCursor[iTo]) == -1) iTo++;
            // The reference parameter is moved to the word's start so the caller can position the
            // tooltip there.
            cursor.X = iFrom; // set pointer at start of word

            string nowWord;
            if (iTo >= nowCursor.Length)
                nowWord = nowCursor.Substring(iFrom).ToLower();
            else
                nowWord = nowCursor.Substring(iFrom, iTo - iFrom).ToLower();

            // The lowercased word is looked up as a data type first, then as an instruction or
            // function. Exceptions from a lookup are swallowed so the next lookup still runs.
            try
            {
                // check if it is a rapid data type
                DataType rt = _document.Rapid.DataTypes[nowWord];
                if (rt != null)
                    return rt.GetDefinition(false);
            }
            catch { }

            try
            {
                // check if it is an instruction or function
                InstructionType ri = _document.Rapid.InstructionTypes[nowWord];
                if (ri != null)
                    return ri.GetDefinition();
            }
            catch { }

            return ""; // not found, don't show any tooltip
        }

        /// <summary>
        /// Simulates mouse wheel action.
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="count"></param>
        public void Scroll(ScrollDirection direction, int count)
        {

            switch (direction)
            {
                case ScrollDirection.Up:
                    // The new value is clamped to the bar's range. Setting it raises ValueChanged,
                    // which updates the view offset and marks the bitmap dirty.
                    _scrollbarV.Value = Math.Max(_scrollbarV.Minimum, _scrollbarV.Value - count);
                    break;
                case ScrollDirection.Down:
                    _scrollbarV.Value = Math.Min(_scrollbarV.Maximum, _scrollbarV.Value + count);
                    break;
            }
            this.Invalidate();
        }

        /// <inheritdoc />
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (m_bCursorOn)
            {
                m_bCursorOn = true;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Initiates a select all action within the editor control.
        /// </summary>
        public void SelectAll()
        {
            // The start is placed at the document end and the end at (0,0). The caret, drawn at
            // the start, sits after the last character and is scrolled into view. An empty
            // document gives an empty range at (0,0).
            TextRange r = Selection;
            r.End.Column = 0;
            r.End.Line = 0;
            if (Document.Lines > 0)
            {
                r.Start.Line = _document.Lines - 1;
                r.Start.Column = _document.GetLine(_document.Lines - 1).Length;
            }
            else
            {
                r.Start.Column = 0;
                r.Start.Line = 0;
            }
            this.Selection = r;
            this.OnSelectionChanged();
            this.EnsureCursorIsVisible();
            this.Invalidate();
        }

        private void ShowIntellisenseInfo()
        {
            TextRange r = TextRange.None;
            // get instruction and show argument list for intellisense
            RapidItem ri = this._document.GetContext(Selection.Start, out r);

            this.m_IntellienseContext = ri;
            if (ri != null)
            {
                // Typ == Instruction or InstructionArgument?
                // get information for this argument!

                Instruction rpi;
                InstructionArgument ria;
                System.Text.StringBuilder s = new System.Text.StringBuilder();

                // Exact type comparisons, so subclasses of these item types do not count as
                // instruction contexts.
                if (ri.GetType() == typeof(InstructionArgument) || ri.GetType() == typeof(Instruction))
                {
                    // Context inside instruction or argument
                    if (ri.GetType() == typeof(InstructionArgument))
                    {
                        ria = (ri as InstructionArgument);
                        rpi = (ri.Parent as Instruction);
                    }
                    else if (ri.GetType() == typeof(Instruction))
                    {
                        ria = null;
                        rpi = (ri as Instruction);
                    }
                    else
                    {
                        ria = null;
                        rpi = null;
                    }

                    if (rpi != null)
                    {
                        s.Append(rpi.Name);
                        s.Append(" ");
                        bool first = true; // don'r add commas in front of first item
                        // Builds a signature from the instruction name and its argument types and
                        // names. Required arguments are separated by ", " and optional ones are
                        // prefixed with " \". The argument under the caret is wrapped in backspace
                        // characters. For example, instruction Foo with num A and optional bool B,
                        // caret in A, gives "Foo num A \bool B" with a backspace just before "num"
                        // and just after "A".
                        foreach (InstructionArgumentType ria_Type in rpi.InstructionType.Arguments)
                        {
                            if (ria_Type.Optional)
                                s.Append(" \\");
                            else
                            {
                                if (!first)
                                    s.Append(", ");
                            }
                            first = false;

                            if (ria != null && ria_Type.Name == ria.ArgumentType.Name)
                            {
                                s.Append('\b');
                            }
                            if (ria_Type.Type.Length > 0)
                            {
                                s.Append(ria_Type.Type);
                                s.Append(' ');
                            }
                            s.Append(ria_Type.Name);
                            if (ria != null && ria_Type.Name == ria.ArgumentType.Name)
                                s.Append('\b');
                        }
                        this.ShowIntellisenseTip(s.ToString(), rpi.Range.Start);
                    }
                }
                else
                {
                    // Any other kind of context clears the remembered context and closes the
                    // popups.
                    this.m_IntellienseContext = null;
                    HideToolTip();
                }
            }
        }

        private void UpdateIntellisenseInfo()
        {
            // Runs after every key press; without an open argument tip there is nothing to track.
            if (m_IntellienseContext == null)
                return; // Nothing to do here
            RapidItem ri;
            TextRange r = TextRange.None;
            // search context for intellisense
            ri = this._document.GetContext(Selection.Start, out r);

            #region Check context state
            if (ri != null)
            {
                // The tip stays open while the caret is on a sibling argument of the same
                // instruction, on the remembered item or its parent, or on a child of it. It also
                // stays when the item found has no parent. Any other item closes the tip.
                if (ri.GetType() != typeof(InstructionArgument) || ri.Parent == null || ri.Parent != m_IntellienseContext.Parent)
                {
                    if (ri != m_IntellienseContext.Parent && ri != m_IntellienseContext && ri.Parent != null && ri.Parent != m_IntellienseContext)
                    {
                        HideToolTip();
                        m_IntellienseContext = null;
                        return; // outside of intellisense context
                    }
                }
                // If the caret moved to a different item inside the context, the tip is rebuilt so
                // the highlighted argument follows the caret.
                if (ri != m_IntellienseContext)
                    ShowIntellisenseInfo();
            }
            else
            {
                // With the caret outside every item, the tip is closed.
                if (m_IntellienseContext != null)
                {
                    HideToolTip();
                    m_IntellienseContext = null;
                }
            }
            #endregion
        }

        private void ShowIntellisenseCombo()
        {
            Point p;
            TextRange r;
            TextPosition Start;
            Start = new TextPosition();
            r = TextRange.None;

            // search context for intellisense combo box
            RapidItem ri = this._document.GetContext(Selection.Start, out r);
            // The list is rebuilt each time. Outside any item it offers the module keywords at the
            // caret. Inside an argument it offers variables matching the argument's type, anchored
            // at the argument start. Any other context leaves it empty and closes the popups.
            m_IntellisenseCombo.IntellisenseList.Clear();
            if(ri == null)
            {
                // add Rapid programming module elements 
                Start.SetFrom(Selection.Start);
                m_IntellisenseCombo.IntellisenseList.Add("MODULE");
                m_IntellisenseCombo.IntellisenseList.Add("ENDMODULE");
            }
            else
            {
                #region Check context
                if (ri.GetType() == typeof(InstructionArgument))
                {
                    Collection<Variable> ListOfVars = this._document.GetVariables(
                        (ri as InstructionArgument).ArgumentType.Type, ri);
                    foreach (Variable rv in ListOfVars)
                        m_IntellisenseCombo.IntellisenseList.Add(rv.Name);
                    Start.SetFrom(ri.Range.Start);
                }
                #endregion
            }
            if (m_IntellisenseCombo.IntellisenseList.Count == 0)
            {
                this.HideToolTip();
                return;
            }
            m_IntellisenseType = IntellisenseType.IntellisenseCombo;

            // The list is placed one row below its anchor so it does not cover the text being
            // completed.
            p = PositionFromCursor(new Point(Start.Column, Start.Line + 1));
            this.m_IntellisenseCombo.Top = p.Y;
            this.m_IntellisenseCombo.Left = p.X;
            this.m_IntellisenseCombo.RefreshList();
            this.m_IntellisenseCombo.Show();
            this.m_IntellisenseCombo.BringToFront();
        }

        /// <inheritdocs />
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // The mouse-down of the double click has already moved the caret, so SelectWord
            // expands around the clicked point.
            base.OnMouseDoubleClick(e);
            if (this.ReadOnly) return;
            if (e.Button == MouseButtons.Left)
            {
                TextRange r;
                _document.SelectWord(this.Selection.Start, out r);
                this.Selection = r;
                this.OnSelectionChanged();
                Invalidate();
            }
        }

        private void CheckCursor()
        {
            // Ensure cursor is still inside available range
            TextRange range = Selection;
            
            // ensure that line and column is within valid range (line 0 in an empty document); a
            // line past the last one becomes the end of the last line
            if (range.Start.Line >= this.Document.Lines)
                range.Start = new TextPosition(Math.Max(0, this.Document.Lines - 1), int.MaxValue);
            if (range.End.Line >= this.Document.Lines)
                range.End = new TextPosition(Math.Max(0, this.Document.Lines - 1), int.MaxValue);
            string strLine;
            // Line lengths are read for the clamped lines.
            strLine = this._document.GetLine(range.Start.Line);
            if (range.Start.Column > strLine.Length)
                range.Start.Column = strLine.Length;
            strLine = this._document.GetLine(range.End.Line);
            if (range.End.Column > strLine.Length)
                range.End.Column = strLine.Length;
            Selection = range;
        }

        private void ToggleHeaderFooter(ToogleHeaderFooterStyle style)
        {
            // Only works on a bare caret; with a selection nothing moves.
            if (!(Selection.Start == Selection.End))
                return;
            // The context at the caret is matched by type. Only a routine or a module has a header
            // and footer to jump between; any other context does nothing.
            RapidItem context = _document.GetContext(Selection.Start, out TextRange textranges);
            switch (context)
            {
                case Routine routine:
                    TextRange trHeader = routine.Header;
                    if (trHeader.Contains(Selection.Start) && (style == ToogleHeaderFooterStyle.Down || style == ToogleHeaderFooterStyle.Toggle))
                    {
                        Selection = new TextRange(routine.Footer.End, routine.Footer.End);
                        // Breaking here matters: the caret now lies in the footer, so with Toggle
                        // the footer check would send it straight back to the header.
                        break;
                    }
                    TextRange trFooter = routine.Footer;
                    if (trFooter.Contains(Selection.Start) && (style == ToogleHeaderFooterStyle.Up || style == ToogleHeaderFooterStyle.Toggle))
                    {
                        Selection = new TextRange(routine.Header.Start, routine.Header.Start);
                    }
                    break;
                case Module module:
                    TextRange trModuleHeader = module.Header;
                    if (trModuleHeader.Contains(Selection.Start) && (style == ToogleHeaderFooterStyle.Down || style == ToogleHeaderFooterStyle.Toggle))
                    {
                        Selection = new TextRange(module.Footer.End, module.Footer.End);
                        break;
                    }
                    if (module.Footer.Contains(Selection.Start) && (style == ToogleHeaderFooterStyle.Up || style == ToogleHeaderFooterStyle.Toggle))
                    {
                        Selection = new TextRange(module.Header.Start, module.Header.Start);
                    }
                    break;
            }
        }

        /// <inheritdoc />
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            if (this.ReadOnly) return;

            if (e.Delta < 0)
                this.Scroll(ScrollDirection.Down, 3);
            else if (e.Delta > 0)
                this.Scroll(ScrollDirection.Up, 3);
        }

        /// <summary>
        /// Copies the current selection to the system clipboard if extant.
        /// </summary>
        public void Copy()
        {
            // A disabled control copies nothing and leaves the clipboard untouched.
            if (Enabled)
            {
                string s;
                if (Selection.Start != Selection.End)
                    s = _document.GetText(Selection);
                else
                {
                    // Without a selection, the range spans the caret's line from column 0, with -1
                    // as the end column.
                    s = _document.GetText(new TextRange(new TextPosition(Selection.Start.Line, 0), new TextPosition(
                        Selection.Start.Line, -1)));
                }
                // The clipboard is cleared first, so copying empty text leaves it empty instead of
                // holding older content.
                Clipboard.Clear();
                if (s.Length > 0)
                    Clipboard.SetText(s);
            }
        }

        /// <summary>
        /// Pastes the contents of the system clipboard to the editor document
        /// </summary>
        public void Paste()
        {
            // Pasted text replaces the selection, clamped first to the text (a caret too), and is
            // selected; an empty clipboard changes nothing.
            string s = Clipboard.GetText();
            if (s.Length > 0)
            {
                CheckCursor();
                // Replace returns the inserted range, which becomes the new selection. The pasted
                // text stays selected so a further paste or key press replaces it.
                Selection = _document.Replace(Selection, s);
                Fire_SelectionChanged();
                m_bIsDirty = true;
            }
        }

        /// <summary>Selects the instruction's text and scrolls it into view.</summary>
        public void SelectInstruction(RapidItem instruction)
        {
            // The instruction is used directly, so it must not be null. Its range becomes the
            // selection before the view is scrolled to it.
            Selection = new TextRange(instruction.Range);
            EnsureVisible(Selection);
            Fire_SelectionChanged();
        }
    }
}
