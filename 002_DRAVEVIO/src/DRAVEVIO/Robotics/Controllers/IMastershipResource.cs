namespace DRAVEVIO.Robotics.Controllers
{
    using System;

    /// <summary>
    /// Defines a mastership interface for controller resources.
    /// </summary>
    public interface IMastershipResource
    {
        /// <summary>Request the controller resource</summary>
        void Request();

        /// <summary>Requests if not already a master.</summary>
        void Ensure();

        /// <summary>Releases mastership.</summary>
        void Release();

        /// <summary>
        /// Returns a value indicating whether the client is the master.
        /// </summary>
        bool IsMaster { get; }

        /// <summary>
        /// Returns a value indicating whether the controller runs RobotWare 7.
        /// </summary>
        bool IsRobotWare7 { get; }

        /// <summary>
        /// An event that signifies that the state of the mastership resource has changed.
        /// </summary>
        event EventHandler<MastershipChangedEventArgs> MastershipChanged;
    }

    /// <summary>
    /// Defines the different types of mastership resources.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public enum MastershipResource
    {
        /// <summary>
        /// Uninitalized.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Specifies the rapid mastership resource.
        /// </summary>
        Rapid = 1,

        /// <summary>
        /// Specifies the configuration mastership resource.
        /// </summary>
        Configuration = 2,

        /// <summary>
        /// Specifies the motion mastership resource.
        /// 0x04.
        /// </summary>
        Motion = 4,

        /// <summary>
        /// Specifies the information stream (Pcsdk interface) mastership resource.
        /// 0x08.
        /// </summary>
        InfoStream = 8,

        /// <summary>
        /// Specifies the configuration and information stream mastership resources.
        /// </summary>
        All = Configuration | InfoStream
    }
} // namespace DRAVEVIO.Robotics.Controllers
