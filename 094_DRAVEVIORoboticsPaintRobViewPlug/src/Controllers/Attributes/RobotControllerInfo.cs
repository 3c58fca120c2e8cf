using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.Attributes
{
    /// <summary>
    /// Marks a class as a robot controller type that the plug-in loader registers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class RobotControllerInfo : Attribute
    {
        public RobotControllerInfo(string typeName, string vendor)
        {
            TypeName = typeName;
            Vendor = vendor;
        }

        public string TypeName { get; private set; }

        public string Vendor { get; private set; }
    }
}
