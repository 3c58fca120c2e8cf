using System.Collections.Generic;
using System.Threading.Tasks;

namespace RobotStudio.API.Internal.ExtensionManagement {
  /// <summary>
  /// A source from which installable packages can be listed.
  /// </summary>
  public interface IPackageInstallSource {
    /// <summary>
    /// Gets all packages available from this source.
    /// </summary>
    Task<IList<PackageInstallInfo>> GetAllPackages();
  }

  /// <summary>
  /// Defines the result of an attempt to install a system or library component from a package.
  /// </summary>
  public enum PackageInstallationResult {
    /// <summary>
    /// Installation was successful.
    /// </summary>
    Success,
    /// <summary>
    /// Installation was cancelled by the user or a client.
    /// </summary>
    Cancelled,
    /// <summary>
    /// Installation failed to download the package the package from the remote server.
    /// </summary>
    FailedDownload,

    /// <summary>
    /// Install package was not a valid package for RobotStudio.
    /// </summary>
    NotValidPackage,
    /// <summary>
    /// The newer version of package is already installed.
    /// </summary>
    AlreadyInstalled,
    /// <summary>
    /// If an unspecified error occured.
    /// </summary>
    UnspecifiedError,
    /// <summary>
    /// The Api failed to contact the server, for example if RobotStudio had no internet connection.
    /// </summary>
    FailedContactServer
  }
  
}
