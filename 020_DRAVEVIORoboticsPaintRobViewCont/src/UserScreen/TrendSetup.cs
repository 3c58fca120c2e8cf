/*
 * Wraps a DeviceTrendSetup for a user screen and ties it to a name plus either a plugin path and
 * file name, or XML text. The setup is loaded on construction. If loading returns null, an empty
 * one is used instead, so DeviceTrendSetup is non-null after either constructor unless it is
 * reassigned. Save writes the setup back to the plugin's settings folder, and ToString returns it
 * as XML text.
 */
using System.Xml.Serialization;
using System.ComponentModel;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.Settings;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.UserScreen
{
  /// <summary>
  /// A holder whose ToString gives a fixed label, so display code shows that text rather than the
  /// wrapped setup's XML.
  /// </summary>
  [TypeConverter(typeof(System.ComponentModel.TypeConverter))]
  public class TrendSetupWraper
  {
    private TrendSetup m_trendSetup;

    public TrendSetup TrendSetup
    {
      get { return m_trendSetup; }
      set { m_trendSetup = value; }
    }

    public override string ToString()
    {
      return "Signal setup";
    }
  }

  [TypeConverter(typeof(TrendSetupConverter))]
  public class TrendSetup
  {
    private static string s_folderPath = null;
    private static string FolderPath
    {
      get
      {
        if (s_folderPath == null)
        {
          // Reads the same setting, keyed by DeviceTrendSetup's type, that DeviceTrendSetup itself
          // uses.
          PluginSettings settings = GlobalSettings.Current[typeof(DeviceTrendSetup)];
          if (settings != null)
            s_folderPath = settings["TrendSetupFolderPath"];
        }
        return s_folderPath;
      }
    }

    private IGroupDescriptor m_groupDescriptor;

    [XmlIgnore]
    public IGroupDescriptor GroupDescriptor
    {
      get { return m_groupDescriptor; }
      set { m_groupDescriptor = value; }
    }
    private DeviceTrendSetup m_deviceTrendSetup;
    private string m_fileName;
    private string m_name;
    private string m_pluginPath;

    private bool m_showAxisControls = true;

    /// <summary>
    /// The .xml extension is appended here and again in Save, so fileName is passed without it.
    /// </summary>
    public TrendSetup(string pluginPath, string fileName, string name)
    {
      m_pluginPath = pluginPath;
      m_name = name;
      m_fileName = fileName;
      m_deviceTrendSetup = DeviceTrendSetup.Load(m_pluginPath, fileName + ".xml");
      if (m_deviceTrendSetup == null)
        m_deviceTrendSetup = new DeviceTrendSetup();
    }
    /// <summary>
    /// Leaves the plugin path and file name unset, and Save builds its path from both.
    /// </summary>
    public TrendSetup(string deviceTrendSetupText, string name)
    {
      m_name = name;
      m_deviceTrendSetup = DeviceTrendSetup.LoadFromText(deviceTrendSetupText);
      if (m_deviceTrendSetup == null)
        m_deviceTrendSetup = new DeviceTrendSetup();
    }
    public DeviceTrendSetup DeviceTrendSetup
    {
      get { return m_deviceTrendSetup; }
      set { m_deviceTrendSetup = value; }
    }

    public string FileName
    {
      get { return m_fileName; }
    }

    public string Name
    {
      get { return m_name; }
    }

    [XmlIgnore]
    public bool ShowAxisControls
    {
      get { return m_showAxisControls; }
      set { m_showAxisControls = value; }
    }

    public void Save()
    {
      DeviceTrendSetup.Save ( m_pluginPath, m_fileName + ".xml", m_deviceTrendSetup );
    }

    /// <summary>
    /// Returns the XML of the wrapped setup, which the text constructor accepts back.
    /// </summary>
    public override string ToString()
    {
      return DeviceTrendSetup.SaveToText(m_deviceTrendSetup);
    }
  }
}
