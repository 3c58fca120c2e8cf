namespace DRAVEVIO.Robotics.Controllers
{
    using System;
    using System.Globalization;
    using DRAVEVIO.Robotics.Controllers.FileSystemDomain;

    /// <summary>
    /// Defines a service provider interface for <see cref="Controller" />.
    /// </summary>
    public interface IController : IDisposable, IServiceProvider
    {
        /// <summary>
        /// Gets a culture that varies with the current user interface
        /// language of Windows.
        /// </summary>
        CultureInfo UICulture { get; }

        /// <summary>
        /// Gets the <see cref="IFileSystem"/> for this controller.
        /// </summary>
        IFileSystem FileSystem { get; }

        /// <summary>
        /// Returns the system id (uuid) of this controller.
        /// </summary>
        Guid SystemId { get; }

        /// <summary>
        /// Returns the system environment variable as a string.
        /// </summary>
        /// <param name="name">
        /// An environment variable name.
        /// </param>
        /// <returns>
        /// A string containing the value of the environment variable.
        /// </returns>
        string GetEnvironmentVariable(string name);

        /// <summary>
        /// Returns the RobotWare version of this controller.
        /// </summary>
        Version RobotWareVersion { get; }
    }

    /// <summary>
    /// Defines an interface for a device node containing a collection of nodes.
    /// </summary>
    public interface IDeviceNode
    {
        /// <summary>
        /// Gets access to nodes of this type.
        /// </summary>
        System.Collections.Generic.IEnumerable<IDeviceNode> GetChildren();
    }
} // namespace DRAVEVIO.Robotics.Controllers
