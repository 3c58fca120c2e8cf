namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ALEDPanel
{
    /// <summary>
    /// Selects the picture to be used in the panel.
    /// </summary>
    public enum BackgroundPicture : int
    {
        /// <summary>
        /// Values count from zero in this order; Normal is the default.
        /// </summary>
        Normal,
        Gray,
        LightGreen,
        Black
    }
}
