using RobotStudio.Services.RobApi;

namespace DRAVEVIO.Robotics.RobotStudio.Controllers
{
    /// <summary>
    /// The type of an object associated with a controller.
    /// </summary>
    public enum ControllerObjectType
    {
        /// <summary>
        /// A controller object itself 
        /// </summary>
        Controller,
        /// <summary>
        /// A task object
        /// </summary>
        Task,
        /// <summary>
        /// An IO system object
        /// </summary>
        IOSystem,
        /// <summary>
        /// An IO bus object
        /// </summary>
        IOBus,
        /// <summary>
        /// An IO unit object
        /// </summary>
        IOUnit,
        /// <summary>
        /// An event log object
        /// </summary>
        EventLog,
        /// <summary>
        /// A configuration domain object
        /// </summary>
        ConfigDomain,
        /// <summary>
        /// A configuration database object
        /// </summary>
        ConfigDatabase,
        /// <summary>
        /// A RAPID object
        /// </summary>
        RAPID,
        /// <summary>
        /// A module object.
        /// </summary>
        Module,
        /// <summary>
        /// A module routine object.
        /// </summary>
        Routine,
        /// <summary>
        /// A Vision Object
        /// </summary>
        VisionSystem,
        /// <summary>
        /// A Vision Object
        /// </summary>
        Camera,
        /// <summary>
        /// An IO unit module object
        /// </summary>
        IOUnitModule
    }
}
