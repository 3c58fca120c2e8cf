/*
 * Attribute that attaches a StateColor; with no AttributeUsage it can be applied to any target.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint
{
    public class StateAttribute : Attribute
    {
        public StateAttribute(StateColor color)
        {
            this.Color = color;
        }

        public StateColor Color { get; set; }
    }
}
