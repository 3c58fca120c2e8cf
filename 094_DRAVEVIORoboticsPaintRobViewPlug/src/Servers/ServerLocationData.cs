/*
 * Read-only record of where one server was found: its type, protocol, name, host machine, two
 * ProgId strings and a root. ServerScanner.Scan returns lists of these for a scanned node. Every
 * value is set once by the constructor and can only be read afterwards.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers
{
  public class ServerLocationData
  {
    private ServerTypes m_ServerType;
    private string m_Protocol;
    private string m_ServerName;
    private string m_HostMachine;
    private string m_DataProgId;
    private string m_AlarmProgId;
    private string m_Root;

    public ServerTypes ServerType
    {
      get { return this.m_ServerType; }
    }

    public string Protocol
    {
      get { return this.m_Protocol; }
    }

    public string ServerName
    {
      get { return this.m_ServerName; }
    }

    public string HostMachine
    {
      get { return this.m_HostMachine; }
    }

    public string DataProgId
    {
      get { return this.m_DataProgId; }
    }

    public string AlarmProgId
    {
      get { return this.m_AlarmProgId; }
    }

    public string Root
    {
      get { return this.m_Root; }
    }
    
    /// <summary>
    /// Stores each argument as given, with no null or format checks, so callers decide what empty
    /// fields mean.
    /// </summary>
    public ServerLocationData(
      ServerTypes serverType,
      string protocol,
      string serverName,
      string hostMachine,
      string dataProgId,
      string alarmProgId,
      string root)
    {
      this.m_ServerType = serverType;
      this.m_Protocol = protocol;
      this.m_ServerName = serverName;
      this.m_HostMachine = hostMachine;
      this.m_DataProgId = dataProgId;
      this.m_AlarmProgId = alarmProgId;
      this.m_Root = root;
    }
  }
}
