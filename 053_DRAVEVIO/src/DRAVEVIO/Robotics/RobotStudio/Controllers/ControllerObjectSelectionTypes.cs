/*
 * Maps each ControllerObjectType value to the string used as its selection type, and throws for
 * any value that has no mapping.
 */
using System;

namespace DRAVEVIO.Robotics.RobotStudio.Controllers
{
    /// <summary>
    /// Class containing selection strings for the different controller objects.
    /// </summary>
    public static class ControllerObjectSelectionTypes
    {
        /// <summary>
        /// Get the corresponding selection type for a controller object type.
        /// </summary>
        /// <param name="objectType">The controller object type.</param>
        /// <returns>The controller object's selection type.</returns>
        public static object FromControllerObjectType(ControllerObjectType objectType)
        {
            // Eleven of the fourteen enum members have a case here; RAPID, Module and Routine fall
            // through to the default and throw, so a caller passing one of them gets an exception.
            switch (objectType)
            {
                // Controller and Task map to strings with an "Online" prefix, while the cases
                // after them use a "Rob" prefix.
                case ControllerObjectType.Controller:
                    return "OnlineRobController";
                case ControllerObjectType.Task:
                    return "OnlineRsTaskInfo";
                case ControllerObjectType.IOSystem:
                    return "RobIOSystem";
                case ControllerObjectType.IOBus:
                    return "RobIOBus";
                case ControllerObjectType.IOUnit:
                    return "RobIOUnit";
                case ControllerObjectType.EventLog:
                    return "RobEventLog";
                case ControllerObjectType.ConfigDomain:
                    return "RobConfigDomain";
                case ControllerObjectType.ConfigDatabase:
                    return "RobConfigDatabase";
                case ControllerObjectType.Camera:
                    return "RobCamera";
                case ControllerObjectType.VisionSystem:
                    return "RobVisionSystem";
                case ControllerObjectType.IOUnitModule:
                    // This string has no prefix and is identical to the enum member's name.
                    return "IOUnitModule";
                default:
                    // Integer casts outside the enum's range also land here; the exception reports
                    // the parameter name and the rejected value.
                    throw new System.ArgumentOutOfRangeException("objectType", objectType, "The specified enum ObjectType value does not have an associated selection type.");
            }
        }

    }
}
