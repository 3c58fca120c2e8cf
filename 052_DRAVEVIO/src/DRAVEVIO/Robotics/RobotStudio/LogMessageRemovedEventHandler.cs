namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// A delegate that is called when a new message is removed from the log
    /// </summary>
    /// <remarks>
    ///   <para>Wherever event handlers are discussed in this help file, both the 
    /// native C# idiom of "+=" and "-=" as well as the Visual Basic.NET idiom of
    /// "AddHandler" and "RemoveHandler" should be considered.</para>
    /// </remarks>
    public delegate void LogMessageRemovedEventHandler(
        object sender, LogMessageRemovedEventArgs e);
}
