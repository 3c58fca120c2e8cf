/*
 * Holds a trend view's signal filter list and graph signal setup, and moves them to and from XML
 * with XmlSerializer, either as a file or as a string. A file path is built from a plugin path,
 * then a folder name read from global plugin settings, then the caller's file name. Each load and
 * save method catches any exception, logs it, and returns null (or nothing) instead of throwing,
 * so callers must test for null. Update copies the current state of an analog document into an
 * existing instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using DRAVEVIO.Robotics.Paint.Controls.Trend;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.Settings;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls
{
  /// <summary>
  /// DeviceSettings linked to a signal group. Ex. ProcessAxis, Brush:Brush1.
  /// Signalfilter, list of filters for this group. See "Siganl filter" in tabpage attribute view.
  /// GraphState, information about what signals are displayed.
  /// </summary>
  public class DeviceTrendSetup
  {
    /// <summary>
    /// Cached folder name. It stays null until the settings supply a non-null value, and until then
    /// it is looked up again on each access.
    /// </summary>
    private static string s_folderPath = null;
    private static string FolderPath
    {
      get
      {
        if (s_folderPath == null)
        {
          // Settings are keyed by this type, and TrendSetup reads the same entry, so both classes
          // use one folder.
          PluginSettings settings = GlobalSettings.Current[typeof(DeviceTrendSetup)];
          if (settings != null)
            s_folderPath = settings["TrendSetupFolderPath"];
        }
        return s_folderPath;
      }
    }

    private List<string> m_signalFilter;
    private DRAVEVIO.Robotics.Paint.Controls.Trend.GraphSignalSetup m_graphSignalSetup;

    /// <summary>
    /// XmlSerializer uses this parameterless constructor when deserializing. It starts with an
    /// empty filter list and an empty graph setup.
    /// </summary>
    public DeviceTrendSetup()
    {
      m_signalFilter = new List<string>();
      m_graphSignalSetup = new GraphSignalSetup();
    }

    /// <summary>
    /// Stores the caller's list itself, not a copy, so a later Update clears and refills that same
    /// list.
    /// </summary>
    public DeviceTrendSetup(List<string> signalFilter, Robotics.Paint.Controls.Trend.AnalogDocument analogDocument)
    {
      m_signalFilter = signalFilter;
      m_graphSignalSetup = new GraphSignalSetup(analogDocument);
    }

    public List<string> SignalFilter
    {
      get { return m_signalFilter; }
      set { m_signalFilter = value; }
    }

    public GraphSignalSetup GraphSignalSetup
    {
      get { return m_graphSignalSetup; }
      set { m_graphSignalSetup = value; }
    }

    /// <summary>
    /// The graph setup is refreshed first, and only if one is set. The document's signal filter is
    /// then copied into the existing list in place, so any other holder of that list sees the new
    /// entries.
    /// </summary>
    public void Update(Robotics.Paint.Controls.Trend.AnalogDocument document)
    {
      if (m_graphSignalSetup != null)
        m_graphSignalSetup.Update(document);

      m_signalFilter.Clear();
      m_signalFilter.AddRange(document.SignalFilter);
    }

    #region Save/Load
    public static void Save(string pluginPath, string fileName, DeviceTrendSetup trendSetup)
    {
      try
      {
        string fullPath = Path.Combine(GetSettingsPath(pluginPath), fileName);
        XmlSerializer ser = new XmlSerializer(typeof(DeviceTrendSetup));
        TextWriter writer = new StreamWriter(fullPath);
        ser.Serialize(writer, trendSetup);
        writer.Close();
      }
      catch (System.Exception exp)
      {
        Logger.Internal.LogException(exp);
      }
    }

    internal static string GetSettingsPath(string pluginPath)
    {
      // Example: plugin path Plugin and a folder setting of Trends give Plugin\Trends. Load and
      // Save then combine the file name onto this.
      return Path.Combine(pluginPath, FolderPath);
    }

    /// <summary>
    /// This public two-argument overload takes the file name first and the directory second. A
    /// missing file gives null without logging anything.
    /// </summary>
    public static DeviceTrendSetup LoadFullPath(string fileName, string path)
    {
      DeviceTrendSetup trendSetup = null;
      try
      {
        string fullPath = Path.Combine(path, fileName);
        if (File.Exists(fullPath))
        {
          trendSetup = LoadFullPath(fullPath);
        }
      }
      catch (System.Exception exp)
      {
        Logger.Internal.LogException(exp);
      }
      return trendSetup;
    }

    /// <summary>
    /// Works like the overload above, but the directory is the plugin's settings folder.
    /// </summary>
    public static DeviceTrendSetup Load(string pluginPath, string fileName)
    {
      DeviceTrendSetup trendSetup = null;
      try
      {
        string fullPath = Path.Combine(GetSettingsPath(pluginPath), fileName);
        if (File.Exists(fullPath))
        {
          trendSetup = LoadFullPath(fullPath);
        }
      }
      catch (System.Exception exp)
      {
        Logger.Internal.LogException(exp);
      }
      return trendSetup;
    }

    /// <summary>
    /// Both loaders share this method. It logs and returns null if the file cannot be opened or
    /// parsed.
    /// </summary>
    private static DeviceTrendSetup LoadFullPath(string fullPath)
    {
      DeviceTrendSetup trendSetup = null;
      try
      {
        XmlSerializer ser = new XmlSerializer(typeof(DeviceTrendSetup));
        FileStream myFileStream = new FileStream(fullPath, FileMode.Open);
        trendSetup = (DeviceTrendSetup)ser.Deserialize(myFileStream);
        myFileStream.Close();
      }
      catch (System.Exception exp)
      {
        Logger.Internal.LogException(exp);
      }
      return trendSetup;
    }

    public static DeviceTrendSetup LoadFromText(string xmlText)
    {
      DeviceTrendSetup trendSetup = null;
      try
      {
        XmlSerializer ser = new XmlSerializer(typeof(DeviceTrendSetup));
        // The as cast gives null rather than throwing if the text deserializes to something else.
        trendSetup = ser.Deserialize(new StringReader(xmlText)) as DeviceTrendSetup;
      }
      catch (System.Exception exp)
      {
        Logger.Internal.LogException(exp);
      }
      return trendSetup;
    }

    /// <summary>
    /// Produces the XML text that LoadFromText reads back. On failure it logs and returns null.
    /// </summary>
    public static string SaveToText(DeviceTrendSetup trendSetup)
    {
      try
      {
        XmlSerializer ser = new XmlSerializer(typeof(DeviceTrendSetup));
        StringWriter writer = new StringWriter();
        ser.Serialize(writer, trendSetup);
        return writer.ToString();
      }
      catch (System.Exception exp)
      {
        Logger.Internal.LogException(exp);
      }
      return null;
    }
    #endregion Save/Load
  }
}
