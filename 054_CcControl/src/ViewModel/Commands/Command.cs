/*
 * Base for undoable edits, each executed and undone with a CommandManager.
 */
namespace CcControl.ViewModel.Commands
{
    public abstract class Command
    {
        internal abstract bool Execute(CommandManager controller);

        internal abstract bool Undo(CommandManager controller);
    }
}
