/*
 * Publishes the controller's State as a read-only variable. Each refresh stores the current state
 * before deferring to the base refresh, and writes are discarded after a warning is logged.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server
{
	/// <summary>
	/// Implements the IRC5 ControllerState
	/// </summary>
	internal class StateVariable : SystemVariable
	{
		internal StateVariable( RABServer server , string name )
            : base( server , name )
        {
		}

		public override object Value
		{
			set
			{
				Logger.Internal.LogMessage( Severity.Warning , "RABServer" , "Writing to system variable is not yet implemented" );
			}
            get
            {
                return _value;
            }
        }

		internal override bool RefreshTag()
		{
			_value = _server._IRC5Controller._capiController.State;
			return base.RefreshTag();
		}
	}
}
