namespace DRAVEVIO.Robotics.Paint.RobView.Controls.Conveyor
{
    /// <summary>The way the conveyor runs on screen.</summary>
    public enum Direction
    {
        Left,
        Right
    }

    /// <summary>
    /// How a conveyor object shows its image: as a coloured box with text (the default when a
    /// saved style cannot be read), with the image below the text, or as the background.
    /// </summary>
    public enum ConveyorObjectStyle
    {
        BackgroundColor,
        ImageBelowText,
        BackgroundImage
    }
}
