/*
 * Wraps log and event-log entries as timestamped messages and queues them on the client node for
 * distribution. A LogMessage is built from one of three sources: a managed logging record
 * (Distribute), a local text (Send), or the native log callback. An ElogMessage comes only from
 * the native event-log callback, which unmarshals a tagged argument array. Native severity
 * integers go through per-class lookup tables, and the two tables order the levels differently.
 */
using System;
using System.Runtime.InteropServices;

namespace ici
{
  public class MessageBase
  {
    public readonly DateTime TimeStamp;
    public readonly DRAVEVIO.Robotics.Paint.Logging.Log.Severity Severity;

    internal MessageBase(DateTime time_stamp, DRAVEVIO.Robotics.Paint.Logging.Log.Severity severity)
    {
      TimeStamp = time_stamp;
      Severity = severity;
    }

    /// <summary>
    /// A Windows file time is converted to local time by FromFileTime. A value of 0 counts as
    /// absent and is replaced by the current local time.
    /// </summary>
    internal MessageBase(long filetime, DRAVEVIO.Robotics.Paint.Logging.Log.Severity severity)
    {
      TimeStamp = (filetime == 0 ? DateTime.Now : DateTime.FromFileTime(filetime));
      Severity = severity;
    }
  }


  public sealed class LogMessage : MessageBase
  {
    public readonly string Source;
    public readonly string Message;

    public override string ToString()
    {
      return string.Format("[{0:G}] : {1:G}", Source, Message);
    }

    public static void Distribute(DRAVEVIO.Robotics.Paint.Logging.MsgType msg)
    {
      int newlinepos = msg.message.IndexOf('\n');
      // Keeps only the first line, so "a\nb" becomes "a". Because the test is > 0, a message that
      // starts with a newline is left whole.
      if(newlinepos > 0)
      {
        msg.message = msg.message.Remove(newlinepos, msg.message.Length-newlinepos);
      }
      IciClientNode.Instance.QueueDistributeMsg(new IciClientNode.DistributeMsg(NodePath.Local, new LogMessage(msg)));
    }

    internal static void Send(DRAVEVIO.Robotics.Paint.Logging.Log.Severity sev, string message)
    {
      IciClientNode.Instance.QueueDistributeMsg(new IciClientNode.DistributeMsg(NodePath.Local, new LogMessage(sev, message)));
    }

    // private ctors that are used by static member functions
    private LogMessage(DRAVEVIO.Robotics.Paint.Logging.Log.Severity sev, string message)
      : base(0, sev)
    {
      // local log messages does not have a timestamp
      Source = IciClientNode.Instance.Address;
      Message = message;
    }

    private LogMessage(long filetime, DRAVEVIO.Robotics.Paint.Logging.Log.Severity sev, util.cstr source, util.cstr message)
      : base(filetime, sev)
    {
      // Remote Log messages from servers may have a timestamp
      Source = source;
      Message = message;
    }

    private LogMessage(DRAVEVIO.Robotics.Paint.Logging.MsgType msg) : base(msg.timestamp, msg.severity)
    {
      // A null or empty source falls back to this client's own address.
      Source = string.IsNullOrEmpty(msg.source) ? IciClientNode.Instance.Address : msg.source;
      Message = msg.message;
    }

    // static log callback for native iclink library
    private readonly static DRAVEVIO.Robotics.Paint.Logging.Log.Severity[] map = { DRAVEVIO.Robotics.Paint.Logging.Log.Severity.Info,
                                                                                DRAVEVIO.Robotics.Paint.Logging.Log.Severity.Error,
                                                                                DRAVEVIO.Robotics.Paint.Logging.Log.Severity.Warning,
                                                                                DRAVEVIO.Robotics.Paint.Logging.Log.Severity.Debug
                                                                              };
    /// <summary>
    /// The file time arrives as a double and is truncated to long. The severity indexes map
    /// directly: 0 is Info, 1 Error, 2 Warning and 3 Debug. Any value outside 0..3 throws
    /// IndexOutOfRangeException.
    /// </summary>
    internal static void IciLogCallback(IntPtr svr_path, double filetime, int severity, IntPtr source, IntPtr message)
    {
      IciClientNode.Instance.QueueDistributeMsg(new IciClientNode.DistributeMsg((NodePath)svr_path,
                                                new LogMessage((long)filetime, map[severity], (util.cstr)source, (util.cstr)message)));
    }
  }


  public sealed class ElogMessage : MessageBase
  {
    public readonly int Unit;
    public readonly int Code;
    public readonly object[] Arguments;

    public override string ToString()
    {
      string s = string.Format("[unit:{0:D}], [code:{1:D}]", Unit, Code);
      // Arguments are appended in order. For example, unit 3, code 17 and args {5, "x"} give
      // "[unit:3], [code:17], [5], [x]".
      foreach (object o in Arguments) s += string.Format(", [{0:G}]", o);
      return s;
    }

    // private ctor that is used by static member functions
    private ElogMessage(long filetime, DRAVEVIO.Robotics.Paint.Logging.Log.Severity sev, int unit, int code, object[] args)
      : base(filetime, sev)
    {
      this.Unit = unit;
      this.Code = code;
      this.Arguments = args;
    }

    // static type conversion table used in IciElogCallback function
    private readonly static DRAVEVIO.Robotics.Paint.Logging.Log.Severity[] map = { DRAVEVIO.Robotics.Paint.Logging.Log.Severity.Debug,
                                                                                DRAVEVIO.Robotics.Paint.Logging.Log.Severity.Info,
                                                                                DRAVEVIO.Robotics.Paint.Logging.Log.Severity.Warning,
                                                                                DRAVEVIO.Robotics.Paint.Logging.Log.Severity.Error,
                                                                              };
    // static event log callback for native ICI library
    internal static void IciElogCallback(IntPtr svr_path, double filetime, int unit, int type, int code, int argc, IntPtr va_ptr)
    {
      // Reads argc tagged values from consecutive slots starting at va_ptr. Tags 'd', 'f' and 's'
      // yield an int, a double and a string; any other tag leaves that slot null.
      object[] args = new object[argc];
      for (int i = 0; i < argc; ++i)
      {
        // Slot i starts at va_ptr + i * Marshal.SizeOf(va_list), so the native array layout must
        // match this struct, padding included.
        var va = (va_list)Marshal.PtrToStructure((IntPtr)(va_ptr + i * Marshal.SizeOf(typeof(va_list))), typeof(va_list));
        switch (va.tag)
        {
          case 'd': args[i] = va.val.lval; break;
          case 'f': args[i] = va.val.fval; break;
          case 's': args[i] = (string)(util.cstr)va.val.sval; break;
        }
      }
      // Here type indexes the event-log table: 0 Debug, 1 Info, 2 Warning, 3 Error. Values outside
      // 0..3 throw.
      IciClientNode.Instance.QueueDistributeMsg(new IciClientNode.DistributeMsg((NodePath)svr_path,
                                                new ElogMessage((long)filetime, map[type], unit, code, args)));
    }

    #region structures only used in order to get event log message arguments
    /// <summary>
    /// Mirrors one native tagged argument: a tag character followed by a union whose three members
    /// overlap at offset 0, so only the member named by the tag is meaningful.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct va_list
    {
      public char tag; 
      public union val;
      [StructLayout(LayoutKind.Explicit)]
      public struct union {
        [FieldOffset(0)]
        public int lval;
        [FieldOffset(0)]
        public double fval;
        [FieldOffset(0)]
        public IntPtr sval;
      }
    }
    #endregion

  }
}
