/*
 * Wraps configuration-domain operations on the controller connection: listing the domain's type
 * names, resetting the domain and saving it to a file. Each call takes the domain name from the
 * last part of the adapter URL, blocks on the asynchronous connection call, and rethrows any
 * failure through ExceptionManager.Create.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Discovery;
using DRAVEVIO.Robotics.Controllers.Internal;
using RobotStudio.Services.RobApi;

namespace Adapters
{
  internal class ConfigDomain: Adapter
  {
    internal ConfigDomain(ControllerInternal ctrl, DRAVEVIO.Robotics.Url url) : base(ctrl, url)
    {
    }
    public List<string> GetTypes()
    {
      try
      {
        // Blocks until the names arrive, then copies them into a new list in the order returned.
        string[] lst = Connection.Configuration.GetConfigDomainTypeNames(_url.LastPartAsName).Result;
        List<string> typeLst = new List<string>();
        foreach (string l in lst)
        {
          typeLst.Add(l);
        }
        return typeLst;
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public void Reset()
    {
      try
      {
        Connection.Configuration.ResetCfgDomain(_url.LastPartAsName).Wait();
      }
      catch (Exception e)
      {          
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public void Save(string destFile)
    {
      try
      {
        Connection.Configuration.SaveCfgDomain(_url.LastPartAsName, destFile).Wait();
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }
  }
}
