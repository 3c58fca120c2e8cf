/*
 * Reads the attributes of one RAPID module and returns them as an unsigned integer. It uses the
 * fourth '/'-separated url segment (index 3) and the module name from the last segment.
 */
using DRAVEVIO.Robotics.Controllers.Internal;
using System;
using DRAVEVIO.Robotics;

namespace Adapters
{
  internal class ModuleAdapter : RapidAdapter
  {
    #region Constructor
    internal ModuleAdapter(ControllerInternal ctrl, Url url) : base(ctrl, url) { }
    #endregion

    #region Properties
    public UInt32 GetAttributes()
    {
      try
      {
        return (uint)Connection.Rapid.GetModuleAttributes(_url.ToString().Split('/')[3], _url.LastPartAsName).Result;
      }
      catch (Exception e)
      {
        throw ExceptionManager.Create(e);
      }
    }
    #endregion

  }

}
