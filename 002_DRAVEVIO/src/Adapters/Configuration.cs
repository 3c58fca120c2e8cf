namespace Adapters
{
  using System;
  using System.Linq;
  using DRAVEVIO.Robotics;
  using DRAVEVIO.Robotics.Internal;
  using RobotStudio.Services.RobApi;
  using DRAVEVIO.Robotics.RWS;

  /// <summary>
  /// Definition of configuration in PC SDK
  /// </summary>
  [System.CLSCompliant(false)]
  public class Configuration : Adapter
  {
    public Configuration(Url url)
      : base(url)
    {
      _url = url;
      // The second '/' segment of the url selects the controller, the same rule as in Rapid.
      _robControllerConnection = CreateControllerObject(url.ToString().Split('/')[1]);
    }

    #region Methods

    /// <summary>
    /// Loads configuration data from file, a new instance in RAPID is implicitly loaded
    /// </summary>
    /// <param name="path">Configuration file path e.g. "/HOME/configuration.cfg"</param>
    /// <param name="loadMode">load mode</param>
    public void Load(string path, int loadMode)
    {
      // loadMode is cast without a range check, so it must be one of the RobCfgLoadMode values.
      RobCfgLoadMode mode = (RobCfgLoadMode)loadMode;
      RobLoad(path, mode);
    }

    #endregion

    private void RobLoad(string path, RobCfgLoadMode mode)
    {
      try
      {
        // Wait blocks until loading completes. A failure arrives wrapped, so the inner HResult is
        // passed on.
        _robControllerConnection.Configuration.Load(path, mode).Wait();
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e.InnerException.HResult);
      }
    }

    RobControllerConnection _robControllerConnection = null;
  }
}
