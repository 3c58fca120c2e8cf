/*
 * Runs commands and keeps them on a stack so the newest is undone first. A null command is ignored
 * and returns false. A command is pushed before it runs, so it can be undone even when its Execute
 * reports false, and Clear drops the whole history.
 */
using System.Collections.Generic;

namespace CcControl.ViewModel.Commands
{
    public class CommandManager
    {
        private Stack<Command> _undoCommands = new Stack<Command>();
        
        public bool CanUndo { get { return _undoCommands.Count > 0; } }

        public bool Execute(Command command)
        {
            if (command == null)
            {
                return false;
            }
            _undoCommands.Push(command);
            return command.Execute(this);
        }

        public bool Undo()
        {
            if (CanUndo)
            {
                var command = _undoCommands.Pop();
                return command.Undo(this);
            }
            return false;
        }

        internal void Clear()
        {
            _undoCommands.Clear();
        }
    }
}
