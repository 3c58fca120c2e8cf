using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS
{
    /// <summary>
    /// The access a user has to a function; a higher value gives more access.
    /// </summary>
    public enum AccessLevel
    {
        NoAccess,
        READONLY,
        FullAccess
    }

    /// <summary>
    /// The kind of a UAS function.
    /// </summary>
    public enum FunctionType
    {
        Show,
        Category,
        GRANT
    }

    public delegate void UserLoginChanged();

    /// <summary>
    /// A RobView user.
    /// </summary>
    public interface IUser
    {
        string Name { get; }
        string RemoteUser { get; }
    }

    /// <summary>
    /// A group of RobView users.
    /// </summary>
    public interface IGroup
    {
        string Name { get; }
    }

    /// <summary>
    /// The login that RobView uses on one robot controller.
    /// </summary>
    public interface IRobotUser
    {
        string SystemId { get; }
        string User { get; }
        string Password { get; }
        string IpAddress { get; }
    }

    /// <summary>
    /// The user access system: who is logged in and what each user may do.
    /// </summary>
    public interface IUAS
    {
        event UserLoginChanged OnUserLoginChanged;

        IUser CurrentUser { get; }
        bool UASEnabled { get; }

        bool Login(string UserName, string Password, string remoteUser, out string errorMessage);
        void Logout();
        bool ChangeRemoteUser(string remoteUser);

        AccessLevel GetAccessLevel(string productName, string functionName);
        AccessLevel GetAccessLevel(IPlugin plugin, string FunctionName);

        IEnumerable<IRobotUser> RobotUsers { get; }
        IRobotUser GetRobotUserBySystemId(string systemId);
        IRobotUser GetRobotUserByIpAddress(string ipAddress);
        IRobotUser AddRobotUser(string systemId, string ipAddress, string username, string password);
        void RemoveRobotUserBySystemId(string systemId);
        void RemoveRobotUserByIpAddress(string ipAddress);
    }
}
