/*
 * Turns RobApi controller descriptions into ControllerInfo objects and can collect them in a list.
 * AddControllerInfoFactory passes each description through CreateInfo and appends the result, and
 * ToList returns that same list rather than a copy. CreateInfo can also be called on its own
 * without touching the list. Controllers typed VirtualIRC5 are built with a system directory, and
 * all others with a parsed IP address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using RobotStudio.Services.RobApi;
using RobotException = RobotStudio.Services.RobApi.RobApiException;

namespace Adapters
{
	[CLSCompliant(false)]
	public class ControllerInfoFactory
	{
        /// <summary>
        /// Created in the constructor and returned as is by ToList, so a caller holding it sees
        /// entries added later.
        /// </summary>
        private List<ControllerInfo> _pList;
        /// <summary>
        /// Static, so one counter with this label is shared by every instance of the class.
        /// </summary>
        private static PCounter _reqCounter = new PCounter("Controller Requests");
	
		/// <summary>
		/// Initializes a new instance of the ControllerInfoFactory class.
		/// </summary>
		public ControllerInfoFactory ()
		{
            try
            {
                _pList = new List<ControllerInfo>();
            }
            catch (System.Exception e)
            {
            }
        }
		
		/// <summary>
		/// Appends in call order with no duplicate check, so adding the same controller twice gives
		/// two entries. If CreateInfo throws, nothing is appended.
		/// </summary>
		public void AddControllerInfoFactory(RobControllerInfo objRobControllerInfo)
		{
			_pList.Add(CreateInfo(objRobControllerInfo));
		}
		
		public ControllerInfo CreateInfo(RobControllerInfo objRobControllerInfo)
		{
			ControllerInfo objControllerInfo;
			// Real controllers get the overload with a virtual flag and a parsed IP address;
			// virtual controllers get the one with a system directory.
			if (objRobControllerInfo.Type != RobCtrlType.VirtualIRC5) 
            {
                // This branch excludes VirtualIRC5, so the flag argument evaluates to false here.
                // IPAddress.Parse throws on a malformed address and new Guid throws on a malformed
                // SystemId. A null CtrlId or MacAddress becomes an empty string, and the other
                // strings pass through unchanged.
                objControllerInfo = new ControllerInfo((int)objRobControllerInfo.NetscanId,
                                                       objRobControllerInfo.Type == RobCtrlType.VirtualIRC5,
														System.Net.IPAddress.Parse(objRobControllerInfo.IPAddress),
                                                       objRobControllerInfo.RobotWareVersion, 
                                                       objRobControllerInfo.CtrlId != null ? objRobControllerInfo.CtrlId : String.Empty,
                                                       objRobControllerInfo.HostName,
                                                       objRobControllerInfo.MacAddress != null ? objRobControllerInfo.MacAddress : String.Empty,
                                                       objRobControllerInfo.SystemName,
                                                       new Guid(objRobControllerInfo.SystemId),
                                                       objRobControllerInfo.Level,
                                                       objRobControllerInfo.Availability,
                                                       objRobControllerInfo.ControllerName);
			}
			else
			{
				// No IP address is parsed here. VCSystemPath is only wrapped in a DirectoryInfo,
				// which does not check that the directory exists. SystemId must still parse as a
				// Guid.
				objControllerInfo = new ControllerInfo((int)objRobControllerInfo.NetscanId,
                                                       objRobControllerInfo.RobotWareVersion,
                                                       objRobControllerInfo.CtrlId != null ? objRobControllerInfo.CtrlId : String.Empty,
                                                       objRobControllerInfo.HostName,
                                                       objRobControllerInfo.MacAddress != null ? objRobControllerInfo.MacAddress : String.Empty,
                                                       objRobControllerInfo.SystemName,
                                                       new Guid(objRobControllerInfo.SystemId),
                                                       objRobControllerInfo.Level,
                                                       objRobControllerInfo.Availability,
                                                       new DirectoryInfo(objRobControllerInfo.VCSystemPath),
                                                       objRobControllerInfo.ControllerName);
			}
			return objControllerInfo;
		}
		
		/// <summary>
		/// Hands out the internal list itself, so changes made by the caller also change this
		/// factory's list.
		/// </summary>
		public List<ControllerInfo> ToList()
		{
			return _pList;
		}
    }
}
