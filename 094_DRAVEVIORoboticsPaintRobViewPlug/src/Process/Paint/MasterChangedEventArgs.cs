/*
 * Event data carrying a settable Master value, plus two enums: MaterialChangeLanguage, offering
 * Rapid or Python, and Master, which names the possible sources.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint
{
    public class MasterChangedEventArgs : EventArgs
    {
        public MasterChangedEventArgs(Master master)
        {
            Master = master;
        }

        public Master Master { get; set; }
    }

    public enum MaterialChangeLanguage
    {
        Rapid,
        Python
    }

    public enum Master
    {
        None            = 0,
        /// <summary>
        /// Each nonzero value is a distinct bit, so values can be combined bitwise; None is zero.
        /// </summary>
        FlexPaintPendant= 1 << 0,
        SystemInputs    = 1 << 1,
        GUI             = 1 << 2,
    }
}
