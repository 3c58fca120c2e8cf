using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.License
{
    /// <summary>
    /// RobView License interface.
    /// </summary>
    public interface ILicense
    {
        /// <summary>
        /// Starts the license activation dialog if no Premium License is present.
        /// </summary>
        bool CheckForPremiumLicense(bool showActivationDialog);

        /// <summary>
        /// Checks if license is trial.
        /// </summary>
        bool IsTrial();
    }
}
