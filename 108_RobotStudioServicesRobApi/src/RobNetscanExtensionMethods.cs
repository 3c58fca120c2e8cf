namespace RobotStudio.Services.RobApi
{
  public static class RobNetscanExtensionMethods
  {
    /// <summary>
    ///   Return the Robotware version of a controller found by a netscan,
    ///   on a form expected by a human reader, such as "6.05.01" or "7.1.1046"
    /// </summary>
    public static string GetRobotwareDisplayVersion(this IRobNetscanController ctrl)
    {
      // A scanned controller may report no version; the result is then the empty string rather
      // than an exception.
      var v = ctrl.RobotWareVersion;
      if (v is null) return "";
      return GetRobotWareDisplayVersion(v);
    }

    /// <summary>
    ///   Return the Robotware version of a controller,
    ///   on a form expected by a human reader, such as "6.05.01" or "7.1.1046"
    /// </summary>
    public static string GetRobotwareDisplayVersion(this RobControllerInfo ctrl)
    {
      var v = ctrl.RobotWareVersion;
      if (v is null) return "";
      return GetRobotWareDisplayVersion(v);
    }

    /// <summary>
    ///   Return the Robotware version on a form expected by a human reader,
    ///   such as "6.05.01" or "7.1.1046"
    /// </summary>
    private static string GetRobotWareDisplayVersion(System.Version v)
    {
      // Versions before 7 pad minor and revision to two digits: 6.5.1 shows as "6.05.01", while
      // 7.1.1046 stays "7.1.1046". Build is ignored.
      return string.Format((v.Major < 7) ? "{0}.{1:00}.{2:00}" : "{0}.{1}.{2}", v.Major, v.Minor, v.Revision);
    }
  }
}
