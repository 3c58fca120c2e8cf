/*
 * Reads and sets which mechanical unit the controller jogs, through the connection for the
 * controller named in Url segment 1. Failures are rethrown through ExceptionManager from the inner
 * exception's HResult.
 */
using System;
using RobotStudio.Services.RobApi;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;

namespace Adapters
{
    [CLSCompliant(false)]
    public class Jogging : Adapter
    {
        private RobControllerConnection _robControllerConnection;

        public Jogging(Url url) 
            : base(url)
        {
            _robControllerConnection = CreateControllerObject(url.ToString().Split('/')[1]);
        }

        public string ActiveMechUnit
        {
            get 
            {
                try
                {
                    // Blocks until the controller returns the name of the active unit.
                    return _robControllerConnection.Jogging.GetMechUnit().Result;
                }
                catch (Exception e)
                {
                    throw ExceptionManager.Create(e.InnerException.HResult);
                }
            }
            
            set 
            {
                try
                {
                    // Selects the unit named by the last Url part and blocks until the controller
                    // has applied it.
                    _robControllerConnection.Jogging.SetMechUnit(_url.LastPartAsName).Wait();
                }
                catch (Exception e)
                {
                    throw ExceptionManager.Create(e.InnerException.HResult);
                }
            }
        }
    }
}
