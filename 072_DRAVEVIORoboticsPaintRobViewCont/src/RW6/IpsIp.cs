/*
 * Gives a blocking read of an address from the paint part of the controller's RobApi2 connection.
 * The connection is fetched from the controller on each call.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.RobApi2;
using DRAVEVIO.Robotics.RobApi2.Paint;
using System;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW6
{
    class IpsIp : IIpsIp
    {
        RW6Controller _controller;

        internal IpsIp(RW6Controller rw6Controller)
        {
            _controller = rw6Controller;
        }

        private RobApi2Connection RobApi2Connection 
        { 
            get 
            {
                return _controller.RobApi2Connection;
            } 
        }

        public string GetAddress()
        {
            // The async call runs on the thread pool and is then waited on, so a calling UI
            // thread's context isn't needed to finish it. Failures surface from Wait as an
            // AggregateException.
            var task = Task.Run(async () => 
            {
                return await RobApi2Connection.Paint.IpsIpAddress.GetIPAddressAsync();
            });
            task.Wait();
            return task.Result.ToString();
        }
    }
}
