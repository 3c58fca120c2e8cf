using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controls.Editor;
using DRAVEVIO.Robotics.Paint.Rapid;
using Xunit;

namespace Rapid.Tests
{
    // WinForms and GDI+ text drawing are not safe on two test threads at once.
    [Collection("WinForms")]
    public class EditorKeysTests
    {
        private class KeyEditor : EditorView
        {
            public void Press(Keys key, char typed = '\0')
            {
                OnKeyDown(new KeyEventArgs(key));
                if (typed != '\0') OnKeyPress(new KeyPressEventArgs(typed));
                OnKeyUp(new KeyEventArgs(Keys.None));
            }

            public void Click(int line, int column, bool drag = false)
            {
                Cursor.Position = PointToScreen(new Point(IndicatorWidth + GetLineNumbersOffset() + column * SizeCharacter.Width, line * SizeCharacter.Height + 1));
                if (drag) OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, 0, 0, 0));
                else OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
        }

        [Fact]
        public void DockedEditorMovesTheCaretWithTabBracketAltArrowsAndClicks()
        {
            using (Form form = new Form { ClientSize = new Size(700, 300) })
            using (KeyEditor editor = new KeyEditor { Dock = DockStyle.Fill })
            {
                Document doc = new Document { Text = DocumentTests.Module };
                editor.Document = doc;
                form.Controls.Add(editor);
                form.Show();
                Application.DoEvents();
                Assert.Equal(form.ClientSize, editor.Size);
                using (Bitmap bmp = new Bitmap(editor.Width, editor.Height))
                {
                    editor.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
                    Assert.True(EditorViewTests.ContainsColour(bmp, Color.Blue));
                }

                // Tab puts two spaces before MoveL and the caret after them; the next key types there.
                editor.Selection = new TextRange(4, 6, 4, 6);
                editor.Press(Keys.Tab);
                Assert.Equal(new TextRange(4, 8, 4, 8), editor.Selection);
                editor.Press(Keys.X, 'x');
                Assert.Equal("        xMoveL p1, v800, z10, tGun;", doc.GetLine(4));

                // Typing over a selection, made rightwards or leftwards, replaces it and leaves the caret after
                // the letter; an arrow key collapses a selection to its caret.
                editor.Selection = new TextRange(4, 19, 4, 23);
                editor.Press(Keys.Q, 'q');
                Assert.Equal("        xMoveL p1, q, z10, tGun;", doc.GetLine(4));
                Assert.Equal(new TextRange(4, 20, 4, 20), editor.Selection);
                editor.Selection = new TextRange(4, 25, 4, 22);
                editor.Press(Keys.F, 'f');
                Assert.Equal("        xMoveL p1, q, f, tGun;", doc.GetLine(4));
                Assert.Equal(new TextRange(4, 23, 4, 23), editor.Selection);
                editor.Selection = new TextRange(4, 8, 4, 10);
                editor.Press(Keys.Right);
                Assert.Equal(new TextRange(4, 9, 4, 9), editor.Selection);

                // A click on a line longer than the caret's puts the caret at the clicked column.
                editor.Selection = new TextRange(3, 5, 3, 5);
                editor.Click(4, 16);
                Assert.Equal(new TextRange(4, 16, 4, 16), editor.Selection);

                // Ctrl+] and Alt+Down go from the routine header to its footer, Alt+Up from the footer back.
                editor.Selection = new TextRange(3, 5, 3, 5);
                editor.Press(Keys.Control | Keys.OemCloseBrackets);
                Routine routine = doc.Modules[0].GetRoutine("m10");
                Assert.Equal(new TextRange(routine.Footer.End, routine.Footer.End), editor.Selection);
                editor.Selection = new TextRange(7, 5, 7, 5);
                editor.Press(Keys.Alt | Keys.Up);
                Assert.Equal(new TextRange(routine.Header.Start, routine.Header.Start), editor.Selection);
                editor.Press(Keys.Alt | Keys.Down);
                Assert.Equal(new TextRange(routine.Footer.End, routine.Footer.End), editor.Selection);

                // Letters typed over a drag across lines, made upwards or ending past a line's end, replace
                // the selected text and follow each other.
                editor.Click(6, 12);
                editor.Click(5, 9, drag: true);
                editor.Press(Keys.X, 'X');
                editor.Press(Keys.Y, 'Y');
                Assert.Equal("      SetXY p1, v500, fine, tGun \\WObj:=wobj0;", doc.GetLine(5));
                editor.Click(5, 11);
                editor.Click(6, 30, drag: true);
                editor.Press(Keys.W, 'w');
                editor.Press(Keys.Z, 'z');
                Assert.Equal(new[] { "      SetXYwz", "ENDMODULE" }, new[] { doc.GetLine(5), doc.GetLine(6) });

                // Shift+Insert over a drag ending past a line's end replaces the selection and selects the
                // pasted text.
                System.Windows.Forms.Clipboard.SetText("pp");
                editor.Click(3, 8);
                editor.Click(4, 40, drag: true);
                editor.Press(Keys.Shift | Keys.Insert);
                Assert.Equal(new[] { "   PROC pp", "      SetXYwz" }, new[] { doc.GetLine(3), doc.GetLine(4) });
                Assert.Equal(new TextRange(3, 8, 3, 10), editor.Selection);
                // After Up onto a shorter line the pasted text goes to that line's end and is selected.
                editor.Click(4, 12);
                editor.Press(Keys.Up);
                editor.Press(Keys.Shift | Keys.Insert);
                Assert.Equal(new TextRange(3, 10, 3, 12), editor.Selection);

                // Delete at the end of the text deletes nothing and keeps the caret; the next letter is appended.
                editor.Press(Keys.Control | Keys.End);
                editor.Press(Keys.Delete);
                Assert.Equal(new TextRange(5, 9, 5, 9), editor.Selection);
                editor.Press(Keys.K, 'k');
                Assert.Equal("ENDMODULEk", doc.GetLine(5));

                // A click below the last line puts the caret at the end of the text; letters and Tab type there.
                editor.Click(8, 3);
                editor.Press(Keys.A, 'a');
                editor.Press(Keys.B, 'b');
                Assert.Equal("ENDMODULEkab", doc.GetLine(5));
                Assert.Equal(new TextRange(5, 12, 5, 12), editor.Selection);
                editor.Click(7, 3);
                editor.Press(Keys.Tab);
                Assert.Equal(new[] { "ENDMODULEkab  ", "" }, new[] { doc.GetLine(5), doc.GetLine(6) });

                // A letter typed over a drag from or to below the last line replaces the text to the end,
                // whatever the mouse column.
                editor.Click(8, 3);
                editor.Click(5, 3, drag: true);
                editor.Press(Keys.X, 'x');
                Assert.Equal("ENDx", doc.GetLine(5));
                editor.Click(4, 8);
                editor.Click(8, 3, drag: true);
                editor.Press(Keys.E, 'e');
                Assert.Equal(new[] { "      See", "" }, new[] { doc.GetLine(4), doc.GetLine(5) });

                // Letters typed after a drag in an empty editor stay on its first line.
                editor.Document = doc = new Document();
                editor.Click(0, 0);
                editor.Click(0, 2, drag: true);
                editor.Press(Keys.A, 'a');
                editor.Press(Keys.B, 'b');
                editor.Press(Keys.C, 'c');
                Assert.Equal(new[] { "abc", "" }, new[] { doc.GetLine(0), doc.GetLine(1) });

                // Shift+Insert into an empty editor selects the pasted text; a letter typed next replaces it.
                editor.Document = doc = new Document();
                editor.Press(Keys.Shift | Keys.Insert);
                Assert.Equal(new TextRange(0, 0, 0, 2), editor.Selection);
                editor.Press(Keys.Q, 'q');
                Assert.Equal(new[] { "q", "" }, new[] { doc.GetLine(0), doc.GetLine(1) });
            }
        }

        [Fact]
        public void AClickAfterNewLinesTypedPastTheBottomLandsOnTheClickedLine()
        {
            using (Form form = new Form { ClientSize = new Size(700, 300) })
            using (KeyEditor editor = new KeyEditor { Dock = DockStyle.Fill })
            {
                editor.Document = new Document { Text = DocumentTests.Module };
                form.Controls.Add(editor);
                form.Show();
                Application.DoEvents();
                editor.Selection = new TextRange(0, 0, 0, 0);
                for (int i = 0; i < 40; i++) editor.Press(Keys.Enter, '\r');
                // A click where the caret is drawn keeps the caret on its line.
                editor.Click(editor.EditorToClient(editor.Selection.Start).Y / editor.SizeCharacter.Height, 0);
                Assert.Equal(new TextRange(40, 0, 40, 0), editor.Selection);
            }
        }
    }
}
