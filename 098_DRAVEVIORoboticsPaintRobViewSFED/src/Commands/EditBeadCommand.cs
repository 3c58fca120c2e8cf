using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Changes the bead data argument of a move instruction.
    /// </summary>
    public class EditBeadCommand : Command
    {
        private MoveInstruction _moveInstruction;
        private RapidProgram _rapidProgram;
        private TextRange _oldRange;
        private TextRange _newRange;
        private string _newBeadData;
        private string _oldBeadData;

        /// <summary>Will create an edit bead command.</summary>
        /// <param name="moveInstruction">Move instruction reference.</param>
        /// <param name="program">RapidProgram reference (parent hierarchy level reference).</param>
        /// <param name="beadData">Name of the new bead data.</param>
        public EditBeadCommand(MoveInstruction moveInstruction, RapidProgram program, string beadData)
        {
            this._moveInstruction = moveInstruction;
            this._rapidProgram = program;
            this._newBeadData = beadData;
        }

        /// <summary>Gets a reference to the RapidProgram that this command belongs to.</summary>
        internal override RapidProgram RapidProgram
        {
            get { return this._rapidProgram; }
        }

        /// <summary>Will be called to perform the "Execute" command; replacing the bead data
        /// argument of the move instruction with the new bead data.</summary>
        /// <param name="drawableController">Reference to SFE DrawableController (for Robview logging).</param>
        /// <returns>True if execution succeeded.</returns>
        internal override bool Execute(DrawableController drawableController)
        {
            // Captured before the replacement, since the move instruction may report the new name
            // once the program text has changed.
            this._oldBeadData = this._moveInstruction.BeadData.Name;
            InstructionArgument argument = this._moveInstruction.Instruction.GetArgumentType("beaddata");
            if (argument != null)
            {
                // The range is read on every execute, so it matches the current text of the
                // program.
                this._oldRange = argument.Value.Range;
                this._newRange = this._rapidProgram.Replace(this._oldRange, this._newBeadData);
                
                return true;
            }
            
            // No bead data argument was found, so nothing is replaced and the ranges stay unset;
            // undo or redo after this would pass unset ranges to Replace.
            return false;
        }

        /// <summary>Will be called to perform "Undo".</summary>
        /// <param name="drawableController">Reference to SFE DrawableController (for Robview logging).</param>
        /// <returns>True if undo succeeded.</returns>
        internal override bool Undo(DrawableController drawableController)
        {
            // Targets the range returned by Replace rather than the old range, because the new
            // name may differ in length from the old one and so cover different text.
            this._rapidProgram.Replace(this._newRange, this._oldBeadData);
            
            return true;
        }

        /// <summary>Will be called to perform "Redo".</summary>
        /// <param name="drawableController">Reference to SFE DrawableController (for Robview logging).</param>
        /// <returns>True if redo succeeded.</returns>
        internal override bool Redo(DrawableController drawableController)
        {
            // Reuses the range captured by the first Execute, so redo is only right when undo has
            // restored the text to exactly how it was then, with nothing else edited in between.
            this._rapidProgram.Replace(this._oldRange, this._newBeadData);
            
            return true;
        }
    }
}
