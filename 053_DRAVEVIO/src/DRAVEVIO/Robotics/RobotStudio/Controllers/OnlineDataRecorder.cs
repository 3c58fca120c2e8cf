/*
 * Records live data from one connected controller into the recorder's online source, timed by a
 * Windows Forms timer. StartRecording resets the clock, starts the info stream's process timer,
 * subscribes to event log messages and starts the timer. On each tick, queued I/O events, motion
 * events and event log messages are written to the source with their process times converted to
 * seconds, then a tick is raised at the current time. StopRecording undoes the setup, and a stop
 * requested during a tick is deferred until that tick ends.
 */
using DRAVEVIO.Robotics.RobotStudio;
using DRAVEVIO.Robotics.RobotStudio.Diagnostics;
using RobotStudio.Services.RobApi;
using RobotStudio.Services.RobApi.Retained;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.RobotStudio.Controllers
{
  [ExcludeFromCodeCoverage]
  public sealed class OnlineDataRecorder : DataRecorderBase
  {
    private const double SecondsPerMillisecond = 0.001;

    /// <summary>
    /// Timer period in milliseconds, applied each time recording starts.
    /// </summary>
    private int _interval = 24;
    private Timer _timer2;
    private DataRecorderOnlineControllerSource _source;
    private uint _currentTime;
    private bool _recording;
    /// <summary>
    /// While true, motion events are written at time 0 until one arrives stamped exactly 0.
    /// </summary>
    private bool _firstMOCEvent = true;
    private bool _firstIOEvent = true;
    private Boolean _executingTick;
    private Boolean _pendingStop;
    private RobControllerConnection _conn;
    /// <summary>
    /// Keys of joints already seen in this recording, as "SystemId/mechUnit/axis"; the first sample
    /// for each key is written at time 0.
    /// </summary>
    private List<String> _listMechUnits = new List<string>();

    // The recorder offers the signals of the connected controllers through its one source, which
    // StartRecording and the built-in signals look up by this id.
    internal OnlineDataRecorder()
    {
      Sources.Add(new DataRecorderOnlineControllerSource("RobotStudio.OnlineControllerSource"));
    }

    public override double CurrentTime { get { return _currentTime; } }

    public bool IsRecording { get { return _recording; } }

    [CLSCompliant(false)]
    public async Task StartRecording(RobControllerConnection conn)
    {
      _currentTime = 0;

      // The source is looked up once and reused by later recordings.
      if (_source == null)
        _source = ControllerManager.DataRecorder.Sources["RobotStudio.OnlineControllerSource"]
          as DataRecorderOnlineControllerSource;

      _conn = conn;
      _recording = true;
      _firstMOCEvent = _firstIOEvent = true;
      _listMechUnits.Clear();

      try
      {
        // A failed initialization is ignored so recording still starts.
        await conn.InfoStream.GetInfoStreamHelper().Initialize();
      }
      catch (Exception) { }

      this.Start();
      _conn.InfoStream.GetInfoStreamHelper().StartProcessTimer();

      (await _conn.GetRetained().EventLog).MessageAdded += elog_MessageAdded;

      if (_timer2 == null)
      {
        _timer2 = new Timer();
        _timer2.Tick += _timer2_Tick;
      }

      // The timer is created once and reused, but the interval is set again on every start.
      _timer2.Interval = _interval;
      _timer2.Start();
    }

    public void StopRecording()
    {
      if (!_recording)
        return;

      // A stop asked for while a tick runs only sets a flag; the tick's finally block calls this
      // method again once the work is done.
      if (_executingTick)
      {
        _pendingStop = true;
        return;
      }

      // Unsubscribes only if the event log task has already completed.
      if (_conn.GetRetained().EventLog.IsCompleted)
        _conn.GetRetained().EventLog.Result.MessageAdded -= elog_MessageAdded;

      if (_conn != null)
        _conn.InfoStream.GetInfoStreamHelper().StopProcessTimer();

      if (_timer2 != null)
        _timer2.Stop();

      _conn = null;
      _recording = false;
      base.Stop();
    }

    private void _timer2_Tick(object sender, EventArgs e)
    {
      // The clock is refreshed even when the tick returns early, so CurrentTime follows the
      // process timer between ticks.
      if (_conn != null)
        _currentTime = _conn.InfoStream.GetInfoStreamHelper().ProcessTime / 1000;

      // The Windows Forms timer ticks on the UI thread, so this guard stops a nested tick, for
      // example one reached through a tick handler.
      if (_conn == null || _executingTick || _pendingStop)
        return;

      _executingTick = true;

      try
      {
        GetIOEvents();
        GetMocEvents();
        GetEventLogEvents();

        base.RaiseTick(new DataRecorderTickEventArgs(_currentTime));
      }
      finally
      {
        _executingTick = false;
        if (_pendingStop)
        {
          _pendingStop = false;
          this.StopRecording();
        }
      }
    }

    /// <summary>
    /// Messages from the event log handler wait here until the next tick writes them.
    /// </summary>
    private List<EventInfo> _pendingEvents = new List<EventInfo>();

    private class EventInfo
    {
      public RobRetainedEventLogMessage Msg;
      public RobElogMessageText Body;
      public uint ProcessTime;
    }

    private async void elog_MessageAdded(RobRetainedEventLogMessage obj)
    {
      try
      {
        // The process time is read before the awaits, so the message keeps the time it arrived
        // rather than the time its text loaded.
        uint procTime = _conn.InfoStream.GetInfoStreamHelper().ProcessTime;

        var texts = await _conn.GetRetained().LocalizedTexts.ElogTexts;
        var body = await texts.GetMessageBody(obj.Message);

        _pendingEvents.Add(new EventInfo() { Msg = obj, ProcessTime = procTime, Body = body });

      }
      catch (Exception ex)
      {
        ApplicationLogger.LogException(ex, false);
      }
    }

    private void GetIOEvents()
    {
      foreach (RobIOStreamData ioEvent in _conn.InfoStream.GetInfoStreamHelper().GetIOEvents().ToList())
      {
        if (this._pendingStop)
          return;

        // A null process time gives 0 here, but such events are not written below. A stamp of 1500
        // becomes 1.5.
        double ms = SecondsPerMillisecond * (ioEvent.ProcessTime ?? 0);

        if (_firstIOEvent && ms == 0)
          _firstIOEvent = false;

        // Until an event stamped exactly 0 arrives, any positive time is written as 0.
        if (_firstIOEvent && ms > 0)
          ms = 0;//Subtract any seconds already on the recorder

        if (ioEvent.ProcessTime != null)
          _source.WriteIOSignal(ms, _conn, ioEvent.Signal, ioEvent.Value);
      }
    }

    private void GetMocEvents()
    {
      foreach (RobMocStreamData mocEvent in _conn.InfoStream.GetInfoStreamHelper().GetMocEvents())
      {
        if (this._pendingStop)
          return;

        string mechUnitName = mocEvent.Signal.MechUnit;
        RobInfoStreamMocSignalType type = mocEvent.Signal.Type;
        int axisNo = mocEvent.Signal.Axis;
        // A null process time yields a null product, which falls back to 0.
        double ms = (SecondsPerMillisecond * mocEvent.ProcessTime) ?? 0;

        // Joint events with a negative axis are dropped, and joint events are written even when
        // their process time is null.
        if ((int)type == 9876 || (int)type == 224)
        {
          if (axisNo >= 0) // mechanical joints
          {
            // First, update the mechanical unit list
            string key = _conn.ControllerInfo.SystemId + "/" + mechUnitName + "/" + axisNo.ToString();
            if (!_listMechUnits.Contains(key))
            {
              _listMechUnits.Add(key);
              ms = 0;
            }

            float val = (float)mocEvent.Value;

            _source.WriteJoints(ms, _conn, mechUnitName, axisNo, val);
          }
        }
        else
        {
          if (_firstMOCEvent && ms == 0)
            _firstMOCEvent = false;

          if (_firstMOCEvent && ms > 0)
            ms = 0;//Subtract any seconds already on the recorder

          object val = mocEvent.Value;

          // String values of type 9875 are replaced by the text GetTarget builds, which is empty
          // if parsing fails.
          if (val is String && (int)type == 9875)
          {
            String str = (String)val;
            val = GetTarget(str);
          }

          if (mocEvent.ProcessTime != null)
          {
            if (axisNo == -1)
              _source.WriteMotionSignal(ms, _conn, mechUnitName, (Int32)type, val);
            else
              _source.WriteMotionSignal(ms, _conn, mechUnitName, (Int32)type, val, axisNo);
          }
        }
      }
    }

    private void GetEventLogEvents()
    {
      // The list is swapped for a new one before writing, so messages added meanwhile wait for the
      // next tick instead of changing the list being enumerated.
      List<EventInfo> events = _pendingEvents;
      _pendingEvents = new List<EventInfo>();

      foreach (EventInfo logEvent in events)
      {
        // Message id and the five body parts are joined with '|' in a fixed order.
        _source.WriteEventLog((SecondsPerMillisecond * logEvent.ProcessTime), _conn,
            logEvent.Msg.Id,
            String.Format("{0}|{1}|{2}|{3}|{4}|{5}",
                          logEvent.Msg.Id,
                          logEvent.Body.Title,
                          logEvent.Body.Description,
                          logEvent.Body.Consequences,
                          logEvent.Body.Causes,
                          logEvent.Body.Actions));
      }
    }

    /// <summary>
    /// Parses "/task/module/line,col:line,col/module/line,col:line,col", resolves both routines and
    /// the text of the second range by blocking on each call, and returns an empty string on no
    /// match or any failure. A routine URL "/A/B/C" is cut after its second slash to "B/C"; the
    /// text range runs from the second start position to its end line, with column -1 passed as is.
    /// </summary>
    internal String GetTarget(String data)
    {
      Match m = Regex.Match(data, @"/(?<task>\w+)/(?<mod1>\w+)/(?<sl1>\d+),(?<sc1>\d+):(?<el1>\d+),(?<ec1>\d+)/(?<mod2>\w+)/(?<sl2>\d+),(?<sc2>\d+):(?<el2>\d+),(?<ec2>\d+)");
      if (m.Success)
      {
        try
        {
          String task = m.Groups["task"].Value;
          String modFrom = m.Groups["mod1"].Value;
          String modTo = m.Groups["mod2"].Value;
          RobPos posFrom = new RobPos(Int32.Parse(m.Groups["sl1"].Value), Int32.Parse(m.Groups["sc1"].Value));
          RobSymbol rsFrom = _conn.Rapid.GetRoutine(task, modFrom, posFrom).Result;
          RobPos posTo = new RobPos(Int32.Parse(m.Groups["sl2"].Value), Int32.Parse(m.Groups["sc2"].Value));
          RobSymbol rsTo = _conn.Rapid.GetRoutine(task, modTo, posTo).Result;

          RobPosExt posExt = new RobPosExt(posTo, new RobPos(Int32.Parse(m.Groups["el2"].Value), -1));
          String textRange = _conn.Rapid.GetTextRange(task, modTo, posExt).Result;

          // "modTo/stmt2|modFrom/stmt1|textRange|origdata"
          return String.Format("{0}/{1}|{2}/{3}|{4}|{5}", rsTo.Url.Substring(rsTo.Url.IndexOf('/', 1) + 1), posTo.Line,
            rsFrom.Url.Substring(rsFrom.Url.IndexOf('/', 1) + 1), posFrom.Line, textRange, data);
        }
        catch { }
      }
      return string.Empty;
    }
  }
}
