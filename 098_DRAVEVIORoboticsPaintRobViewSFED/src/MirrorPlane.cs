namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// Plane to mirror in.
    /// </summary>
    public enum MirrorPlane
    {
        /// <summary>
        /// The x z plane.
        /// </summary>
        XZ,

        /// <summary>
        /// The y z plane.
        /// </summary>
        YZ
    }
}
