using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public enum Axis
    {
        X,
        Y,
        Z,
        /// <summary>
        /// Used for movement along a path, toward the section before or after the current point, as
        /// opposed to a fixed axis.
        /// </summary>
        freeOnPathBefore,
        freeOnPathAfter,
        None,
        /// <summary>A brush trigger on an external axis (no position in the scene).</summary>
        ExtAx
    };

    /// <summary>
    /// ToolXyz moves along the X, Y or Z axes; Path moves along a track.
    /// </summary>
    public enum MoveMode
    {
        //translate
        ToolXyz,
        //trackMove
        Path
    };
    /// <summary>
    /// This interface lets you controll a workpiece, robot, cell or mannequins movement via controller objects
    /// </summary>
    public interface IMovementControl
    {
        #region Methods
        /// <summary>
        ///	Checks if mannequin is in movement.
        /// </summary>
        /// <returns>True if in movement</returns>
        bool InMovement();

        /// <summary>
        ///	Draws the movement or if in movement also calculates the next frame.
        /// </summary>
        void Draw(IScene scene);

        /// <summary>
        ///	Ends the movement and snaps it to intended position.
        /// </summary>
        void Abort();
        /// <summary>
        /// Advances the movement by one step; the returned value reports the outcome of that step
        /// to the caller.
        /// </summary>
        bool Update();
        #endregion

    }
}
