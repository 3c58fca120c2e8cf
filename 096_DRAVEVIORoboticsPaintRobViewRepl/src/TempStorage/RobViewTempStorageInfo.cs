/*
 * Holds one temp-storage file's path, machine name, replica id, description and notify flag in a
 * shape XmlSerializer can write: the flag, id, machine name and path become attributes, the
 * description an element. Save resolves the machine by name through the RobView API, gets its
 * replica by id, and writes the temp file's content to that replica.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System;
using System.Xml.Serialization;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica.TempStorage
{
	/// <summary>
	///  This class contains properties for each temp storage file,
	/// </summary>
	public class RobViewTempStorageInfo
	{
		private string path;
		private string machineName;
		private string replicaId;
		private string description;
		/// <summary>
		/// Starts true, so an XML entry with no NeedToNotify attribute reads back as true.
		/// </summary>
		private Boolean needToNotify = true;

		public RobViewTempStorageInfo(string path, string machineName, string replicaId, string description)
		{
			this.path = path;
			this.machineName = machineName;
			this.replicaId = replicaId;
			this.description = description;
		}

		internal RobViewTempStorageInfo()
		{
		}

		[XmlAttribute]
		public Boolean NeedToNotify
		{
			get { return needToNotify; }
			set { needToNotify = value; }
		}

		[XmlAttribute]
		public string ReplicaId
		{
			get { return replicaId; }
			set { replicaId = value; }
		}
		
		[XmlAttribute]
		public string MachineName
		{
			get { return machineName; }
			set { machineName = value; }
		}

		[XmlAttribute]
		public string Path
		{
			get { return path; }
			set { path = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}
		
		private IRobView API
		{
			get { return PluginAPI.RobView.API; }
		}
		
		/// <summary>
		/// Throws if the machine, replica or file cannot be resolved; the temp copy is not deleted
		/// afterwards.
		/// </summary>
		public void Save()
		{
			DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.IMachine machine = API.PlantStructure.GetElement<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.IMachine>(machineName);
			DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.IReplica replica = machine.GetReplica(replicaId);
			DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.IReplicaTempStorage tempStorage = replica.TempStorage;
			DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.IFile file = tempStorage.GetFile(path);
			replica.Save(path, file.GetReadStream());
		}
	}
}
