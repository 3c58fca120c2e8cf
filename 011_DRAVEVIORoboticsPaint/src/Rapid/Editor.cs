/*
 * Renders RAPID program text in a custom WinForms control that paints a fixed-width character
 * grid. At the left is a gutter with per-line marker images and optional 1-based line numbers.
 * Each line is then split at separator characters: words are coloured by the document, '!'
 * comments are drawn green, quoted strings are coloured as one token, and balanced '[...]' blocks
 * can collapse into a single boxed '*' cell. A view offset (first visible line and rendered
 * column) and a selection are read on every repaint and adjusted by EnsureVisible, CenterLine, the
 * Scroll methods and the Selection setter. With outlining on, text columns and screen columns
 * differ, so EditorLine builds the rendered line and EditorPosition maps a text column into it for
 * selection painting and EditorToClient. Document events are marshalled to the UI thread; inserts
 * and deletes let RapidItem move the selection, raise SelectionChanged if it moved, and force a
 * repaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Text;
using DRAVEVIO.Robotics.Paint.Logging;


namespace DRAVEVIO.Robotics.Paint.Rapid
{
    /// <summary>
    /// The main RAPID editor control.
    /// </summary>
    public class Editor : System.Windows.Forms.Control
    {
        /// <summary>
        /// Initializes a instance of the Editor class.
        /// </summary>
        public Editor()
        {
            // Initialize brushes.
            if (m_ImageAttributesEditor == null)
            {
                // The brush, pen and image-attribute fields are static, so only the first Editor
                // constructed creates them and every later instance reuses the same objects. The
                // null checks are what make this a one-time setup. The colour key maps pure
                // magenta to transparent, so magenta pixels in marker images taken from the
                // document's ImageList let the grey gutter show through.
                m_ImageAttributesEditor = new ImageAttributes();
                m_ImageAttributesEditor.SetColorKey(Color.Magenta, Color.Magenta);
            }
            if (m_BrushSelectionBackground == null)
            {
                // Fill colour for selected text cells. The SelectionBackground setter replaces
                // this shared brush, which changes the selection colour of every editor instance
                // at once.
                m_BrushSelectionBackground = new SolidBrush(Color.DarkGray);
            }
            if (m_BrushTextNormal == null)
            {
                m_BrushTextNormal = new SolidBrush(Color.Black);
            }
            if (m_BrushTextOutlinng == null)
            {
                m_BrushTextOutlinng = new SolidBrush(Color.Black);
            }
            if (m_PenTextOutlining == null)
            {
                // This pen draws the one-cell frame around the '*' that stands for a collapsed
                // bracket block. The outlining brush above draws the '*' itself.
                m_PenTextOutlining = new Pen(Color.Gray);
            }
            if (m_LightGrayBrush == null)
            {
                m_LightGrayBrush = new SolidBrush(Color.LightGray);
            }
            if (m_GreenBrush == null)
            {
                m_GreenBrush = new SolidBrush(Color.Green);
            }
            if (m_BrushDisabled == null)
            {
                // Used only when Enabled is false, to cover the whole client area before the text
                // is drawn over it.
                m_BrushDisabled = new SolidBrush(Color.WhiteSmoke);
            }
            // Allocate a string format to use when rendering line numbers.
            m_stringFormatLineNumber = new StringFormat(StringFormatFlags.NoWrap);
            // Far alignment right-aligns the line numbers inside their gutter column, and NoWrap
            // keeps a long number on one row.
            m_stringFormatLineNumber.Alignment = StringAlignment.Far;
            _document = null;
            // Assigning through the property rather than the field subscribes the editor to the
            // document's TextChanged, TextInserted, TextDeleted and OnLoad events. The setter
            // returns early only when the value equals the current one, and a freshly created
            // document never does.
            Document = new Document();
            m_bIsDirty = true;
            m_bIndicators = true;
            // Width in pixels of the marker column at the far left. PaintEditor, EditorToClient
            // and GetIndicatorOffset all add it before the text area begins.
            m_nIndicatorWidth = 16;
            // Each of these characters ends a token when PaintEditor splits a line. Text between
            // separators is coloured as one word by the document. Each separator then gets its own
            // rule: space and tab advance one cell, '!' starts a comment, '"' starts a string, '['
            // may start an outlined block, and the rest are drawn singly in the normal brush.
            m_arrSeperators = new char[] { '\t', ' ', ',', '"', '[', ']', '\\', '!', '=', '<', '>', ';', ':', '(', ')' };
            m_strSeparators = "";
            foreach (char chSeperator in m_arrSeperators)
            {
                m_strSeparators += chSeperator;
            }
            // Called after Document is set, because EditorInitialize returns without measuring the
            // font or creating the string format when there is no document.
            EditorInitialize();
        }
        /// <summary>
        /// Destructor.
        /// </summary>
        ~Editor()
        {
            // When the editor is finalized while a document is still attached, it unsubscribes
            // from that document's TextChanged event.
            if (_document != null)
            {
                _document.TextChanged -= (m_Document_TextChanged);

            }
        }

        /// <summary>
        /// Handled the Document.TextChanged event.
        /// </summary>
        /// <param name="sender">The document sending the event.</param>
        private void m_Document_TextChanged(Document sender)
        {
            // Document events may be raised on a thread other than the control's. BeginInvoke
            // reposts this same handler onto the control's thread and returns at once, so the
            // repaint below runs on the thread that owns the control.
            if (InvokeRequired == true)
            {
                BeginInvoke(new Handler<Document>(m_Document_TextChanged), sender);
                return;
            }
            try
            {
                m_bIsDirty = true;
                // Refresh repaints synchronously instead of waiting for the next paint message, so
                // the new text is on screen before the handler returns. Any exception is logged
                // rather than passed back into the document's event raise.
                Refresh();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        /// <summary>
        /// Raise the Control.Resize event. <see cref="System.Windows.Forms.Control.Resize"/>.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            // Resizing changes how many rows and columns fit, so the view is repainted. Without a
            // document, or while the client area has zero height or width, there is nothing to lay
            // out and the event is ignored.
            if (_document == null)
            {
                return;
            }
            Rectangle rcClient = ClientRectangle;
            if (rcClient.Height == 0)
            {
                return;
            }
            if (rcClient.Width == 0)
            {
                return;
            }
            m_bIsDirty = true;
            Invalidate();
        }

        /// <summary>
        /// Handled the Control.Paint event, <see cref="System.Windows.Forms.Control.Paint"/>.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The full client rectangle is passed instead of e.ClipRectangle, so every paint
            // redraws the entire grid. PaintEditor is public, so the same drawing can also target
            // another Graphics.
            PaintEditor(e.Graphics, ClientRectangle);
        }
        /// <summary>
        /// Paints the editor using a supplied graphics context.
        /// </summary>
        /// <param name="graphics">The target graphics context.</param>
        /// <param name="rcClient">The target rectangle.</param>
        public void PaintEditor(Graphics graphics, Rectangle rcClient)
        {
            // If there is no document, fill the client area using the editor's
            // BackColor and return.
            if (_document == null)
            {
                graphics.FillRectangle(new SolidBrush(BackColor), rcClient);
                return;
            }

            // Fill the background using the disabled brush if the control is disabled.
            if (Enabled == false)
            {
                // When the control is enabled, nothing is filled here and the background is left
                // to the control's normal background painting.
                graphics.FillRectangle(m_BrushDisabled, rcClient);
            }

            // Get a reference to the view position in the document.
            int nLinePosition = m_ViewOffset.Y;

            // Define indicator offsets.
            Rectangle rcIndicator = rcClient;
            // rcIndicator is one character row tall and as wide as the marker column. Its Y is
            // moved to each row before a marker image is stretched into it.
            rcIndicator.Width = m_nIndicatorWidth;
            rcIndicator.Height = m_sizeCharacter.Height;

            // Create a rectangle surrounding the indicator region and fill
            // using light gray.
            Rectangle rectangleIndicator = rcClient;
            // The grey gutter covers the marker column plus the line-number column over the full
            // client height, so both appear as one strip.
            rectangleIndicator.Width = m_nIndicatorWidth;
            rectangleIndicator.Width += GetLineNumbersOffset();
            graphics.FillRectangle(m_LightGrayBrush, rectangleIndicator);
            // From here on, rcClient.X marks the left edge of the area to the right of the marker
            // column.
            rcClient.X += m_nIndicatorWidth;
            // nIndicatorOffset is the pixel x where text may begin. With a 16-pixel marker column
            // and a 4-cell number column of 8-pixel characters it is 16 + 32 = 48. Text left of it
            // is clipped by whole characters rather than drawn over the gutter.
            int nIndicatorOffset = m_nIndicatorWidth + GetLineNumbersOffset();

            // Optionally display line numbers.
            Rectangle rcLineNumber = rcClient;

            // Optional line numbering in the editor.
            if (m_LineNumbers == true)
            {
                // The line-number box is four character cells wide and one row tall and is moved
                // down row by row in the loop. rcClient.X then advances past it, so text starts to
                // the right of the numbers.
                rcLineNumber.Width = GetLineNumbersOffset();
                rcLineNumber.Height = m_sizeCharacter.Height;
                graphics.FillRectangle(m_LightGrayBrush, rcLineNumber);
                rcClient.X += GetLineNumbersOffset();
            }

            // Create the string rendering coordinate rectangle.
            Rectangle rcCoordinate = rcClient;
            // rcCoordinate is the cell-aligned box each token is drawn into. It starts shifted
            // left by the horizontal view offset, so columns scrolled off the left sit under the
            // gutter.
            rcCoordinate.Width = m_sizeCharacter.Width * _maxCharacters;
            rcCoordinate.Height = m_sizeCharacter.Height;
            rcCoordinate.X = rcClient.Left - m_ViewOffset.X * m_sizeCharacter.Width + GetLineNumbersOffset();
            rcCoordinate.Y = rcClient.Top;
            // One pass per visible row. Drawing stops at the bottom edge or after the last
            // document line, whichever comes first. A negative line position draws nothing but
            // still uses up a row.
            while ((rcCoordinate.Y < rcClient.Bottom) && (nLinePosition < _document.Lines))
            {
                if (nLinePosition >= 0)
                {
                    // Each row restarts from the scrolled origin. With rcClient.Left at 48, a view
                    // offset of 3 columns and 8-pixel cells, the first character sits at x = 24,
                    // three cells under the gutter.
                    rcCoordinate.X = rcClient.Left - m_ViewOffset.X * m_sizeCharacter.Width;

                    // Render markers.
                    if (m_bIndicators == true)
                    {
                        try
                        {
                            // Each list in Document.Indicators maps a line index to an image index
                            // in the document's ImageList. Every list that contains this line
                            // draws its image into the same gutter cell, so later lists paint over
                            // earlier ones. Any exception while drawing markers is discarded, and
                            // the row's text is still painted.
                            foreach (SortedList<int, int> list in _document.Indicators)
                            {
                                if (list.ContainsKey(nLinePosition) == true)
                                {
                                    rcIndicator.Y = rcCoordinate.Top;
                                    graphics.DrawImage(
                                        _document.ImageList.Images[list[nLinePosition]],
                                        rcIndicator,
                                        0,
                                        0,
                                        _document.ImageList.ImageSize.Width,
                                        _document.ImageList.ImageSize.Height,
                                        GraphicsUnit.Pixel,
                                        m_ImageAttributesEditor);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    // Optionally render label.
                    if (m_LineNumbers == true)
                    {
                        rcLineNumber.Y = rcCoordinate.Top;
                        graphics.DrawString(
                            (nLinePosition + 1).ToString(),
                            m_FontText,
                            m_BrushTextNormal,
                            rcLineNumber,
                            m_stringFormatLineNumber);
                    }

                    // strLine is consumed from the front as tokens are drawn. The inner loop ends
                    // when the string is empty or the next token would start past the right edge.
                    string strLine = _document.GetLine(nLinePosition);

                    while ((strLine.Length > 0) &&
                        (rcCoordinate.X < rcClient.Right))
                    {
                        // nNewPosition is the index of the first separator, or -1 when the rest of
                        // the line is one plain word.
                        int nNewPosition = strLine.IndexOfAny(m_arrSeperators);

                        // A seperator has been found on this line.
                        if (nNewPosition != -1)
                        {
                            // Text before the seperator.
                            if (nNewPosition > 0)
                            {
                                // A word that starts right of the gutter edge is drawn whole. A
                                // word that straddles the edge loses columnstart leading
                                // characters: at x = 24 with the edge at 48 and 8-pixel cells,
                                // MoveL loses (48-24)/8 = 3, so "eL" is drawn at x = 48. x is then
                                // restored so the advance below counts all five characters. A word
                                // lying wholly left of the edge is skipped but still advances x.
                                string strTemp = strLine.Substring(0, nNewPosition);
                                if (rcCoordinate.X > nIndicatorOffset)
                                {
                                    rcCoordinate.Width = m_sizeCharacter.Width * (strTemp.Length + 1);
                                    graphics.DrawString(
                                        strTemp,
                                        m_FontText,
                                        _document.GetTextColor(strTemp),
                                        rcCoordinate,
                                        m_StringFormat);
                                }
                                else if (rcCoordinate.X + strTemp.Length * m_sizeCharacter.Width > nIndicatorOffset)
                                {
                                    int columnstart = (nIndicatorOffset - rcCoordinate.X) / m_sizeCharacter.Width;
                                    rcCoordinate.X += columnstart * m_sizeCharacter.Width;
                                    rcCoordinate.Width = m_sizeCharacter.Width * (strTemp.Length + 1);
                                    graphics.DrawString(
                                        strTemp.Substring(columnstart),
                                        m_FontText,
                                        _document.GetTextColor(strTemp),
                                        rcCoordinate,
                                        m_StringFormat);
                                    rcCoordinate.X -= columnstart * m_sizeCharacter.Width;
                                }
                                rcCoordinate.X += strTemp.Length * m_sizeCharacter.Width;
                                // Only the word is removed. The separator stays at index 0 and is
                                // handled on the next pass of the loop.
                                strLine = strLine.Remove(0, nNewPosition);
                            }
                            else if (strLine[0] == ' ')
                            {
                                // One or more spaces.
                                while (strLine.Length > 0 && strLine[0] == ' ')
                                {
                                    // Each space advances one cell and draws nothing.
                                    strLine = strLine.Remove(0, 1);
                                    rcCoordinate.X += m_sizeCharacter.Width;
                                }
                            }
                            else if (strLine[0] == '\t')
                            {
                                // One or more tabs?
                                while (strLine.Length > 0 && strLine[0] == '\t')
                                {
                                    // A tab advances exactly one cell, like a space. The selection
                                    // overlay later turns tabs into spaces, so both passes agree
                                    // on column positions.
                                    strLine = strLine.Remove(0, 1);
                                    rcCoordinate.X += m_sizeCharacter.Width;
                                }
                            }
                            else if (strLine[0] == '!')
                            {
                                // Comments.
                                rcCoordinate.Width = m_sizeCharacter.Width * (strLine.Length + 1);
                                // A '!' comment runs to the end of the line, is drawn green in one
                                // call, and then the rest of the line is cleared to end the row.
                                // When it starts under the gutter, the hidden leading characters
                                // are dropped. In that case it is drawn only when between one and
                                // Length-1 characters are hidden.
                                if (rcCoordinate.X < nIndicatorOffset)
                                {

                                    int columnstart = (nIndicatorOffset - rcCoordinate.X) / m_sizeCharacter.Width;
                                    rcCoordinate.X += columnstart * m_sizeCharacter.Width;
                                    if (columnstart > 0 && columnstart < strLine.Length)
                                    {
                                        graphics.DrawString(
                                            strLine.Substring(columnstart),
                                            m_FontText,
                                            m_GreenBrush,
                                            rcCoordinate,
                                            m_StringFormat);
                                    }
                                }
                                else
                                {
                                    graphics.DrawString(
                                        strLine,
                                        m_FontText,
                                        m_GreenBrush,
                                        rcCoordinate,
                                        m_StringFormat);
                                }
                                strLine = "";
                            }
                            else if (strLine[0] == '"')
                            {
                                // Strings.
                                nNewPosition = strLine.IndexOf('"', 1);
                                // The closing quote is searched for from index 1, so the opening
                                // quote cannot match itself. A complete literal, quotes included,
                                // is coloured by the document as a single token, with the same
                                // gutter clipping as words. For "abc",x the search gives 4, and
                                // the token is the five characters "abc".
                                if (nNewPosition > 0)
                                {
                                    string strTemp = strLine.Substring(0, nNewPosition + 1);
                                    if (rcCoordinate.X > nIndicatorOffset)
                                    {
                                        rcCoordinate.Width = m_sizeCharacter.Width * (strTemp.Length + 1);
                                        graphics.DrawString(
                                            strTemp,
                                            m_FontText,
                                            _document.GetTextColor(strTemp),
                                            rcCoordinate,
                                            m_StringFormat);
                                    }
                                    else if (rcCoordinate.X + strTemp.Length * m_sizeCharacter.Width > nIndicatorOffset)
                                    {
                                        int columnstart = (nIndicatorOffset - rcCoordinate.X) / m_sizeCharacter.Width;
                                        rcCoordinate.X += columnstart * m_sizeCharacter.Width;
                                        rcCoordinate.Width = m_sizeCharacter.Width * (strTemp.Length + 1);
                                        graphics.DrawString(
                                            strTemp.Substring(columnstart),
                                            m_FontText,
                                            _document.GetTextColor(strTemp),
                                            rcCoordinate,
                                            m_StringFormat);
                                        rcCoordinate.X -= columnstart * m_sizeCharacter.Width;
                                    }
                                    rcCoordinate.X += strTemp.Length * m_sizeCharacter.Width;

                                    // The literal is removed through its closing quote, which
                                    // leaves the following separator for the next pass.
                                    strLine = strLine.Remove(0, nNewPosition + 1);
                                }
                                else
                                {
                                    // An opening quote with no partner on the line is drawn as a
                                    // single ordinary character, so the text after it is still
                                    // split into tokens normally.
                                    string strChar = strLine.Substring(0, 1);
                                    rcCoordinate.Width = m_sizeCharacter.Width * 2;
                                    if (rcCoordinate.X + m_sizeCharacter.Width > nIndicatorOffset)
                                    {
                                        graphics.DrawString(
                                            strChar,
                                            m_FontText,
                                            m_BrushTextNormal,
                                            rcCoordinate,
                                            m_StringFormat);
                                    }
                                    rcCoordinate.X += m_sizeCharacter.Width;
                                    strLine = strLine.Remove(0, 1);
                                }
                            }
                            else if ((DoOutlining == true) && (strLine[0] == '['))
                            {
                                // SkipOutlining starts at the '[' and, for a balanced block, sets
                                // nPosition just past the matching ']'. The whole block is then
                                // removed and shown as one boxed '*' cell. For "[1,[2,3]],x"
                                // nPosition becomes 9, which leaves ",x".
                                int nPosition = 0;
                                if (SkipOutlining(strLine, ref nPosition) == true)
                                {
                                    if (rcCoordinate.X + m_sizeCharacter.Width > nIndicatorOffset)
                                    {
                                        // The '*' is drawn in a two-cell box. The box is then
                                        // narrowed to one cell, so the frame outlines exactly the
                                        // cell that stands for the block.
                                        rcCoordinate.Width = m_sizeCharacter.Width << 1;
                                        graphics.DrawString(
                                            "*",
                                            m_FontText,
                                            m_BrushTextOutlinng,
                                            rcCoordinate,
                                            m_StringFormat);
                                        rcCoordinate.Width = m_sizeCharacter.Width;
                                        graphics.DrawRectangle(m_PenTextOutlining, rcCoordinate);
                                    }
                                    strLine = strLine.Remove(0, nPosition);
                                    rcCoordinate.X += m_sizeCharacter.Width;
                                }
                                else
                                {
                                    // A '[' whose block does not close on this line is drawn as an
                                    // ordinary character, and the scan continues after it.
                                    string strChar = strLine.Substring(0, 1);
                                    rcCoordinate.Width = m_sizeCharacter.Width << 1;
                                    if (rcCoordinate.X + m_sizeCharacter.Width > nIndicatorOffset)
                                    {
                                        graphics.DrawString(
                                            strChar,
                                            m_FontText,
                                            m_BrushTextNormal,
                                            rcCoordinate,
                                            m_StringFormat);
                                    }
                                    rcCoordinate.X += m_sizeCharacter.Width;
                                    strLine = strLine.Remove(0, 1);
                                }
                            }
                            else
                            {
                                // Any other separator, such as ',', '=', or '[' when outlining is
                                // off, is drawn alone in the normal brush. It is drawn when the
                                // right edge of its cell lies past the gutter edge.
                                string strChar = strLine.Substring(0, 1);
                                rcCoordinate.Width = m_sizeCharacter.Width << 1;
                                if (rcCoordinate.X + m_sizeCharacter.Width > nIndicatorOffset)
                                {
                                    graphics.DrawString(
                                        strChar,
                                        m_FontText,
                                        m_BrushTextNormal,
                                        rcCoordinate,
                                        m_StringFormat);
                                }
                                rcCoordinate.X += m_sizeCharacter.Width;
                                strLine = strLine.Remove(0, 1);
                            }
                        }
                        else
                        {
                            // No separator remains, so the remainder is one word. It is drawn
                            // whole or gutter-clipped exactly as above, and the loop ends here
                            // because nothing is left to split.
                            rcCoordinate.Width = m_sizeCharacter.Width * (strLine.Length + 1);
                            if (rcCoordinate.X > nIndicatorOffset)
                            {
                                rcCoordinate.Width = m_sizeCharacter.Width * (strLine.Length + 1);
                                graphics.DrawString(
                                    strLine,
                                    m_FontText,
                                    _document.GetTextColor(strLine),
                                    rcCoordinate,
                                    m_StringFormat);
                                break;
                            }
                            else if (rcCoordinate.X + strLine.Length * m_sizeCharacter.Width > nIndicatorOffset)
                            {
                                // The text intersects with the indicator, so this need to be redrawn.
                                int columnstart = (nIndicatorOffset - rcCoordinate.X) / m_sizeCharacter.Width;
                                rcCoordinate.X += columnstart * m_sizeCharacter.Width;
                                rcCoordinate.Width = m_sizeCharacter.Width * (strLine.Length + 1);
                                graphics.DrawString(
                                    strLine.Substring(columnstart),
                                    m_FontText,
                                    _document.GetTextColor(strLine),
                                    rcCoordinate,
                                    m_StringFormat);
                                rcCoordinate.X -= columnstart * m_sizeCharacter.Width;
                                break;
                            }
                            break;
                        }
                    }
                }
                // Check whether this line is selected.
                if (LineSelected(nLinePosition) == true)
                {
                    // Get the string for this line. If the drawing starts to the
                    // left of the editor area, the text is structured accordingly.
                    string strLine = _document.GetLine(nLinePosition).Replace('\t', ' ');
                    // strEditorLine is the rendered form of the line, in which each balanced
                    // bracket block has become one marker character. Its indices are therefore
                    // screen columns, while strLine's indices are text columns.
                    string strEditorLine = EditorLine(strLine);
                    if (strLine.Length > 0)
                    {
                        // nColumn counts rendered columns scrolled off to the left. Because
                        // rcClient.X equals rcClient.Left, it equals the horizontal view offset
                        // whenever that offset is positive. An offset of 3 gives nColumn 3 and
                        // strips three leading characters from strEditorLine.
                        int nColumn = 0;
                        rcCoordinate.X = rcClient.Left - m_ViewOffset.X * m_sizeCharacter.Width;
                        if (rcCoordinate.X < rcClient.X)
                        {
                            nColumn = (rcClient.X - rcCoordinate.X) / m_sizeCharacter.Width;
                            rcCoordinate.X = rcClient.X;
                            if (strEditorLine.Length > nColumn)
                            {
                                strEditorLine = strEditorLine.Substring(nColumn);
                            }
                            else
                            {
                                // A line scrolled entirely off to the left has nothing visible to
                                // highlight.
                                strEditorLine = string.Empty;
                            }
                        }
                        if (strLine.Length > 0 && strEditorLine.Length > 0)
                        {
                            // Start and end come from TextRange.StartOf and EndOf, and the code
                            // below treats positionStart as the earlier point.
                            TextPosition positionStart = SelectionStart();
                            TextPosition positionEnd = SelectionEnd();
                            if (positionStart != positionEnd)
                            {
                                // The whole visible line is highlighted in two cases. Either the
                                // selection spans several lines and this line lies strictly
                                // between its first and last lines, or this is the first line and
                                // the selection starts at column 0. The text is redrawn in the
                                // normal brush over the fill with markers shown as blanks, and
                                // each marker position then gets its boxed '*' again.
                                if (positionStart.Line != positionEnd.Line && ((positionStart.Line < nLinePosition && positionEnd.Line > nLinePosition) || (positionStart.Line == nLinePosition && positionStart.Column == 0)))
                                {
                                    rcCoordinate.Width = strEditorLine.Length * m_sizeCharacter.Width + 1;
                                    graphics.FillRectangle(m_BrushSelectionBackground, rcCoordinate);
                                    graphics.DrawString(strEditorLine.Replace(_OutlineIndicator, ' '), m_FontText, m_BrushTextNormal, rcCoordinate, m_StringFormat);
                                    if (m_bDoOutlining)
                                    {
                                        int position = -1;

                                        while ((position = strEditorLine.IndexOf(_OutlineIndicator, position + 1)) != -1)
                                        {
                                            // Marker positions are indices into the already
                                            // scrolled strEditorLine, so they are placed from
                                            // rcClient.Left without subtracting the view offset a
                                            // second time.
                                            rcCoordinate.X = rcClient.Left + position * m_sizeCharacter.Width;
                                            rcCoordinate.Width = m_sizeCharacter.Width << 1;
                                            graphics.DrawString("*", m_FontText, m_BrushTextOutlinng, rcCoordinate, m_StringFormat);
                                            rcCoordinate.Width = m_sizeCharacter.Width;
                                            graphics.DrawRectangle(m_PenTextOutlining, rcCoordinate);
                                        }
                                    }
                                    strLine = string.Empty;
                                }
                                else
                                {
                                    // Otherwise the highlighted span is computed in text columns
                                    // relative to the first visible column and clamped to the
                                    // line. On a single-line selection it runs from the start
                                    // column to the end column, where -1 means end of line. On the
                                    // last line of a multi-line selection it runs from 0 to the
                                    // end column. On the first line it runs from the start column
                                    // to the end of the line.
                                    int editorLineStart;
                                    int editorLineEnd;
                                    if (positionStart.Line == positionEnd.Line)
                                    {
                                        editorLineStart = positionStart.Column - nColumn;
                                        if (editorLineStart < 0) editorLineStart = 0;
                                        if (editorLineStart > strLine.Length) editorLineStart = strLine.Length;
                                        if (positionEnd.Column == -1)
                                        {
                                            editorLineEnd = strLine.Length - nColumn;
                                        }
                                        else
                                        {
                                            editorLineEnd = positionEnd.Column - nColumn;
                                        }
                                        if (editorLineEnd < 0) editorLineEnd = 0;
                                        if (editorLineEnd > strLine.Length) editorLineEnd = strLine.Length;
                                    }
                                    else if (positionStart.Line < nLinePosition)
                                    {
                                        editorLineStart = 0;
                                        editorLineEnd = positionEnd.Column - nColumn;
                                        if (editorLineEnd < 0) editorLineEnd = 0;
                                        if (editorLineEnd > strLine.Length) editorLineEnd = strLine.Length;
                                    }
                                    else
                                    {
                                        editorLineStart = positionStart.Column - nColumn;
                                        if (editorLineStart < 0) editorLineStart = 0;
                                        if (editorLineStart > strLine.Length) editorLineStart = strLine.Length;
                                        editorLineEnd = strLine.Length;
                                    }

                                    if (editorLineStart != editorLineEnd)
                                    {
                                        // Each bound has nColumn added back, is converted with
                                        // EditorPosition, and has nColumn subtracted again. The
                                        // end is then capped at the visible rendered length.
                                        int localselstart = EditorPosition(strLine, editorLineStart + nColumn) - nColumn;
                                        int localselend = Math.Min(EditorPosition(strLine, editorLineEnd + nColumn) - nColumn, strEditorLine.Length);
                                        if (localselstart < 0)
                                        {
                                            localselstart = 0;
                                        }
                                        if (localselend > 0)
                                        {
                                            // When both bounds fall in the same rendered cell, for
                                            // example inside one collapsed block, the start is
                                            // moved one cell left so that at least one cell is
                                            // highlighted.
                                            if (localselstart == localselend) localselstart--;
                                            rcCoordinate.X += m_sizeCharacter.Width * localselstart;
                                            rcCoordinate.Width = m_sizeCharacter.Width * (localselend - localselstart) + 1;
                                            graphics.FillRectangle(m_BrushSelectionBackground, rcCoordinate);
                                            // The text inside the span is redrawn in the normal
                                            // brush so it stays readable on the fill. A span that
                                            // reaches the end of the visible text takes the whole
                                            // remainder.
                                            if (localselend < strEditorLine.Length)
                                            {
                                                graphics.DrawString(strEditorLine.Substring(localselstart, localselend - localselstart).Replace(_OutlineIndicator, ' '), m_FontText, m_BrushTextNormal, rcCoordinate, m_StringFormat);
                                            }
                                            else
                                            {
                                                graphics.DrawString(strEditorLine.Substring(localselstart).Replace(_OutlineIndicator, ' '), m_FontText, m_BrushTextNormal, rcCoordinate, m_StringFormat);
                                            }
                                            // Every marker on the visible line gets its boxed '*'
                                            // again, whether or not it lies inside the span.
                                            if (m_bDoOutlining)
                                            {
                                                int position = -1;

                                                while ((position = strEditorLine.IndexOf(_OutlineIndicator, position + 1)) != -1)
                                                {
                                                    rcCoordinate.X = rcClient.Left + position * m_sizeCharacter.Width;
                                                    rcCoordinate.Width = m_sizeCharacter.Width << 1;
                                                    graphics.DrawString("*", m_FontText, m_BrushTextOutlinng, rcCoordinate, m_StringFormat);
                                                    rcCoordinate.Width = m_sizeCharacter.Width;
                                                    graphics.DrawRectangle(m_PenTextOutlining, rcCoordinate);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Next line
                rcCoordinate.Y += m_sizeCharacter.Height;
                // Each row is exactly one cell tall, so row r of the view is drawn at rcClient.Top
                // plus r times the cell height.
                nLinePosition++;
            }
        }

        /// <summary>
        /// Initializes the editor.
        /// </summary>
        protected void EditorInitialize()
        {
            // Does nothing without a document. The constructor calls this only after assigning
            // one.
            if (Document == null)
            {
                return;
            }

            m_bIsDirty = true;
            // NoClip lets glyphs extend past the cell-sized boxes they are drawn into. Near/Near
            // anchors text at each box's top-left corner, which keeps every token on the grid.
            if (m_StringFormat == null)
            {
                m_StringFormat = new StringFormat();
                m_StringFormat.FormatFlags = StringFormatFlags.NoClip;
                m_StringFormat.Alignment = StringAlignment.Near;
                m_StringFormat.LineAlignment = StringAlignment.Near;
            }
            // Set default text font.
            m_FontText = new Font("Courier New", 10, FontStyle.Regular);
            // Calculate base character size.
            SizeF sizeSingle;
            SizeF sizeDouble;
            // The character width is the difference between the widths of "||" and "|", because
            // MeasureString adds spacing around any string and the difference cancels it, leaving
            // one monospaced advance. Both widths are truncated to whole pixels first, so 18.9 and
            // 10.6 give 18 - 10 = 8.
            Graphics graphics = CreateGraphics();
            sizeSingle = graphics.MeasureString("|", m_FontText);
            sizeDouble = graphics.MeasureString("||", m_FontText);
            graphics.Dispose();
            m_sizeCharacter.Width = ((int)sizeDouble.Width) - ((int)sizeSingle.Width);
            // The cell height is the truncated height of the single-bar measurement.
            m_sizeCharacter.Height = (int)sizeSingle.Height;
            // Reset editor client window position.
            m_ViewOffset = new Point();
            // Subscribing OnLoad means that loading a program resets the view and the selection.
            _document.OnLoad += OnLoad;
        }

        /// <summary>
        /// The expectation is that this method will be overriden in a derived editor class to
        /// handle specific actions when the document is loaded.
        /// </summary>
        protected virtual void OnLoad(Document sender, string value)
        {
            // Reset editor client window position.
            m_ViewOffset.X = 0;
            m_ViewOffset.Y = 0;
            m_Selection.Start.Line = 0;
            m_Selection.Start.Column = 0;
            m_Selection.End.Line = 0;
            m_Selection.End.Column = 0;
            m_bIsDirty = true;
            Invalidate();
        }

        /// <summary>
        /// The document used by the editor.
        /// </summary>
        public Document Document
        {
            get { return _document; }
            set
            {
                // Reassigning the current document does nothing, which also keeps the handlers
                // below from being subscribed twice.
                if (value == _document)
                {
                    return;
                }
                // Remove event handlers from the current document.
                if (_document != null)
                {
                    // Handlers are detached from the old document, so its edits no longer repaint
                    // this editor.
                    _document.TextChanged -= (m_Document_TextChanged);
                    _document.TextInserted -= (m_Document_TextInserted);
                    _document.TextDeleted -= (m_Document_TextDeleted);

                }
                // The view returns to the top-left for any new document, or for none, while the
                // selection field is left as it is.
                m_ViewOffset.X = 0;
                m_ViewOffset.Y = 0;

                // Set the new document.
                _document = value;
                // With a null document only a repaint is requested, and PaintEditor then just
                // fills the area with BackColor.
                if (_document == null)
                {
                    m_bIsDirty = true;
                    Invalidate();
                    return;
                }
                // Register event handlers.
                _document.TextChanged += (m_Document_TextChanged);
                _document.TextInserted += (m_Document_TextInserted);
                _document.TextDeleted += (m_Document_TextDeleted);
                m_bIsDirty = true;
                Invalidate();
                _document.OnLoad += OnLoad;
            }
            
        }

        /// <summary>
        /// Handled the Document.TextDeleted event.
        /// <see cref="Document.TextDeleted"/>.
        /// </summary>
        /// <param name="sender">The document sending the event.</param>
        /// <param name="value">The range of text which has been removed.</param>
        private void m_Document_TextDeleted(Document sender, TextRange value)
        {
            try
            {
                // The InvokeRequired check sits inside the try, so a failure while posting to the
                // UI thread is logged as well.
                if (InvokeRequired == true)
                {
                    BeginInvoke(new Handler<Document, TextRange>(m_Document_TextDeleted), sender, value);
                    return;
                }

                // A TextRange is built from the selection before RapidItem.OnDeleted updates
                // m_Selection through its ref parameter. Comparing the two means SelectionChanged
                // fires only when the deletion actually moved the selection.
                TextRange Sel = new TextRange(m_Selection);

                RapidItem.OnDeleted(value, ref m_Selection, Document);

                if (Sel != m_Selection)
                {
                    Fire_SelectionChanged();
                }

                // Repaints immediately, whether or not the selection moved.
                Refresh();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }
        /// <summary>
        /// Handled the Document.TextInserted event.
        /// <see cref="Document.TextInserted"/>.
        /// </summary>
        /// <param name="sender">The document sending the event.</param>
        /// <param name="value">The range of text inserted.</param>
        private void m_Document_TextInserted(Document sender, TextRange value)
        {
            try
            {
                if (InvokeRequired == true)
                {
                    BeginInvoke(new Handler<Document, TextRange>(m_Document_TextInserted), sender, value);
                    return;
                }

                // Same snapshot-and-compare pattern as for deletions, with RapidItem.OnInserted
                // adjusting the selection for the inserted range.
                TextRange Sel = new TextRange(m_Selection);

                RapidItem.OnInserted(value, ref m_Selection, Document);

                if (Sel != m_Selection)
                {
                    Fire_SelectionChanged();
                }

                Refresh();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        /// <summary>
        /// Retrieve the character spacing size.
        /// </summary>
        public Size SizeCharacter
        {
            get
            {
                // The cell size measured from the font. All text positions in the control step in
                // these units.
                return (new Size(m_sizeCharacter.Width, m_sizeCharacter.Height));
            }
        }

        /// <summary>
        /// The current font used for text.
        /// </summary>
        public Font FontText
        {
            get
            {
                return m_FontText;
            }
        }

        /// <summary>
        /// Gets or sets whether line numbers are used in the editor.
        /// </summary>
        public bool LineNumbers
        {
            get
            {
                return m_LineNumbers;
            }
            set
            {
                // Toggling line numbers switches GetLineNumbersOffset between 0 and four cells,
                // which shifts all text and every value EditorToClient returns, so a repaint
                // follows.
                if (m_LineNumbers == value)
                {
                    return;
                }
                m_LineNumbers = value;
                m_bIsDirty = true;
                Invalidate();
            }
        }
        /// <summary>
        /// Gets or sets the size of the text font.
        /// </summary>
        public float FontSize
        {
            get
            {
                return m_FontText.Size;
            }
            set
            {
                // Update font size.
                m_FontText = new Font("Courier New", value, FontStyle.Regular);
                // Update character size.
                SizeF sizeSingle;
                SizeF sizeDouble;
                // The cell is measured the same way as in EditorInitialize. Layout code multiplies
                // and divides by it, so it is recomputed whenever the font changes. The typeface
                // stays Courier New; only the size comes from the value.
                Graphics graphics = CreateGraphics();
                sizeSingle = graphics.MeasureString("|", m_FontText);
                sizeDouble = graphics.MeasureString("||", m_FontText);
                graphics.Dispose();
                m_sizeCharacter.Width = ((int)sizeDouble.Width) - ((int)sizeSingle.Width);
                m_sizeCharacter.Height = (int)sizeSingle.Height;
                // Rerender view.
                m_bIsDirty = true;
                Invalidate();
            }
        }

        /// <summary>
        /// Retrieve the width of the indicator area. Sub classes can
        /// override this value to reserve a wider indicator area.
        /// </summary>
        public int IndicatorWidth
        {
            get { return m_nIndicatorWidth; }
        }

        /// <summary>
        /// Gets or sets whether the editor does outlining for editor code.
        /// </summary>
        public bool DoOutlining
        {
            get { return m_bDoOutlining; }
            set
            {
                // Outlining changes how EditorLine and EditorPosition map text columns to screen
                // columns. There is no equality check, so assigning the same value still repaints.
                m_bDoOutlining = value;
                m_bIsDirty = true;
                Invalidate();
            }
        }

        /// <summary>
        /// Set the editor selection color.
        /// </summary>
        public Color SelectionBackground
        {
            set
            {
                // m_BrushSelectionBackground is static, so this sets the selection colour for
                // every editor instance. No repaint is requested here.
                m_BrushSelectionBackground = new SolidBrush(value);
            }
        }

        /// <summary>
        /// Gets or sets the selection range in the text document.
        /// </summary>
        public TextRange Selection
        {
            get { return m_Selection; }
            set
            {
                // Assigning an equal range does nothing, and no event is raised.
                if (m_Selection == value)
                {
                    return;
                }
                m_Selection = value;
                // A column of -1 means end of line and is replaced by that line's length.
                // SelectLine relies on this to select a whole line.
                if (m_Selection.Start.Column == -1)
                {
                    m_Selection.Start.Column = Document.GetLine(m_Selection.Start.Line).Length;
                }
                if (m_Selection.End.Column == -1)
                {
                    m_Selection.End.Column = Document.GetLine(m_Selection.End.Line).Length;
                }

                // The view first scrolls horizontally back to column 0, since line -1 skips the
                // vertical part. Then the selection's end and start are brought into view before
                // listeners are told.
                EnsureVisible(new TextPosition(-1, 0));
                EnsureVisible(m_Selection);
                Fire_SelectionChanged();
                m_bIsDirty = true;
                Invalidate();
            }
        }

        /// <summary>
        /// Retrieve the width of the line number rendering area.
        /// </summary>
        protected int GetLineNumbersOffset()
        {
            if (m_LineNumbers == true)
            {
                // Four character cells, 32 pixels with 8-pixel characters, or 0 when line numbers
                // are off.
                return (m_sizeCharacter.Width * _CharacterLineNumbers);
            }
            return 0;
        }

        /// <summary>
        /// Width of the marker column when indicators are enabled, otherwise 0. EnsureVisible
        /// subtracts it when working out how many columns fit.
        /// </summary>
        protected int GetIndicatorOffset()
        {
            if (m_bIndicators == true)
            {
                return (m_nIndicatorWidth);
            }
            return 0;
        }

        /// <summary>
        /// Convert a editor coordinate (text line and column) to a coordinate in the
        /// client window.
        /// </summary>
        public Point EditorToClient(TextPosition position)
        {
            // Positions beyond the last line get only the line-number offset as x, with y still
            // counted from the first visible line.
            if (position.Line >= _document.Lines)
            {
                return (new Point(GetLineNumbersOffset(), (position.Line - m_ViewOffset.Y) * m_sizeCharacter.Height));
            }
            string editortext = _document.GetLine(position.Line);
            int nColumn = Math.Min(position.Column, editortext.Length);
            nColumn = EditorPosition(editortext, nColumn);
            Point point = new Point(((nColumn - m_ViewOffset.X) * m_sizeCharacter.Width) + m_nIndicatorWidth + GetLineNumbersOffset(), (position.Line - m_ViewOffset.Y) * m_sizeCharacter.Height);
            return (point);
        }

        /// <summary>
        /// The rectangle runs from the start position's cell to the end position's cell inclusive,
        /// so one cell of width and height is added. A start at (72, 32) and an end at (96, 48)
        /// with 8x16 cells give a box 32 pixels wide and 32 tall.
        /// </summary>
        public Rectangle EditorToClient(TextRange range)
        {
            Rectangle rectangle = new Rectangle();
            Point start = this.EditorToClient(range.Start);
            rectangle.X = start.X;
            rectangle.Y = start.Y;
            start = this.EditorToClient(range.End);
            rectangle.Width = (start.X - rectangle.X) + m_sizeCharacter.Width;
            rectangle.Height = (start.Y - rectangle.Y) + m_sizeCharacter.Height;
            return (rectangle);
        }

        /// <summary>
        /// Outlining is on by default. It drives the '[' branch in PaintEditor and the column
        /// mapping in EditorLine and EditorPosition.
        /// </summary>
        protected bool m_bDoOutlining = true;
        /// <summary>
        /// Client height in pixels that EnsureVisible and CenterLine assume when the control has
        /// zero height, which gives 150 / 16 = 9 rows with 16-pixel cells.
        /// </summary>
        private const int _FallbackHeight = 150;
        /// <summary>
        /// Width of the line-number column, counted in character cells.
        /// </summary>
        private const int _CharacterLineNumbers = 4;


        /// <summary>
        /// Render marker (outlining) character.
        /// </summary>
        private const char _OutlineIndicator = (char)8;


        protected StringFormat m_StringFormat;
        /// <summary>
        /// X is the first visible rendered column and Y the first visible document line. All
        /// painting and coordinate conversion subtract it.
        /// </summary>
        protected Point m_ViewOffset;
        protected Font m_FontText;
        /// <summary>
        /// Set whenever the text, view, font, outlining or selection changes.
        /// </summary>
        protected bool m_bIsDirty;
        protected bool m_bIndicators;
        protected int m_nIndicatorWidth;
        /// <summary>
        /// Pixel size of one character cell, measured from the current font.
        /// </summary>
        protected Size m_sizeCharacter;
        private bool m_LineNumbers = true;
        private StringFormat m_stringFormatLineNumber;
        /// <summary>
        /// Start may lie after End. LineSelected accepts either order.
        /// </summary>
        private TextRange m_Selection = new TextRange();
        protected Document _document;
        protected char[] m_arrSeperators;
        protected string m_strSeparators;
        protected int _maxCharacters;

        // Brushes used by the editor.
        private static Brush m_BrushSelectionBackground;
        /// <summary>
        /// Static drawing resources shared by every Editor and created by the first constructor
        /// call.
        /// </summary>
        private static ImageAttributes m_ImageAttributesEditor;
        private static Brush m_BrushTextNormal;
        private static Brush m_BrushTextOutlinng;
        private static Brush m_LightGrayBrush;
        private static Brush m_GreenBrush;
        private static Pen m_PenTextOutlining;
        private static Brush m_BrushDisabled;

        /// <summary>
        /// Handled outlining a block of program code.
        /// </summary>
        /// <param name="text">The source text.</param>
        /// <param name="position">The source position.</param>
        private bool SkipOutlining(string text, ref int position)
        {
            // The level starts at 1 for the opening '[' and counts nested brackets. Brackets
            // inside double-quoted text are ignored, since each quote toggles the in-string flag;
            // the backslash case changes nothing.
            int parenthesisLevel = 1;
            int textPosition = position;
            bool inString = false;

            if (text[textPosition] != '[')
            {
                return (false);
            }
            textPosition ++;
            // The loop's increment runs once more after the matching ']' brings the level to 0, so
            // textPosition ends just past that bracket.
            for (; (parenthesisLevel > 0) && (textPosition < text.Length); textPosition ++)
            {
                switch (text[textPosition])
                {
                    // String.
                    case '"':
                        inString = !inString;
                        break;
                    // Parenthesis Start.
                    case '[':
                        if (inString == false)
                        {
                            parenthesisLevel ++;
                        }
                        break;

                    // Parenthesis End.
                    case ']':
                        if (inString == false)
                        {
                            parenthesisLevel --;
                        }
                        break;
                    // Escape Sequence in String.
                    case '\\':
                        break;
                }
            }
            // If the text ends while the level is still above 0, the block does not close on this
            // line. position is left untouched, and the caller draws the '[' as a plain character.
            if (parenthesisLevel != 0)
            {
                return (false);
            }
            position = textPosition;
            return (true);
        }

        /// <summary>
        /// Format a line string for editor rendering.
        /// </summary>
        private string EditorLine(string line)
        {
            StringBuilder formatted = new StringBuilder();
            int nLength = line.Length;
            // Without outlining the rendered line is the text line itself, and EditorPosition
            // likewise returns its input unchanged.
            if (!m_bDoOutlining)
            {
                return line;
            }
            for (int lc = 0; lc < nLength; lc++)
            {
                // Check for outline start.
                if (line[lc] == '[')
                {
                    // Add marker.
                    formatted.Append(_OutlineIndicator);
                    // Each '[' becomes one marker character. When its block closes on this line,
                    // the block is skipped: lc jumps to the index just after the matching ']', and
                    // that character is appended here because the loop increment would otherwise
                    // step over it. For example, "a[1,2]b" renders as 'a', marker, 'b', which is
                    // three columns.
                    int parenthesisLevel = 1;
                    int localLc = lc + 1;
                    bool inString = false;
                    while ((parenthesisLevel > 0) && (localLc < nLength))
                    {
                        char ch = line[localLc];

                        // Check for string literals or parentheses.
                        switch (ch)
                        {
                            // String.
                            case '"':
                                inString = !inString;
                                break;
                            // Parenthesis Start.
                            case '[':
                                if (inString == false)
                                {
                                    parenthesisLevel++;
                                }
                                break;

                            // Parenthesis End.
                            case ']':
                                if (inString == false)
                                {
                                    parenthesisLevel--;
                                }
                                break;
                            // Escape Sequence in String.
                            case '\\':
                                break;
                        }
                        localLc++;
                    }
                    if (parenthesisLevel == 0)
                    {
                        lc = localLc;
                        if (localLc < nLength)
                        {
                            formatted.Append(line[localLc]);
                        }
                    }
                    // When the block does not close, nothing is skipped and the characters after
                    // the '[' are processed normally.
                    continue;
                }
                else if (line[lc] == '!')
                {
                    // Brackets inside a '!' comment are not collapsed. The comment is copied as
                    // written and ends the line.
                    formatted.Append(line.Substring(lc));
                    break;
                }
                formatted.Append(line[lc]);
            }
            return (formatted.ToString());
        }

        /// <summary>
        /// Convert text position to editor position.
        /// </summary>
        private int EditorPosition(string line, int position)
        {
            if (m_bDoOutlining == false)
            {
                return position;
            }
            // Counts how many rendered columns come before text column position, walking the line
            // with the same bracket rules as EditorLine.
            int nRemoveLength = 0;
            if (position > line.Length)
            {
                // Positions past the end are limited to the end of the line, so the count covers
                // at most every character of it.
                position = line.Length;
            }
            for (int lc = 0; lc < position; lc ++)
            {
                // Check for outline start.
                if (line[lc] == '[')
                {
                    // The '[' itself is one marker column. If the block closes before position,
                    // the character after the ']' counts as one more. For "a[1,2]b", position 7
                    // gives 1 + 1 + 1 = 3, matching the rendered length, while position 3, inside
                    // the block, gives 2, the column right after the marker.
                    nRemoveLength++;

                    int parenthesisLevel = 1;
                    int localLc = lc + 1;
                    bool inString = false;
                    while ((parenthesisLevel > 0) && (localLc < line.Length))
                    {
                        char ch = line[localLc];

                        // Check for string literals or parentheses.
                        switch (ch)
                        {
                            // String.
                            case '"':
                                inString = !inString;
                                break;
                            // Parenthesis Start.
                            case '[':
                                if (inString == false)
                                {
                                    parenthesisLevel++;
                                }
                                break;

                            // Parenthesis End.
                            case ']':
                                if (inString == false)
                                {
                                    parenthesisLevel--;
                                }
                                break;
                            // Escape Sequence in String.
                            case '\\':
                                break;
                        }
                        localLc++;
                    }
                    if (parenthesisLevel == 0)
                    {
                        lc = localLc;
                        if (lc < position)
                        {
                            nRemoveLength++;
                        }
                    }
                    continue;
                }
                else if (line[lc] == '!')
                {
                    // A comment is shown as written, so it adds the characters up to the
                    // requested position.
                    nRemoveLength += position - lc;
                    break;
                }
                // Any other character counts as one column.
                nRemoveLength++;
            }
            return (nRemoveLength);
        }
        /// <summary>
        /// Retrieve the starting point of a selection.
        /// </summary>
        private TextPosition SelectionStart()
        {
            return (TextRange.StartOf(m_Selection));
        }
        /// <summary>
        /// Retrieve the ending point of a selection.
        /// </summary>
        private TextPosition SelectionEnd()
        {
            return (TextRange.EndOf(m_Selection));
        }
        /// <summary>
        /// Check whether a line is selected.
        /// </summary>
        private bool LineSelected(int nLine)
        {
            // Forward selction.
            if (m_Selection.End.Line > m_Selection.Start.Line)
            {
                return (nLine >= m_Selection.Start.Line && nLine <= m_Selection.End.Line);
            }
            return (nLine >= m_Selection.End.Line && nLine <= m_Selection.Start.Line);
        }

        /// <summary>
        /// Only requests a repaint; derived editors can override it.
        /// </summary>
        protected virtual void Loaded(string path)
        {
            Invalidate();
        }

        /// <summary>
        /// Ensures that a text range always is visible.
        /// </summary>
        /// <param name="range">The text range that should be made visible.</param>
        public void EnsureVisible(TextRange range)
        {
            // Scrolls to column 0 first, then brings the end into view and then the start. Because
            // the start is handled last, it is the point left visible when the range is wider or
            // taller than the view.
            EnsureVisible(new TextPosition(-1, 0));
            EnsureVisible(range.End);
            EnsureVisible(range.Start);
        }

        /// <summary>
        /// Ensure that a specific position is visible.
        /// </summary>
        public void EnsureVisible(TextPosition position)
        {
            int nClientHeight;
            // Vertical recenter.
            if (position.Line != -1)
            {
                Rectangle rcClient = ClientRectangle;
                nClientHeight = rcClient.Height;
                // A zero client height is replaced by the 150-pixel fallback, so the row count
                // used below is not zero.
                if (nClientHeight == 0)
                {
                    nClientHeight = _FallbackHeight;
                }
                if ((position.Line - 1) < m_ViewOffset.Y)
                {
                    m_ViewOffset.Y = position.Line - 1;
                }
                if (position.Line >= (m_ViewOffset.Y + nClientHeight / m_sizeCharacter.Height - 1))
                {
                    m_ViewOffset.Y = position.Line - nClientHeight / m_sizeCharacter.Height + 2;
                }
                // The vertical result is then clamped to the range 0 to Lines - 1.
                if (m_ViewOffset.Y > (Document.Lines - 1))
                {
                    m_ViewOffset.Y = Document.Lines - 1;
                }
                if (m_ViewOffset.Y < 0)
                {
                    m_ViewOffset.Y = 0;
                }
            }
            // Horzontal recenter.
            if (position.Column != -1)
            {
                // Column -1 means no horizontal adjustment. When a line is given, the column is
                // first converted to a rendered column, and an empty line just resets the
                // horizontal offset to 0 and returns.
                if (position.Line != -1)
                {
                    string strText = _document.GetLine(position.Line);
                    string strEditorLine = EditorLine(strText);
                    int nColumn = EditorPosition(strText, position.Column);
                    if (strText.Length == 0)
                    {
                        m_ViewOffset.X = 0;
                        return;
                    }
                    if (nColumn < m_ViewOffset.X)
                    {
                        m_ViewOffset.X = nColumn;
                    }
                    // Visible columns are the client width minus the marker and line-number
                    // columns, divided by the cell width. For 448 pixels minus 16 and 32, with
                    // 8-pixel cells, that is 50 columns. With the view at 0, rendered column 60
                    // scrolls the view to 60 - 50 + 1 = 11, putting it in the last visible column.
                    if (nColumn > (m_ViewOffset.X + (ClientRectangle.Width - GetIndicatorOffset() - GetLineNumbersOffset()) / m_sizeCharacter.Width - 1))
                    {
                        m_ViewOffset.X = nColumn - (ClientRectangle.Width - GetIndicatorOffset() - GetLineNumbersOffset()) / m_sizeCharacter.Width + 1;
                    }
                    if (m_ViewOffset.X < 0)
                    {
                        m_ViewOffset.X = 0;
                    }
                    // The offset never goes past the rendered line's last column, so the end of
                    // the line stays on screen.
                    if (m_ViewOffset.X > strEditorLine.Length - 1)
                    {
                        m_ViewOffset.X = strEditorLine.Length - 1;
                    }
                }
                else
                {
                    // Without a line there is no rendered text to convert or clamp against, so the
                    // raw column is used and only the lower bound of 0 applies.
                    if (position.Column < m_ViewOffset.X)
                    {
                        m_ViewOffset.X = position.Column;
                    }
                    if (position.Column > (m_ViewOffset.X + (ClientRectangle.Width - GetIndicatorOffset() - GetLineNumbersOffset()) / m_sizeCharacter.Width - 1))
                    {
                        m_ViewOffset.X = position.Column - (ClientRectangle.Width - GetIndicatorOffset() - GetLineNumbersOffset()) / m_sizeCharacter.Width + 1;
                    }
                    if (m_ViewOffset.X < 0)
                    {
                        m_ViewOffset.X = 0;
                    }
                }
            }
            m_bIsDirty = true;
            Invalidate();
        }

        /// <summary>
        /// Center a line in the text view.
        /// </summary>
        public void CenterLine(int line)
        {
            Size size = ClientSize;
            if (size.Height == 0)
            {
                m_ViewOffset.Y = line - 1 - (_FallbackHeight / m_sizeCharacter.Height) / 2;
            }
            else
            {
                m_ViewOffset.Y = line - 1 - (ClientSize.Height / m_sizeCharacter.Height) / 2;
            }
            if (m_ViewOffset.Y < 0)
            {
                m_ViewOffset.Y = 0;
            }
            EnsureVisible(new TextPosition(line, -1));
        }
        /// <summary>
        /// Handled the Selection.Changed event.
        /// </summary>
        protected virtual void OnSelectionChanged()
        {
            // Only marks the view dirty; derived editors can extend it.
            m_bIsDirty = true;
        }

        /// <summary>
        /// Scroll the editor view.
        /// </summary>
        public void Scroll(EditorScrollDirection direction)
        {
            // Line and column steps move by one. Page steps move by the number of whole rows that
            // fit in the control's Height and reset the horizontal offset.
            switch (direction)
            {
                case EditorScrollDirection.Up:
                    m_ViewOffset.Y -= 1;
                    break;
                case EditorScrollDirection.Down:
                    m_ViewOffset.Y += 1;
                    break;
                case EditorScrollDirection.Left:
                    m_ViewOffset.X -= 1;
                    break;
                case EditorScrollDirection.Right:
                    m_ViewOffset.X += 1;
                    break;
                case EditorScrollDirection.Top:
                    m_ViewOffset.X = 0;
                    m_ViewOffset.Y = 0;
                    break;
                case EditorScrollDirection.Bottom:
                    // Bottom places the last line near the bottom edge. For 100 lines, a Height of
                    // 160 and 16-pixel rows this gives 100 - 10 + 1 = 91, which is also the
                    // largest offset the clamp below allows.
                    m_ViewOffset.Y = Document.Lines - Height / m_sizeCharacter.Height + 1;
                    m_ViewOffset.X = 0;
                    break;
                case EditorScrollDirection.PageUp:
                    m_ViewOffset.Y -= Height / m_sizeCharacter.Height;
                    m_ViewOffset.X = 0;
                    break;
                case EditorScrollDirection.PageDown:
                    m_ViewOffset.Y += Height / m_sizeCharacter.Height;
                    m_ViewOffset.X = 0;
                    break;
            }
            m_bIsDirty = true;
            // The horizontal offset is kept within 0 to 1024 columns and the vertical one between
            // 0 and the bottom offset. The lower bounds are applied last, so a document shorter
            // than the view ends at 0.
            if (m_ViewOffset.X > 1024)
            {
                m_ViewOffset.X = 1024;
            }
            if (m_ViewOffset.Y > Document.Lines - Height / m_sizeCharacter.Height + 1)
            {
                m_ViewOffset.Y = Document.Lines - Height / m_sizeCharacter.Height + 1;
            }
            if (m_ViewOffset.X < 0)
            {
                m_ViewOffset.X = 0;
            }
            if (m_ViewOffset.Y < 0)
            {
                m_ViewOffset.Y = 0;
            }
            // Refresh repaints immediately, so each scroll step is shown as it happens.
            Refresh();
        }

        /// <summary>
        /// Raised with the editor and its current selection after the Selection setter runs or
        /// after a text edit moves the selection.
        /// </summary>
        public event Handler<Editor, TextRange> SelectionChanged;

        protected void Fire_SelectionChanged()
        {
            try
            {
                // Exceptions thrown by subscribers are logged and swallowed, so a failing listener
                // does not escape into the Selection setter or the document event handlers that
                // raise this.
                if (this.SelectionChanged != null)
                {
                    this.SelectionChanged(this, this.m_Selection);
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        public void Scroll(ScrollDirection direction, int count)
        {
            // Any direction other than Down moves the view up by count lines. An offset past the
            // line count is pulled back to the last line, a negative one is set to 0, and no
            // repaint is requested here.
            if (direction == ScrollDirection.Down)
            {
                this.m_ViewOffset.Y += count;
            }
            else
            {
                this.m_ViewOffset.Y -= count;
            }
            if (this.m_ViewOffset.Y > this.Document.Lines)
            {
                this.m_ViewOffset.Y = this.Document.Lines - 1;
            }
            if (this.m_ViewOffset.Y < 0)
            {
                this.m_ViewOffset.Y = 0;
            }
        }

        public void SelectLine(int line)
        {
            // The Selection setter replaces the end column -1 with the line's length, so the range
            // covers the whole line. The setter also scrolls the line into view and raises
            // SelectionChanged, unless the range equals the current selection.
            TextRange range = new TextRange(line, 0, line, -1);
            Selection = range;
        }
    }
}
