using System;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Internal;




namespace DRAVEVIO.Robotics.Controllers.Hosting
{
    /// <summary>
    /// IHost interface. 
    /// Provides access to various system resources such as file system.
    /// </summary>
    public interface IHost : INotify
    {
        /// <summary>
        /// Gets the name of the host.
        /// 
        /// If running Host through RobotStudio this property equals "RobotStudio".
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the version of the host.
        /// 
        /// If running Host through RobotStudio this property equals release version of RobotStudio.
        /// </summary>
        System.Version Version { get; }
    }

    /// <summary>
    /// IHost2 interface. 
    /// Provides access to various system resources such as file system.
    /// </summary>
    public interface IHost2 : IHost, INotify
    {   
        /// <summary>
        /// Returns a hash of a valid RobotStudio license. 
        /// This hash is passed to an authetification sever to be able to use IRWSController.
        /// </summary>
        string GetRwsLicenseHash(string sessionId);

       
    }



    /// <summary>
    /// INotify interface.
    /// Provides notification of property changes.
    /// </summary>
	public interface INotify
	{
        /// <summary>
        /// Called when an operation is started.
        /// </summary>
        /// <param name="operation">
        /// Specifies an opertaion.
        /// </param>
        /// <returns>
        /// If returns false operation is cancelled. Return false to abort/cancel a pending operation.
        /// </returns>
        bool OperationStarted(NotifyOperation operation);

        /// <summary>
        /// Called when an operation is completed, regardless if the operation was completed sucessfully or not.
        /// </summary>
        /// <param name="operation">
        /// Specifies an opertaion.
        /// </param>
        /// <param name="success">
        /// Returns if the operation was completed sucessfully.
        /// </param>
        void OperationCompleted(NotifyOperation operation, bool success);

	}

    /// <summary>
    /// Flags for resources.
    /// </summary>
    [Flags]
    public enum MastershipResources
    {

        /// <summary>
        /// Master RAPID.
        /// </summary>
        Rapid = 0x1,

        /// <summary>
        /// Edit configuration files.
        /// </summary>
        Configuration = 0x2,

        /// <summary>
        /// Mechanical units.
        /// </summary>
        Motion = 0x4,

        /// <summary>
        /// InfoStream.
        /// </summary>
        InfoStream = 0x8,

        /// <summary>
        /// Combines all four resource bits into 0xF; it must be extended when a new resource flag
        /// is added.
        /// </summary>
        All = Rapid | Configuration | Motion | InfoStream
    }

}
