using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controls.Editor;
using DRAVEVIO.Robotics.Paint.Rapid;
using Xunit;

namespace Rapid.Tests
{
    [Collection("WinForms")]
    public class EditorViewTests
    {
        /// <summary>Gives the test the key input a user would send to the control.</summary>
        private class TypingEditor : EditorView
        {
            public void Type(string text)
            {
                foreach (char c in text) OnKeyPress(new KeyPressEventArgs(c));
            }

            public void Press(Keys key)
            {
                OnKeyDown(new KeyEventArgs(key));
            }
        }

        [Fact]
        public void ShowsModuleAndEditsItThroughKeys()
        {
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rapid-editor")).FullName, "m10.mod");
            File.WriteAllText(file, DocumentTests.Module);

            using (Form form = new Form { ClientSize = new Size(700, 300) })
            using (TypingEditor editor = new TypingEditor { Size = new Size(700, 300), LineNumbers = true })
            {
                Document doc = new Document();
                editor.Document = doc;
                form.Controls.Add(editor);
                form.Show();
                Assert.True(doc.Load(file));
                Application.DoEvents();

                using (Bitmap bmp = new Bitmap(editor.Width, editor.Height))
                {
                    editor.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
                    // The MODULE keyword is painted in the keyword colour.
                    Assert.True(ContainsColour(bmp, Color.Blue));
                }

                // Put the caret after "v500" on the PaintL line and change the speed to v5000.
                int column = doc.GetLine(6).IndexOf("v500") + 4;
                editor.Selection = new TextRange(6, column, 6, column);
                editor.Type("0");
                Assert.Equal("      PaintL p1, v5000, fine, tGun \\WObj:=wobj0;", doc.GetLine(6));

                // Backspace removes it again; the parsed PaintL follows the text.
                editor.Press(Keys.Back);
                Instruction paint = doc.Modules[0].GetRoutine("m10").Instructions[2];
                Assert.Equal("v500", paint.GetArgumentName("Speed").Value.Value);
                Assert.Equal(DocumentTests.Module, doc.Text);

                // The caret sits where the deleted character was, so the next Backspace takes the 0 of v500.
                editor.Press(Keys.Back);
                Assert.Equal("      PaintL p1, v50, fine, tGun \\WObj:=wobj0;", doc.GetLine(6));
            }
        }

        [Fact]
        public void TypesUnderscoresAndBackslashes()
        {
            using (Form form = new Form { ClientSize = new Size(700, 300) })
            using (TypingEditor editor = new TypingEditor { Size = new Size(700, 300) })
            {
                Document doc = new Document();
                editor.Document = doc;
                form.Controls.Add(editor);
                form.Show();
                editor.Type("tool_1 \\WObj");
                Assert.Equal("tool_1 \\WObj", doc.GetLine(0));
            }
        }

        [Fact]
        public void WithOutliningTheEndOfALineLiesPastItsLastCharacterAndASelectionToItHighlightsThatCharacter()
        {
            using (Form form = new Form { ClientSize = new Size(700, 300) })
            using (EditorView editor = new EditorView { Size = new Size(700, 300) })
            {
                Document doc = new Document { Text = DocumentTests.Module };
                editor.Document = doc;
                form.Controls.Add(editor);
                form.Show();
                Application.DoEvents();

                string line = doc.GetLine(4);
                Point last = editor.EditorToClient(new TextPosition(4, line.Length - 1));
                Assert.Equal(last.X + editor.SizeCharacter.Width, editor.EditorToClient(new TextPosition(4, line.Length)).X);

                editor.Selection = new TextRange(4, 0, 4, line.Length);
                using (Bitmap bmp = new Bitmap(editor.Width, editor.Height))
                {
                    editor.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
                    Assert.Equal(Color.DarkGray.ToArgb(), bmp.GetPixel(last.X + editor.SizeCharacter.Width - 1, last.Y + 1).ToArgb());
                }
            }
        }

        [Fact]
        public void WithOutliningACaretInsideACommentStaysAtItsColumnAndNotAtTheEndOfTheLine()
        {
            using (Form form = new Form { ClientSize = new Size(700, 300) })
            using (EditorView editor = new EditorView { Size = new Size(700, 300) })
            {
                editor.Document = new Document { Text = "MODULE m10\r\n   ! a comment\r\nENDMODULE" };
                form.Controls.Add(editor);
                form.Show();
                Application.DoEvents();

                int start = editor.EditorToClient(new TextPosition(1, 0)).X;
                Assert.Equal(start + 5 * editor.SizeCharacter.Width, editor.EditorToClient(new TextPosition(1, 5)).X);
            }
        }

        internal static bool ContainsColour(Bitmap bmp, Color colour)
        {
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                    if (bmp.GetPixel(x, y).ToArgb() == colour.ToArgb()) return true;
            return false;
        }
    }
}
