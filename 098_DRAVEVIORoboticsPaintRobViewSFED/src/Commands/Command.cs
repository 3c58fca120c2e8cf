namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// This is an abstract class which holds the functions which are peculiar to all commands
    /// </summary>
    public abstract class Command
    {
        /// <summary>
        /// Returns true when the program text was changed; Undo relies on the state captured here,
        /// so Execute must run before Undo.
        /// </summary>
        internal abstract bool Execute(DrawableController drawableController);

        internal abstract bool Undo(DrawableController drawableController);

        /// <summary>
        /// Runs the command again after an undo; by default the same as Execute.
        /// </summary>
        internal virtual bool Redo(DrawableController drawableController)
        {
            return Execute(drawableController);
        }

        /// <summary>
        /// The program the command edits; null for commands that edit no single program.
        /// </summary>
        internal virtual RapidProgram RapidProgram
        {
            get { return null; }
        }
    }
}
