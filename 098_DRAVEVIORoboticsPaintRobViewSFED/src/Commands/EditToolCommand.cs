using System;
using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// For editing the move instruction's tooldata;
    /// this command changes the move instruction only.
    /// </summary>
    public class EditToolCommand : Command
    {
        #region Member variables
        private MoveInstruction _moveInstruction;
        private RapidProgram _rapidProgram;
        private TextRange _oldRange;
        private TextRange _newRange;
        private string _newToolData;
        private string _oldToolData;
        #endregion

        #region Constructor
        /// <param name="moveInstruction">The move instruction whose tool data is changed.</param>
        /// <param name="program">The rapid program.</param>
        /// <param name="toolData">The new tool data.</param>     
        public EditToolCommand(MoveInstruction moveInstruction, RapidProgram program, string toolData)
        {
            _moveInstruction = moveInstruction;
            _rapidProgram = program;
            _newToolData = toolData;
        }
        #endregion

        #region Properties
        internal override RapidProgram RapidProgram
        {
            get { return _rapidProgram; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Called when the command is executed.
        /// </summary>
        internal override bool Execute(DrawableController drawableController)
        {
            // Undo restores the tool data name from the model rather than the code text at the
            // range.
            _oldToolData = _moveInstruction.ToolData.Name;

            // The argument is found by type, so it works whether or not it was written with a
            // name.
            InstructionArgument instructionArgument = _moveInstruction.Instruction.GetArgumentType("tooldata");
            if (instructionArgument != null)
            {
                _oldRange = instructionArgument.Value.Range;
                _newRange = _rapidProgram.Replace(_oldRange, _newToolData);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called when the command is undone.
        /// </summary>
        internal override bool Undo(DrawableController drawableController)
        {
            _rapidProgram.Replace(_newRange, _oldToolData);
            return true;
        }

        /// <summary>
        /// Called when the command is redone.
        /// </summary>
        internal override bool Redo(DrawableController drawableController)
        {
            _rapidProgram.Replace(_oldRange, _newToolData);
            return true;
        }       
        #endregion
    }
}
