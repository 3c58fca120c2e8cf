namespace DRAVEVIO.Robotics.RobotStudio
{    
    /// <summary>
    /// Represents the method that will handle the SectionChanged event raised when a Project section is changed.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">Information about the section that has been changed.</param>
    public delegate void SectionChangedEventHandler(object sender, SectionChangedEventArgs e);    
}
