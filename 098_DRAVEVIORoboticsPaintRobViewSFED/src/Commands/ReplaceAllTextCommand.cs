/*
 * Swaps a RapidProgram's whole document text as an undoable command. Execute saves the current
 * text before writing the new text, Undo writes the saved text back, and Redo writes the new text
 * again.
 */
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using System;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    public class ReplaceAllTextCommand : Command
    {
        private RapidProgram _rapidProgram;
        private string _oldText;
        private string _newText;

        public ReplaceAllTextCommand(string newText, RapidProgram program) {
            _newText = newText;
            _rapidProgram = program;
        }

        internal override RapidProgram RapidProgram {
            get { return _rapidProgram; }
        }

        internal override bool Execute(DrawableController drawableController) {
            // The old text is captured only here, so Undo depends on Execute having run first.
            _oldText = _rapidProgram.Document.Text;
			_rapidProgram.Replace(TextRange.All, _newText);

			return true;
        }

        internal override bool Undo(DrawableController drawableController) {
            _rapidProgram.Replace(TextRange.All, _oldText);

			return true;
        }

        internal override bool Redo(DrawableController drawableController) {
            // Redo does not capture the text again, so the text saved by Execute remains what Undo
            // restores.
            _rapidProgram.Replace(TextRange.All, _newText);

			return true;
        }
    }
}
