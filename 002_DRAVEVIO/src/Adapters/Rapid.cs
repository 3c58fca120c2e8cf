/*
 * Lets callers control and observe RAPID execution through a controller connection that the
 * constructor opens from the second '/'-separated segment of the url. Each call blocks on the
 * connection's asynchronous API with .Result or .Wait() and turns a failure into an
 * ExceptionManager exception built from the inner exception's HResult. Subscribe registers
 * callbacks that first store the newest event value in a field and then call the caller's handler.
 * The Unpack methods decode those stored values, so they only give meaningful results after the
 * matching event has fired. ReadUIInstruction reads a fixed set of parameter names for each
 * supported UI instruction.
 */
namespace Adapters
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using DRAVEVIO.Robotics;
  using DRAVEVIO.Robotics.Internal;
  using RobotStudio.Services.RobApi;
  using DRAVEVIO.Robotics.RWS;

  /// <summary>
  /// Definition of Rapid in PC SDK
  /// </summary>
  [System.CLSCompliant(false)]
  public class Rapid : RapidAdapter
  {
    /// <summary>
    /// Only the names matter here: UnpackUIInstructionEvent compares them case-insensitively with
    /// the second field of the event string and assigns the codes Post 1, Send 2, Abort 3
    /// explicitly.
    /// </summary>
    private enum AdaptUIInstructionEventType
    {
      Undefined,
      Post,
      Send,
      Abort,
    }
    /// <summary>
    /// Written by the ExecutionChanged subscription callback and read back by UnpackExecutionInfo.
    /// </summary>
    public RobExecutionEventInfo eventInfoExecutionChanged;
    /// <summary>
    /// Every controller call in this class goes through this connection, so it must be set by the
    /// constructor before any other member is used.
    /// </summary>
    RobControllerConnection _robControllerConnection = null;
    
    /// <summary>
    /// Constructor of Rapid
    /// </summary>
    /// <param name="url"> Fix string: "PC/" + RAPID path for object used in class Rapid</param>
    public Rapid(Url url) : base(url)
    {
      _url = url;
      // For example "PC/RAPID/T_ROB1" splits into "PC", "RAPID" and "T_ROB1", and "RAPID" is used;
      // a url without '/' throws IndexOutOfRangeException here.
      _robControllerConnection = CreateControllerObject(url.ToString().Split('/')[1]);
    } // end constructor Rapid

    #region implemented methods from TaskAdapter

    public int UnpackExecutionInfo()
    {
      // If no ExecutionChanged event has arrived yet, the field still holds its default and this
      // returns 0.
      return (int)eventInfoExecutionChanged;
    }

    public int GetExecutionCycle()
    {
      try
      {
        // Blocking on .Result wraps a failure in an AggregateException, which is why the handler
        // reads InnerException for the HResult.
        return (int)_robControllerConnection.Rapid.GetExecutionCycle().Result;
      }
      catch (Exception e)
      {
        throw ExceptionManager.Create(e.InnerException.HResult);
      }
    }

    public int GetExecutionStatus()
    {
      try
      {
        RobControllerExecutionState elementaryState = _robControllerConnection.Rapid.GetControllerExecutionState().Result;
        // Maps Stopped to 0, Running to 1 and Unknown to 2; any other state also gives 0 here,
        // whereas UnpackExecutionState returns -1 for it.
        switch (elementaryState)
        {
          case RobControllerExecutionState.Stopped:
              return 0;
          case RobControllerExecutionState.Running:
              return 1;
          case RobControllerExecutionState.Unknown:
              return 2;
          default:
              return 0;
        }
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e.InnerException.HResult);
      }
    }

    /// <summary>
    /// Blocks until the controller has accepted the new cycle value.
    /// </summary>
    public void SetExecutionCycle(int cycle)
    {
      try
      {
        _robControllerConnection.Rapid.SetExecutionCycle(cycle).Wait();
      }
      catch (Exception e)
      {
          throw DRAVEVIO.Robotics.ExceptionManager.Create(e.InnerException.HResult);
      }
    }

    public List<DRAVEVIO.Robotics.Internal.RapidSymbolData> GetRecordComponents(Url record)
    {
      try
      {
        RobSymbolSearchProperties option = new RobSymbolSearchProperties();
        // The search is limited to component symbols inside the block named by the record url;
        // each match is added to the factory in the order the controller returned it.
        option.SymbolTypes = RobSymbolType.Component;
        option.BlockUrl = (string)record;
        RobSymbol[] symbols = _robControllerConnection.Rapid.SearchSymbols(option).Result;
        SymbolFactory factory = new SymbolFactory();
        foreach (RobSymbol symbol in symbols)
        {
          factory.AddRapidSymbolDataFactory(symbol);
        }
        return factory.ToList();
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e.InnerException.HResult);
      }
    }

    /// <summary>
    /// Get the symbol object given fullName under this task
    /// </summary>
    /// <param name="symbol">Full name in format:
    /// task/symbol  For local variables
    /// task/symbol{i} For local arrays
    /// task/routine/block/symbol  For local variables in subroutine
    /// task/routine/block/symbol{i} For local arrays in subroutine
    /// task/symbol(component)  For record component</param>
    /// <returns>FactoryObj of symbol type</returns>
    public DRAVEVIO.Robotics.Internal.RapidSymbolData GetSymbol(Url symbol)
    {
      try
      {
        RobSymbol theSymbol = _robControllerConnection.Rapid.GetSymbol(symbol.ToString()).Result;
        // A null symbol is reported as a fixed controller error code rather than as a null return.
        if (theSymbol != null)
        {
          SymbolFactory factory = new SymbolFactory();
          return SymbolFactory.Create(theSymbol, Url.Create(theSymbol.Url));
        }
        else
        {
          uint rapidFailed = 0xC0049000;
          throw ExceptionManager.Create((int)rapidFailed);
        }
      }
      catch (GenericControllerException e)
      {
        // Catches the exception created above so that the general handler below does not rewrap it
        // through InnerException.
        throw e;
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e.InnerException.HResult);
      }
    }

    /// <summary>
    /// Start RAPID execution on a task
    /// </summary>
    /// <param name="regain">regain mode.</param>
    /// <param name="execution">execution mode.</param>
    /// <param name="cycle">CYCLE specifies how the execution should terminate when the end of the main program Main is reached:</param>
    /// <param name="pre">indicate whether is pre logic rapid code.</param>
    public uint Start(int regain, int execution, int cycle, int pre)
    {
      try
      {
        // pre equal to 1 becomes true and any other value false; the two trailing flags are always
        // false, and the start result's Status is returned as uint.
        return (uint)_robControllerConnection.Rapid.TryStartExecution((RobRegainMode)regain, (RobExecutionMode)execution, cycle, (pre == 1) ? true : false, false, false).Result.Status;
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e.InnerException.HResult);
      }
    }

    /// <summary>
    /// Stop RAPID execution on a task
    /// </summary>
    /// <param name="mode">stop mode.</param>
    public void Stop(int mode)
    {
      try
      {
        // The int mode is cast directly to RobStopMode, so it must be a valid value of that enum.
        _robControllerConnection.Rapid.StopExecution((RobStopMode)mode, false).Wait();
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e.InnerException.HResult);
      }
    }

    /// <summary>
    /// Gets the TaskExecutionInfo List
    /// </summary>
    public List<DRAVEVIO.Robotics.Internal.TaskPanelItem> GetTaskSelectionState()
    {
      try
      {
        // Each task panel entry is converted in controller order, and an empty panel gives an
        // empty list.
        RobTaskPanelItem[] myrob = _robControllerConnection.Rapid.GetTaskPanel().Result;
        TaskSelectionFactory factory = new TaskSelectionFactory();
        for (int i = 0; i < myrob.Length; i++)
        {
          factory.AddTaskPanelItemFactory(myrob[i]);
        }
        return factory.ToList();
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e.InnerException.HResult);
      }
    }

    /// <summary>
    /// Changes the TaskSelectionState
    /// </summary>
    /// <param name="tskname">task name</param>
    /// <param name="state">selection state</param>
    public void SetTaskSelectionState(String tskname, DRAVEVIO.Robotics.Internal.TaskSelectionState state)
    {
      try
      {
        _robControllerConnection.Rapid.SetTaskSelectionState(tskname, state);
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e.InnerException.HResult);
      }
    }

    /// <summary>
    /// Write ui parameters for a user view.
    /// </summary>
    /// <param name="taskName">Task Name</param>
    /// <param name="stackUrl">Relative Url: /DHTASK/COMMON/UIPARAMS/UIPARAMSd </param>
    /// <param name="data">List of pair[param name, param value]</param>
    /// <param name="cElm">Total number of UI instruction parameters</param>
    public void WriteUIInstruction(String taskName, String stackUrl, List<UIParams> data, int cElm)
    {
      try
      {
        // Null names or values become empty strings, and the array keeps the order of data.
        RobUIParams[] array = (from d in data
                               select new RobUIParams()
                                           {
                                             Name = d._name == null ? "" : d._name,
                                             Value = d._value == null ? "" : d._value,
                                           }
                                 ).ToArray();

        _robControllerConnection.Rapid.WriteUIInstruction(taskName, stackUrl, array).Wait();
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e.InnerException.HResult);
      }
    }

    /// <summary>
    /// Read ui parameters for a user view.
    /// </summary>
    /// <param name="taskName">Task Name</param>
    /// <param name="stackUrl">Relative Url: /DHTASK/COMMON/UIPARAMS/UIPARAMSd </param>
    /// <returns>List of pair[param name, param value]</returns>
    public List<UIParams> ReadUIInstruction(String taskName, String stackUrl, String instruction)
    {
      UIParamsFactory uiParamsFactory = new UIParamsFactory();
      string[] paramNames;
      // An instruction name that is not listed here gives no parameter names, so nothing is read
      // and an empty list is returned.
      switch (instruction)
      {
        case "IMessageBox":
          paramNames = new string[] { "HEADER", "MESSAGE", "MSGARRAY", "WRAP", "ICON", "BUTTONS", "BTNARRAY", "DEFAULTBTN"};
          break;
        case "INumEntry":
          paramNames = new string[] { "HEADER", "MESSAGE", "MSGARRAY", "WRAP", "ICON", "INITVALUE", "MINVALUE", "MAXVALUE", "ASINTEGER" };
          break;
        case "IAlphaEntry":
          paramNames = new string[] { "HEADER", "MESSAGE", "MSGARRAY", "WRAP", "ICON", "INITSTRING" };
          break;
        case "TPReadFK":
          paramNames = new string[] { "TPText", "TPFK1", "TPFK2", "TPFK3", "TPFK4", "TPFK5" };
          break;
        case "TPReadNum":
          paramNames = new string[] { "TPText" };
          break;
        case "IListView":
          paramNames = new string[] { "HEADER", "ICON", "BUTTONS", "BTNARRAY", "DEFAULTINDEX", "LISTITEMS" };
          break;
        default:
          paramNames = new string[] { };
          break;
      }
      foreach (string s in paramNames)
      {
        try
        {
          // Each value is read from stackUrl plus "/" plus the name, for example
          // ".../UIPARAMSd/HEADER"; a null value or a failed read skips only that name.
          string value = _robControllerConnection.RobData.TryGetValue(stackUrl + "/" + s).Result;
          if (value != null)
          {
            uiParamsFactory.AddUIParamToFactory(new UIParams(s, value));
          }
        }
        catch
        {
        }
      }
      //read LISTITEMS
      if (instruction == "IListView")
      {
        // List items are numbered from 1 and read as "LISTITEMS{ 1 }", "LISTITEMS{ 2 }" and so on
        // until the first null value or failure; each value is trimmed before it is stored.
        int index = 1;
        try
        {
          while (true)
          {
            string itemName = string.Format("LISTITEMS{{ {0} }}", index++);
            string value = _robControllerConnection.RobData.TryGetValue(stackUrl + "/" + itemName).Result;
            if (value != null)
            {
              uiParamsFactory.AddUIParamToFactory(new UIParams(itemName, value.Trim()));
            }
            else
            {
              break;
            }
          }
        }
        catch
        {
        }
      }
      return uiParamsFactory.ToList();
    }

    #endregion

    #region implemented methods from IObserved interface
    /// <summary>
    /// Requests notification of RAPID events
    /// </summary>
    /// <param name="eventID">Event Id</param>
    /// <param name="sender">Sender of this event</param>
    /// <param name="handler">Callback function</param>
    /// <param name="isPriority">true- high frequency, false - normal frequency</param>
    /// <returns>uint32 handler</returns>
    public uint Subscribe(EventId eventID, object sender, EventHandler handler, bool isPriority)
    {
      try
      {
        // Each event id matches at most one branch, and the controller's subscription handle is
        // returned.
        if (eventID == EventId.UIInstructionChanged)
        {
          // Changes to UI instructions are watched through the "/DHROOT/TPInstruction" value; the
          // raw string is kept for UnpackUIInstructionEvent.
          return _robControllerConnection.RobData.SubscribeOnValueChange("/DHROOT/TPInstruction", isPriority, (string value) =>
          {
            _UIInstructionEventData = value;
            handler(sender, new EventArgs());
          }).Result;
        }
        if (eventID == EventId.ExecutionCycleChanged)
        {
          return _robControllerConnection.Rapid.SubscribeOnControllerExecutionCycle((int cycle) =>
          {
            // The cycle is stored before the handler runs, so the handler can read the new value.
            _executionCycle = cycle;
            handler(sender, new EventArgs());
          }).Result;
        }
        if (eventID == EventId.ExecutionStatusChanged)
        {
          return _robControllerConnection.Rapid.SubscribeOnControllerExecutionState((RobControllerConnection controllerConnection, RobControllerExecutionState controllerExecutionState) =>
          {
            _controllerExecutionState = controllerExecutionState;
            handler(sender, new EventArgs());
          }).Result;
        }
        if (eventID == EventId.TaskEnabledChanged)
        {
          // This callback carries no task data, so a handler has to query GetTaskSelectionState
          // itself.
          return _robControllerConnection.Rapid.SubscribeOnTaskPanelState((RobControllerConnection robControllerConnection) =>
          {
            handler(sender, new EventArgs());
          }).Result;
        }
        if (eventID == EventId.ExecutionChanged)
        {
          return _robControllerConnection.Rapid.SubscribeOnExecutionEvents((RobExecutionEventData robExecutionEventData) =>
          {
            eventInfoExecutionChanged = robExecutionEventData.EventInfo;
            handler(sender, new EventArgs());
          }).Result;
        }
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e.InnerException.HResult);
      }
      // Event ids without a branch above give 0 and register nothing.
      return 0;
    }

    /// <summary>
    /// Decodes the complex _UIInstructionEventData
    /// </summary>
    /// <returns>An UIInstructionEventData struct, never null</returns>
    public UIInstructionEventData UnpackUIInstructionEvent()
    {
      // Needs at least five comma-separated fields (root id, event type, routine path, execution
      // level, quoted button text); fewer fields make the indexing below throw
      // IndexOutOfRangeException.
      string[] s = _UIInstructionEventData.Split(',');
      string rootId = s[0];
      // The task name is the second '/'-segment of the third field: "/T_ROB1/main" splits into "",
      // "T_ROB1" and "main", giving "T_ROB1", while routineName keeps the whole field.
      string taskName = s[2].Split('/')[1];
      // Stays 0 when the event type matches none of Send, Post or Abort.
      int type = 0;
      if (s[1].ToLower().Equals(((AdaptUIInstructionEventType.Send)).ToString().ToLower()))
      {
        type = 2;
      }
      else if (s[1].ToLower().Equals(((AdaptUIInstructionEventType.Post)).ToString().ToLower()))
      {
        type = 1;
      }
      else if (s[1].ToLower().Equals(((AdaptUIInstructionEventType.Abort)).ToString().ToLower()))
      {
        type = 3;
      }
      string routineName = s[2];
      // -1 marks an execution level that matches none of the three names below.
      RobExecutionLevel execLevel = unchecked((RobExecutionLevel)(-1));
      if (s[3].ToLower().Equals(RobExecutionLevel.RapidThread.ToString().ToLower()))
      {
        execLevel = RobExecutionLevel.RapidThread;
      }
      else if (s[3].ToLower().Equals(RobExecutionLevel.Service.ToString().ToLower()))
      {
        execLevel = RobExecutionLevel.Service;
      }
      else if (s[3].ToLower().Equals(RobExecutionLevel.Rapid.ToString().ToLower()))
      {
        execLevel = RobExecutionLevel.Rapid;
      }
      // Takes the text between the first character and the last quote: for "\"OK\"" the last quote
      // is at index 3, so Substring(1, 2) gives OK; a field without a quote makes the length -2
      // and throws.
      string btn = s[4].Substring(1, s[4].LastIndexOf('"') - 1);

      UIInstructionEventData result = new UIInstructionEventData(rootId, taskName, type, routineName, execLevel, btn);
      return result;
    }

    /// <summary>
    /// Decodes the RobControllerExecutionState
    /// </summary>
    public int UnpackExecutionState()
    {
      // Decodes the state stored by the ExecutionStatusChanged callback with the same codes as
      // GetExecutionStatus, except that unmatched states give -1.
      switch (_controllerExecutionState)
      {
        case RobControllerExecutionState.Stopped:
          return 0;
        case RobControllerExecutionState.Running:
          return 1;
        case RobControllerExecutionState.Unknown:
          return 2;
        default:
          return -1;
      }
    }
    #endregion
  }
}
