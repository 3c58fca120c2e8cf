/*
 * Holds one data-server name together with the server resolved for it and the group created on
 * that server. MachineServerGroup starts from a name-only pair and fills Server and Group in later
 * resolve passes.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.MachineServerGroup
{
  internal class ServerGroupPair
  {
    private string m_ServerName;
    private IDataServer m_Server;
    private IDataServerGroup m_ServerGroup;

    public string ServerName
    {
      get
      {
        return this.m_ServerName;
      }
      set
      {
        this.m_ServerName = value;
      }
    }

    public IDataServer Server
    {
      get
      {
        return this.m_Server;
      }
      set
      {
        this.m_Server = value;
      }
    }

    public IDataServerGroup Group
    {
      get
      {
        return this.m_ServerGroup;
      }
      set
      {
        this.m_ServerGroup = value;
      }
    }

    /// <summary>
    /// Server and Group stay null until the owning component resolves them.
    /// </summary>
    public ServerGroupPair(string serverName)
    {
      this.m_ServerName = serverName;
    }

    public ServerGroupPair(string serverName, IDataServer server, IDataServerGroup group)
    {
      this.m_ServerName = serverName;
      this.m_Server = server;
      this.m_ServerGroup = group;
    }
  }
}
