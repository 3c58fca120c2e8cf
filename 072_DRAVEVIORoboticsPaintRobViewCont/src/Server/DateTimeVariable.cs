/*
 * Exposes the controller's clock as a read-only server variable whose unit is "DateTime". Each
 * refresh copies the controller's DateTime into the stored value and then defers to the base
 * refresh, while writes are discarded with a logged warning.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server
{
	/// <summary>
	/// Implements the IRC5 
	/// </summary>
	internal class DateTimeVariable : SystemVariable
	{
		internal DateTimeVariable( RABServer server , string name )
			: base( server , name )
		{

		}

		public override string Unit
		{
			get
			{
				return "DateTime";
			}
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
            _value = _server._IRC5Controller._capiController.DateTime;
            return base.RefreshTag();
		}
	}
}
