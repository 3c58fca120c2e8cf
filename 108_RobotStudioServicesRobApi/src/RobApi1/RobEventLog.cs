/*
 * Accesses controller event logs, each addressed by a numeric domain under /EVENTLOGS. GetMessages
 * pages through a log with CollectionHelper: argFunc builds each request from the last sequence
 * number seen, and itemConverter splits the tab-separated reply and parses each message with
 * ParseMessage. Subscribe turns log change notifications into callbacks carrying a sequence
 * number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.RobApi1
{
  public class RobEventLog : IRobEventLog
  {
    RobControllerConnectionRobApi1 _conn;

    internal RobEventLog(RobControllerConnectionRobApi1 conn)
    {
      _conn = conn;
    }

    public Task<int> GetEventCount(int elogDomain)
    {
      return _conn.SendCommand<int>("Get", "/EVENTLOGS/" + elogDomain.ToString(), "NoOfEvents", "", Unpack.ExtractInt("NoOfEvents"));
    }

    public Task ClearLog(int elogDomain)
    {
      return _conn.SendCommand("SET", "/EVENTLOGS/" + elogDomain, "ClearLog", "");
    }

    public Task ClearAllLogs()
    {
      return _conn.SendCommand("SET", "/EVENTLOGS", "ClearLog", "");
    }

    /// <summary>
    /// maxMessages is captured by both delegates and decremented per parsed message, so across
    /// pages it is the remaining budget. At zero, paging stops. A negative value is never
    /// decremented, so then only the reply's counts end paging.
    /// </summary>
    public Task<RobEventLogMessage[]> GetMessages(int elogDomain, uint startSeqNo = 0, int maxMessages = -1)
    {
      string retrievalMode = "FIFO";
      Func<uint, string> argFunc = delegate(uint mark)
      {
        return $"-GTSeqNo {mark} -MaxNoMess {maxMessages} -Mode {retrievalMode}";
      };

      Func<string, EnumResult<RobEventLogMessage>> itemConverter = delegate(string s)
      {
        string[] items = s.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
        // With fewer than two fields there are no message lines, so an empty page with More false
        // ends enumeration.
        if (items.Length < 2)
          return new EnumResult<RobEventLogMessage> { Items = Array.Empty<RobEventLogMessage>(), Mark = 0, More = false };
        string noMessField = items[0];
        // The text after the "-NoMess,All" prefix is split on commas and each part parsed as uint.
        // Index 1 of that array decides More below.
        uint[] nomessValues = noMessField.Substring("-NoMess,All".Length).Split(new char[] { ',' }).Select(x => uint.Parse(x)).ToArray();
        List<RobEventLogMessage> messages = new List<RobEventLogMessage>();
        for (int i = 1; i < items.Length; i++)
        {
          messages.Add(ParseMessage(items[i]));
          if (maxMessages > 0)
            maxMessages--;
        }
        // Mark is the last message's SeqNo; it comes back into argFunc as -GTSeqNo for the next
        // page. For example, with maxMessages 5 and 5 messages parsed, the budget hits 0 and More
        // is false.
        return new EnumResult<RobEventLogMessage> { Items = messages.ToArray(), Mark = messages.Last().SeqNo, More = nomessValues[1] == 0 && maxMessages != 0 };
      };

      return CollectionHelper<RobEventLogMessage>.GetItems(_conn, "Get", "/EVENTLOGS/" + elogDomain.ToString(), "Log", startSeqNo, argFunc, itemConverter);
    }

    public Task<uint> Subscribe(System.Action<uint> callback)
    {
      Action<RobEventData> cb = delegate (RobEventData data)
      {
        var mess = data.Data;
        var offset = "-SeqNo".Length;
        // The payload is expected to start with "-SeqNo". Payloads that are too short or don't
        // parse as uint are dropped without calling back.
        if (mess.Length > offset && uint.TryParse(mess.Substring(offset), out var seqNo))
        {
          callback(seqNo);
        }
      };
      return _conn.Subscribe("/EVENTLOGS/", 0, 0, "ChangeCount", "",
        ROBCTRL_EVENT_FILTER.REF_EVENT_ON_EVENT, RobContainData.Data, cb);
    }

    RobEventLogMessage ParseMessage(string str)
    {
      var dic = Unpack.UnpackProperties(str);
      RobEventLogMessage mess = new RobEventLogMessage
      {
        SeqNo = uint.Parse(dic["SQN"]),
        Domain = int.Parse(dic["Domain"]),
        Number = int.Parse(dic["Number"]),
        TimeStamp = (new DateTime(1970, 1, 1, 0, 0, 0, 0)).AddSeconds(ulong.Parse(dic["TimeStamp"])),
      };
      string args;
      if (dic.TryGetValue("Params", out args) && args != null)
      {
        mess.Arguments = args.Split(new char[] { ',' });
      }
      string type;
      // Only "Warning" and "Error" set Type; any other text leaves the default.
      if (dic.TryGetValue("Type", out type) && type != null)
      {
        if (type == "Warning")
          mess.Type = RobEventLogMessageType.Warning;
        else if (type == "Error")
          mess.Type = RobEventLogMessageType.Error;
      }
      return mess;
    }

    public async Task<int[]> GetDomainIds()
    {
      var domains = await _conn.ControllerRobApi1.GetChildren("/EVENTLOGS").ConfigureAwait(false);
      // Each domain child name must parse as int, or int.Parse throws.
      return domains.Select(domain => int.Parse(domain.Name)).ToArray();
    }
  }
}
