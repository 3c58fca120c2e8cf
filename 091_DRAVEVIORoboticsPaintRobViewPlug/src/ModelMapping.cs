/*
 * Keeps a list of per-module mapping entries and saves or loads it as XML. Deserialize stores the
 * file path in a static field shared by all instances, and Save writes to that path. Save
 * therefore only targets the right file after Deserialize has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
  public class ModelMapping
	{
		public string MappingPath
		{
			get { return _mappingPath; }
		}

		#region Constructors

		public ModelMapping()
		{
		}

		public List<ModelMappingData> Data
		{
			get { return _data; }
			set { _data = value; }
		}

		/// <summary>
		/// Matches Module exactly and case-sensitively, returning the first hit or null.
		/// </summary>
		public ModelMappingData GetData(string moduleName)
		{
			if (_data == null) return null;
			return _data.Where(x => x.Module == moduleName).FirstOrDefault();
		}

		/// <summary>
		/// If the list holds an entry equal to the argument by its equality check, that entry is
		/// replaced in place. Otherwise the argument is appended.
		/// </summary>
		public void SetData(ModelMappingData modelMappingDataItem)
		{
			if (_data == null)
			{
				_data = new List<ModelMappingData>();
			}
			var index = _data.IndexOf(modelMappingDataItem);
			if (index != -1)
			{
				_data[index] = modelMappingDataItem;
			}
			else
			{
				_data.Add(modelMappingDataItem);
			}
		}

		public void Save()
		{
			Serialize(MappingPath);
		}

		public void Serialize(string mappingPath)
		{
			try
			{
        // The parent folder is created first so the writer does not fail on a new path. Any error
        // is logged, not thrown.
        System.IO.Directory.CreateDirectory(System.IO.Directory.GetParent(mappingPath).ToString());

				XmlSerializer serializer = new XmlSerializer(typeof (ModelMapping));
				TextWriter textWriter = new StreamWriter(mappingPath);
				serializer.Serialize(textWriter, this);
				textWriter.Close();
			}
			catch (Exception e)
			{
				Logger.Internal.LogException(e);
			}
		}

		public static ModelMapping Deserialize(string mappingPath)
		{
			_mappingPath = mappingPath;
			// A missing file yields an empty mapping. A failed read logs the error and returns
			// null.
			if (!File.Exists(mappingPath)) return new ModelMapping();
			ModelMapping modelMapping = null;
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof (ModelMapping));
				using (FileStream fileStream = new FileStream(mappingPath, FileMode.Open))
				{
					modelMapping = (ModelMapping) serializer.Deserialize(fileStream);
				}
			}
			catch (Exception exception)
			{
				Logger.Internal.LogException(exception);
			}
			return modelMapping;
		}

		#endregion

		#region Private members
		private static string _mappingPath = string.Empty;

		private List<ModelMappingData> _data;

		#endregion

		#region Methods

		/// <summary>
		/// Works like GetData but ignores case, so MOD1 matches mod1. Returns null for a null name
		/// or missing data, and logs when nothing matches.
		/// </summary>
		public ModelMappingData GetMappingDataFromFileName(string moduleName)
		{
			if (moduleName != null && _data != null)
			{
				foreach (var item in _data)
				{
					if (item.Module.ToLower() == moduleName.ToLower())
						return item;
				}

				Logger.Internal.LogDebugMessage("ModelMapping", "Module not found in mapping table");
			}
			return null;
		}

		#endregion
	}
}
