/*
 * Replaces robtarget names in move instructions' ToPoint and CirPoint arguments with the value
 * text of the module variables they name, and records each replacement for undo and redo. Execute
 * resolves every name and passes each match to ReplaceRobtargetNameWithData, which fills the two
 * lists that Undo and Redo replay.
 */
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Command to turn selected robtargets into inline robtargets.
    /// </summary>
    public class Convert2InlineRobtargetCommand : Command
    {
        /// <summary>
        /// Each entry holds the range the inline text spans after replacement and the name to put
        /// back. Entries are added at the front, so the list runs from the last replacement to the
        /// first.
        /// </summary>
        private List<UndoRedoInfo> _instructionUndoInfoList = new List<UndoRedoInfo>();
        /// <summary>
        /// Each entry holds the original argument range and the inline text, also added at the
        /// front, so Redo reads it reversed to replay in Execute's order.
        /// </summary>
        private List<UndoRedoInfo> _instructionRedoInfoList = new List<UndoRedoInfo>();
        private List<MoveInstruction> _moveInstructions;
        private RapidProgram _rapidProgram;

        public Convert2InlineRobtargetCommand(List<MoveInstruction> moveInstructions, RapidProgram program)
        {
            _moveInstructions = moveInstructions;
            _rapidProgram = program;
        }

        internal override RapidProgram RapidProgram
        {
            get { return _rapidProgram; }
        }

        internal override bool Execute(DrawableController drawableController)
        {
            // A null list fails. A non-null list returns true even when no name resolves and
            // nothing changes.
            if (_moveInstructions != null)
            {
                foreach (MoveInstruction moveInstruction in _moveInstructions.Reverse<MoveInstruction>()) // Execute this in reverse order to not mess up text range.
                {
                    string robtName = moveInstruction.ToPoint.Name;
                    DRAVEVIO.Robotics.Paint.Rapid.Variable variable = RapidFacade.GetModuleVariable(_rapidProgram.Document, robtName);

                    // Names with no matching module variable are skipped.
                    if (variable != null)
                    {
                        DRAVEVIO.Robotics.Paint.Rapid.InstructionArgument instructionArgument = moveInstruction.Instruction.GetArgumentName("ToPoint");
                        ReplaceRobtargetNameWithData(robtName, variable, instructionArgument);
                    }
                    if (moveInstruction.CirPoint != null)
                    {
                        robtName = moveInstruction.CirPoint.Name;
                        variable = RapidFacade.GetModuleVariable(_rapidProgram.Document, robtName);
                        if (variable != null)
                        {
                            DRAVEVIO.Robotics.Paint.Rapid.InstructionArgument instructionArgument = moveInstruction.Instruction.GetArgumentName("CirPoint");
                            ReplaceRobtargetNameWithData(robtName, variable, instructionArgument);
                        }
                    }
                }
                return true;
            }
            return false;
        }

        private void ReplaceRobtargetNameWithData(string name, DRAVEVIO.Robotics.Paint.Rapid.Variable variable, DRAVEVIO.Robotics.Paint.Rapid.InstructionArgument instructionArgument)
        {
            string inlineTarget = variable.Value.ToString();

            // With no such argument, nothing is replaced or recorded.
            if (instructionArgument != null)
            {
                var argRange = instructionArgument.Value.Range;
                // Replace returns the range the new text now spans. Undo needs that range because
                // the inline data generally differs in length from the name.
                UndoRedoInfo info = new UndoRedoInfo(_rapidProgram.Replace(argRange, inlineTarget), name);
                _instructionUndoInfoList.Insert(0, info);

                UndoRedoInfo redoInfo = new UndoRedoInfo(argRange, inlineTarget);
                _instructionRedoInfoList.Insert(0, redoInfo);
            }
        }

        internal override bool Undo(DrawableController drawableController)
        {
            // Going from the last replacement to the first reverses Execute, so each saved range
            // still matches the document when it is used.
            foreach (UndoRedoInfo info in _instructionUndoInfoList)
            {
                _rapidProgram.Replace(info.Range, info.Text);
            }

            return true;
        }

        internal override bool Redo(DrawableController drawableController)
        {
            foreach (UndoRedoInfo info in _instructionRedoInfoList.Reverse<UndoRedoInfo>())
            {
                _rapidProgram.Replace(info.Range, info.Text);
            }

            return true;
        }
    }
}
