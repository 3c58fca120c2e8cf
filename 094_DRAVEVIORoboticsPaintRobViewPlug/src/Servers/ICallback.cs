/*
 * Contract with one method, CallbackIn, that accepts an Action job.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers
{
    public interface ICallback
    {
        void CallbackIn(Action job);
    }
}
