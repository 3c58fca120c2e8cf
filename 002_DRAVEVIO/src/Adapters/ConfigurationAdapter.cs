/*
 * Loads a configuration file into the controller. Load casts the caller's integer to the load-mode
 * enum with no range check, and RobLoad blocks on the connection and converts failures through
 * ExceptionManager.Create.
 */
using System;
using DRAVEVIO.Robotics.Controllers.Internal;
using RobotStudio.Services.RobApi;
using GenericControllerException = DRAVEVIO.Robotics.GenericControllerException;

namespace Adapters
{
  internal class ConfigurationAdapter : Adapter
  {
    internal ConfigurationAdapter(ControllerInternal ctrl, DRAVEVIO.Robotics.Url url) : base(ctrl, url)
    {
    }

    public void Load(string path, int loadMode)
    {
      RobCfgLoadMode mode = (RobCfgLoadMode)loadMode;
      RobLoad(path, mode);
    }

    void RobLoad(string path, RobCfgLoadMode mode)
    {
      try
      {
        Connection.Configuration.Load(path, mode).Wait();
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }
  }
}
