/*
 * Handles manual-mode privilege requests (RMMP) and remote login for a RobApi1 connection.
 * Requesting, cancelling, answering and polling privileges go through TrySendCommand. State
 * queries and the two subscriptions decode their replies with the private unpack methods, which
 * read Uid, State or Req properties via Unpack.UnpackProperties. Remote login and logout are plain
 * Set commands, and GetRemoteLoginState parses the state and its change count.
 */
using System;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.RobApi1
{
  public class RobUser : IRobUser
  {
    private RobControllerConnectionRobApi1 _conn;

    internal RobUser(RobControllerConnectionRobApi1 conn)
    {
      _conn = conn;
    }

    public Task<RobApiResult> RequestManualModePrivileges(RobManualModePrivileges priv)
    {
      // None cannot be requested and yields a failed task. Exec sends "-Req execute", and every
      // other value sends "-Req modify".
      if (priv == RobManualModePrivileges.None)
      {
        return TaskUtils.Fail<RobApiResult>(new ArgumentException("priv"));
      }

      string m = (priv == RobManualModePrivileges.Exec) ? "-Req execute" : "-Req modify";
      return _conn.TrySendCommand("Set", "", "RMMPRequest", m);
    }

    public Task CancelManualModePrivileges()
    {
      return _conn.TrySendCommand("Set", "", "RMMPCancel", "");
    }

    public Task GrantManualModePrivileges(uint uid, RobManualModePrivileges privileges)
    {
      string c;

      // Only Exec and Modify grant access; None or any other value sends "deny" for that user id.
      switch (privileges)
      {
        case RobManualModePrivileges.Exec:
          c = "accept_exec";
          break;
        case RobManualModePrivileges.Modify:
          c = "accept_mod";
          break;
        default:
          c = "deny";
          break;
      }

      var payload = String.Format("-Uid {0} -Cmd {1}", uid, c);
      return _conn.TrySendCommand("Set", "", "RMMPCmdResp", payload);
    }

    public Task<RobApiResult> PollManualModePrivileges()
    {
      return _conn.TrySendCommand("Get", "", "RMMPPoll", "");
    }

    public Task<RobManualModePrivilegesInfo> GetManualModePrivilegesState()
    {
      return _conn.SendCommand("Get", "", "RMMPState", "", UnpackManualModePrivilegesInfo);
    }

    public Task<string[]> GetUserGrants()
    {
      return _conn.SendCommand("Get", "", "UserGrants", "", (s) => UasParser.GetValues(s, "Grant", "name"));
    }

    public Task<uint> SubscribeOnManualModePrivilegesStateChange(Action<RobManualModePrivilegesInfo> callback)
    {
      return _conn.Subscribe(
        "",
        0u,
        0u,
        "RMMPStateUid",
        "",
        ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE,
        RobContainData.Data,
        (data) => callback(UnpackManualModePrivilegesInfo(data.Data))
        );
    }

    /// <summary>
    /// Uid defaults to uint.MaxValue when absent and State to Unknown when absent or unrecognised.
    /// A malformed Uid makes uint.Parse throw.
    /// </summary>
    private RobManualModePrivilegesInfo UnpackManualModePrivilegesInfo(string data)
    {
      RobManualModePrivilegesInfo r = default(RobManualModePrivilegesInfo);
      var d = Unpack.UnpackProperties(data);

      r.Uid = uint.MaxValue;
      string val;
      if (d.TryGetValue("Uid", out val))
      {
        r.Uid = uint.Parse(val);
      }

      r.State = RobManualModePrivilegesState.Unknown;
      if (d.TryGetValue("State", out val))
      {
        switch (val)
        {
          case "none":
            r.State = RobManualModePrivilegesState.None;
            break;
          // "pend_exe" has no state of its own and stays Unknown, as a pending exec does in RobUserRWS.
          case "mod":
            r.State = RobManualModePrivilegesState.Modify;
            break;
          case "exe":
            r.State = RobManualModePrivilegesState.Exec;
            break;
          case "pend_mod":
            r.State = RobManualModePrivilegesState.PendingModify;
            break;
        }
      }

      // ThisIsMe and User are filled in for every state except None, including Unknown, so a None
      // result keeps their default values.
      if (r.State != RobManualModePrivilegesState.None)
      {
        r.ThisIsMe = (r.Uid == _conn.Uid);
        r.User = RobLoginInfo.Create(data);
      }

      return r;
    }

    public Task<uint> SubscribeOnManualModePrivilegesRequestEvent(Action<RobManualModePrivilegesRequestEvent> callback)
    {
      return _conn.Subscribe(
        "",
        0u,
        2147483647u,
        "RMMPRequest",
        "",
        ROBCTRL_EVENT_FILTER.REF_EVENT_ON_EVENT,
        RobContainData.Data,
        (data) => callback(UnpackManualModePrivilegesRequestEvent(data.Data))
        );
    }

    /// <summary>
    /// Privileges stay None when Req is absent, is "cancel", or is any unrecognised value. Unlike
    /// the state unpack, User is always filled in here.
    /// </summary>
    private RobManualModePrivilegesRequestEvent UnpackManualModePrivilegesRequestEvent(string data)
    {
      RobManualModePrivilegesRequestEvent r = default(RobManualModePrivilegesRequestEvent);
      var d = Unpack.UnpackProperties(data);

      r.Uid = uint.MaxValue;
      string val;
      if (d.TryGetValue("Uid", out val))
      {
        r.Uid = uint.Parse(val);
      }

      r.Privileges = RobManualModePrivileges.None;
      if (d.TryGetValue("Req", out val))
      {
        switch (val)
        {
          case "cancel":
            r.Privileges = RobManualModePrivileges.None;
            break;
          case "modify":
            r.Privileges = RobManualModePrivileges.Modify;
            break;
          case "execute":
            r.Privileges = RobManualModePrivileges.Exec;
            break;
        }
      }

      r.User = RobLoginInfo.Create(data);

      return r;
    }

    public Task RemoteLoginRequest()
    {
      return _conn.SendCommand("Set", "", "LogonRemoteUserRequest", "");
    }

    public Task RemoteLogoutRequest()
    {
      return _conn.SendCommand("Set", "", "LogoutRemoteUserRequest", "");
    }

    public Task<RobRemoteLoginStateAndChangeCount> GetRemoteLoginState()
    {
      // Both "state" and "cc" must be present, or the dictionary indexer throws. An unlisted state
      // maps to Undefined, and the change count is parsed as unsigned.
      return _conn.SendCommand("Get", "", "RemoteUserState", "", (s) =>
      {
        var d = Unpack.UnpackProperties(s);
        var state = new RobRemoteLoginStateAndChangeCount();
        switch (d["state"])
        {
          case "login":
            state.State = RobRemoteLoginState.Login;
            break;
          case "logout":
            state.State = RobRemoteLoginState.Logout;
            break;
          case "standby":
            state.State = RobRemoteLoginState.StandBy;
            break;
          case "transfer":
            state.State = RobRemoteLoginState.Transfer;
            break;
          default:
            state.State = RobRemoteLoginState.Undefined;
            break;
        }
        state.ChangeCount = uint.Parse(d["cc"]);
        return state;
      }
      );
    }
  }
}
