namespace RobotStudio.API.Internal.ExtensionManagement {
  /// <summary>
  /// Defines the result of an attempt to uninstall a package.
  /// </summary>
  public enum PackageUninstallationResult {
    /// <summary>
    /// The result when uninstallation was successful.
    /// </summary>
    Success,

    /// <summary>
    /// The result when files could not be removed.  
    /// </summary>
    Delayed,

    /// <summary>
    /// The result which indicates a failed uninstallation.
    /// </summary>
    Failure
  }
  
}
