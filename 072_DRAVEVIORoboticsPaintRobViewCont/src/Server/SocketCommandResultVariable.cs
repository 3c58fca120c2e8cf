/*
 * Carries the textual result of socket commands; it only declares its unit as "string" and takes
 * value storage and refresh from SystemVariable.
 */
using System.Diagnostics;
using System.Net.Sockets;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server
{
	/// <summary>
	/// Implements the IRC5 
	/// </summary>
	internal class SocketCommandResultVariable : SystemVariable
	{
        internal SocketCommandResultVariable( RABServer server , string name )
            : base( server , name )
        {

        }
		public override string Unit
		{
			get
			{
				return "string";
			}
		}
	}
}
