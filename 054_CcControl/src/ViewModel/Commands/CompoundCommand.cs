/*
 * Runs a list of commands as one undoable step. Execute runs every command even after one returns
 * false, and returns true only if all of them succeeded. Undo runs them in reverse order so each
 * one is reverted on the state its own Execute left behind, and it ignores their results.
 */
using System.Collections.Generic;
using System.Linq;

namespace CcControl.ViewModel.Commands
{
    public class CompoundCommand : Command
    {
        private List<Command> _commands;

        public CompoundCommand(List<Command> commands)
        {
            _commands = commands;
        }

        internal override bool Execute(CommandManager controller)
        {
            var result = true;
            foreach (var command in _commands)
            {
                result &= command.Execute(controller);
            }
            return result;
        }

        internal override bool Undo(CommandManager controller)
        {
            foreach (var command in _commands.AsEnumerable().Reverse())
            {
                command.Undo(controller);
            }
            return true;
        }
    }
}
