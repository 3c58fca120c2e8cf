/*
 * Groups several commands into one undo step. Execute and Redo run the list from last to first,
 * and Undo runs it from first to last, so undo reverses the execute order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Represents a collection of commands as one undo-operation
    /// </summary>
    public class CompoundCommand : Command
    {
        /// <summary>
        /// The caller's list is stored, not copied, so later changes to that list change this
        /// command.
        /// </summary>
        private List<Command> _commands;

        public CompoundCommand(List<Command> commands)
        {
            this._commands = commands;
        }

        /// <summary>The program of its commands (the first that edits one).</summary>
        internal override RapidProgram RapidProgram
        {
            get { return _commands.Select(c => c.RapidProgram).FirstOrDefault(p => p != null); }
        }

        internal override bool Execute(DrawableController drawableController)
        {
            bool result = true;
            foreach(Command command in _commands.Reverse<Command>())
            {
                // Because &= does not short-circuit, every command still runs after one fails, and
                // the result is false if any returned false.
                result &= command.Execute(drawableController);
            }
            return result;
        }

        internal override bool Undo(DrawableController drawableController)
        {
            foreach (Command command in _commands)
            {
                command.Undo(drawableController);
            }
            // Returns true whatever each command's Undo returned.
            return true;
        }

        internal override bool Redo(DrawableController drawableController)
        {
            bool result = true;
            // Redoes the commands in the order Execute runs them.
            foreach (Command command in _commands.Reverse<Command>())
            {
                result &= command.Redo(drawableController);
            }
            return result;
        }
    }
}
