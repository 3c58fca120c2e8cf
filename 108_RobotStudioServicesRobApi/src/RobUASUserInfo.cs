using System;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// User info.
    /// </summary>
    public class RobUASUserInfo
    {
        public string Description
        {
            get; internal set;
        }
        public bool Enabled
        {
            get; internal set;
        }
        public bool AllowPasswordChange
        {
            get; internal set;
        }
        public String[] Roles
        {
            get; internal set;
        }
}
  /// <summary>
  /// Role info.
  /// </summary>
  public class RobUASRoleInfo
  {
    /// <summary>
    /// Get description.
    /// </summary>
    public string Description
    {
      get; internal set;
    }

    /// <summary>
    /// Grants included in this role.
    /// </summary>
    public string[] Grants
    {
      get; internal set;
    }
  }

  /// <summary>
  /// Grant info.
  /// </summary>

  public class RobUASGrantInfo
  {
    /// <summary>
    /// Get id.
    /// </summary>
    public string Id
    {
      get; internal set;
    }

    /// <summary>
    /// Id for the display name.
    /// </summary>
    public string DisplayNameId
    {
      get; internal set;
    }

    /// <summary>
    /// Id for the description.
    /// </summary>
    public string DescriptionId
    {
      get; internal set;
    }
  }
}
