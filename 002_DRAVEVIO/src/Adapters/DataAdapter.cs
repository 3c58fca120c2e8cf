/*
 * Reads and writes a single controller data value through the connection's RobData service. The
 * value is addressed by the URL's relative system id. Both calls block on the returned task, and
 * any failure is rethrown through ExceptionManager.Create.
 */
using DRAVEVIO.Robotics.Controllers.Internal;
using System;

namespace Adapters
{
    
	internal class DataAdapter : Adapter, IDataAdapter
    {
		internal DataAdapter(ControllerInternal ctrl, DRAVEVIO.Robotics.Url url)
			: base(ctrl, url)
		{
		}

		public virtual string Get()
		{
		    try
		    {
		        return Connection.RobData.GetValue(_url.RelativeSystemId).Result;
		    }
		    catch (Exception e)
		    {
		        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
		    }
		}

		public virtual void Set(string value, bool log)
		{
		    try
		    {
		        Connection.RobData.SetValue(_url.RelativeSystemId, value, log).Wait();
		    }
		    catch (Exception e)
		    {
		        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
		    }
		}
	}
}
