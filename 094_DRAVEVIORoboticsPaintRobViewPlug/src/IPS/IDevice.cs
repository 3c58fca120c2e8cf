using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS
{
    /// <summary>
    /// The problem state of a device
    /// </summary>
    public enum ProblemCode
    {
        /// <summary>
        /// NoProblem is 0, so a default ProblemCode reads as having no problem.
        /// </summary>
        NoProblem,
        Locked,
        Disabled,
        Disconnected,
        StoppedByChild,
        StoppedByAlarm,
        Offline,
        Unknown,
        ConfigurationError,
        Fatal,
        HardwareProblem,
        InputError,
        Warning,
        Answers
    }

    /// <summary>
    /// Represents a device defined in the IPS
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// The name of the device
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The address path of the device
        /// </summary>
        string AddressPath { get; }

        /// <summary>
        /// A text describing the current problem of the device
        /// </summary>
        string ProblemText { get; }

        /// <summary>
        /// The current problem of the device
        /// </summary>
        ProblemCode Problem { get; }

        /// <summary>
        /// The curve of the device, may be null
        /// </summary>
        ICurve Curve { get; }

        /// <summary>
        /// The parent device, may be null
        /// </summary>
        IDevice Parent { get; }

        /// <summary>
        /// The signals of the device
        /// </summary>
        IList<ISignal> Signals { get; }

        /// <summary>
        /// The parameters of the device
        /// </summary>
        IList<IParameter> Parameters { get; }

        /// <summary>
        /// The connections to child devices
        /// </summary>
        IList<IDeviceConnection> Children { get; }

        /// <summary>
        /// Find a child connection by its name
        /// </summary>
        /// <param name="name">The name of the connection</param>
        /// <returns>IDeviceConnection or null if not found</returns>
        IDeviceConnection FindChildConnection(string name);

        /// <summary>
        /// Find a parameter by its name
        /// </summary>
        /// <param name="name">The name of the parameter</param>
        /// <returns>IParameter or null if not found</returns>
        IParameter FindParameterByName(string name);

        /// <summary>
        /// Find a signal by its name
        /// </summary>
        /// <param name="name">The name of the signal</param>
        /// <returns>ISignal or null if not found</returns>
        ISignal FindSignalByName(string name);
    }
}
