using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5
{
    #region Interface

    internal class JobQueue : IJobQueue
    {
        #region Constants

        private const string MATERIAL_PREFIX = "Rapid.pnttask.mcglobal.";
        private const string GLOBAL_PREFIX = "Rapid.pnttask.global.";
        private const string QDATA_PREFIX = "Rapid.pnttask.qdata.";
        private const string ROBOT_JOBQUEUE_STATE = GLOBAL_PREFIX + "nQueueState";

        private const string RAPID_NEXT_MATERIAL_VARIABLENAME = MATERIAL_PREFIX +"nSelMtrlIndex";
        private const string RAPID_JOB_QUEUE_VARIABLENAME = QDATA_PREFIX + "JobQueue";
        private const string RAPID_JOB_QUEUE_JOB_QUEUE_SIZE_VARIABLENAME = QDATA_PREFIX + "nJobQueueSize";
        private const string RAPID_CURRENT_PROGRAM_INDEX_VARIABLENAME = GLOBAL_PREFIX + "nCurrProgIndex";
        private const string RAPID_CURRENT_PROGRAM_MODULE_VARIABLENAME = GLOBAL_PREFIX + "stCurrModule";
        private const string RAPID_CURRENT_OPTION_VARIABLENAME = GLOBAL_PREFIX + "nCurrJobOption";
        private const string RAPID_CURRENT_MATERIAL_VARIABLENAME = GLOBAL_PREFIX + "nCurrMtrlIndex";

        #endregion

        #region Variables

        private readonly List<IJobData> _queue = new List<IJobData>();

        private IPaint _paint;
        private IDataServerGroup _jobQueueServerGroup;
        private IDataServerGroup _paintTagsServerGroup;
        private IDataServerTag _jdQueueTag;
        private IDataServerTag _jobQueueSize;
        private IDataServerTag _currentProgramIndexTag;
        private IDataServerTag _currentProgramModuleTag;
        private IDataServerTag _currentMaterialTag;
        private IDataServerTag _nextMaterialTag;
        private IDataServerTag _currentOptionTag;
        /// <summary>
        /// -1 never equals a parsed count, so the first size notification always triggers a
        /// rebuild.
        /// </summary>
        private int _lastQueueUpdatedSize = -1;

        #endregion

        #region Events and handlers

        /// <summary>
        /// An event that is fired when the program module changes, i.e. the current program has changed.
        /// </summary>
        public event ChangedEventHandler<object, IModule> ProgramModuleChanged;

        /// <summary>
        /// An event that is fired when the Program has changed.
        /// </summary>
        public event ChangedEventHandler<object, IProgram> ProgramChanged;

        /// <summary>
        /// An event that is fired when the Material has changed.
        /// </summary>
        public event ChangedEventHandler<object, IMaterial> MaterialChanged;

        /// <summary>
        /// An event that is fired when the Option has changed.
        /// </summary>
        public event ChangedEventHandler<object, int> OptionChanged;

        /// <summary>
        /// An event that is fired when the next Material has changed.
        /// </summary>
        public event ChangedEventHandler<object, IMaterial> NextMaterialChanged;

        /// <summary>
        /// An event that is fired when the queue has changed.
        /// </summary>
        public event QueueChangedEventHandler QueueChanged;
        #endregion

        #region Construction & Destruction

        internal JobQueue(IPaint paint, IRC5Controller controller)
        {
            _paint = paint;

            _jobQueueServerGroup = controller.DataServer.AddServerGroup("JobQueue");
            // The queue group polls every 500 ms, half the rate of the paint tags group below at
            // 250 ms.
            _jobQueueServerGroup.UpdateRate = 500;
            _jobQueueServerGroup.Active = true;

            _paintTagsServerGroup = controller.DataServer.AddServerGroup("PaintTags");
            _paintTagsServerGroup.UpdateRate = 250;
            _paintTagsServerGroup.Active = true;

            // The size tag is added before the queue tag so both exist before any handler can run
            // UpdateJobQueue.
            _jobQueueSize = _jobQueueServerGroup.AddTag(RAPID_JOB_QUEUE_JOB_QUEUE_SIZE_VARIABLENAME);
            _jdQueueTag = _jobQueueServerGroup.AddTag(RAPID_JOB_QUEUE_VARIABLENAME);
            // Both queue and size changes end in UpdateJobQueue; the size handler skips counts it
            // has already applied.
            _jdQueueTag.OnDataChanged += m_jdQueueTag_OnDataUpdate;

            _jobQueueSize.OnDataChanged += m_jobQueueSize_OnDataChanged;

            _currentProgramIndexTag = _paintTagsServerGroup.AddTag(RAPID_CURRENT_PROGRAM_INDEX_VARIABLENAME);
            _currentProgramModuleTag = _paintTagsServerGroup.AddTag(RAPID_CURRENT_PROGRAM_MODULE_VARIABLENAME);
            _currentMaterialTag = _paintTagsServerGroup.AddTag(RAPID_CURRENT_MATERIAL_VARIABLENAME);
            _nextMaterialTag = _paintTagsServerGroup.AddTag(RAPID_NEXT_MATERIAL_VARIABLENAME);
            _currentOptionTag = _paintTagsServerGroup.AddTag(RAPID_CURRENT_OPTION_VARIABLENAME);

            _currentProgramIndexTag.OnDataChanged += m_CurrentProgramIndexTag_OnDataUpdate;
            _currentProgramModuleTag.OnDataChanged += m_CurrentProgramModuleTag_OnDataChanged;
            _currentMaterialTag.OnDataChanged += m_CurrentMaterialTag_OnDataUpdate;
            _nextMaterialTag.OnDataChanged += m_NextMaterialTag_OnDataUpdate;
            _currentOptionTag.OnDataChanged += m_CurrentOptionTag_OnDataUpdate;
        }

        #endregion

        #region Event handling

        private void m_CurrentOptionTag_OnDataUpdate(IDataServerTag tag)
        {
            if (OptionChanged != null)
                OptionChanged(this, ConvertTagToInt(tag.Value));
        }
        private void m_NextMaterialTag_OnDataUpdate(IDataServerTag tag)
        {
            if (NextMaterialChanged != null)
                NextMaterialChanged(this, this.GetMaterial(ConvertTagToInt(tag.Value)));
        }
        private void m_CurrentMaterialTag_OnDataUpdate(IDataServerTag tag)
        {
            if (MaterialChanged != null)
                MaterialChanged(this, this.GetMaterial(ConvertTagToInt(tag.Value)));
        }

        private int ConvertTagToInt(object value)
        {

            // Returns -1 for null, which GetProgram and GetMaterial treat as "none"; a non-numeric
            // string throws FormatException to the caller.
            if (value!=null && value is int)
                return (int)value;
            if (value!=null)
            {
                string s =value.ToString();
                return Int32.Parse(s);
                    
            }
            return -1;
        }
        private void m_CurrentProgramIndexTag_OnDataUpdate(IDataServerTag tag)
        {
            if (ProgramChanged != null)
                ProgramChanged(this, this.Program);
        }

        /// <summary>
        /// tag.Value is dereferenced without a null check, so a null module value throws inside
        /// this handler.
        /// </summary>
        private void m_CurrentProgramModuleTag_OnDataChanged(IDataServerTag tag)
        {
            if (ProgramModuleChanged != null)
                ProgramModuleChanged(this, GetModule(tag.Value.ToString()));
        }

        /// <summary>
        /// Driven by the size tag so a change in count alone still refreshes the cached list.
        /// </summary>
        private void m_jobQueueSize_OnDataChanged(IDataServerTag tag)
        {
            //only need to update if the data has changed
            int newvalue = ConvertTagToInt(tag.Value);
            // A size change with an unchanged array still forces a rebuild, because the number of
            // entries read depends on this size value.
            if (newvalue != _lastQueueUpdatedSize)
            {
                UpdateJobQueue(this._jdQueueTag);
            }
        }

        private void m_jdQueueTag_OnDataUpdate(IDataServerTag tag)
        {
            
            UpdateJobQueue(tag);
        }

        private void UpdateJobQueue(IDataServerTag tag)
        {
            try
            {
                // The monitor on _queue is reentrant, so the inner lock and the lock taken in
                // GetQueueCopy add no blocking; the QueueChanged handlers run while the lock is
                // held.
                lock (_queue)
                {
                    IList<IDataNode> jobQueue = tag.Value as IList<IDataNode>;
                    if (jobQueue != null)
                    {
                        lock (_queue)
                        {
                            _queue.Clear();
                            if (_jobQueueSize!=null && _jobQueueSize.Value!=null)
                            {
                                // The size tag, not the length of the queue array, sets how many
                                // entries are read, so slots past the size are ignored; an entry
                                // count larger than the array throws here and is caught below,
                                // leaving the list cleared.
                                int nEntries = Int32.Parse(_jobQueueSize.Value.ToString());;
                                Logger.Internal.LogDebugMessage("JobQueue, jdQueueTag_onUpdate","nEntries = "+nEntries);
                                for (int n=0; n < nEntries; n++)
                                {
                                    // Children are read out of order: slots 1, 2, 3 and 6 feed the
                                    // first four JobData arguments and slot 0 the last, matching
                                    // CreateJobData's program, material, option, quantity and id
                                    // order; slots 4 and 5 are not read.
                                    _queue.Add(new JobData(
                                        this._paint,
                                        Int32.Parse(jobQueue[n].Children[1].Value.ToString()),
                                        Int32.Parse(jobQueue[n].Children[2].Value.ToString()),
                                        Int32.Parse(jobQueue[n].Children[3].Value.ToString()),
                                        Int32.Parse(jobQueue[n].Children[6].Value.ToString()),
                                        Int32.Parse(jobQueue[n].Children[0].Value.ToString())));
                                }
                                // Recorded only after a full rebuild, so the size handler can skip
                                // refreshes when the controller reports the same count again.
                                _lastQueueUpdatedSize = nEntries;
                            }
                        }
                      

                        // Raised only when the tag held a node list; a non-list value leaves the
                        // cached queue as it was and raises nothing.
                        if (QueueChanged != null)
                            QueueChanged(this, GetQueueCopy());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Send a PCP command
        /// </summary>
        /// <param name="paintCommand">The PCP paint command</param>
        /// <param name="args">The PCP command arguments</param>
        /// <returns>True if the command was successfull, false if not</returns>
        private bool SendPcpCommand(PaintCommandIds paintCommand, params int[] args)
        {
            // A null response counts as failure, the same as any result other than
            // CommandSuccessful.
            IPcpResponse response = _paint.PaintCommands.ExecutePCPCommand(paintCommand, args);

            if (response != null && response.Result == PaintCommandResult.Success)
                return true;

            return false;
        }

        #endregion

        #region IJobQueue Members

        #region Commands

        public IJobData GetJob(int nQueuePos)
        {
            int[] args = new int[] { nQueuePos };
            // Unlike SendPcpCommand, the response is not checked for null here.
            IPcpResponse response = _paint.PaintCommands.ExecutePCPCommand(PaintCommandIds.JobQueuePeek, args);
            if (response.Result == PaintCommandResult.Success)
            {
                // The reply carries the five values in constructor order, program first and id
                // last, unlike the child order of the queue tag.
                JobData j = new JobData(this._paint,
                    Int32.Parse(response.ReturnParameters[0]),
                    Int32.Parse(response.ReturnParameters[1]),
                    Int32.Parse(response.ReturnParameters[2]),
                    Int32.Parse(response.ReturnParameters[3]),
                    Int32.Parse(response.ReturnParameters[4]));
                return j;
            }
            return null;
        }

        /// <summary>
        /// Modify a job in the queue
        /// </summary>
        /// <param name="job">The job to modify</param>
        /// <returns>True if the job was modified successfull, false if not</returns>
        public bool ModifyJob(IJobData job)
        {
             try
            {
                // Eight arguments with the job ID last; slots 3, 4 and 6 are sent as zero and
                // quantity sits in slot 5.
                int[] args = new int[]{ job.Program, job.Material, job.Option , 0, 0, job.Quantity, 0, job.ID };
                return SendPcpCommand(PaintCommandIds.JobQueueModify, args);
            }
             catch (Exception ex)
             {
                 Logger.Internal.LogException(ex);
             }
                 return false;
        }

        /// <summary>
        /// Deletes an existing job in the queue
        /// </summary>
        /// <param name="job">The job to delete</param>
        /// <returns>True if the job was deleted successfully, false if not</returns>
        public bool Delete(IJobData job)
        {
            int[] args = new int[] { job.ID};
            return SendPcpCommand(PaintCommandIds.JobQueueDelete, args);
        }

        /// <summary>
        /// Appends a new job to the queue.
        /// </summary>
        /// <param name="job">The job to add</param>
        /// <returns>True if the job could be appended, false if not</returns>
        public bool Append(IJobData job)
        {
            // Same leading six arguments as ModifyJob and InsertJob; append needs no position or
            // ID.
            int[] args = new int[] { job.Program, job.Material, job.Option, 0, 0, job.Quantity };
            return SendPcpCommand(PaintCommandIds.JobQueueAppend, args);
        }

        /// <summary>
        /// Erases the queue
        /// </summary>
        /// <returns>True if the queue could be erased, false if not</returns>
        public bool Erase()
        {
            return SendPcpCommand(PaintCommandIds.JobQueueErase);
        }

        /// <summary>
        /// Inserts a new job into the queue
        /// </summary>
        /// <param name="job">The job to add</param>
        /// <returns>True if the job could be inserted, false if not</returns>
        public bool Insert(IJobData job)
        {
            // Identical to the modify layout except that the eighth argument is the target
            // position instead of the job ID.
            int[] args = new int[] { job.Program, job.Material, job.Option, 0, 0, job.Quantity, 0, job.Position };
            return SendPcpCommand(PaintCommandIds.JobQueueInsert, args);
        }

        /// <summary>
        /// Shifts the queue
        /// </summary>
        /// <returns>True if the queue could be shifted, false if not</returns>
        public bool Shift()
        {
            return SendPcpCommand(PaintCommandIds.JobQueueShift);
        }

        /// <summary>
        /// Create a IJobData object which is not bound to the queue
        /// </summary>
        /// <param name="program">The program index</param>
        /// <param name="material">The material index</param>
        /// <param name="option">The option index</param>
        /// <param name="quantity">The number of objects to paint</param>
        /// <returns></returns>
        public IJobData CreateJobData(int program, int material, int option, int quantity)
        {
            // ID 0 marks the job as not yet taken from the controller queue.
            return new JobData(this._paint, program, material, option, quantity, 0);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Retrieves the jobqueue
        /// </summary>
        public IList<IJobData> Queue
        {
            get
            {
                lock (_queue)
                {
                    // An empty cache triggers a synchronous read, so this getter can refresh the
                    // list when a real queue is empty too.
                    if (_queue.Count == 0)
                    {
                        this.UpdateJobQueue(this._jdQueueTag);
                    }
                    return GetQueueCopy();
                }
            }
        }

        private IList<IJobData> GetQueueCopy()
        {
            List<IJobData> queue = new List<IJobData>();
            lock (_queue)
            {
                foreach (IJobData job in _queue)
                {
                    queue.Add(job);
                }
            }
            // The snapshot holds the same job objects as the cache, but later rebuilds do not
            // change the returned list.
            return queue.AsReadOnly();
        }
        #endregion
        
        #region Get methods

        /// <summary>
        /// Get a IProgram object based on the index the robot has aliased
        /// </summary>
        /// <param name="index">The index for the program</param>
        /// <returns></returns>
        private IProgram GetProgram(int index)
        {
            // -1 is the sentinel ConvertTagToInt and the Program getter use for a missing value.
            if (index != -1)
                return new Program(index, this._paint.AliasMapping["Program"]);

            return null;
        }

        /// <summary>
        /// Get a IModule object based on the name of the module
        /// </summary>
        /// <param name="name">The name of the module</param>
        /// <returns></returns>
        private IModule GetModule(string name)
        {
            // Quotes are stripped before the empty test, so a value of just quotes yields null.
            name = name.Replace("\"", "");
            
            if (!string.IsNullOrEmpty(name))
            {
                // Module names are compared with the ".mod" extension appended and without regard
                // to case.
                name += ".mod";

                foreach (IModule module in this._paint.Modules)
                {
                    if (module.Name.ToLower() == name.ToLower())
                    {
                        return module;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get a IMaterial object based on the index the robot has aliased
        /// </summary>
        /// <param name="index">The index for the material</param>
        /// <returns></returns>
        private IMaterial GetMaterial(int index)
        {
            // -1 means no material value was read; any other index is wrapped even without an
            // alias.
            if (index != -1)
            {
                string name = _paint.AliasMapping.GetAlias(typeof(IMaterial), index);
                return new Material(index, name);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// The current executing module
        /// </summary>
        public IModule Module
        {
            get 
            {
                if (this._currentProgramModuleTag.Value != null)
                    return GetModule(this._currentProgramModuleTag.Value.ToString());

                else
                    return null;
            }
        }

        /// <summary>
        /// The program which is currently executing
        /// </summary>
        public IProgram Program
        {
            get
            {
                int index = -1;

                // A non-numeric value throws here, since int.Parse is not guarded.
                if (this._currentProgramIndexTag.Value != null)
                    index = int.Parse(this._currentProgramIndexTag.Value.ToString());

                return GetProgram(index);
            }
        }

        /// <summary>
        /// The material which is currently being used
        /// </summary>
        public IMaterial Material
        {
            get 
            {
                int index = -1;

                if (this._currentMaterialTag.Value != null)
                    index = int.Parse(this._currentMaterialTag.Value.ToString());

                return GetMaterial(index);
            }
            
        }

        /// <summary>
        /// The option which is currently being used
        /// </summary>
        public int Option
        {
            get 
            {
                // Unlike Program and Material, a missing or unparsable option gives 0 instead of
                // throwing or -1.
                try
                {
                    if (_currentOptionTag != null && _currentOptionTag.Value != null)
                        return Int32.Parse(_currentOptionTag.Value.ToString());
                    else
                        return 0;
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                    return 0;
                }
            }
        }

        /// <summary>
        /// Flag to indicate whether the production log is running
        /// </summary>
        public bool IsProductionLogRunning
        {
            get { return this._paint.ProcessConfig.ProductionLogOn; }
        }

        /// <summary>
        /// Start or stop the prodution log
        /// </summary>
        /// <param name="run">True if the log should be running, false if not</param>
        public void SetProductionLog(bool run)
        {
            this._paint.ProcessConfig.ProductionLogOn = run;
        }
      
        #endregion
    }

    #endregion
}
