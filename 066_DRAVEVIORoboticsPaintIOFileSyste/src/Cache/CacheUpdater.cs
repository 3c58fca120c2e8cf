/*
 * Abstract engine behind a replica cache: it keeps the cache's update state and runs a full
 * synchronization pass, while subclasses decide what differs and how each difference is applied. A
 * pass lists every entry of the wrapped service from its root and hands that list to Compare. It
 * then runs the resulting Get, Update and Delete actions through the abstract Run... methods, and
 * calls UpdateCompleted only when no action failed. Start, Stop and Pause add the instance to
 * CacheUpdaterScheduler or remove it. CacheUpdaterThread runs one pass, and UpdateTime sets the
 * countdown shown by NextUpdate. Progress and failures are reported through the owning
 * CacheFileService's On... methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net.Sockets;
using System.Diagnostics;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    internal abstract class CacheUpdater
    {
        internal CacheFileService _cacheFileService;
        protected FileService _fileservice;
        /// <summary>
        /// Start time of the previous pass; MinValue until the first pass begins.
        /// </summary>
        private DateTime _lastRunTime = System.DateTime.MinValue;
        /// <summary>
        /// Cleared by Invalidate and before each Get, Update or Delete action; set true only at the
        /// end of a pass with no failed actions.
        /// </summary>
        private bool _isValid = false;
        private bool _cacheUpdateCompletedOnce = false;
        /// <summary>
        /// Set when a pass reaches its completion step; IsValid measures its 120 s offline rule
        /// from here.
        /// </summary>
        private DateTime _lastSuccessUpdate = DateTime.MinValue;
        /// <summary>
        /// Stays at -1 s until a pass has timed its action phase.
        /// </summary>
        private TimeSpan _timeToRun = TimeSpan.FromSeconds(-1);
        /// <summary>
        /// Seconds until the next pass: -1 means stopped or paused, 0 means run now.
        /// </summary>
        private double _nextUpdate = -1;
        private List<string> _exclusionFilter = new List<string>();
        /// <summary>
        /// Cleared only by Stop; a pass polls it between its steps and before each action, so a
        /// pass in progress ends at the next check.
        /// </summary>
        private bool _cacheUpdaterThreadRunning = true;
        private bool _isUpdating = false;
        /// <summary>
        /// Number of failures in the latest RunCacheActions; a nonzero count skips UpdateCompleted
        /// and leaves _isValid false.
        /// </summary>
        private int _cacheActionExceptionCount = 0;
        private bool _running;

        public CacheUpdater(FileService fileService, CacheFileService cacheFileService)
        {
            _cacheFileService = cacheFileService;
            _fileservice = fileService;
        }

        internal bool Running
        {
            get { return _running; }
            set { _running = value; }
        }

        internal DateTime LastSuccessUpdate
        {
            get { return _lastSuccessUpdate; }
        }

        internal DateTime LastRunTime
        {
            get { return _lastRunTime; }
        }

        public bool IsUpdateCompletedOnce
        {
            get { return _cacheUpdateCompletedOnce; }
        }
   
        public int NextUpdate
        {
            // The cast truncates, so 2.9 s shows as 2; -1 stays -1.
            get { return (int)_nextUpdate; }
        }

        public TimeSpan TimeToRun
        {
            get { return _timeToRun; }
        }

        public bool IsUpdating
        {
            get { return _isUpdating; }
        }

        public bool IsValid
        {
            get 
            {
                // Online, the cache is valid only after a first finished pass and with no
                // invalidation since.
                if (_fileservice.Connected == false)
                {
                    // Check if it has been a long time since the Cache was updated
                    TimeSpan timeSinceUpdate = DateTime.Now.Subtract(_lastSuccessUpdate);
                    if (_cacheUpdateCompletedOnce)
                    {
                        // Offline, a cache that has finished a pass counts as valid once more than
                        // 120 s have passed since its last completed pass. For example, 130 s
                        // after it, the cache is reported valid even if it was invalidated.
                        if (timeSinceUpdate.TotalSeconds > 120)
                        {
                            return true;
                        }
                        else
                        {
                            return _isValid;
                        }
                    }
                    else
                    {
                        // Before any finished pass _isValid is still false, because it is set true
                        // only alongside the completed flag, so a running first pass reports
                        // invalid and an idle one reports valid.
                        if (_isUpdating)
                        {
                            return _isValid;
                        }
                        else
                            return true;
                    }
                }
                else
                    return (_cacheUpdateCompletedOnce && _isValid);
            }
        }

        #region ICache

        public void Invalidate()
        {
            _isValid = false;
        }

        public void Stop()
        {
            // Also makes a pass in progress stop at its next check.
            _cacheUpdaterThreadRunning = false;
            CacheUpdaterScheduler.RemoveCache(this);
            _nextUpdate = -1;
        }

        /// <summary>
        /// Takes the cache off the schedule until Start. Unlike Stop, a pass that is running ends
        /// normally.
        /// </summary>
        public void Pause()
        {
            CacheUpdaterScheduler.RemoveCache(this);
            _nextUpdate = -1;
        }

        public void Start()
        {
            // Sets the flag back, so a stopped updater can run passes again.
            _cacheUpdaterThreadRunning = true;
            CacheUpdaterScheduler.AddCache(this);
            _nextUpdate = 0; // 0 = start now
        }

        public virtual void UpdateCache()
        {
            Log.InfoMessage(_cacheFileService.CacheId, "UpdateCache started: {0}, CacheId:{1}",DateTime.Now, _cacheFileService.CacheId);
            // lock(this) lets only one pass run at a time; a second call waits until the first
            // pass ends.
            lock (this)
            {
                try
                {
                    _isUpdating = true;
                    Stopwatch stopWatch = new Stopwatch();
                    stopWatch.Reset();
                    stopWatch.Start();

                    // This is the gap between the starts of two passes, for example 300 s for
                    // passes started 300 s apart, and zero for the first pass.
                    TimeSpan timeSinceLastUpdate = GetLastRunTime();
                    this._cacheFileService.OnCacheUpdateBeforeStart(new CacheBeforeStartEventArgs(timeSinceLastUpdate));

                    if (_cacheUpdaterThreadRunning)
                    {
                        Collection<FileSystemInfo> fileServiceInfo = GetFileServiceFileSystemInfo();
                        // When the listing is null, the comparison and the actions are skipped,
                        // but the steps below still mark the pass completed, with _isValid taken
                        // from the previous action count.
                        if (fileServiceInfo != null)
                        {
                            Log.DebugMessage(_cacheFileService.CacheId, "GetFileServiceFileSystemInfo returned with a count: {0}, CacheId: {1}", fileServiceInfo.Count, _cacheFileService.CacheId);

                            if (_cacheUpdaterThreadRunning)
                            {
                                CacheActionInfoCollection actionsCollection = this.Compare(fileServiceInfo).GetChaningActions();
                                Log.DebugMessage(_cacheFileService.CacheId, "Compare(fileServiceInfo) returned with a count: {0}, CacheId: {1}", actionsCollection.Count, _cacheFileService.CacheId);

                                if (_cacheUpdaterThreadRunning)
                                {
                                    _cacheFileService.OnCacheUpdateStart(new CacheUpdateStartEventArgs(timeSinceLastUpdate, actionsCollection));
                                    this.RunCacheActions(actionsCollection);
                                    // The subclass is told of completion only when every action
                                    // succeeded and no Stop arrived during the actions.
                                    if (_cacheActionExceptionCount == 0 && _cacheUpdaterThreadRunning)
                                        this.UpdateCompleted(fileServiceInfo);   
                                    stopWatch.Stop();
                                    this._timeToRun = stopWatch.Elapsed;
                                }

                                if (_cacheUpdaterThreadRunning)
                                {
                                    // Raising this also notifies the version log through
                                    // CacheFileService.
                                    _cacheFileService.OnCacheUpdateComplete(new CacheUpdateCompletedEventArgs(timeSinceLastUpdate, actionsCollection.GetChaningActions(), this._timeToRun));
                                }
                            }
                        }
                        // Reached by any pass that was not stopped, so the first completion and
                        // the success time are recorded even when actions failed.
                        if (_cacheUpdaterThreadRunning)
                        {
                            Log.InfoMessage(_cacheFileService.CacheId, "UpdateCache Completed: {0}, CacheId: {1}", DateTime.Now, _cacheFileService.CacheId);
                            this._cacheUpdateCompletedOnce = true;
                            _isValid = _cacheActionExceptionCount == 0 ? true : false;
                            _lastSuccessUpdate = DateTime.Now;
                        }
                    }   
                }
                catch (SocketException se)
                {
                    // A lost socket is only logged and raises no CacheUpdateException event. In
                    // every catch the pass is not counted as completed, and _isValid keeps its
                    // value.
                    Log.DebugMessage(_cacheFileService.CacheId, se.Message);
                    Log.ErrorMessage(_cacheFileService.CacheId, "Lost socket connection while updating cache - " + _cacheFileService.CacheId);
                }
                catch (IOException ex)
                {
                    // An IOException that wraps a SocketException is treated as a lost connection;
                    // any other IOException raises CacheUpdateException.
                    SocketException se = ex.InnerException as SocketException;
                    if (se != null)
                    {
                        Log.ErrorMessage(_cacheFileService.CacheId, "Lost socket connection while updating cache. - " + _cacheFileService.CacheId);
                    }
                    else
                    {
                        Log.ErrorMessage(_cacheFileService.CacheId, "An IOException occurred while updating cache - " + _cacheFileService.CacheId, ex);
                        _cacheFileService.OnCacheUpdateException(new CacheUpdateExceptionEventArgs(_cacheUpdaterThreadRunning, ex));
                    }
                }
                catch (Exception ex)
                {
                    Log.ErrorMessage(_cacheFileService.CacheId, "CacheUpdater thread caught an exception - Unable to replicate", ex);
                    _cacheFileService.OnCacheUpdateException(new CacheUpdateExceptionEventArgs(_cacheUpdaterThreadRunning, ex));
                }
                finally
                {
                    // Cleared whether the pass finished, was stopped or threw.
                    _isUpdating = false;
                }
            }
        }

        public void AddExclusionFilter(string directory)
        {
            _exclusionFilter.Add(directory);
        }

        #endregion

        #region private

        private TimeSpan GetLastRunTime()
        {
            if (_lastRunTime != DateTime.MinValue)
            {
                TimeSpan rt = DateTime.Now.Subtract(_lastRunTime);
                _lastRunTime = System.DateTime.Now;
                return rt;
            }
            _lastRunTime = System.DateTime.Now;
            return TimeSpan.Zero;
        }

		/// <summary>
        /// Runs all actions and writes a log for each of them
        /// </summary>
        /// <param name="actions"></param>
        protected void RunCacheActions(CacheActionInfoCollection actions)
        {
            // Reset so that the count covers only this run of actions.
            _cacheActionExceptionCount = 0;
            Stopwatch stopWatch = new Stopwatch();

            foreach (CacheActionInfo action in actions)
            {
                try
                {
                    if (action.Actions == CacheAction.None)
                    {
                        continue;
                    }

                    if (this.InExclusionFilter(action))
                    {
                        Log.DebugMessage(_cacheFileService.CacheId,"InExclusionFilter returned true on path:{0}, CacheId:{1}",action.FileSystemInfo.Path,_cacheFileService.CacheId);
                        continue;
                    }

                    // A Stop ends the loop before the next action; actions already applied stay in
                    // place.
                    if (this._cacheUpdaterThreadRunning == false)
                    {
                        break;
                    }
                    _cacheFileService.OnCacheFileUpdateStart(new CacheFileUpdateStartEventArgs(action.FileSystemInfo, action.Actions));

                    stopWatch.Reset();
                    stopWatch.Start();

                    if (action.Actions == CacheAction.Get)
                    {
                        // Cleared before the files are touched, so readers see the cache as
                        // invalid while it changes.
                        _isValid = false;
                        Log.DebugMessage(_cacheFileService.CacheId,"RunGetAction on path:{0}, CacheId:{1}",action.FileSystemInfo.Path,_cacheFileService.CacheId);
                        this.RunGetAction(action.FileSystemInfo);
                    }
                    if (action.Actions == CacheAction.Update)
                    {
                        _isValid = false;
                        Log.DebugMessage(_cacheFileService.CacheId,"RunUpdateAction on path:{0}, CacheId:{1}",action.FileSystemInfo.Path,_cacheFileService.CacheId);
                        this.RunUpdateAction(action.FileSystemInfo);
                    }
                    if (action.Actions == CacheAction.Delete)
                    {
                        _isValid = false;
                        Log.DebugMessage(_cacheFileService.CacheId,"RunDeleteAction on path:{0}, CacheId:{1}",action.FileSystemInfo.Path,_cacheFileService.CacheId);
                        this.RunDeleteAction(action.FileSystemInfo);
                    }

                    stopWatch.Stop();
                    _cacheFileService.OnCacheFileUpdateComplete(new CacheFileUpdateCompleteEventArgs(action.FileSystemInfo, action.Actions, stopWatch.Elapsed));
                }
                catch (Exception e)
                {
                    // A failing action is counted and logged, and the loop goes on with the next
                    // one; no completion event is raised for the failed action.
                    _cacheActionExceptionCount++;
                    Logging.Log.Msg(Logging.Log.Severity.Error, _cacheFileService.CacheId, "CacheAction {0} - {1} has threw an exception", action.Actions, action.FileSystemInfo.Name);
                    Logging.Log.Exception(e);
                }
            }
        }

        /// <summary>
        /// True when any entry of the updater's own filter covers the action's path; such actions
        /// are skipped without events.
        /// </summary>
        private bool InExclusionFilter(CacheActionInfo action)
        {
            foreach (string path in this._exclusionFilter)
            {
                if (FileSystemPath.InPath(path, action.FileSystemInfo.Path, SearchOption.AllDirectories))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any remote entry matches the local path by ComparePath; a linear scan per
        /// call.
        /// </summary>
        protected bool ExistInRemoteFileService(FileSystemInfo localInfo, Collection<FileSystemInfo> remoteInfo)
        {
            foreach (FileSystemInfo remote in remoteInfo)
            {
                if (remote.ComparePath(localInfo.Path))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the entry whose path matches in the given list. Equal LastModified and Size give
        /// None, any difference gives Update, and no match gives Get. For example, the same path
        /// with the same time but a size of 10 against 12 gives Update.
        /// </summary>
        protected CacheActionInfo GetActions(FileSystemInfo info, Collection<FileSystemInfo> fileSystemInfos)
        {
            foreach (FileSystemInfo fileSystemInfo in fileSystemInfos)
            {
                if (fileSystemInfo.ComparePath(info.Path))
                {
                    if (fileSystemInfo.LastModified == info.LastModified && fileSystemInfo.Size == info.Size)
                    {
                        return new CacheActionInfo(info, CacheAction.None);
                    }
                    else
                    {
                        return new CacheActionInfo(info, CacheAction.Update);
                    }
                }
            }
            return new CacheActionInfo(info, CacheAction.Get);
        }

        protected abstract void RunDeleteAction(FileSystemInfo fileSystemInfo);
        protected abstract void RunUpdateAction(FileSystemInfo fileSystemInfo);
        protected abstract void RunGetAction(FileSystemInfo fileSystemInfo);

        protected Collection<FileSystemInfo> GetFileServiceFileSystemInfo()
        {
            // Lists the whole tree from the root, with pattern "*" through all subdirectories, so
            // one pass sees every entry.
            return this._fileservice.GetDir("", "*", SearchOption.AllDirectories);
        }

        protected abstract CacheActionInfoCollection Compare(Collection<FileSystemInfo> remoteInfo);

        protected abstract void UpdateCompleted(Collection<FileSystemInfo> remoteInfo);

        internal void CacheUpdaterThread()
        {
            if (_cacheUpdaterThreadRunning)
            {
                // Shows 0 while this pass runs.
                _nextUpdate = 0;//Ordered to start upate now
                UpdateCache();
            }
            // Cleared after the pass, and also when no pass ran because the updater was stopped.
            Running = false;//Shows that the update loop is stopped
        }

        internal void UpdateTime(double timeToUpdateSec)
        {
            if (_cacheUpdaterThreadRunning)
            {
                //Time is set to -1 to indicate a stopped uppdater
                //This instance should not be in the list of scheduled updaters
                //But just in case...
                if (_nextUpdate != -1)
                {
                    _nextUpdate = timeToUpdateSec;
                }
            }
        }

        #endregion
    }
}
