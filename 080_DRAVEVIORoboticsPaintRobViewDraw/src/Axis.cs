namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
    /// <summary>
    /// The main axes X, Y, Z.
    /// </summary>
    public enum Axis
    {
        /// <summary>
        /// The X axis.
        /// </summary>
        X,
        /// <summary>
        /// The Y axis.
        /// </summary>
        Y,
        /// <summary>
        /// The Z axis.
        /// </summary>
        Z,
        /// <summary>
        /// Free on path before scaling
        /// </summary>
        freeOnPathBefore,
        /// <summary>
        /// Free on path after scaling
        /// </summary>
        freeOnPathAfter,
        /// <summary>
        /// Does not use an axis when moving.
        /// </summary>
        None,
    }
}
