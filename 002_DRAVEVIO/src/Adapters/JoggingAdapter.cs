/*
 * Reads and sets the active jogging mechanical unit on the controller connection. Each accessor
 * blocks on its task and rethrows any failure through ExceptionManager.Create.
 */
using DRAVEVIO.Robotics.Controllers.Internal;
using System;
using DRAVEVIO.Robotics;

namespace Adapters
{
  internal class JoggingAdapter : Adapter
  {
    public JoggingAdapter(ControllerInternal ctrl, Url url) : base(ctrl, url) { }

    public string ActiveMechUnit
    {
      get
      {
        try
        {
          return Connection.Jogging.GetMechUnit().Result;
        }
        catch (Exception e)
        {
          throw ExceptionManager.Create(e);
        }
      }
      set
      {
        try
        {
          Connection.Jogging.SetMechUnit(_url.LastPartAsName).Wait();
        }
        catch (Exception e)
        {
          throw ExceptionManager.Create(e);
        }
      }
    }
  }
}
