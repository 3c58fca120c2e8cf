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
    }
}
