using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.Attributes;

namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types
{
    /// <summary>
    /// A plug-in type the loader registered with the plant structure: the class and the name it is
    /// known by (the TypeName of its attribute, else the class name).
    /// </summary>
    public abstract class PlantStructureType
    {
        protected PlantStructureType(Type type, string typeName)
        {
            Type = type;
            TypeName = typeName ?? type.Name;
        }

        public Type Type { get; private set; }

        public string TypeName { get; private set; }

        public override string ToString()
        {
            return TypeName;
        }
    }

    /// <summary>A robot controller class marked [RobotControllerInfo].</summary>
    public class RobotControllerType : PlantStructureType
    {
        public RobotControllerType(Type t)
            : base(t, Attribute.GetCustomAttribute(t, typeof(RobotControllerInfo)) is RobotControllerInfo info ? info.TypeName : null)
        {
        }
    }

    /// <summary>A server class marked [ServerInfo]; its TypeName is the protocol servers are saved with.</summary>
    public class ServerType : PlantStructureType
    {
        public ServerType(Type t)
            : base(t, Attribute.GetCustomAttribute(t, typeof(ServerInfo)) is ServerInfo info ? info.TypeName : null)
        {
        }
    }

    /// <summary>A ServerScanner subclass.</summary>
    public class ServerScannerType : PlantStructureType
    {
        public ServerScannerType(Type t) : base(t, null)
        {
        }

        public ServerScanner CreateInstance()
        {
            return (ServerScanner)Activator.CreateInstance(Type);
        }
    }

    /// <summary>A ControllerScanner subclass.</summary>
    public class RobotControllerScannerType : PlantStructureType
    {
        public RobotControllerScannerType(Type t) : base(t, null)
        {
        }

        public ControllerScanner CreateInstance()
        {
            return (ControllerScanner)Activator.CreateInstance(Type);
        }
    }

    /// <summary>An IPSScanner subclass.</summary>
    public class IPSScannerType : PlantStructureType
    {
        public IPSScannerType(Type t) : base(t, null)
        {
        }

        public IPSScanner CreateInstance()
        {
            return (IPSScanner)Activator.CreateInstance(Type);
        }
    }
}
