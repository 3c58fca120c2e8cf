/*
 * Exposes the motion system's speed ratio as a writable variable. Refresh copies the controller
 * value in, and a write sends the new value to the controller and records a change log entry.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server
{
	/// <summary>
	/// Implements the IRC5 SpeedRatio
	/// </summary>
	internal class SpeedRatioVariable : SystemVariable
	{
        internal SpeedRatioVariable( RABServer server , string name )
           : base( server , name )
        {
        }

		public override object Value
		{
			set
			{
                object oldValue = _value;
                // The value is parsed from its text, so "75" sets 75. Non-integer text throws here
                // before anything is logged, and _value only follows on the next refresh.
                _server._IRC5Controller._capiController.MotionSystem.SpeedRatio = Int32.Parse(value.ToString());
                try
                {
                    Logger.Change.LogDataChange("IRC5_" + _server.IPAddress + "@" + _server.ParentMachine.Name, this.Name, "SpeedRatio was set by RobView", oldValue, value);
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }
            }
            get
            {
                return _value;
            }
        }

		internal override bool RefreshTag()
		{
			_value = _server._IRC5Controller._capiController.MotionSystem.SpeedRatio;
			return base.RefreshTag();
		}
	}
}
