/*
 * Extends the base cache data with the controller's option names; the list stays null until
 * ControllerCache copies options from a connected controller.
 */
using System;
using System.Collections.Generic;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Cache;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5
{
    public class ControllerCacheData : CacheData
    {
        private List<String> m_Options;

        public List<String> Options
        {
            get
            {
                return m_Options;
            }
            set
            {
                m_Options = value;
            }
        }
    }
}
