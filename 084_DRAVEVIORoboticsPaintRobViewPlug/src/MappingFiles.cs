/*
 * Keeps a per-machine cache of mapping files keyed by cavity and map type, loading each from the
 * controller replica on first request and returning the same instance afterwards. Creating or
 * deleting a file changes the cached entry and raises Changed with the cavity, map type and file.
 * Saving writes the file's CSV text into memory and hands it to the controller replica, or to the
 * IPS replica for the brush table. Enumeration yields cached files in insertion order, and
 * HaveChanges reports whether any of them is not Unchanged.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor
{
	public class MappingFiles : IEnumerable<MappingFile>, IEnumerable
	{
		private IMachine _machine;

		/// <summary>
		/// Holds at most one entry per cavity and map type pair: GetFile adds only when no match
		/// exists, and CreateMappingFile removes matches before adding.
		/// </summary>
		private List<MappingFilesStorage> _storage = new List<MappingFilesStorage>();

		public event EventHandler<MappingFilesChangedEventArgs> Changed;

		public MappingFiles(IMachine machine)
		{
			this._machine = machine;
		}

		public bool Exist(ICavity cavity, CavityMaterialMapType materialMapType)
		{
			string fullPathToFile = MappingFiles.GetFullPathToFile(cavity, materialMapType);
			return this._machine.Controller.Replica.FileExists(fullPathToFile);
		}

		private static string GetFullPathToFile(ICavity cavity, CavityMaterialMapType materialMapType)
		{
			string text = string.Empty;
			// Any other map type leaves the name empty, so the path is the bare "Mcdata" folder.
			// Example: cavity Index 2 with FillByColor gives "Mcdata" combined with "c2fill.ndx".
			switch (materialMapType)
			{
			case CavityMaterialMapType.ValveMapping:
				text = string.Format("c{0}valve.ndx", cavity.Index);
				break;
			case CavityMaterialMapType.CleanByColor:
				text = string.Format("c{0}clean.ndx", cavity.Index);
				break;
			case CavityMaterialMapType.FillByColor:
				text = string.Format("c{0}fill.ndx", cavity.Index);
				break;
			}
			return Path.Combine("Mcdata", text);
		}

		public MappingFile GetFile(ICavity cavity, CavityMaterialMapType materialMapType)
		{
			// Cavities are matched with == on the interface type, which is reference equality, so
			// only the same cavity object hits the cache.
			MappingFilesStorage mappingFilesStorage = Enumerable.FirstOrDefault<MappingFilesStorage>(Enumerable.Where<MappingFilesStorage>(this._storage, (MappingFilesStorage x) => x.cavity == cavity && x.materialMapType == materialMapType));
			if (mappingFilesStorage != null)
			{
				return mappingFilesStorage.mappingFile;
			}
			string fullPathToFile = MappingFiles.GetFullPathToFile(cavity, materialMapType);
			IFile file = this._machine.Controller.Replica.GetFile(fullPathToFile);
			MappingFile mappingFile = new MappingFile(file, fullPathToFile);
			this._storage.Add(new MappingFilesStorage(cavity, materialMapType, mappingFile));
			return mappingFile;
		}

		/// <summary>
		/// Not cached: each call builds a new MappingFile. The list is empty when the machine has
		/// no IPS or the brush table file is absent.
		/// </summary>
		internal IEnumerable<MappingFile> GetBrushTableMappingFiles()
		{
			List<MappingFile> list = new List<MappingFile>();
			if (this._machine.IPS != null && this._machine.IPS.Replica.FileExists("index/A1BTab.ndx"))
			{
				IFile file = this._machine.IPS.Replica.GetFile("index/A1BTab.ndx");
				list.Add(new MappingFile(file, "index/A1BTab.ndx"));
			}
			return list;
		}

		internal void CreateMappingFile(ICavity cavity, CavityMaterialMapType map)
		{
			string fullPathToFile = MappingFiles.GetFullPathToFile(cavity, map);
			// The new file has no backing IFile, and it replaces any cached entry, so later
			// GetFile calls return this instance instead of reloading.
			MappingFile mappingFile = new MappingFile(null, fullPathToFile);
			this._storage.RemoveAll((MappingFilesStorage x) => x.cavity == cavity && x.materialMapType == map);
			this._storage.Add(new MappingFilesStorage(cavity, map, mappingFile));
			this.FireChanged(cavity, map, mappingFile);
		}

		private void FireChanged(ICavity cavity, CavityMaterialMapType map, MappingFile mappingFile)
		{
			if (this.Changed != null)
			{
				this.Changed(this, new MappingFilesChangedEventArgs(cavity, map, mappingFile));
			}
		}

		internal void DeleteMappingFile(ICavity cavity, CavityMaterialMapType map)
		{
			// Going through GetFile loads and caches the file if it was not cached yet, so the
			// deleted instance is the one that is enumerated afterwards.
			MappingFile file = this.GetFile(cavity, map);
			file.Delete();
			this.FireChanged(cavity, map, file);
		}

		public IEnumerator<MappingFile> GetEnumerator()
		{
			return Enumerable.Select<MappingFilesStorage, MappingFile>(this._storage, (MappingFilesStorage x) => x.mappingFile).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Enumerable.Select<MappingFilesStorage, MappingFile>(this._storage, (MappingFilesStorage x) => x.mappingFile).GetEnumerator();
		}

		internal void Delete(MappingFile mappingFile)
		{
			this._machine.Controller.Replica.DeleteFile(mappingFile.FullPath);
		}

		internal void Save(MappingFile mappingFile)
		{
			// Flush pushes the writer's buffered text into the stream, and Seek rewinds it so the
			// replica reads from the start. Disposing the writer closes the memory stream, so
			// Replica.Save must consume it before the using block ends.
			MemoryStream memoryStream = new MemoryStream();
			using (StreamWriter streamWriter = new StreamWriter(memoryStream))
			{
				string val = mappingFile.ToCsv();
				streamWriter.Write(val);
				streamWriter.Flush();
				memoryStream.Seek(0L, SeekOrigin.Begin);
				this._machine.Controller.Replica.Save(mappingFile.FullPath, memoryStream);
			}
		}

		/// <summary>
		/// Returns false when the cache is empty.
		/// </summary>
		internal bool HaveChanges()
		{
			foreach (MappingFilesStorage item in this._storage)
			{
				if (item.mappingFile.State != MappingFileState.Unchanged)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Mirrors Save, but writes through the IPS replica.
		/// </summary>
		internal void SaveToIps(MappingFile mapping)
		{
			MemoryStream memoryStream = new MemoryStream();
			using (StreamWriter streamWriter = new StreamWriter(memoryStream))
			{
				string val = mapping.ToCsv();
				streamWriter.Write(val);
				streamWriter.Flush();
				memoryStream.Seek(0L, SeekOrigin.Begin);
				this._machine.IPS.Replica.Save(mapping.FullPath, memoryStream);
			}
		}
	}
}
