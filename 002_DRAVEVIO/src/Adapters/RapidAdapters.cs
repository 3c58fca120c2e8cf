/*
 * Wraps the RAPID task operations of a controller connection in synchronous methods and turns
 * controller program positions into the plain PCP record. TaskAdapter takes the task name from the
 * last part of its URL and passes it to most of its Connection.Rapid calls. Each asynchronous call
 * is blocked on with Wait or Result, so results and failures arrive on the calling thread. Most
 * public methods catch any exception and rethrow the one built by ExceptionManager.Create, so
 * callers see that type rather than the raw RobApi error. Load methods turn status codes into
 * booleans, and the symbol searches feed their results through a SymbolFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Controllers.Internal;
using RS = RobotStudio.Services.RobApi;

/// All interfaces under Adapters are unsupported and may be altered in future releases of RobotStudio.
namespace Adapters
{
    /// <summary>
    /// Holds a code position as a module, a routine, and a start and end row and column. The
    /// default constructor and CreateInvalidPCP both give a record with null names and all
    /// coordinates zero.
    /// </summary>
    public class PCP
    {
        public string Module;
        public string Routine;
        public int StartRow;
        public int StartColumn;
        public int EndRow;
        public int EndColumn;

        public PCP()
        {
            Module = null;
            Routine = null;
            StartRow = 0;
            StartColumn = 0;
            EndRow = 0;
            EndColumn = 0;
        }

        public PCP(string module, string routine, int startRow, int startColumn, int endRow, int endColumn)
        {
            Module = module;
            Routine = routine;
            StartRow = startRow;
            StartColumn = startColumn;
            EndRow = endRow;
            EndColumn = endColumn;
        }

        /// <summary>
        /// This is an instance method, so an existing PCP is needed to call it. It returns a new
        /// object with the same content as the default constructor and leaves the receiver
        /// unchanged.
        /// </summary>
        public PCP CreateInvalidPCP()
        {
            return new PCP(null, null, 0, 0, 0, 0);
        }
    }

    /// <summary>
    /// Adapter for one RAPID task, named by _url.LastPartAsName. The SetPCPToPosition overloads are
    /// the exception and take the task and module names as arguments.
    /// </summary>
    internal class TaskAdapter : RapidAdapterBase
    {
        /// <summary>
        /// Cached program and motion pointer records that UnpackPCP reads. Both start as newly
        /// constructed RobPCP instances rather than null, so the null checks in UnpackPCP pass for
        /// them.
        /// </summary>
        RS.RobPCP robPCPProgram = new RS.RobPCP();
        RS.RobPCP robPCPMotion = new RS.RobPCP();

        #region PUBLIC INTERFACE

        internal TaskAdapter(ControllerInternal ctrl, DRAVEVIO.Robotics.Url url) : base(ctrl, url) { }

        public void DeleteModule(string module)
        {
            try
            {
                Connection.Rapid.DeleteModule(_url.LastPartAsName, module).Wait();
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public int GetExecutionCycle()
        {
            try
            {
                return Connection.Rapid.GetExecutionCycle(_url.LastPartAsName).Result;
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public int GetExecutionType()
        {
            // Returns the RobApi execution type enum as its underlying integer, so callers must
            // map the number back themselves.
            return (int)RobGetExecutionType();
        }

        public PCP GetMotionPointer()
        {
            try
            {
                RS.RobPCP pcp = new RS.RobPCP();
                pcp = Connection.Rapid.GetMotionPointer(_url.LastPartAsName).Result;
                // Copies the controller's range into PCP: the start line and column become
                // StartRow and StartColumn, and the end line and column become EndRow and
                // EndColumn.
                return new PCP(pcp.ModuleName, pcp.RoutineName, pcp.Range.StartPos.Line, pcp.Range.StartPos.Column, pcp.Range.EndPos.Line, pcp.Range.EndPos.Column);
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public PCP GetProgramPointer()
        {
            try
            {
                RS.RobPCP pcp = new RS.RobPCP();
                pcp = Connection.Rapid.GetProgramPointerPosition(_url.LastPartAsName).Result;
                // Uses the same field mapping as GetMotionPointer, but reads the program pointer
                // position instead of the motion pointer.
                return new PCP(pcp.ModuleName, pcp.RoutineName, pcp.Range.StartPos.Line, pcp.Range.StartPos.Column, pcp.Range.EndPos.Line, pcp.Range.EndPos.Column);
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public bool LoadModule(string path, TaskLoadModes mode)
        {
            // Only bit 0 of the TaskLoadModes value is kept and cast to the load mode, so a mode
            // value of 3 becomes 1 and all other bits are dropped here. RobLoadModule then treats
            // only RobRapidLoadMode.Replace as a request to replace.
            RS.RobRapidLoadMode robMode = (RS.RobRapidLoadMode)((int)mode & 1);
            return RobLoadModule(path, robMode);
        }

        public bool LoadProgram(string path, TaskLoadModes mode)
        {
            RS.RobRapidLoadMode robMode = (RS.RobRapidLoadMode)((int)mode & 1);
            // The S5 flag picks the load path. When it is set, the program goes through
            // LoadProgramEx with the load mode. Without it, LoadS4ProgramEx is used and the mode
            // taken from bit 0 is not passed on.
            bool irc5 = (mode & TaskLoadModes.S5) == TaskLoadModes.S5;
            return RobLoadProgram(irc5, path, robMode);
        }

        public void ResestProgramPointer()
        {
            try
            {
                Connection.Rapid.ResetPCP(_url.LastPartAsName).Wait();
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public void SaveModule(string module, string path)
        {
            try
            {
                RS.RobRapidExtensionMethods.SaveModuleEx(Connection.Rapid, _url.LastPartAsName, module, path).Wait();
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public void SaveProgram(string path)
        {
            try
            {
                RS.RobRapidExtensionMethods.SaveProgramEx(Connection.Rapid, _url.LastPartAsName, path).Wait();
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
                // Unlike the other task calls, no task name is passed here; the cycle value goes
                // to the connection as is.
                Connection.Rapid.SetExecutionCycle(cycle).Wait();
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public void SetPCPToRoutineByUrl(string routineUrl)
        {
            try
            {
                // The routine URL is passed unchanged. SetProgramPointerToPosition builds one in
                // the form /RAPID/task/module/routine.
                Connection.Rapid.SetProgramPointerToRoutineByUrl(_url.LastPartAsName, routineUrl).Wait();
            }
            catch (Exception exception)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(exception);
            }
        }

        /// <summary>
        /// Moves the program pointer to the first non-blank character of a given row. It reads the
        /// row, sets the pointer to the routine through its URL, computes a 1-based column, and
        /// then sets the pointer to that row and column. It catches nothing, so exceptions are
        /// wrapped by its callers.
        /// </summary>
        private void SetProgramPointerToPosition(string taskName, string moduleName, int row, string routine)
        {
            // Reads the text of columns 1 through 200 on the row; only its leading blanks are
            // used.
            string line = Connection.Rapid.GetTextRange(taskName, moduleName, new RS.RobPosExt(new RS.RobPos(row, 1), new RS.RobPos(row, 200))).Result;
            string url = "/RAPID/" + taskName + "/" + moduleName + "/" + routine;
            SetPCPToRoutineByUrl(url);
            int temp_index = 0;
            // Counts leading spaces and tabs and adds one to get a 1-based column: for "
            // MoveJ", four spaces give an index of 4, then 5. The trimmed line is non-empty, so
            // some character other than a space or tab exists and the loop stops inside the
            // string. An empty or whitespace-only line gives column 1.
            if ((!string.IsNullOrEmpty(line.Trim())))
            {
                while (line[temp_index] == ' ' || line[temp_index] == '\t')
                {
                    temp_index++;
                }
                temp_index++;
            }
            else
            {
                temp_index = 1;
            }
            RS.RobPos pos = new RS.RobPos(row, temp_index);
            Connection.Rapid.SetProgramPointerToPosition(taskName, moduleName, pos).Wait();
        }

        public void SetPCPToPosition(string taskName, string moduleName, DRAVEVIO.Robotics.Controllers.RapidDomain.ProgramPosition pp)
        {
            try
            {
                // Only the beginning row and the routine of the ProgramPosition are used. Its
                // columns and end position are replaced by the first non-blank column of that row.
                SetProgramPointerToPosition(taskName, moduleName, pp.Range.Begin.Row, pp.Routine);
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public void SetPCPToPosition(string taskName, string moduleName, int row)
        {
            try
            {
                // Finds the routine that holds the row by asking for the routine at column 1 of
                // that row, then passes that routine's name on.
                RS.RobSymbol rroutine = Connection.Rapid.GetRoutine(taskName, moduleName, new RS.RobPos(row, 1)).Result;
                SetProgramPointerToPosition(taskName, moduleName, row, rroutine.Name);
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public void SetToRoutineAtUserLevel(string routineName)
        {
            try
            {
                // Moves the pointer by routine name within this adapter's task, whereas
                // SetPCPToRoutineByUrl takes a full URL.
                Connection.Rapid.SetProgramPointerToRoutine(_url.LastPartAsName, routineName).Wait();
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public void AbortExecutionLevel()
        {
            try
            {
                Connection.Rapid.AbortExecutionLevel(_url.LastPartAsName).Wait();
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        /// <summary>
        /// Starts RAPID execution.
        /// </summary>
        /// <param name="regain">modes: 0-continue, 1-regain, 2-regain to cycle count</param>
        /// <param name="execution">execution mode: -1-continue, 0-forever, 1-1 cycle, 2-n cycles, 3-at breakpoint</param>
        /// <param name="cycle">if the n cycles mode was selected the n value has to be provided</param>
        /// <param name="pre">pre cycle count: 1-activates pre, 0-ignores pre</param>
        public uint Start(int regain, int execution, int cycle, int pre)
        {
            try
            {
                // The integer arguments are cast directly to the RobApi regain and execution mode
                // enums, so they must match those enums' values. Any nonzero pre becomes true. The
                // Status of the start result is returned reinterpreted as uint.
                return (uint)Connection.Rapid.TryStartExecution(_url.LastPartAsName, (RobotStudio.Services.RobApi.RobRegainMode)regain
                    , (RobotStudio.Services.RobApi.RobExecutionMode)execution, cycle, pre != 0).Result.Status;
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public void Stop(int mode)
        {
            try
            {
                // The integer mode is cast directly to RobStopMode, so it must match that enum's
                // values.
                Connection.Rapid.StopExecution(_url.LastPartAsName, (RobotStudio.Services.RobApi.RobStopMode)mode).Wait();
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public CheckProgramResult CheckProgram()
        {
            try
            {
                string taskName = _url.LastPartAsName;
                // Builds the task's program; any result other than RobRapidError.None counts as
                // failure. In that case the last build errors are fetched, and each is mapped to
                // its task, module, line and column.
                var result = Connection.Rapid.Build(taskName).Result;

                if (result != RobotStudio.Services.RobApi.RobRapidError.None)
                {
                    return new CheckProgramResult(Connection.Rapid.GetLastBuildErrors(taskName).Result.Select(e => new ProgramError()
                    {
                        TaskName = e.TaskName,
                        ModuleName = e.ModuleName,
                        Line = e.Pos.Line,
                        Column = e.Pos.Column
                    }).ToArray());
                }
                // On a clean build the result holds an empty error array, not null.
                return new CheckProgramResult(new ProgramError[0]);
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public List<RapidSymbolData> SearchForSymbols(DRAVEVIO.Robotics.Controllers.RapidDomain.RapidSymbolSearchProperties properties, DRAVEVIO.Robotics.Url block, string pattern, string dataType)
        {
            try
            {
                // InitSearchProps scopes the search from the block URL and the given properties.
                // Symbol types, the pattern as a regular expression, and the data type are then
                // set on top.
                RS.RobSymbolSearchProperties props = new RS.RobSymbolSearchProperties();
                InitSearchProps(props, block, properties);
                props.SymbolTypes = (RS.RobSymbolType)properties.Types;
                props.RegEx = pattern;
                props.DataType = dataType;

                RS.RobSymbol[] symbols = Connection.Rapid.SearchSymbols(props).Result;

                SymbolFactory sf = new SymbolFactory();
                foreach (var symbol in symbols)
                {

                    // Strips one leading slash from each symbol URL before it reaches the factory,
                    // so "/RAPID/task/module" becomes "RAPID/task/module". Null or empty URLs pass
                    // through as they are. The symbol objects returned by the search are changed
                    // in place.
                    if (!string.IsNullOrEmpty(symbol.Url))
                    {
                        if (symbol.Url[0] == '/')
                        {
                            symbol.Url = symbol.Url.Remove(0, 1);
                        }
                    }
                    sf.AddRapidSymbolDataFactory(symbol);
                }
                return sf.ToList();
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        /// <summary>
        /// Narrower overload: the scope comes from the block alone and no data type filter is set.
        /// Results go through the same slash stripping and factory as the other overload.
        /// </summary>
        public List<RapidSymbolData> SearchForSymbols(DRAVEVIO.Robotics.Controllers.RapidDomain.SymbolTypes types, DRAVEVIO.Robotics.Url block, string pattern)
        {
            try
            {
                RS.RobSymbolSearchProperties props = new RS.RobSymbolSearchProperties();
                InitSearchProps(props, block);
                props.SymbolTypes = (RS.RobSymbolType)types;
                props.RegEx = pattern;

                RS.RobSymbol[] symbols = Connection.Rapid.SearchSymbols(props).Result;

                SymbolFactory sf = new SymbolFactory();

                foreach (var symbol in symbols)
                {
                    if (!string.IsNullOrEmpty(symbol.Url))
                    {
                        if (symbol.Url[0] == '/')
                        {
                            symbol.Url = symbol.Url.Remove(0, 1);
                        }
                    }
                    sf.AddRapidSymbolDataFactory(symbol);
                }
                return sf.ToList();
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public void UnloadProgram()
        {
            try
            {
                Connection.Rapid.UnloadProgram(_url.LastPartAsName).Wait();
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public PCP UnpackPCP(EventId eventID)
        {
            // Picks the cached record by event: ProgramCounterChanged reads the program pointer
            // record and MotionPointerChanged reads the motion one. Any other event, or a null
            // record, returns null.
            if (robPCPProgram != null && eventID.Equals(EventId.ProgramCounterChanged))
            {
                RS.RobPosExt range = robPCPProgram.Range;
                return new PCP(robPCPProgram.ModuleName, robPCPProgram.RoutineName, range.StartPos.Line, range.StartPos.Column, range.EndPos.Line, range.EndPos.Column);
            }
            if (robPCPMotion != null && eventID.Equals(EventId.MotionPointerChanged))
            {
                RS.RobPosExt range = robPCPMotion.Range;
                return new PCP(robPCPMotion.ModuleName, robPCPMotion.RoutineName, range.StartPos.Line, range.StartPos.Column, range.EndPos.Line, range.EndPos.Column);
            }
            return null;
        }

        public TaskType GetTaskType()
        {
            try
            {
                TaskType taskType;
                // Maps the three RobApi task types one to one. Any other value throws an exception
                // made from a fixed code, and the catch below passes it through
                // ExceptionManager.Create again.
                switch (Connection.Rapid.GetTaskProperties(_url.LastPartAsName).Result.Type)
                {
                    case RS.RobTaskType.Normal:
                        taskType = TaskType.Normal;
                        break;
                    case RS.RobTaskType.Static:
                        taskType = TaskType.Static;
                        break;
                    case RS.RobTaskType.SemiStatic:
                        taskType = TaskType.SemiStatic;
                        break;
                    default:
                        throw DRAVEVIO.Robotics.ExceptionManager.Create(0xC004FFFFu);
                }
                return taskType;
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }
        #endregion

        #region PRIVATE INTERFACE

        private RS.RobExecutionType RobGetExecutionType()
        {
            try
            {
                return Connection.Rapid.GetExecutionType(_url.LastPartAsName).Result;
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        private bool RobLoadModule(string path, RS.RobRapidLoadMode mode)
        {
            try
            {
                // LoadModuleFileEx gets a replace flag that is true only when mode is
                // RobRapidLoadMode.Replace. The second item of the result is the status, and
                // success is reported only when it equals 0x48000. Any other status returns false
                // without throwing.
                var result = RS.RobRapidExtensionMethods.LoadModuleFileEx(Connection.Rapid, _url.LastPartAsName, path, mode == RS.RobRapidLoadMode.Replace).Result;
                var hr = result.Item2;
                return ((uint)hr == 0x48000);
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        private bool RobLoadProgram(bool irc5, string path, RS.RobRapidLoadMode mode)
        {
            try
            {
                // hr starts at 0 and stays 0 on the S4 path, because LoadS4ProgramEx is only
                // waited on. NoBuildErrors(0) is true, so that path returns true unless it throws.
                RS.RobHResult hr = 0;
                if (irc5)
                    hr = RS.RobRapidExtensionMethods.LoadProgramEx(Connection.Rapid, _url.LastPartAsName, path, mode).Result;
                else
                    RS.RobRapidExtensionMethods.LoadS4ProgramEx(Connection.Rapid, _url.LastPartAsName, path).Wait();

                return NoBuildErrors(hr);
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public string GetJointTarget()
        {
            try
            {
                return Connection.Rapid.GetJointTargetString(_url.LastPartAsName).Result;
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public string GetRobTarget(string tool, string wobj, bool nullObjects)
        {
            try
            {
                return Connection.Rapid.GetRobTargetString(_url.LastPartAsName, tool, wobj).Result;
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
                var val = Connection.Rapid.GetTaskExecutionState(_url.LastPartAsName).Result;
                // The task execution state enum is returned as its underlying integer.
                return (int)val;
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        private bool NoBuildErrors(RS.RobHResult hr)
        {
            // Returns false only for the two statuses 0x49000 and 0x49001. Any other value,
            // including 0, counts as having no build errors.
            return (hr != (RS.RobHResult)0x49000) &&
                    (hr != (RS.RobHResult)0x49001);
        }
        #endregion
    }
}
