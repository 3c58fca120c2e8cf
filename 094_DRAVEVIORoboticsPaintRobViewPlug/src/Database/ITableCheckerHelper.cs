namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Database
{
    /// <summary>
    /// Helper interface to create tables in db used by plugins
    /// </summary>
    public interface ITableCheckerHelper
    {
        /// <summary>
        /// Gets the name of the table to be verified.
        /// </summary>
        string TableName { get;  }

        /// <summary>
        /// Gets the script that is used to create the table depending on database type.
        /// </summary>
        string TableCreateScript { get; }
    }
}
