using System;
using RobotStudio.Services.RobApi;

namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// The controller state changed (motors on, motors off, guard stop, ...).
    /// </summary>
    public class StateChangedEventArgs : ControllerEventArgs
    {
        internal StateChangedEventArgs(RobControllerState state)
            : this(Adapters.ControllerAdapter.ConvertToControllerState(state))
        {
        }

        public StateChangedEventArgs(ControllerState newState)
        {
            NewState = newState;
        }

        public ControllerState NewState { get; private set; }
    }

    /// <summary>
    /// A backup the controller made finished.
    /// </summary>
    public class BackupEventArgs : ControllerEventArgs
    {
        internal BackupEventArgs(bool succeeded, uint sequenceNumber)
        {
            Succeeded = succeeded;
            SequenceNumber = sequenceNumber;
        }

        public bool Succeeded { get; private set; }

        public uint SequenceNumber { get; private set; }
    }

    /// <summary>
    /// A backup on the controller: its folder name and the system it was taken from.
    /// </summary>
    public class Backup
    {
        internal Backup(string name, Guid systemId)
        {
            Name = name;
            SystemId = systemId;
        }

        public string Name { get; private set; }

        public Guid SystemId { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// An object that several mastership resources hang on (the controller); requesting
    /// mastership of it requests them all.
    /// </summary>
    public interface IMastershipResourceController : IMastershipResource
    {
    }

    /// <summary>
    /// Access to the devices of a controller.
    /// </summary>
    public interface IDeviceManager
    {
    }

    /// <summary>
    /// Argument checks of the public methods.
    /// </summary>
    internal static class Argument
    {
        public static void CheckString(string value, string name)
        {
            CheckString(value, name, ArgumentStringChecks.All);
        }

        public static void CheckString(string value, string name, ArgumentStringChecks checks)
        {
            if ((checks & ArgumentStringChecks.Null) != 0 && value == null)
                throw new ArgumentNullException(name);
            if ((checks & ArgumentStringChecks.Empty) != 0 && value != null && value.Length == 0)
                throw new ArgumentException(Properties.Resources.StringCantBeEmpty, name);
        }

        /// <summary>
        /// A null or empty value is refused with the text of the resource named resourceKey.
        /// </summary>
        public static void CheckString(string value, string name, string resourceKey)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentException(Properties.Resources.ResourceManager.GetString(resourceKey, Properties.Resources.Culture), name);
        }
    }

    /// <summary>
    /// Regular expressions for the RAPID symbol search.
    /// </summary>
    internal static class RegularExpression
    {
        /// <summary>
        /// The expression that matches name and nothing else.
        /// </summary>
        public static string MatchExact(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException(Properties.Resources.RegularExpressionEmpty, "name");
            return "^" + System.Text.RegularExpressions.Regex.Escape(name) + "$";
        }
    }
}
