using System;
using System.Net;
using System.Net.Sockets;


namespace DRAVEVIO.Robotics.Controllers.Discovery
{
    /// <summary>
    /// Causes of changes in a controller list
    /// </summary>
    [Flags]
	public enum ChangeReasons 
	{
		#region EnumMembers
		
		/// <summary>
		/// New controller found
		/// </summary>
		New = 0,
		/// <summary>
		/// Controller changed
		/// </summary>
		Updated = 1,
		/// <summary>
		/// Controller lost connection
		/// </summary>
		Connection = 2,
		/// <summary>
		/// IP address changed 
		/// </summary>
		IPAddress = 7,
		/// <summary>
		/// Cable connection change
		/// </summary>
		Lan = 3,
		/// <summary>
		/// Controller power changed
		/// </summary>
		Power = 5,
		/// <summary>
		/// Controller restarted
		/// </summary>
		Restart = 4,
		/// <summary>
		/// Change of the controller's system id. Unlike the others, this flags enum uses small
		/// values that overlap as bits (IPAddress 7 = 1|2|4), so test them with equality rather
		/// than HasFlag.
		/// </summary>
		SystemId = 6,
		/// <summary>
		/// Supervisory scan Collison Exception
		/// </summary>
		Collision = 64,
		/// <summary>
		/// Controller lost 
		/// e.g No answer received from the controer. No Guarantee that the controller is still there. 
		/// Try to Discover Again, with a Controlled amount of Scans, before deciding that the controller
		/// is lost.
		/// </summary>
		Lost = 128,
		

		#endregion EnumMembers

	}
    
	/// <summary>
	/// Search flags for scanning for controllers
	/// </summary>
    [Flags]
	public enum NetworkScannerSearchCriterias 
	{
		#region EnumMembers
		
		/// <summary>
		/// None - No scanning at all
		/// </summary>
		None = 0,
		/// <summary>
		/// Scan for only real controllers
		/// </summary>
		Real = 1,
		/// <summary>
		/// Scan for only virtual controllers
		/// </summary>
		Virtual = 2,
		

		#endregion EnumMembers

	}


	/// <summary>
	/// delegate for signs of life found on the network
	/// </summary>
    [Obsolete("No longer supported")]
	public delegate void NetworkWatcherEventHandler(Object sender, NetworkWatcherEventArgs e);
	
}
