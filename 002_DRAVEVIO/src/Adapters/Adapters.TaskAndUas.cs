using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using RobotStudio.Services.RobApi;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Internal;


using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
namespace Adapters
{
    /// <summary>
    /// This class implements Corba adapter for Task object
    /// </summary>
    [CLSCompliant(false)]
    public class Task : RapidAdapter
    {
        /// <summary>
        /// Connection to the controller.
        /// </summary>
        private RobControllerConnection _robControllerConnection;

        /// <summary>
        /// Control Points structures for storing event data
        /// </summary>
        private RobPCP robPCPProgram = new RobPCP(), robPCPMotion = new RobPCP();

        #region Constructors
        public Task(Url url)
            : base(url)
        {
            // The base constructor already receives the url; the field is set here again so that
            // every member below can rely on _url without depending on what the base class stores.
            _url = url;

            // create a RobControllerConnection object
            _robControllerConnection = CreateControllerObject(url.ToString().Split('/')[1]);
        }
        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// delete the specified module (excluding any configuration in the unit file)
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
        public void DeleteModule(string module)
        {
            try
            {
                _robControllerConnection.Rapid.DeleteModule(_url.LastPartAsName, module).Wait();
            }
            catch (Exception ex)
            {
                
                // Calls on the controller connection are awaited through Wait or Result, which
                // wrap failures in an AggregateException; the HResult of the inner exception is
                // what is turned into the library's own exception. A failure that has no inner
                // exception would raise a NullReferenceException here instead.
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// return platform controller execution mode
        /// </summary>
        /// <returns></returns>
        public int GetExecutionCycle()
        {
            try
            {
                return (int)_robControllerConnection.Rapid.GetExecutionCycle(_url.LastPartAsName).Result;
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// return platform controller execution type
        /// </summary>
        /// <returns></returns>
        public int GetExecutionType()
        {
            RobExecutionType ret = 0;
            ret = RobGetExecutionType();
            return (int)ret;
        }

        /// <summary>
        /// returns the motion pointer
        /// </summary>
        /// <returns></returns>
        public PCP GetMotionPointer()
        {
            try
            {
                var _pcp = new RobPCP();
                _pcp = _robControllerConnection.Rapid.GetMotionPointer(_url.LastPartAsName).Result;
                return new PCP((string)_pcp.ModuleName, (string)_pcp.RoutineName, (int)_pcp.Range.StartPos.Line, (int)_pcp.Range.StartPos.Column, (int)_pcp.Range.EndPos.Line, (int)_pcp.Range.EndPos.Column);
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// returns the program counter
        /// </summary>
        public PCP GetProgramPointer()
        {
            try
            {
                var _pcp = new RobPCP();
                _pcp = _robControllerConnection.Rapid.GetProgramPointerPosition(_url.LastPartAsName).Result;
                return new PCP((string)_pcp.ModuleName, (string)_pcp.RoutineName, (int)_pcp.Range.StartPos.Line, (int)_pcp.Range.StartPos.Column, (int)_pcp.Range.EndPos.Line, (int)_pcp.Range.EndPos.Column);
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// load a module file containing modules and configuration( io.cfg, *.sys etc.)
        /// </summary>
        /// <param name="path">The module path.</param>
        /// <param name="mode">The loading mode.</param>
        /// <returns>true, if successful</returns>
        public bool LoadModule(string path, TaskLoadModes mode)
        {
            // Only the lowest bit of the load mode is passed on as the RAPID load mode; any other
            // flag bits, such as S5, are dropped for modules.
            RobRapidLoadMode iMode = (RobRapidLoadMode)((int)mode & 1);
            return RobLoadModule(path, iMode);
        }

        /// <summary>
        /// load a program file
        /// </summary>
        /// <param name="path">The module path.</param>
        /// <param name="mode">The loading mode.</param>
        /// <returns>true, if successful</returns>
        public bool LoadProgram(string path, TaskLoadModes mode)
        {
            RobRapidLoadMode iMode = (RobRapidLoadMode)((int)mode & 1);
            // The S5 flag selects the RAPID 5 loader; without it the file is loaded as an S4
            // program.
            bool irc5 = (mode & TaskLoadModes.S5) == TaskLoadModes.S5;
            return RobLoadProgram(irc5, path, iMode);
        }

        /// <summary>
        /// reset program pointer to main from the task level.
        /// </summary>
        public void ResestProgramPointer()
        {
            try
            {
                _robControllerConnection.Rapid.ResetPCP(_url.LastPartAsName).Wait();
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// save a module to a file on robot.
        /// </summary>
        /// <param name="module"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public void SaveModule(string module, string path)
        {
            try
            {
                _robControllerConnection.Rapid.SaveModule(_url.LastPartAsName, module, path).Wait();
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// save a program to a file on the robot.
        /// </summary>
        /// <param name="path"></param>
        /// /// <returns></returns>
        public void SaveProgram(string path)
        {
            try
            {
                _robControllerConnection.Rapid.SaveProgram(_url.LastPartAsName, path).Wait();
            }
            catch (Exception ex)
            {
                
                    throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// Sets the execution cycle.
        /// </summary>
        /// <param name="cycle">The execution cycle.</param>
        public void SetExecutionCycle(int cycle)
        {
            try
            {
                _robControllerConnection.Rapid.SetExecutionCycle(cycle).Wait();
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// Moves the program pointer to the specified routine.
        /// </summary>
        /// <param name="routineUrl">The routine URL.</param>
        public void SetPCPToRoutineByUrl(string routineUrl)
        {
            try
            {
                _robControllerConnection.Rapid.SetProgramPointerToRoutineByUrl(_url.LastPartAsName, routineUrl).Wait();
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// Sets the program pointer to position based upon a row number.
        /// </summary>
        /// <param name="taskName">Name of the task.</param>
        /// <param name="moduleName">Name of the module.</param>
        /// <param name="row">The row.</param>
        /// <param name="routine">The routine name.</param>
        private void SetProgramPointerToPosition(string taskName, string moduleName, int row, string routine)
        {
            // Reads columns 1 to 200 of the target row, so that the pointer can be placed on the
            // first character of the statement instead of on leading indentation.
            string text = _robControllerConnection.Rapid.GetTextRange(taskName, moduleName, new RobPosExt(new RobPos(row, 1), new RobPos(row, 200))).Result;
            string fullRoutinePath = "/RAPID/" + taskName + "/" + moduleName + "/" + routine;
            // The pointer is first moved into the routine, then moved to the exact position in it.
            this.SetPCPToRoutineByUrl(fullRoutinePath);
            int col = 0;
            if (text.Trim() != string.Empty)
            {
                // get the col before the command starts
                // loop to the col position of the first non white space
                while ((text[col] == ' ') || (text[col] == '\t'))
                {
                    col++;
                }
                // Converts the zero-based index to the one-based column the controller uses. For
                // example, the text "    MoveL" gives index 4, so the column is 5.
                col++;

            }
            else
            {
                // A blank or empty row puts the pointer at column 1.
                col = 1;
            }
            RobPos pos = new RobPos(row, col);
            _robControllerConnection.Rapid.SetProgramPointerToPosition(taskName, moduleName, pos).Wait();
        }

        /// <summary>
        /// Moves the program pointer to the specified position
        /// </summary>
        /// <param name="taskName">Name of the task.</param>
        /// <param name="moduleName">The module name.</param>
        /// <param name="pp">The program position.</param>
        public void SetPCPToPosition(string taskName, string moduleName, ProgramPosition pp)
        {
            try
            {
                SetProgramPointerToPosition(taskName, moduleName, pp.Range.Begin.Row, pp.Routine);
            }
            catch (Exception ex)
            {
                throw ExceptionManager.Create((ex.InnerException ?? ex).HResult);
            }
        }

        /// <summary>
        /// Moves the program pointer to the specified position using a row number.
        /// </summary>
        /// <param name="taskName">Name of the task.</param>
        /// <param name="moduleName">Name of the module.</param>
        /// <param name="row">The row.</param>
        public void SetPCPToPosition(string taskName, string moduleName, int row)
        {
            try
            {
                // get the module/routine name
                RobSymbol symbol2 = _robControllerConnection.Rapid.GetRoutine(taskName, moduleName, new RobPos(row, 1)).Result;
                SetProgramPointerToPosition(taskName, moduleName, row, symbol2.Name);
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// Sets the program pointer to a routine at the execution user level.
        /// </summary>
        /// <param name="routineName">Name of the routine.</param>
        public void SetToRoutineAtUserLevel(string routineName)
        {
            try
            {
                _robControllerConnection.Rapid.SetProgramPointerToRoutine(_url.LastPartAsName, routineName).Wait();
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// Aborts the highest (simulated) execution level and halts the controller.
        /// </summary>
        public void AbortExecutionLevel()
        {
            try
            {
                _robControllerConnection.Rapid.AbortExecutionLevel(_url.LastPartAsName).Wait();
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// start(continue) motion task execution
        /// </summary>
        /// <param name="regain">execution regain mode</param>
        /// <param name="execution">execution execution mode</param>
        /// <param name="cycle">execution cycle</param>
        /// <param name="pre">Indicates whether pre-execution should take place.</param>
        /// <returns>RAPID execution task result</returns>
        public uint Start(int regain, int execution, int cycle, int pre)
        {
            uint ret = 0;

            try
            {
                // The two trailing false arguments are passed unchanged on every call. Any nonzero
                // value of pre turns pre-execution on.
                ret = (uint) _robControllerConnection.Rapid.TryStartExecution(_url.LastPartAsName, (RobRegainMode) regain,
                                                                           (RobExecutionMode) execution,
                                                                           cycle,
                                                                           pre == 0 ? false : true, false, false).Result.Status;
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
            return ret;
        }

        /// <summary>
        /// Stop execution of specified task
        /// </summary>
        public void Stop(int mode)
        {
            try
            {
                RobStopMode rmode = (RobStopMode)mode;
                _robControllerConnection.Rapid.StopExecution(_url.LastPartAsName, rmode, false).Wait();
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// Searches inside the block for symbols whose names match the regular expression pattern
        /// and, unlike the overload below, also filters by data type.
        /// </summary>
        public List<RapidSymbolData> SearchForSymbols(RapidSymbolSearchProperties properties, Url block, string pattern, string dataType)
        {
            try
            {
                RobSymbolSearchProperties robprops = new RobSymbolSearchProperties();
                InitSearchProps(robprops, block, properties);
                robprops.SymbolTypes = properties.Types;
                robprops.RegEx = pattern;
                robprops.DataType = dataType;
                RobSymbol[] robsyms = _robControllerConnection.Rapid.SearchSymbols(robprops).Result;
                SymbolFactory syms = new SymbolFactory();

                // remove extra "/" in url
                foreach (RobSymbol rs in robsyms)
                {
                    // A single leading '/' is stripped from each symbol url before the symbol is
                    // handed to the factory, so the returned urls have no leading slash. Null and
                    // empty urls are passed on unchanged.
                    if (rs.Url != null && rs.Url != "")
                    {
                        if (rs.Url[0] == '/')
                        {
                            rs.Url = rs.Url.Remove(0, 1);
                        }
                    }
                    syms.AddRapidSymbolDataFactory(rs);
                }
                return syms.ToList();
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        public List<RapidSymbolData> SearchForSymbols(SymbolTypes types, Url block, string pattern)
        {
            try
            {
                RobSymbolSearchProperties robprops = new RobSymbolSearchProperties();
                InitSearchProps(robprops, block);
                robprops.SymbolTypes = types;
                robprops.RegEx = pattern;
                RobSymbol[] robsyms = _robControllerConnection.Rapid.SearchSymbols(robprops).Result;
                SymbolFactory syms = new SymbolFactory();

                // remove extra "/" in url
                foreach (RobSymbol rs in robsyms)
                {
                    if (rs.Url != null && rs.Url!="")
                    {
                        if (rs.Url[0] == '/')
                        {
                            rs.Url = rs.Url.Remove(0, 1);
                        }
                    }
                    syms.AddRapidSymbolDataFactory(rs);
                }
                return syms.ToList();
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// unload the loaded program
        /// </summary>
        public void UnloadProgram()
        {
            try
            {
                _robControllerConnection.Rapid.UnloadProgram(_url.LastPartAsName).Wait();
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }
        
        /// <summary>
        /// Unpacks the PCP and returns it.
        /// </summary>
        public PCP UnpackPCP(EventId eventID)
        {
            // Returns the last pointer stored by the matching subscription callback in Subscribe.
            // For any other event id the result is null.
            if ((robPCPProgram != null) &&(eventID.Equals(EventId.ProgramCounterChanged)))
            {
                RobPosExt pe = robPCPProgram.Range;
                return new PCP(robPCPProgram.ModuleName, robPCPProgram.RoutineName, pe.StartPos.Line, pe.StartPos.Column, pe.EndPos.Line, pe.EndPos.Column);
            }
            else
            {
                if ((robPCPMotion != null) && (eventID.Equals(EventId.MotionPointerChanged)))
                {
                    RobPosExt pe = robPCPMotion.Range;
                    return new PCP(robPCPMotion.ModuleName, robPCPMotion.RoutineName, pe.StartPos.Line, pe.StartPos.Column, pe.EndPos.Line, pe.EndPos.Column);
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the task type. one of:
        /// TaskType.Normal
        /// TaskType.Static
        /// TaskType.SemiStatic
        /// </summary>
        /// <returns>Task Type</returns>
        public TaskType GetTaskType()
        {
            try
            {
                RobTaskProperties tp = _robControllerConnection.Rapid.GetTaskProperties(_url.LastPartAsName).Result;
                switch (tp.Type)
                {
                    case RobTaskType.Normal:
                        return TaskType.Normal;

                    case RobTaskType.Static:
                        return TaskType.Static;

                    case RobTaskType.SemiStatic:
                        return TaskType.SemiStatic;

                    default:
                        // An unknown task type is raised inside the try block, so it is caught by
                        // the handler below, which keeps its own code when it has no inner exception.
                        throw ExceptionManager.Create(0xC004FFFF);

                }
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create((ex.InnerException ?? ex).HResult);
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// return platform controller execution type
        /// </summary>
        /// <returns></returns>
        private RobExecutionType RobGetExecutionType()
        {
            try
            {
                return _robControllerConnection.Rapid.GetExecutionType(_url.LastPartAsName).Result;
            }
            catch (Exception ex)
            {
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// load a module file containing modules and configurations for sys modules, io.cfg, etc.
        /// </summary>
        /// <param name="path">The module path.</param>
        /// <param name="mode">The loading mode.</param>
        /// <returns>true, if successful</returns>
        private bool RobLoadModule(string path, RobRapidLoadMode mode)
        {
            try
            {
                Tuple<string, RobHResult> moduleLoadResult = _robControllerConnection.Rapid.LoadModuleFile(_url.LastPartAsName, path, mode == RobRapidLoadMode.Run ? true : false).Result;
                // Success is decided by comparing with one fixed result code; every other code
                // returns false instead of throwing.
                return (int)moduleLoadResult.Item2 == 294912;
            }
            catch (Exception ex)
            {
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// load a program file
        /// </summary>
        /// <param name="irc5">if set to <c>true</c>, loads a RAPID 5 program file, otherwise an S4 program file</param>
        /// <param name="path">Local path to the file to be loaded.</param>
        /// <param name="mode">The RAPID load mode to be used.</param>
        /// <returns>
        /// true, if successful
        /// </returns>
        private bool RobLoadProgram(bool irc5, string path, RobRapidLoadMode mode)
        {
            try
            {
                // The S4 load returns no code, so hr stays 0 and NoBuildErrors reports success.
                RobHResult hr = 0;
                if (irc5)
                    hr = _robControllerConnection.Rapid.LoadProgram(_url.LastPartAsName, path, mode, false).Result;
                else
                    _robControllerConnection.Rapid.LoadS4Program(_url.LastPartAsName, path).Wait();

                return NoBuildErrors(hr);

            }
            catch (Exception ex)
            {
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }

        }

        public string GetJointTarget()
        {
            try
            {
                return _robControllerConnection.Rapid.GetJointTarget(_url.LastPartAsName).Result;
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        public string GetRobTarget(string tool, string wobj, bool nullObjects)
        {
            string ft = "";
            try
            {
                ft = _robControllerConnection.Rapid.GetRobTarget(_url.LastPartAsName, tool, wobj).Result;

            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }

            return ft;
        }

        public int GetExecutionStatus()
        {
            try
            {

                var status = _robControllerConnection.Rapid.GetTaskExecutionState(_url.LastPartAsName).Result;
                return (int) status;
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }        

        private bool NoBuildErrors(RobHResult hr)
        {
            // Only these two result codes count as build errors; every other code, including 0, is
            // treated as success.
            return ((int)hr != 299008 && (int)hr != 299009);
        }
 
        /// <summary>
        /// Subscribes to a specified event for a given sender.
        /// </summary>
        /// <param name="sender">Sender object to register event for.</param>
        /// <param name="eventID">ID of subscribed event.</param>
        /// <param name="handler">Event handler.</param>
        public uint Subscribe(EventId eventID, object sender, EventHandler handler)
        {
            try
            {

                switch (eventID)
                {
                    case EventId.ProgramCounterChanged:
                        return _robControllerConnection.Rapid.SubscribeOnPCPChange(_url.LastPartAsName, (pcp =>
                        {
                            // The latest pointer is stored before the handler runs so that
                            // UnpackPCP, when called from inside the handler, sees this pointer. A
                            // null pointer is stored but raises no event.
                            robPCPProgram = pcp;
                            if (robPCPProgram != null)
                            {
                                handler.Invoke(sender, new EventArgs());
                            }
                        })).Result;
                    case EventId.MotionPointerChanged:
                        return _robControllerConnection.Rapid.SubscribeOnMotionPointerChange(_url.LastPartAsName, (pcp =>
                        {
                            robPCPMotion = pcp;
                            if (robPCPMotion != null)
                            {
                                handler.Invoke(sender, new EventArgs());
                            }
                        })).Result;

                    // Unknown event ids subscribe to nothing, and the method returns 0.
                    default: break; // unknown event
                }
            }
            catch (Exception ex)
            {
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
            return 0;
        }


    }
        #endregion
}
namespace Adapters
{
    /// <summary>
    /// This class implements Adapter to UAS to handle logon and logoff
    /// </summary>
    [CLSCompliant(false)]
    public class Uas : Adapter
    {
        /// <summary>
        /// Connection to the controller.
        /// </summary>
        private RobControllerConnection _robControllerConnection;

        #region constructor
        public Uas(Url url)
            : base(url)
        {
            // create a RobControllerConnection object
            _robControllerConnection = CreateControllerObject(url.ToString().Split('/')[1]);

        }
        #endregion

        #region Public methods
        /// <summary>
        /// Returns the user grant list in xml format
        /// </summary>
        /// <returns>The grant string</returns>
        public XmlTextReader GetGrants()
        {
            try
            {
                String[] grants = _robControllerConnection.User.GetUserGrants().Result;
                return GrantListInXML(grants);
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// Builds an XML document with a GrantList root element and one Grant element per grant,
        /// whose Name attribute holds the grant. An empty array gives an empty GrantList.
        /// </summary>
        private XmlTextReader GrantListInXML(String[] grants)
        {
            StringWriter sw = new StringWriter();
            XmlTextWriter xmlWriter = new XmlTextWriter((TextWriter)sw);
            xmlWriter.Formatting = Formatting.Indented;
            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("GrantList");

            // need to make xml with all grants in the format      "<Grant Name="EDIT" />" 
            foreach (String grant in grants)
            {
                xmlWriter.WriteStartElement("Grant");
                xmlWriter.WriteAttributeString("Name", grant);
                xmlWriter.WriteEndElement();
            }

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            xmlWriter.Close();
            xmlWriter.Flush();
            // Close has already flushed all output into sw, so the reader sees the complete
            // document.
            return new XmlTextReader(new StringReader(sw.ToString()));
        }


        /// <summary>
        /// Returns UAS config in xml form as a string
        /// </summary>
        /// <returns></returns>
        public XmlTextReader GetUasConfig()
        {
            try
            {
                String strring = _robControllerConnection.UAS.GetUASConfiguration(RobUasConfigPart.All).Result;

                return new XmlTextReader(new StringReader(strring));
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// Logoff from UAS
        /// </summary>
        public void Logoff()
        {
            try
            {
                _robControllerConnection.LogoffUser().Wait();
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// Logon to the UAS with a given user Id
        /// </summary>
        /// <param name="userId">Id</param>
        public void Logon(int userId)
        {
            // Both Logon overloads that take a user id ignore it; only the local flag decides
            // which default credentials are used.
            Logon(userId, false);
        }

        /// <summary>
        /// Logon in the UAS with a given user Id
        /// </summary>
        /// <param name="userId">Id</param>
        /// <param name="local">The local flag</param>
        public void Logon(int userId, bool local)
        {
            try
            {
                RobCredentials cred;
                if (local)
                    cred = RobCredentials.DefaultLocal;
                else
                    cred = RobCredentials.Default;

                _robControllerConnection.Login(cred).Wait();
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        /// <summary>
        /// Logon in the UAS
        /// </summary>
        /// <param name="userName">Name of user to log in</param>
        /// <param name="password">Password for the user</param>
        /// <param name="local">Flag for local login</param>
        /// <param name="application">Application that the user is logged in from</param>
        public void Logon(String userName, String password, bool local, String application)
        {
            try
            {
                RobCredentials cred = new RobCredentials(userName, password, local, application);
                _robControllerConnection.Login(cred).Wait();
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        [Obsolete("Register/Unregister is not required in MgROBAPI")]
        /// <summary>
        /// Register the actual thread with the specified user.
        /// </summary>
        /// <param name="userName">Name of user to log in</param>
        /// <param name="applicationName">Name of application</param>
        /// <param name="password">Password</param>
        /// <returns>HRESULT</returns>
        public int Register(String userName, String applicationName, String password)
        {
            try
            {
                // registration is not required, so return 0 if the user list is not empty,
                // otherwise -1
                String[] userlist = _robControllerConnection.UAS.GetUserList().Result;
                // Returns 0 when the controller lists at least one user, otherwise -1.
                if (userlist.Length > 0) return 0; else return -1;
            }
            catch (Exception ex)
            {
                
                throw ExceptionManager.Create(ex.InnerException.HResult);
            }
        }

        [Obsolete("Register/Unregister is not required in MgROBAPI")]
        public void Unregister()
        {
        }

        /// <summary>
        /// Thread Local Storage initialization, call this function before any
        /// notification is received from UAS. (call when you startup for the first time).
        /// </summary>
        public static void Init()
        {
            // Call TLS directly to avoid loop in controller manager.
            UInt32 index = UasTls.TlsIndex;
            // Reading the index and writing it back forces the UasTls storage to initialize
            // through UasTls itself instead of through the controller manager.
            UasTls.TlsIndex = index;
        }

        /// <summary>
        /// Thread Id, AKA UasUserId or index.
        /// </summary>
        public static int ThreadId
        {
            get { return UasTls.GetThreadUserId(); }
            set { UasTls.SetThreadUserId(value); }
        }

        #endregion
    }
}
