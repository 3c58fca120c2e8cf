/*
 * Exposes IRC5 controller data as RobView server tags. RapidVariable parses a dotted tag name into
 * task, module and variable and looks up the RAPID data through the server. It caches the value in
 * the inherited _value field, turning arrays into lists of data nodes, and re-caches and fires a
 * data-changed notice on each ValueChanged event. Writes run on background threads under a lock on
 * the server object, take RAPID mastership and release it only in Auto mode. SystemVariable keeps
 * its value in memory only. RobotPositionVariable fills that value with six joint angles, read at
 * most once per 50 ms from RefreshTag.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server
{
    /// <summary>
    /// Tag bound to one RAPID variable; it is unbound (null _rapidData) when the lookup failed or
    /// after Dispose.
    /// </summary>
    class RapidVariable : RABServerTag
    {
        #region Private Members
        /// <summary>
        /// The three name parts come from the tag name and stay null when it has fewer than four
        /// dot-separated parts.
        /// </summary>
        private string _taskName;
        private string _moduleName;
        private string _variableName;

        /// <summary>
        /// Set once by CreateRapidData; its ValueChanged event feeds _value, and Dispose clears it.
        /// </summary>
        private RapidData _rapidData;

        /// <summary>
        /// Makes a second Dispose call return at once, so the handler is not removed and the server
        /// is not asked to remove the data twice.
        /// </summary>
        private bool disposed;
        #endregion

        #region Properties
        public override string Unit
        {
            get { return "N/A"; }
        }

        public override TagQuality Quality
        {
            get {
                // Good needs all three: a bound RAPID object, a controller object and a live
                // connection; a failed lookup therefore shows as Disconnected even while
                // connected.
                if (_rapidData != null && _server._IRC5Controller._capiController != null && _server._IRC5Controller.Connected)
                    return TagQuality.Good;
                return TagQuality.Disconnected; 
            }
        }

        public override Object Value
        {
            get { return _value; }
            // The write is only queued, so reading Value right after setting it still returns the
            // old cached value until the controller raises ValueChanged.
            set { SetValue(value); }
        }
        public override TagType Type
        {
            // Only Bool maps to Boolean and only Num or Dnum map to Double; strings, records,
            // arrays and unbound tags all report Unknown.
            get
            {
                if (_rapidData == null || _rapidData.Value == null)
                    return TagType.Unknown;

                if (_rapidData.Value is Bool)
                    return TagType.Boolean;

                if (_rapidData.Value is Num || _rapidData.Value is Dnum)
                    return TagType.Double;

                return TagType.Unknown;
            }
        }
        #endregion

        #region Constructors & Destructors
        internal RapidVariable(RABServer server, string tagName) : base(tagName, server)
        {
            // Element 0 is skipped and parts after the fourth are ignored; for example
            // "X.T_ROB1.MainModule.counter" gives task T_ROB1, module MainModule and variable
            // counter.
            string[] listOfStrings = tagName.Split('.');
            if (listOfStrings.Length >= 4)
            {
                _taskName = listOfStrings[1];
                _moduleName = listOfStrings[2];
                _variableName = listOfStrings[3];
            }
            // Runs even when the name was too short, so the lookup is then attempted with null
            // names and its failure is only logged.
            CreateTag();
        }
        #endregion

        #region Public Methods
        #endregion

        #region Private Methods
        private void CreateRapidData()
        {
            // Start time for the debug timings; it is reset after GetRapidData so the last log
            // line covers only the setup that follows.
            DateTime time = DateTime.Now;
            try
            {
                // retrieve RapidData object
                lock (this)
                {
                    // The null check inside the lock makes repeated calls look up and subscribe
                    // once, so the handler is never attached twice.
                    if (_rapidData == null)
                    {
                       _rapidData = _server.GetRapidData(_taskName, _moduleName, _variableName);

                        Logger.Internal.LogDebugMessage("RapidVariable", DateTime.Now.Subtract(time).TotalMilliseconds + "msTime to GetRapidData " + Name);
                        time = DateTime.Now;

                        if (_rapidData != null)
                        {
                            /**
                                When the rapid data object is an array, the objects inside the array should be retrieved.
                                Binding to the array will not change the array object if the content of the array changes.
                             */
                            if (_rapidData.IsArray)
                            {
                                // An array is copied into data nodes now, because the bound array
                                // object does not change when its contents do.
                                _value = CreateArray(_rapidData);
                            }
                            else
                            {
                                _value = _rapidData.Value;
                            }
                            // bind to data changed event
                            _rapidData.ValueChanged += new EventHandler<DataValueChangedEventArgs>(m_RapidData_ValueChanged);
                        }
                    }
                }
            }
            catch (RapidSymbolNotFoundException)
            {
                // Every catch only logs, leaving _rapidData null; the tag then reports
                // Disconnected quality and Unknown type, and a later write fails with "not
                // connected".
                Logger.Internal.LogMessage(Severity.Error, _server._IRC5Controller._capiController.Name, "Rapid symbol named {0} was not found in module {1} and task {2}", _variableName, _moduleName, _taskName);
            }
            catch (RapidTaskNotFoundException)
            {
                Logger.Internal.LogMessage(Severity.Error, _server._IRC5Controller._capiController.Name, "Rapid task named {0} was not found", _taskName);
            }
            catch (RapidModuleNotFoundException)
            {
                Logger.Internal.LogMessage(Severity.Error, _server._IRC5Controller._capiController.Name, "Rapid Module named {0} was not found in task {1}\nUnable to setup signal named {2}", _moduleName, _taskName, _variableName);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                Logger.Internal.LogMessage(Severity.Error, _server._IRC5Controller._capiController.Name, "Exception creating rapid data: ModuleName: '{0}', TaskName: '{1}', SignalName: '{2}'", _moduleName, _taskName, _variableName);
            }

            // Logged after the catches as well, so the timing also appears when the lookup failed.
            Logger.Internal.LogDebugMessage("RapidVariable", DateTime.Now.Subtract(time).TotalMilliseconds + "msTime in CreateRapidData " + Name);
        }

        /// <summary>
        /// Creating lists of data nodes since pp has no knowledge of the IRC5 data types
        /// </summary>
        /// <param name="rapidData"></param>
        /// <returns></returns>
        private object CreateArray(RapidData rapidData)
        {
            // Any failure is logged with the array's name and the method returns null, which then
            // becomes the cached value.
            try
            {
                // A value that is not ArrayData skips the block and also yields null.
                ArrayData arrayData = rapidData.Value as ArrayData;

                if (arrayData != null)
                {
                    // Reads the array in snapshot mode before walking it element by element.
                    arrayData.Mode = ArrayModes.Snapshot;

                    List<IDataNode> dataNodes = new List<IDataNode>();
                    // The kind of node built is chosen from the first element only; within the
                    // record branch, elements that are not records are skipped.
                    if (arrayData[0] is UserDefined)
                    {
                        if (arrayData.Rank == 1)
                        {
                            // Each record becomes one node holding the record, with one child node
                            // per field value taken from its structure form.
                            for (int i = 0; i < arrayData.Length; i++)
                            {
                                IRapidData rd = arrayData[i];

                                if (rd is UserDefined)
                                {
                                    DRAVEVIO.Robotics.Controllers.RapidDomain.DataNode dataNode = rd.ToStructure();
                                    List<IDataNode> subNodes = new List<IDataNode>();
                                    if (dataNode.Children != null)
                                    {
                                        foreach (DRAVEVIO.Robotics.Controllers.RapidDomain.DataNode subNode in dataNode.Children)
                                        {
                                            subNodes.Add(new DataNode(subNode.Value));
                                        }
                                    }
                                    dataNodes.Add(new DataNode(rd, subNodes));
                                }
                            }
                        }
                        else if (arrayData.Rank == 2)
                        {
                            // A two-dimensional array of records is flattened row by row into one
                            // list; a 2x3 array gives six nodes in the order [0,0], [0,1], [0,2],
                            // [1,0], [1,1], [1,2].
                            for (int i = 0; i < arrayData.GetLength(0); i++)
                            {
                                for (int j = 0; j < arrayData.GetLength(1); j++)
                                {
                                    IRapidData rd = arrayData[i, j];

                                    if (rd is UserDefined)
                                    {
                                        DRAVEVIO.Robotics.Controllers.RapidDomain.DataNode dataNode = rd.ToStructure();
                                        List<IDataNode> subNodes = new List<IDataNode>();
                                        if (dataNode.Children != null)
                                        {
                                            foreach (DRAVEVIO.Robotics.Controllers.RapidDomain.DataNode subNode in dataNode.Children)
                                            {
                                                subNodes.Add(new DataNode(subNode.Value));
                                            }
                                        }
                                        dataNodes.Add(new DataNode(rd, subNodes));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (arrayData.Rank == 1)
                        {
                            // Each plain element of a one-dimensional array becomes one childless
                            // node, in index order.
                            for (int i = 0; i < arrayData.GetLength(0); i++)
                            {
                                dataNodes.Add(new DataNode(arrayData[i]));
                            }
                        }
                        else if (arrayData.Rank == 2)
                        {
                            // Unlike records, a two-dimensional array of plain values keeps its
                            // rows: a 2x3 array gives two outer nodes of three nodes each.
                            for (int i = 0; i < arrayData.GetLength(0); i++)
                            {
                                List<IDataNode> subNodes = new List<IDataNode>();

                                for (int j = 0; j < arrayData.GetLength(1); j++)
                                {
                                    subNodes.Add(new DataNode(arrayData[i, j]));
                                }

                                // Each outer node holds row i: its value is the row's nodes, which
                                // print as "[a,b,c]", and its children are the same nodes.
                                dataNodes.Add(new DataNode(subNodes, subNodes));
                            }
                        }
                    }

                    // Arrays of rank three or more fall through both rank checks and return an
                    // empty list.
                    return dataNodes;
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(
                    Severity.Error,
                    _server._IRC5Controller._capiController.Name,
                    "Failed to create array named: {0}",
                    rapidData.Name);

                Logger.Internal.LogException(ex);
            }

            return null;

        }

        /// <summary>
        /// Runs on the controller's event thread; it replaces the cached value and then notifies
        /// listeners, so they always read the new value.
        /// </summary>
        private void m_RapidData_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            try
            {
                RapidData updatedData = sender as RapidData;

                if (updatedData != null)
                {
                    if (updatedData.IsArray)
                    {
                        // The node list is rebuilt on every change, for the reason given where the
                        // value is first cached.
                        _value = CreateArray(updatedData);
                    }
                    else
                    {
                        _value = updatedData.Value;
                    }
                }
                else
                {
                    _value = updatedData.Value;
                }
                // Skipped when anything above throws, so a failed update is logged but not
                // announced.
                FireDataChanged();
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Writes value to the RAPID data under RAPID mastership: RAPID data as it is, any other
        /// value in its text form ("3.5", "TRUE", "\"text\""). The caller releases the mastership.
        /// </summary>
        private void SetVal(object value)
        {
            // Both throws here are caught and logged by the callers, whose finally blocks still
            // run.
            if (_rapidData == null)
                throw new GenericControllerException("RAPID variable " + Name + " is not connected to the controller");
            // A rejected request throws MasterRejectException, which the callers' general catch
            // handles.
            if (_server._IRC5Controller.Mastership.RequestMaster() != MasterResult.Granted)
                throw new MasterRejectException("RAPID mastership was rejected");
            IRapidData data = value as IRapidData;
            if (data != null)
                _rapidData.Value = data;
            else
                _rapidData.StringValue = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Fire and forget: the caller returns before the write runs, and a failure is seen only as
        /// a log entry and an operator error message.
        /// </summary>
        private void SetValue(object value)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(delegate
            {
                // Writes from tags sharing this server object run one at a time, so the mastership
                // request, write and release of one write do not overlap another's.
                lock (_server)
                {
                    try
                    {
                        // The old value is the cached value when the job runs, not when Value was
                        // set, so a queued change can log a stale old value.
                        object oldValue = Value;
                        SetVal(value);

                        // log the event
                        Logger.Change.LogDataChange("IRC5_" + _server.IPAddress + "@" + _server.ParentMachine.Name,
                            Name, 
                            "RAPID variable was set by RobView",
                            oldValue, 
                            value);
                    }
                    catch (RapidDataFormatException ex)
                    {
                        Logger.Internal.LogException(ex);
                        Logger.Operator.LogErrorMessage(true, _server._IRC5Controller.Name, "Failed writing to variable named: {0}- Wrong rapid data format", Name);
                    }
                    catch (GenericControllerException ex)
                    {
                        Logger.Internal.LogException(ex);
                        Logger.Operator.LogErrorMessage(true, _server._IRC5Controller.Name, "Failed writing to variable named: {0}", Name);
                    }
                    catch (Exception ex)
                    {
                        Logger.Internal.LogException(ex);
                        Logger.Operator.LogErrorMessage(true, _server._IRC5Controller.Name, "Failed writing to variable named: {0}", Name);
                    }
                    finally
                    {
                        // Runs even when SetVal threw before requesting mastership; outside Auto
                        // mode mastership stays held and only an information message is logged.
                        if (_server._IRC5Controller.Mode == ControllerMode.Auto)
                        {
                            _server._IRC5Controller.Mastership.ReleaseMaster();
                        }
                        else
                        {
                            Logger.Internal.LogInformationMessage(_server._IRC5Controller.Name, "RAPID mastership was not release because controller is not in Auto (Mode=={0})", _server._IRC5Controller.Mode);
                        }
                    }

                }
            });
        }

        /// <summary>
        /// Sets the value for variable so not to be set in the change log.
        /// </summary>
        /// <param name="value">Value to be set</param>
        public override void SetValueNoChangeLogEntry(object value)
        {
            // Same write, error handling and mastership release as SetValue, but on a task, with
            // no change-log entry; the task is not awaited.
            System.Threading.Tasks.Task t = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                lock (_server)
                {
                    try
                    {
                        SetVal(value);
                    }
                    catch (RapidDataFormatException ex)
                    {
                        Logger.Internal.LogException(ex);
                        Logger.Operator.LogErrorMessage(true, _server._IRC5Controller.Name, "Failed writing to variable named: {0}- Wrong rapid data format", Name);
                    }
                    catch (GenericControllerException ex)
                    {
                        Logger.Internal.LogException(ex);
                        Logger.Operator.LogErrorMessage(true, _server._IRC5Controller.Name, "Failed writing to variable named: {0}", Name);
                    }
                    catch (Exception ex)
                    {
                        Logger.Internal.LogException(ex);
                        Logger.Operator.LogErrorMessage(true, _server._IRC5Controller.Name, "Failed writing to variable named: {0}", Name);
                    }
                    finally
                    {
                        if (_server._IRC5Controller.Mode == ControllerMode.Auto)
                        {
                            _server._IRC5Controller.Mastership.ReleaseMaster();
                        }
                        else
                        {
                            Logger.Internal.LogInformationMessage(_server._IRC5Controller.Name, "RAPID mastership was not release because controller is not in Auto (Mode=={0})", _server._IRC5Controller.Mode);
                        }
                    }

                }
            });
        }
        #endregion

        #region Protected Methods
        protected override void OnCreateTag()
        {
            // The RAPID lookup and event binding for this tag happen here.
            CreateRapidData();

        }
        #endregion



        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing && _rapidData != null)
            {
                // A new delegate with the same target and method removes the one attached in
                // CreateRapidData, because delegates compare equal by target and method.
                _rapidData.ValueChanged -= new EventHandler<DataValueChangedEventArgs>(m_RapidData_ValueChanged);
                // Tells the server to drop its RAPID object for the same task, module and variable
                // names used in the lookup.
                _server.RemoveRapidData(_taskName, _moduleName, _variableName);
                _rapidData = null;
            }
            // Marked disposed even when called with disposing false, in which case the handler
            // stays attached and the server is not told.
            disposed = true;
            base.Dispose(disposing);
        }
        #endregion
    }

    /// <summary>
    /// Tag whose value lives only in memory; reads, writes and refreshes never contact the
    /// controller.
    /// </summary>
    class SystemVariable : RABServerTag
    {
        #region Private Members
        /// <summary>
        /// Taken from parts 1 and 2 of the dotted tag name; both stay null when it has fewer than
        /// three parts.
        /// </summary>
        private string m_strDomainName;
        private string m_strVariableName;
        #endregion

        #region Properties
        public override object Value
        {
            get { return _value; }
            // Only replaces the cached value; nothing is written to the controller and no
            // data-changed notice is fired.
            set
            {
                _value = value;
            }
        }

        public override void SetValueNoChangeLogEntry(object value)
        {
            Value = value;
        }

        public override string Unit
        {
            get { return "N/A"; }
        }

        public override TagQuality Quality
        {
            get
            {
                // Unlike RapidVariable there is nothing to bind, so quality depends only on the
                // controller object and the connection.
                if (_server._IRC5Controller._capiController != null && _server._IRC5Controller.Connected)
                    return TagQuality.Good;
                return TagQuality.Disconnected;
            }
        }
        #endregion

        #region Constructors & Destructors
        internal SystemVariable(RABServer server,  string tagName) : base(tagName, server)
        {
            string[] listOfStrings = tagName.Split('.');
            if (listOfStrings.Length >= 3)
            {
                m_strDomainName = listOfStrings[1];
                m_strVariableName = listOfStrings[2];
            }

            // An empty string rather than null, so readers get a value before any refresh.
            _value = "";
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Fires a data-changed notice on every call and always returns true; subclasses update
        /// _value before calling this.
        /// </summary>
        internal virtual bool RefreshTag()
        {
            FireDataChanged();
            return true;
        }

        #endregion

        #region Protected Methods
        protected override void OnCreateTag()
        {
        }

        #endregion
    }


    /// <summary>
    /// Read-only tag holding the active mechanical unit's six joint angles as a double array.
    /// </summary>
    class RobotPositionVariable : SystemVariable
    {
        #region Private Members
        /// <summary>
        /// MinValue makes the first RefreshTag call always read the position.
        /// </summary>
        private DateTime _lastRefreshTime = DateTime.MinValue;
        /// <summary>
        /// Counts failed position reads to limit error logging.
        /// </summary>
        private int m_exceptionCount;
        #endregion

        #region Constructors & Destructors
        internal RobotPositionVariable(RABServer server, string name)
            : base(server, name)
        {
        }
        #endregion



        #region Properties
        public override Object Value
        {
            get { return _value; }
            set
            {
                // Writes are discarded: the value is not stored and only a warning is logged.
                Logger.Internal.LogMessage(Severity.Warning, "RABServer",  "Writing to system variable is not yet implemented");
            }
        }

        private double[] RobotPosition
        {
            get
            {
                // A fresh array each read, so an array handed out earlier is never changed
                // afterwards.
                double[] position = new double[6];

                try
                {
                    // Each field is one joint axis of the active unit's current joint target,
                    // copied in axis order 1 to 6.
                    JointTarget jointTarget = _server._IRC5Controller._capiController.MotionSystem.ActiveMechanicalUnit.GetPosition();

                    position[0] = jointTarget.RobAx.Rax_1;
                    position[1] = jointTarget.RobAx.Rax_2;
                    position[2] = jointTarget.RobAx.Rax_3;
                    position[3] = jointTarget.RobAx.Rax_4;
                    position[4] = jointTarget.RobAx.Rax_5;
                    position[5] = jointTarget.RobAx.Rax_6;
                }
                catch (Exception exception)
                {
                    // The count is tested before it is incremented, so the 1st, 1001st, 2001st and
                    // later failures are logged; a failed read returns an all-zero array.
                    if (m_exceptionCount++ % 1000 == 0)
                        Logger.Internal.LogMessage(Severity.Error, "RobView", "IRC5Controller.RobotPosition - {0}", exception.Message);
                }

                return position;
            }
        }
        #endregion

        #region Private Methods
        internal override bool RefreshTag()
        {
            // Reads at most once per 50 ms; with calls at 0, 30 and 60 ms the first and third read
            // the controller and the second keeps the cached array.
            if (DateTime.Now.Subtract(_lastRefreshTime).TotalMilliseconds >= 50)
            {
                _value = RobotPosition;
                _lastRefreshTime = DateTime.Now;
            }
            // The notice is fired on every call, even when the cached position was not re-read.
            return base.RefreshTag();
        }
        #endregion
    }
}
