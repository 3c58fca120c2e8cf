namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents 
{
    /// <summary>
    /// Represents the enum Drawable controller reason.
    /// Accessable as:
    /// DrawableControllerReason.ChangeState;
    /// DrawableControllerReason.Execute;
    /// DrawableControllerReason.Undo;
    /// </summary>
	public enum DrawableControllerReason
	{
        /// <summary>
        /// Tells a controller whether it is acting, reverting or only changing state.
        /// </summary>
        Execute,
        Undo,
        ChangeState
	}
}
