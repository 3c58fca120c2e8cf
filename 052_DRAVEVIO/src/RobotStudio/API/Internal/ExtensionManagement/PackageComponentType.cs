namespace RobotStudio.API.Internal.ExtensionManagement {

  /// <summary>
  /// Flag indicating what kind of component is being made.
  /// </summary>
  public enum PackageComponentType {
    /// <summary>
    /// Make a package with a robot.
    /// </summary>
    RobotPackage = 0,
    /// <summary>
    /// Create a package which contains an Add in
    /// </summary>
    AddIn = 1,
    /// <summary>
    /// Create a package which contains a component library.
    /// </summary>
    ComponentLibrary = 2
  }
  
  

}
