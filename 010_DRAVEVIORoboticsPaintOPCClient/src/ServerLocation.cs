/*
 * Combines a data-server and an alarm-server location and exposes one view of them. Category is
 * derived from the two class ids, and the other getters pick the data side, the alarm side or a
 * merged value from it.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.OPC.Client
{
	public class ServerLocation
	{
		public ServerLocationData DataLocation;

		public ServerLocationData AlarmLocation;

		public Guid ClassId
		{
			get
			{
				// Merged means two different servers, so no single class id exists.
				if (Category == ServerCategories.Merged)
				{
					return Guid.Empty;
				}

				if (Category == ServerCategories.AlarmServer)
				{
					return AlarmLocation.ClassId;
				}
				return DataLocation.ClassId;
			}
		}

		public string ServerProgId
		{
			get
			{
				if (Category == ServerCategories.Merged)
				{
					return "(Multiple)";
				}

				if (Category == ServerCategories.AlarmServer)
				{
					return AlarmLocation.ServerProgId;
				}
				return DataLocation.ServerProgId;
			}
		}

		public string HostMachine
		{
			get
			{
				if (Category == ServerCategories.AlarmServer)
				{
					return AlarmLocation.HostMachine;
				}
				return DataLocation.HostMachine;
			}
			set
			{
				// Both locations are kept on the same host.
				AlarmLocation.HostMachine = DataLocation.HostMachine = value;
			}
		}

		public string ServerName
		{
			get
			{
				if (Category == ServerCategories.Merged)
				{
					return DataLocation.ServerName + " & " + AlarmLocation.ServerName;
				}

				if (Category == ServerCategories.AlarmServer)
				{
					return AlarmLocation.ServerName;
				}
				return DataLocation.ServerName;
			}
		}

		public ServerCategories Category
		{
			get
			{
				// Equal class ids mean one server serves both roles, including when both ids are
				// empty; a data id that is empty with an alarm id set gives AlarmServer.
				if (DataLocation.ClassId == AlarmLocation.ClassId)
				{
					return ServerCategories.Combined;
				}
				if (DataLocation.ClassId == Guid.Empty)
				{
					return ServerCategories.AlarmServer;
				}
				if (AlarmLocation.ClassId == Guid.Empty)
				{
					return ServerCategories.DataServer;
				}
				return ServerCategories.Merged;
			}
		}
	}
}
