/*
 * Holds per-module mapping entries, saves or loads them as XML with XmlSerializer, and looks an
 * entry up by file name. Loading a missing file gives an empty mapping, but a failed read gives
 * null.
 */
using DRAVEVIO.Robotics.Paint.RobView.DrawableComponents;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProgramVisualizer
{
  public class ModelMapping
  {
    private List<ModelMappingData> _data;
    public List<ModelMappingData> Data
    {
      set { _data = value; }
      get { return _data; }
    }
        
    /// <summary>
    /// XmlSerializer needs this public parameterless constructor to create the object when loading.
    /// </summary>
    public ModelMapping()
    {
    }

    public void Serialize(string mappingPath)
    {
      try
      {
        XmlSerializer xs = new XmlSerializer(typeof(ModelMapping));
        TextWriter writer = new StreamWriter(mappingPath);
        xs.Serialize(writer, this);
        writer.Close();
      }
      catch (System.Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
    }

    public static ModelMapping Deserialize(string mappingPath)
    {
      // Set default to deserialize a non-existing mapping file.
      if (!File.Exists(mappingPath))
        return new ModelMapping();

      // Stays null if deserialization throws, so callers get null rather than an empty mapping.
      ModelMapping mapping = null;

      try
      {
        XmlSerializer xs = new XmlSerializer(typeof(ModelMapping));
        using (FileStream reader = new FileStream(mappingPath, FileMode.Open))
        {
          mapping = (ModelMapping)xs.Deserialize(reader);
        }
      }
      catch (System.Exception ex)
      {
        Logger.Internal.LogException(ex);
      }

      return mapping;
    }

    public ModelMappingData GetMappingDataFromFileName(string filename)
    {
      if (!string.IsNullOrEmpty(filename) && _data != null)
      {
        // Only the name part is compared, ignoring case, so a path of C:\Progs\Main.MOD matches a
        // Module of main.mod.
        string module = Path.GetFileName(filename).ToLower();

        foreach (ModelMappingData mmd in Data)
        {
          // The first matching entry is returned when several Modules share a name.
          if (mmd.Module.ToLower() == module)
          {
            return mmd;
          }
        }
      }
      return null;
    }
  }
}
