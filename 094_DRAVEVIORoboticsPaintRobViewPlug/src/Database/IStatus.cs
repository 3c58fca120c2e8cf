using System.Data.Common;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Database
{
    /// <summary>
    /// The status interface of the database.
    /// </summary>
    public interface IStatus
    {
        /// <summary>
        /// Gets if the database is running or not.
        /// </summary>
        bool DatabaseRunning { get; }

        /// <summary>
        /// Gets the database size in KB.
        /// </summary>
        decimal SizeKb { get; }
    }
}
