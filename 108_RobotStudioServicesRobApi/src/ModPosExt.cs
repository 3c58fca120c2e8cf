namespace RobotStudio.Services.RobApi
{
  /// <summary>
  /// Value type; a default instance has null names and a zero range.
  /// </summary>
  public struct ModPosExt
  {
    /// <summary>
    /// Position extent in the module ( before import from file )
    /// </summary>
    public RobPosExt Pos;
    /// <summary>
    /// Task to which this module belongs to.
    /// </summary>
    public string TaskName;
    /// <summary>
    /// Module to which this position extent belongs to.
    /// </summary>
    public string ModuleName;

    public ModPosExt(string taskName, string moduleName, RobPosExt pos)
    {
      Pos = pos;
      TaskName = taskName;
      ModuleName = moduleName;
    }
  }
}
