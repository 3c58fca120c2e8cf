/*
 * Lists the child names of the object this url points to, using the legacy API with the url's
 * relative system id, and returns them as a new List. The method is virtual, so derived adapters
 * can replace the lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Controllers.Internal;
using RobotStudio.Services.RobApi;
using RobotStudio.Services.RobApi.Legacy;
using DRAVEVIO.Robotics;

namespace Adapters
{
  internal class ObjectBrowserAdapter : Adapter, IObjectBrowserAdapter
  {

    public ObjectBrowserAdapter(ControllerInternal ctrl, Url url) : base(ctrl, url) { }

    public virtual List<String> GetChildren()
    {
      try
      {
        return Connection.GetLegacyApi().GetChildNames(_url.RelativeSystemId).Result.ToList();
      }
      catch (Exception e)
      {
        throw ExceptionManager.Create(e);
      }
    }
  }
}
