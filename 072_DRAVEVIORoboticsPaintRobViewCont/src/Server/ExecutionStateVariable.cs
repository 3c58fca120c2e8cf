/*
 * Maps the RAPID execution status reported by the controller onto the paint process execution
 * states and publishes the result as a read-only variable. Refresh does its own change detection
 * instead of using the base refresh, and writes are only logged as warnings.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server
{
	/// <summary>
	/// Implements the IRC5 
	/// </summary>
	internal class ExecutionStateVariable : SystemVariable
	{
		internal ExecutionStateVariable( RABServer server , string name )
			: base( server , name )
		{ }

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
			object value = null;
			// Running becomes Production, Stopped becomes Stopped, and every other status becomes
			// Unknown.
			switch( _server._IRC5Controller._capiController.Rapid.ExecutionStatus )
			{
				case DRAVEVIO.Robotics.Controllers.RapidDomain.ExecutionStatus.Running:
					value = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.ExecutionState.Production;
					break;
				case DRAVEVIO.Robotics.Controllers.RapidDomain.ExecutionStatus.Stopped:
					value = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.ExecutionState.Stopped;
					break;
				default:
					value = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.ExecutionState.Unknown;
					break;
			}
			// Data-changed fires only when the mapped state differs from the stored one, so
			// repeated refreshes of an unchanged state stay silent.
			if( value != null && !value.Equals( _value ) )
			{
				_value = value;
				FireDataChanged();
			}
			return true;
		}

	}
}
