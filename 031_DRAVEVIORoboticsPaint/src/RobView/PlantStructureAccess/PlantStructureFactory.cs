using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.Replica;

namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess
{
    /// <summary>
    /// The controller, server and scanner types the plug-in loader found, and the creation of a
    /// machine's controllers and servers from them: the instance, its parent machine, its replica
    /// (the files kept under the element's plant structure folder) and, for a controller, its start.
    /// </summary>
    public static class PlantStructureFactory
    {
        private static readonly List<RobotControllerType> _robotControllerTypes = new List<RobotControllerType>();
        private static readonly List<ServerType> _serverTypes = new List<ServerType>();
        private static readonly List<ServerScannerType> _serverScannerTypes = new List<ServerScannerType>();
        private static readonly List<RobotControllerScannerType> _robotControllerScannerTypes = new List<RobotControllerScannerType>();
        private static readonly List<IPSScannerType> _ipsScannerTypes = new List<IPSScannerType>();

        public static List<RobotControllerType> RobotControllerTypes { get { return _robotControllerTypes; } }
        public static List<ServerType> ServerTypes { get { return _serverTypes; } }
        public static List<ServerScannerType> ServerScannerTypes { get { return _serverScannerTypes; } }
        public static List<RobotControllerScannerType> RobotControllerScannerTypes { get { return _robotControllerScannerTypes; } }
        public static List<IPSScannerType> IPSScannerTypes { get { return _ipsScannerTypes; } }

        /// <summary>
        /// Creates a controller of the registered type named controllerType. Throws when no such
        /// type is registered.
        /// </summary>
        public static IController CreateRobotController(string name, string node, string systemId, string controllerType, string systemName,
            string plantStructurePath, string remotePath, IMachine machine)
        {
            RobotControllerType type = _robotControllerTypes.Find(t => t.TypeName == controllerType);
            if (type == null)
                throw new ArgumentException(string.Format("No robot controller type '{0}' is registered", controllerType));

            RobotControllerBase controller = (RobotControllerBase)Activator.CreateInstance(type.Type, name, node, systemId, systemName, plantStructurePath, remotePath);
            controller.ParentMachine = machine;
            controller.Replica = RobViewReplicaFactory.CreateReplica(controller.FileService, machine, name + "@" + machine.Name,
                ReplicatorElement.Controller, plantStructurePath);
            controller.InitPlugin();
            return controller;
        }

        /// <summary>
        /// Creates a server of the registered type whose name is the protocol ("OPC", "FTP", ...).
        /// A file server gets (protocol, name, node, root) and a replica; other servers get
        /// (protocol, name, node, progId, alarmProgId). Throws when no such type is registered.
        /// </summary>
        public static IServer CreateServer(ServerTypes serverType, string name, string protocol, string progId, string alarmProgId, string node,
            string root, string plantStructurePath, IMachine machine)
        {
            ServerType type = _serverTypes.Find(t => string.Equals(t.TypeName, protocol, StringComparison.OrdinalIgnoreCase));
            if (type == null)
                throw new ArgumentException(string.Format("No server type '{0}' is registered", protocol));

            bool fileServer = typeof(FileServerBase).IsAssignableFrom(type.Type);
            ServerBase server = fileServer
                ? (ServerBase)Activator.CreateInstance(type.Type, protocol, name, node, root)
                : (ServerBase)Activator.CreateInstance(type.Type, protocol, name, node, progId, alarmProgId);
            server.SetPlantStructureLocation(plantStructurePath);
            server.ParentMachine = machine;
            if (fileServer)
            {
                FileServerBase fileServerBase = (FileServerBase)server;
                fileServerBase.Replica = RobViewReplicaFactory.CreateReplica(fileServerBase.FileService, machine, name + "@" + machine.Name,
                    ReplicatorElement.Connection, plantStructurePath);
            }
            return server;
        }
    }
}
