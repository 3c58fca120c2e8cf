/*
 * Adapts program-execution services of the controller connection: reading and setting the
 * execution cycle and state, starting and stopping execution, looking up symbols and record
 * components, managing task selection, and reading or answering pending user-interface
 * instructions. Integer arguments from callers are cast straight to the connection's enum types,
 * and each call blocks on the asynchronous result. Failures are rethrown through
 * ExceptionManager.Create, except in ReadUIInstruction, which discards per-field errors and
 * returns whatever it could read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Controllers.Internal;
using RobotStudio.Services.RobApi;
using GenericControllerException = DRAVEVIO.Robotics.GenericControllerException;

namespace Adapters
{
  internal class RapidAdapter : RapidAdapterBase
  {
    /// <summary>
    /// Holds whatever execution-change info was last assigned from outside. UnpackExecutionInfo
    /// returns it as an int, or the enum's zero value if the field was never set.
    /// </summary>
    public RobExecutionEventInfo eventInfoExecutionChanged;

    internal RapidAdapter(ControllerInternal ctrl, DRAVEVIO.Robotics.Url url) : base(ctrl, url)
    {
    }

    public int UnpackExecutionInfo()
    {
      return (int)eventInfoExecutionChanged;
    }

    public int GetExecutionCycle()
    {
      try
      {
        return Connection.Rapid.GetExecutionCycle().Result;
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public int GetExecutionStatus()
    {
      try
      {
        // Maps the controller state to integers: Running gives 1, Stopped gives 2, and Unknown or
        // any other value gives 0.
        switch (Connection.Rapid.GetControllerExecutionState().Result)
        {
          case RobControllerExecutionState.Running:
            return 1;
          case RobControllerExecutionState.Stopped:
            return 2;
          case RobControllerExecutionState.Unknown:
          default:
            return 0;
        }
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public void SetExecutionCycle(int cycle)
    {
      try
      {
        Connection.Rapid.SetExecutionCycle(cycle).Wait();
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public List<RapidSymbolData> GetRecordComponents(DRAVEVIO.Robotics.Url record)
    {
      try
      {
        // Restricts the search to record symbols inside the block named by the record URL. The
        // factory receives them in the order the search returns them.
        RobSymbolSearchProperties s = new RobSymbolSearchProperties();
        s.SymbolTypes = RobSymbolType.Record;
        s.BlockUrl = (string)record;
        RobSymbol[] compLst = Connection.Rapid.SearchSymbols(s).Result;
        SymbolFactory fac = new SymbolFactory();
        foreach (RobSymbol v in compLst)
        {
          fac.AddRapidSymbolDataFactory(v);
        }
        return fac.ToList();
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public RapidSymbolData GetSymbol(DRAVEVIO.Robotics.Url symbol)
    {
      try
      {
        RobSymbol s = Connection.Rapid.GetSymbol(symbol.ToString()).Result;
        // A null lookup result is turned into a coded exception instead of a null return.
        if (s != null)
        {
          SymbolFactory fac = new SymbolFactory();
          return SymbolFactory.Create(s, DRAVEVIO.Robotics.Url.Create(s.Url));
        }
        throw DRAVEVIO.Robotics.ExceptionManager.Create(unchecked((int)0xC0049000));
      }
      catch(GenericControllerException)
      {
        throw;
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public uint Start(int regain, int execution, int cycle, int pre, TaskPanelExecutionMode taskPanelExecutionMode)
    {
      try
      {
                // Hidden tasks are excluded only when the panel mode is AllTasks. The pre argument
                // counts as true only when it equals 1, so 2 or -1 count as false.
                var excludeHidden = taskPanelExecutionMode == TaskPanelExecutionMode.AllTasks;
                var response = Connection.Rapid.TryStartExecution((RobRegainMode)regain, (RobExecutionMode)execution, cycle, pre==1, false, excludeHidden).Result;
        // Returns the response's status cast to uint, and leaves its meaning to the caller.
        return (uint)response.Status;
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public void Stop(int mode, TaskPanelExecutionMode taskPanelExecutionMode)
    {
      try
      {
        // Uses the same rule as Start: the hidden-task flag is set only for AllTasks.
        var excludeHidden = taskPanelExecutionMode == TaskPanelExecutionMode.AllTasks;
                Connection.Rapid.StopExecution((RobStopMode)mode, excludeHidden).Wait();
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public List<TaskPanelItem> GetTaskSelectionState()
    {
      try
      {
        RobTaskPanelItem[] tps = Connection.Rapid.GetTaskPanel().Result;
        TaskSelectionFactory fac = new TaskSelectionFactory();
        for (int i=0; i<tps.Length; i++)
        {
          fac.AddTaskPanelItemFactory(tps[i]);
        }
        return fac.ToList();
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public void SetTaskSelectionState(string tskname, TaskSelectionState state)
    {
      try
      {
        Connection.Rapid.SetTaskSelectionState(tskname, (RobTaskSelectionState)state).Wait();
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public void WriteUIInstruction(string stackUrl, List<UIParams> data, int cElm)
    {
      try
      {
        // Null names or values are sent as empty strings. A null data list throws inside Select,
        // and the catch converts that exception.
        var parameters = data.Select(d => new RobUIParams
        {
          Name = d.Name ?? string.Empty,
          Value = d.Value ?? string.Empty
        }).ToArray();

        Connection.Rapid.WriteUIInstruction(stackUrl, parameters).Wait();
      }
      catch (System.Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public List<UIParams> ReadUIInstruction(string taskName, string stackUrl, string instruction)
    {
      UIParamsFactory fac = new UIParamsFactory();
      string[] fields;
      // Instruction names are matched exactly and case-sensitively. An unknown instruction leaves
      // fields empty, so the method returns an empty list.
      switch (instruction)
            {
                case "IMessageBox":
                    fields = new[]{
            "HEADER", "MESSAGE", "MSGARRAY", "WRAP",
            "ICON", "IMAGE", "BUTTONS", "BTNARRAY", "DEFAULTBTN" };
                    break;
                case "INumEntry":
                    fields = new[]{ 
            "HEADER", "MESSAGE", "MSGARRAY", "WRAP",
            "ICON", "INITVALUE", "MINVALUE", "MAXVALUE",
            "ASINTEGER" };
                    break;
                case "INumTune":
                    fields = new[]{ 
            "HEADER", "MESSAGE", "MSGARRAY", "WRAP",
            "ICON", "INITVALUE", "INCREMENT", "MINVALUE",
            "MAXVALUE" };
                    break;
                case "IAlphaEntry":
                    fields = new[]{ 
            "HEADER", "MESSAGE", "MSGARRAY", "WRAP",
            "ICON", "INITSTRING"  };
                    break;
                case "TPReadFK":
                    fields = new[]{ 
            "TPText", "TPFK1", "TPFK2", "TPFK3",
            "TPFK4", "TPFK5" };
                    break;
                case "TPReadNum":
                    fields = new[]{ 
            "TPText" };
                    break;
                case "IListView":
                    fields = new[]{ 
            "HEADER", "ICON", "BUTTONS", "BTNARRAY", "DEFAULTINDEX", "LISTITEMS" };
                    break;
                default:
                    fields = Array.Empty<string>();
                    break;
            }

      foreach (string field in fields)
      {
        // Each field is read inside its own try, so one failed read does not stop the others, and
        // its error is discarded.
        try
        {
          // LISTITEMS is added as an empty placeholder without a read. The real items are read one
          // by one after this loop.
          string value = field == "LISTITEMS" ? 
            string.Empty : 
            Connection.RobData.TryGetValue($"{stackUrl}/{field}").Result;
          // A null value means the field is absent, so it is skipped.
          if (value != null) fac.AddUIParamToFactory(new UIParams(field, value));                    
        }
        catch
        {
        }
      }
      if (instruction == "IListView")
      {
        // Reads numbered items from 1 upward: the first pass builds "LISTITEMS{ 1 }" and the next
        // builds "LISTITEMS{ 2 }". The loop stops at the first null value or failed read.
        int i = 1;
        while (true)
        {
          try
          {
            string field = string.Format("LISTITEMS{{ {0} }}", i++);
            string value = Connection.RobData.TryGetValue($"{stackUrl}/{field}").Result;
            if (value == null) break;
            // List item values are trimmed, unlike the fixed fields read above.
            fac.AddUIParamToFactory(new UIParams(field, value.Trim()));
          }
          catch
          {
            break;
          }
        }           
      }
      return fac.ToList();
    }
  }
}
