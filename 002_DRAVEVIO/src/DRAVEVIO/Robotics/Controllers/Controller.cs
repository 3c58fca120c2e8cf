using System;
using System.Net.Sockets;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Discovery;
using DRAVEVIO.Robotics.Controllers.Configuration;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;

using DRAVEVIO.Robotics.Controllers.Messaging;
using System.Security;

namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Mastership status
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public enum MastershipStatus
    {
        /// <summary>
        /// No mastership held; this is the default value 0.
        /// </summary>
        None,
        /// <summary>
        /// Remote
        /// </summary>
        Remote,
        /// <summary>
        /// Local 
        /// </summary>
        Local,
        /// <summary>
        /// Internal (used in RobotStudio code handling master release only)
        /// </summary>
        Internal 
    }

    /// <summary>
    /// Remote login state
    /// </summary>
    public enum RemoteLoginState
    {
        /// <summary>
        /// Unknown state
        /// </summary>
        Undefined,
        /// <summary>
        /// Connected to controller
        /// </summary>
        Login,
        /// <summary>
        /// Not connected to controller
        /// </summary>
        Logout,
        /// <summary>
        /// Stand by
        /// </summary>
        StandBy,
        /// <summary>
        /// Request local authorization, i.e password
        /// </summary>
        Transfer
    };
        
    /// <summary>
    /// Virtual controllers state
    /// </summary>
    public enum VirtualControllersate
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown,
        /// <summary>
        /// Controller is starting
        /// </summary>
        Starting,
        /// <summary>
        /// Controller is started
        /// </summary>
        Started,
        /// <summary>
        /// Controller is stopped
        /// </summary>
        Stopped
    }

    /// <summary>
    /// Remote mastership status of a resource.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public enum RmmpStatus
    {
        #region EnumMembers

        /// <summary>
        /// No remote mastership; this is the default value 0.
        /// </summary>
        None,
        
        /// <summary>
        /// Pending on modify request, but can still be aborted.
        /// </summary>
        Modify,

        /// <summary>
        /// You have mastership on requested resource.
        /// </summary>
        Execute,

        /// <summary>
        /// A modify request still waiting to be granted.
        /// </summary>
        PendingModify 

        #endregion EnumMembers
    }

    /// <summary>
    /// Flags that decide which identity checks a restore skips.
    /// </summary>
    [Flags]
    public enum RestoreIgnores
    {
        None = 0,
        SystemId = 1,
        TemplateId = 2,
        /// <summary>
        /// ushort.MaxValue sets all 16 low bits, so All also covers any flags added later within
        /// that range.
        /// </summary>
        All = ushort.MaxValue
    }

    /// <summary>
    /// This enum has no flags yet; None is its only value.
    /// </summary>
    [Flags]
    public enum RestoreIncludeControllerSettings
    { 
        /// <summary>
        /// Zero is the only defined value.
        /// </summary>
        None = 0
    }

    /// <summary>
    /// Flags that decide which parts a restore includes.
    /// </summary>
    [Flags]
    public enum RestoreIncludes
    { 
        /// <summary>
        /// Nothing is included by default.
        /// </summary>
        None = 0,
        Configuration = 0x1,
        Modules = 0x2,
        /// <summary>
        /// Sets all 16 low bits, so it includes Configuration, Modules and any later flag below
        /// 0x10000.
        /// </summary>
        All = ushort.MaxValue
    }

    /// <summary>
    /// Callback used when starting a controller.
    /// </summary>
    internal delegate void StartControllerCallback(ControllerStartMode mode, ControllerLogOptions logOptions);                


}
