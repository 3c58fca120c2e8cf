/*
 * Holds two read-only position variables for the controller's active mechanical unit. One stores
 * the result of the parameterless GetPosition, and the other stores the position in world
 * coordinates. Each refresh reads the position into the stored value before handing over to the
 * base refresh, and writes to either variable are discarded with a warning.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Controllers.MotionDomain;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server
{
	/// <summary>
	/// Implements the IRC5 
	/// </summary>
	internal class JointPositionVariable : SystemVariable
	{
        internal JointPositionVariable( RABServer server , string name )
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
			// The unit is looked up at refresh time, so changing the active unit changes which
			// unit this variable reports.
			_value = _server._IRC5Controller._capiController.MotionSystem.ActiveMechanicalUnit.GetPosition();
			return base.RefreshTag();
		}
	}

	/// <summary>
	/// Implements the IRC5 
	/// </summary>
	internal class LinearPositionVariable : SystemVariable
	{
        internal LinearPositionVariable( RABServer server , string name )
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
			_value = _server._IRC5Controller._capiController.MotionSystem.ActiveMechanicalUnit.GetPosition( CoordinateSystemType.World );
			return base.RefreshTag();
		}

	}
}
