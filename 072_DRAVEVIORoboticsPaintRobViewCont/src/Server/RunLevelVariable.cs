/*
 * Publishes the controller's RunLevel as a read-only variable. Each refresh stores the current run
 * level before deferring to the base refresh, and any write is discarded after logging a warning.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server
{
	/// <summary>
	/// Implements the IRC5 
	/// </summary>
	internal class RunLevelVariable : SystemVariable
	{
        internal RunLevelVariable( RABServer server , string name )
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
			_value = _server._IRC5Controller._capiController.RunLevel;
			return base.RefreshTag();
		}
	}
}
