/*
 * Exposes a paint robot controller's job queue and the state of the job that is running now. Queue
 * edits and single-position peeks are sent as PCP commands through `_paint.PaintCommands`, and
 * each reports success as a bool. The current program, module, material and option come from four
 * RAPID variables subscribed as tags in one data server group. A change to any of these tags
 * raises the matching event, which reads the value again through its property. The full queue is
 * fetched asynchronously over the RobApi2 connection and cached in `_queue`. The first
 * `QueueChanged` subscriber registers a controller-side change handler, and each change it reports
 * refetches the queue and raises `QueueChanged` with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;
using DRAVEVIO.Robotics.RobApi2.Paint;
using DRAVEVIO.Robotics.RobApi2;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using System.Threading.Tasks;
namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW6
{
    public class JobQueue : IJobQueue
    {
        private const string GLOBAL_PREFIX = "Rapid.T_ROB1.pntloop.";
        /// <summary>
        /// Full tag names of the RAPID variables that SetupIoSignals subscribes to. The module
        /// variable is read as a string with its quotes stripped; the other three are parsed as
        /// integers.
        /// </summary>
        private const string RAPID_CURRENT_PROGRAM_INDEX_VARIABLENAME = "Rapid.T_ROB1.pntloop.nProgramIndex";
        private const string RAPID_CURRENT_PROGRAM_MODULE_VARIABLENAME = "Rapid.T_ROB1.pntloop.stProgramModule";
        private const string RAPID_CURRENT_OPTION_VARIABLENAME = "Rapid.T_ROB1.pntloop.nOption1";
        private const string RAPID_CURRENT_MATERIAL_VARIABLENAME = "Rapid.T_ROB1.pntloop.nMaterialIndex";
        /// <summary>
        /// Owns the four tags below; the properties and change handlers read each tag's cached
        /// Value rather than querying the controller.
        /// </summary>
        private IDataServerGroup _paintTagsServerGroup;
        private IDataServerTag _currentProgramIndexTag;
        private IDataServerTag _currentProgramModuleTag;
        private IDataServerTag _currentMaterialTag;
        private IDataServerTag _currentOptionTag;

        public event ChangedEventHandler<Object, IModule> ProgramModuleChanged;
        public event ChangedEventHandler<Object, IProgram> ProgramChanged;
        public event ChangedEventHandler<Object, IMaterial> MaterialChanged;
        public event ChangedEventHandler<Object, int> OptionChanged;
        private IPaint _paint;
        private RW6Controller _controller;

        /// <summary>
        /// Subscription happens inside the constructor, so `_controller.DataServer` must already be
        /// usable when a JobQueue is built.
        /// </summary>
        public JobQueue(IPaint paint, RW6Controller rW6Controller)
        {            
            _paint = paint;
            _controller = rW6Controller;
            SetupIoSignals();
        }
        private void SetupIoSignals()
        {
            _paintTagsServerGroup = _controller.DataServer.AddServerGroup("PaintTags");
            _paintTagsServerGroup.UpdateRate = 250;
            _paintTagsServerGroup.Active = true;

            _currentProgramIndexTag = _paintTagsServerGroup.AddTag(RAPID_CURRENT_PROGRAM_INDEX_VARIABLENAME);            
            _currentProgramModuleTag = _paintTagsServerGroup.AddTag(RAPID_CURRENT_PROGRAM_MODULE_VARIABLENAME);
            _currentMaterialTag = _paintTagsServerGroup.AddTag(RAPID_CURRENT_MATERIAL_VARIABLENAME);
            _currentOptionTag = _paintTagsServerGroup.AddTag(RAPID_CURRENT_OPTION_VARIABLENAME);

            // AddTag results are null-checked. With a null tag, its property returns null (or 0
            // for Option) and its event is never raised.
            if (_currentProgramIndexTag != null)
            {
                _currentProgramIndexTag.OnDataChanged += new DataChangeCallback(_currentProgramIndexTag_OnDataChanged);
            }
            if (_currentProgramModuleTag != null)
            {
                _currentProgramModuleTag.OnDataChanged += new DataChangeCallback(_currentProgramModuleTag_OnDataChanged);
            }
            if (_currentMaterialTag != null)
            {
                _currentMaterialTag.OnDataChanged += new DataChangeCallback(_currentMaterialTag_OnDataChanged);
            }
            if (_currentOptionTag != null)
            {
                _currentOptionTag.OnDataChanged += new DataChangeCallback(_currentOptionTag_OnDataChanged);
            }
        }

        RobApi2Connection RobApi2Connection
        {
            get
            {
                return _controller.RobApi2Connection;
            }
        }

        /// <summary>
        /// Peeks at one queue position. The first five return parameters are parsed in order into
        /// the JobData constructor. A non-success result gives null, and a non-numeric parameter
        /// makes Int32.Parse throw.
        /// </summary>
        public IJobData GetJob(int nQueuePos)
        {
            IPcpResponse pcpResponse = _paint.PaintCommands.ExecutePCPCommand(PaintCommandIds.JobQueuePeek, new[] { nQueuePos });
            if (pcpResponse.Result == PaintCommandResult.Success)
            {
               
                RW5.JobData data = new RW5.JobData(_paint, Int32.Parse(pcpResponse.ReturnParameters[0]), Int32.Parse(pcpResponse.ReturnParameters[1]), Int32.Parse(pcpResponse.ReturnParameters[2]), Int32.Parse(pcpResponse.ReturnParameters[3]), Int32.Parse(pcpResponse.ReturnParameters[4]));
                return data;
            }
            return null;
        }

        /// <summary>
        /// Argument layout is program, material, option, two zeros, quantity, zero, then ID. Append
        /// sends only the first six, and Insert puts Position where this puts ID. Only this method
        /// catches exceptions, logging them and returning false.
        /// </summary>
        public bool ModifyJob(IJobData job)
        {
            try
            {
                return SendPcpCommand(PaintCommandIds.JobQueueModify, new[] {job.Program, job.Material, job.Option, 0, 0, job.Quantity, 0, job.ID});
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
            return false;
            
        }

        public bool Delete(IJobData job)
        {
            return SendPcpCommand(PaintCommandIds.JobQueueDelete, new[] {job.ID});
        }

        public bool Append(IJobData job)
        {
            return SendPcpCommand(PaintCommandIds.JobQueueAppend, new[] { job.Program, job.Material, job.Option, 0, 0, job.Quantity});
        }

        public bool Erase()
        {
            return SendPcpCommand(PaintCommandIds.JobQueueErase);
        }

        public bool Insert(IJobData job)
        {
            return SendPcpCommand(PaintCommandIds.JobQueueInsert, new[] { job.Program, job.Material, job.Option, 0, 0, job.Quantity, 0, job.Position});            
        }

        public bool Shift()
        {
            return SendPcpCommand(PaintCommandIds.JobQueueShift);            
        }

        /// <summary>
        /// Returns true only for a non-null response whose result is Success. Calls without
        /// arguments pass an empty array through params.
        /// </summary>
        private bool SendPcpCommand(PaintCommandIds paintCommand, params int[] args)
        {
            IPcpResponse pcpResponse = _paint.PaintCommands.ExecutePCPCommand(paintCommand, args);
            return pcpResponse != null && pcpResponse.Result == PaintCommandResult.Success;
        }        

        /// <summary>
        /// Builds a local object only; nothing is sent to the controller. The last argument is 0,
        /// the slot GetQueue fills with the entry id.
        /// </summary>
        public IJobData CreateJobData(int program, int material, int option, int quantity)
        {
            return new RW5.JobData(_paint, program, material, option, quantity, 0);
        }

        /// <summary>
        /// Null until the first fetch. After that it is only ever replaced as a whole list, never
        /// edited in place.
        /// </summary>
        private List<IJobData> _queue;

        /// <summary>
        /// Once a list is cached, it is returned without refetching; it is refreshed only through
        /// the QueueChanged path. An exception thrown by the first fetch surfaces from Wait as an
        /// AggregateException.
        /// </summary>
        public IList<IJobData> Queue
        {
            get
            {
                if (_queue == null)
                {
                    // The wait is capped at 3000 ms, so on a slow connection this can return an
                    // empty list; GetQueue assigns an empty list before its first await when none
                    // exists yet.
                    Task.Run(() => GetQueue()).Wait(3000);
                }                
                return _queue;
            }
        }

        /// <summary>
        /// Each entry is built with option 0 and the entry id in the last slot. The option in
        /// cached jobs therefore does not reflect the controller.
        /// </summary>
        private async Task<List<IJobData>> GetQueue()
        {                
            // The field is replaced only after the fetch completes, so readers of Queue during a
            // refresh see the previous list rather than a partly filled one.
            var queue = new List<IJobData>();
            if (_queue == null)
            {
                _queue = new List<IJobData>();
            }
            var queueEntries = await RobApi2Connection.Paint.JobQueue.GetQueueAsync();            
            foreach (var item in queueEntries)
            {
                queue.Add(new RW5.JobData(_paint, item.ProgramIndex, item.MaterialIndex, 0, item.Quantity, item.Id));   
            }
            _queue = queue;
            return queue;
        }     
   
        /// <summary>
        /// Returns null when the tag is missing, when its value is null, or when no loaded module
        /// matches the name.
        /// </summary>
        public IModule Module
        {
            get
            {
                if (_currentProgramModuleTag != null)
                {
                    object moduleName = _currentProgramModuleTag.Value;
                    if (moduleName != null)
                    {
                        return this.GetModule(moduleName.ToString());
                    }                    
                }
                return null;                
            }
        }      
    
        /// <summary>
        /// -1 is the "no program" sentinel that makes GetProgram return null. For example, a tag
        /// value of 3 yields `RW5.Program(3, ...)`. A non-integer value throws here because, unlike
        /// Option, this property has no catch.
        /// </summary>
        public IProgram Program
        {
            get
            {
                int programid = -1;
                if (_currentProgramIndexTag != null)
                {
                    object value = _currentProgramIndexTag.Value;
                    if (value != null)
                    {
                        programid = Int32.Parse(value.ToString());
                    }
                }        
                return GetProgram(programid);
            }
        }
       
        public IMaterial Material
        {
            get
            {
                int materialid = -1;
                if (_currentMaterialTag != null)
                {
                    object value = _currentMaterialTag.Value;
                    if (value != null)
                    {
                        materialid = Int32.Parse(value.ToString());
                    }
                }
                return GetMaterial(materialid);
            }
        }
                   
        /// <summary>
        /// Returns 0 when the tag is missing, null or unparsable, so a real option 0 cannot be told
        /// apart from a failure.
        /// </summary>
        public int Option
        {
            get
            {
                try
                {
                    if (_currentOptionTag != null && _currentOptionTag.Value != null)
                    {
                        return Int32.Parse(_currentOptionTag.Value.ToString());
                    }
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);
                }
                return 0;
            }
        }
          
        /// <summary>
        /// The alias is looked up with the "Program" key indexer, while GetMaterial asks
        /// AliasMapping by type and index.
        /// </summary>
        private IProgram GetProgram(int index)
        {
            if (index != -1)
            {                
                return new RW5.Program(index, _paint.AliasMapping["Program"]);
            }            
            return null;
        }        

        /// <summary>
        /// Quotes are stripped and ".mod" is appended, then names are compared lowercased. For
        /// example, `"Main"` becomes `Main.mod` and matches a module named `MAIN.MOD`. The first
        /// match in `_paint.Modules` wins.
        /// </summary>
        private IModule GetModule(string name)
        {
            name = name.Replace("\"", "");
       
            if (!string.IsNullOrEmpty(name))
            {
                name = name + ".mod";
                foreach (IModule module in _paint.Modules)
                {
                    if (module.Name.ToLower() == name.ToLower())
                    {
                        return module;
                    }
                }
            }
            return null;
        }

        private IMaterial GetMaterial(int index)
        {
            if (index != -1)
            {                
                string alias = _paint.AliasMapping.GetAlias(typeof(IMaterial), index);
                return new RW5.Material(index, alias);
            }            
            return null;
        }
        #region ProductionLog

        /// <summary>
        /// Production logging is not available through this class. Both the getter and
        /// SetProductionLog throw NotSupportedException on every call.
        /// </summary>
        public bool IsProductionLogRunning
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }

        public void SetProductionLog(bool run)
        {
            throw new System.NotSupportedException();
        }
      
        #endregion

        /// <summary>
        /// The tag argument is ignored and Option is read again, so subscribers receive the tag's
        /// value at the moment of reading. Nothing is raised when no one is subscribed.
        /// </summary>
        void _currentOptionTag_OnDataChanged(IDataServerTag tag)
        {
            if (OptionChanged != null)
            {
                OptionChanged(this, this.Option);
            }
        }

        /// <summary>
        /// Reads Material again, which builds a new Material object for each change, or passes null
        /// when the index is -1.
        /// </summary>
        void _currentMaterialTag_OnDataChanged(IDataServerTag tag)
        {
            if (MaterialChanged != null)
            {
                MaterialChanged(this, this.Material);
            }
        }

        /// <summary>
        /// Reads Module again, so a module name with no matching loaded module is reported as null.
        /// </summary>
        void _currentProgramModuleTag_OnDataChanged(IDataServerTag tag)
        {
            if (ProgramModuleChanged != null)
            {
                ProgramModuleChanged(this, this.Module);
            }
        }

        /// <summary>
        /// Reads Program again; a null tag value reaches subscribers as a null program.
        /// </summary>
        void _currentProgramIndexTag_OnDataChanged(IDataServerTag tag)
        {
            if (ProgramChanged != null)
            {
                ProgramChanged(this, this.Program);
            }
        }

        /// <summary>
        /// Backing delegate kept separately so the add and remove accessors can detect the first
        /// and last subscriber.
        /// </summary>
        private event QueueChangedEventHandler _queueChanged;
        public event QueueChangedEventHandler QueueChanged
        {
            add
            {
                // Only the first subscriber triggers registration with the controller; later ones
                // are just added to the delegate.
                if (_queueChanged == null || _queueChanged.GetInvocationList().Count() == 0)
                {
                    _queueChanged += value;
                    // Registration runs in the background and is not awaited; once it is in place
                    // the queue is read again and reported, so a change made meanwhile is not lost.
                    Task.Run(async () =>
                    {
                        await RobApi2Connection.Paint.JobQueue.AddHandlerToChangedEvent(JobQueueChanged);
                        await GetQueue();
                        FireJobQueueChanged();
                    });
                }
                else
                {
                    _queueChanged += value;
                }
            }
            remove
            {
                // When the last subscriber leaves, the controller handler is removed in a
                // background task that is not awaited.
                _queueChanged -= value;
                if (_queueChanged == null || _queueChanged.GetInvocationList().Count() == 0)
                {
                    Task.Run(async () =>
                    {
                        await RobApi2Connection.Paint.JobQueue.RemoveHandlerToChangedEvent(JobQueueChanged);                        
                    });
                }
            }
        }

        /// <summary>
        /// The event arguments are ignored and the whole queue is fetched again on the thread pool.
        /// QueueChanged is then raised from that thread, not the caller's.
        /// </summary>
        private void JobQueueChanged(object sender, QueueChangedEventArgs e)
        {
            Task.Run(async () =>
            {
                await GetQueue();
                FireJobQueueChanged();
            });            
        }

        /// <summary>
        /// Called only after GetQueue has completed, so Queue returns the newly cached list without
        /// blocking on another fetch.
        /// </summary>
        private void FireJobQueueChanged()
        {
            if (_queueChanged != null)
            {
                _queueChanged(this, this.Queue);
            }
        }

      
    }
}
