/*
 * Connects the plugin to an RW6 controller and hands out the process services built on it.
 * DataServer and RobApi2Connection are created on first use and then kept for the controller's
 * lifetime, and services made by GetService, such as ProcessStatus, reach the cabinet through
 * them. GetService picks the service by the requested interface type and builds a new instance on
 * each call.
 */
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW6.Rws;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.Attributes;
using DRAVEVIO.Robotics.RobApi2;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW6.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW6
{
    /// <summary>
    /// This class extends the IRC5Controller class to connect
    /// to the real controller.
    /// </summary>
    [RobotControllerInfo("RW6", "DRAVEVIO AS, Robotics (NOFAC)")]
    public class RW6Controller : IRC5Controller
    {
        #region Variables

        /// <summary>
        /// Created on the first read of DataServer, without taking _lockObject.
        /// </summary>
        private Rw6DataServer _dataServer;
        private RobApi2Connection _robApi2Connection = null;
        /// <summary>
        /// Guards only the creation of _robApi2Connection.
        /// </summary>
        private readonly object _lockObject = new object();

        /// <summary>
        /// Static so that all controller instances share one logger; RobApi2 logs to it from its
        /// creation on.
        /// </summary>
        private static RobApi2Logger _logger = new RobApi2Logger();

        #endregion

        #region Constructors
        /// <param name="name">Name of controller</param>
        public RW6Controller(string name, string node, string systemId,
                             string systemName, string plantStructurePath, string controllerPath)
            : base("RW6", name, node, systemId, systemName, plantStructurePath, controllerPath)
        {

        }
        #endregion

        #region IController Members
        public override PluginAPI.Servers.IDataServer DataServer
        {
            get
            {
                if (_dataServer == null)
                {
                    _dataServer = new Rw6DataServer(this);
                }
                return _dataServer;
            }
        }

        internal RobApi2Connection RobApi2Connection
        {
            get
            {
                lock (_lockObject)
                {
                    if (_robApi2Connection == null)
                    {

                        // Uses the controller's IPAddress and the DEFAULT_USER name and password;
                        // later reads return this same instance, so all services share one
                        // connection.
                        _robApi2Connection = new RobApi2Connection(IPAddress, DEFAULT_USER.Name, DEFAULT_USER.Password);
                    }
                    return _robApi2Connection;
                        }
                    }
                }


        /// <summary>
        /// Each call builds a fresh service object, so a caller that needs one shared instance has
        /// to keep the one it receives.
        /// </summary>
        public override T GetService<T>(IMachine machine, IPaint paint)
        {
            // Job queue
            if (typeof(T) == typeof(IJobQueue))
            {
                object jQueue = new JobQueue(paint, this);
                // Casting through object is required because T has no constraint, so JobQueue
                // cannot be cast to T directly.
                return (T)jQueue;
            }
            // Paint commands
            else if (typeof(T) == typeof(IPaintCommands))
            {
                object paintCommands = new PaintCommands(paint, this);
                return (T)paintCommands;
            }
            // Process configuration
            else if (typeof(T) == typeof(IProcessConfig))
            {
                object processConfig = new ProcessConfig(paint, this);
                return (T)processConfig;
            }
            // Process controlling status
            else if (typeof(T) == typeof(IProcessStatus))
            {
                // Only the status service receives the machine, which it needs for its IPS and
                // applicator readings.
                object processControlStatus = new ProcessStatus(paint, this, machine);
                return (T)processControlStatus;
            }
            else if (typeof(T) == typeof(IMaterialChange))
            {
                return (T)(object)new MaterialChange(paint, this);
            }
            else
            {
                // Any other interface gets default(T), which is null for interface types.
                return default(T);
            }
        }


        #endregion
    }
}
