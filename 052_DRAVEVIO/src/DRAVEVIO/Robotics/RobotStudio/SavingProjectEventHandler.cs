using Ionic.Zip;

namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Represents a delegate that handles when a project is going to be saved and
    /// gives clients an opportunity to cancel.
    /// </summary>
    public delegate void SavingProjectEventHandler(
        object sender, SavingProjectEventArgs e);
}
