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
        ChangeState,
        /// <summary>A program was opened (added to the editor and made active).</summary>
        ProgramOpen,
        /// <summary>Another open program was made active.</summary>
        ProgramSelected,
        /// <summary>A new, empty program was made.</summary>
        ProgramNew,
        /// <summary>What is selected in the active program changed.</summary>
        SelectionChanged
	}
}
