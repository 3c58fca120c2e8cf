using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Internals
{
    /// <summary>
    ///  Make sure all methods are protected, this is a server to client interface
    /// </summary>
    internal interface IGUIInternal
    {
        /// <summary>
        ///  returns main window , uas must have one to compare
        /// </summary>
        Form MainWindow { get; }

        /// <summary>
        /// Make sure all methods are protected, this is a server to client interface
        /// </summary>
        void LogOperatorMessage(bool forceShow, Severity severity, string source, string message, params object[] args);

        /// <summary>
        /// Make sure all methods are protected, this is a server to client interface
        /// </summary>
        void LogOperatorMessage(Severity severity, string source, string message, params object[] args);
    }
}
