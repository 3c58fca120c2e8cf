/*
 * Reads the attributes of one RAPID module, through the connection for the controller named in Url
 * segment 1.
 */
using System;
using RobotStudio.Services.RobApi;
using DRAVEVIO.Robotics;

namespace Adapters
{
    [CLSCompliant(false)]
    public class Module : RapidAdapter
    {
        private RobControllerConnection _robControllerConnection;

        public Module(Url url)
            : base(url)
        {
            _url = url;
            _robControllerConnection = CreateControllerObject(url.ToString().Split('/')[1]);
        }

        #region Interface
        public uint GetAttributes()
        {
            try
            {
                string[] tempTaskModuleArray = _url.ToString().Split('/');
                // Segment 3 of the split Url and the last part identify the module. The enum
                // result is cast to int and then to uint, so a value of -1 would come out as
                // 4294967295.
                return (uint)(int)_robControllerConnection.Rapid.GetModuleAttributes(tempTaskModuleArray[3], _url.LastPartAsName).Result;
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }
        #endregion
    }
}
