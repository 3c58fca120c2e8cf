using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Represents the command to rename a <see cref="RobTarget"/>
    /// </summary>
    public class RenameRobTargetCommand : Command
    {
        private RobTarget _robTarget;
        private RapidProgram _rapidProgram;
        private string _newName;
        private string _oldName;

        private TextRange _newRangeVariable;
        private List<TextRange> _newRangeInstructions = new List<TextRange>();

        /// <summary>
        /// Constructs a new <see cref="RenameRobTargetCommand"/>
        /// </summary>
        /// <param name="robTarget">The <see cref="RobTarget"/> to rename</param>
        /// <param name="program">The <see cref="RapidProgram"/> to use the command with</param>
        /// <param name="name">The new name for the <see cref="RobTarget"/>></param>
        public RenameRobTargetCommand(RobTarget robTarget, RapidProgram program, string name)
        {
            this._robTarget = robTarget;
            this._rapidProgram = program;
            this._newName = name;
        }

        internal override RapidProgram RapidProgram
        {
            get { return _rapidProgram; }
        }

        /// <summary>
        /// Executes this command to rename the <see cref="RobTarget"/>
        /// </summary>
        /// <param name="drawableController">The drawable controller hosting the commands</param>
        /// <returns>True if renaming was successful</returns>
        internal override bool Execute(DrawableController drawableController)
        {
            // Only targets declared as module variables can be renamed. Inline targets return
            // false here.
            // The old name is kept from the first run: Redo renames the same target again.
            _oldName = _oldName ?? this._robTarget.Name;
            this._newRangeInstructions.Clear();
            Variable variable = RapidFacade.GetModuleVariable(this._rapidProgram.Document, this._oldName);

            if (variable != null)
            {
                List<MoveInstruction> moveInstructions = this._rapidProgram.GetMoveInstructions().ToList();
                InstructionArgument arg;
                // References are replaced from the end of the program backward, so that earlier
                // ranges stay valid when the new name has a different length. Inserting at index 0
                // keeps the list in document order.
                foreach (MoveInstruction moveInstruction in moveInstructions.Reverse<MoveInstruction>())
                {
                    if (moveInstruction.GetLastRobTarget() != null && moveInstruction.GetLastRobTarget().Name == this._oldName)
                    {
                        arg = moveInstruction.Instruction.GetArgumentType("robtarget");
                        if (arg != null)
                        {
                             this._newRangeInstructions.Insert(0, this._rapidProgram.Replace(arg.Value.Range, this._newName));
                        }
                    }
                }

                // The declaration is renamed after the references. In that order the replacements
                // touch text later in the document first, which only holds if the declaration
                // precedes every move that uses it.
                this._newRangeVariable = this._rapidProgram.Replace(variable.VarName.Range, this._newName);
                this._robTarget.Name = this._newName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Undoes this command <see cref="Command.Undo"/>
        /// </summary>
        /// <param name="drawableController">The drawable controller hosting the commands</param>
        /// <returns>True if undo was successful</returns>
        internal override bool Undo(DrawableController drawableController)
        {
            // Undo restores the declaration first and then the references in document order. Each
            // stored range assumes that earlier restores do not shift later text.
            this._rapidProgram.Replace(this._newRangeVariable, this._oldName);
            foreach (TextRange r in this._newRangeInstructions)
            {
               this._rapidProgram.Replace(r, this._oldName); 
            }
            this._robTarget.Name = this._oldName;
            return true;
        }
    }
}
