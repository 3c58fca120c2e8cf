/*
 * Replaces a text range in the Rapid program and swaps it back on undo. Execute captures the old
 * text and the range the new text occupies for Undo. Redo writes the new text over the original
 * range again.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Command to replace text.
    /// </summary>
    public class ReplaceTextCommand : Command
    {
        private RapidProgram _rapidProgram;
        private DRAVEVIO.Robotics.Paint.Rapid.TextRange _oldRange;
        private DRAVEVIO.Robotics.Paint.Rapid.TextRange _newRange;
        private string _oldText;
        private string _newText;

        public ReplaceTextCommand(string newText, DRAVEVIO.Robotics.Paint.Rapid.TextRange oldRange, RapidProgram program)
        {
            _newText = newText;
            _oldRange = oldRange;
            _rapidProgram = program;
        }

        internal override RapidProgram RapidProgram
        {
            get { return _rapidProgram; }
        }

        internal override bool Execute(DrawableController drawableController)
        {
            _oldText = _rapidProgram.GetText(_oldRange); // needed for undo and redo
            _newRange = _rapidProgram.Replace(_oldRange, _newText);
            // When the old range is TextRange.All, All is kept as the undo range, so Undo replaces
            // the whole program text rather than a computed range.
            if (_oldRange.Equals(DRAVEVIO.Robotics.Paint.Rapid.TextRange.All))
            {
                _newRange = DRAVEVIO.Robotics.Paint.Rapid.TextRange.All;
            }
            return true;
        }

        internal override bool Undo(DrawableController drawableController)
        {
            // Uses the post-replacement range, since the new text may differ in length from the
            // old.
            _rapidProgram.Replace(_newRange, _oldText);
            return true;
        }

        internal override bool Redo(DrawableController drawableController)
        {
            _rapidProgram.Replace(_oldRange, _newText);
            return true;
        }
    }
}
