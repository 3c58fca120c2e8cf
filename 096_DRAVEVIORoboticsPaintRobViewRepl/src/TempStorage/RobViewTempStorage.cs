/*
 * Keeps one shared object that tracks every replica announced by the replica factory and gathers
 * their temp-storage files. The factory's created/removed event adds a replica to or removes it
 * from a static list and subscribes to or unsubscribes from that replica's TempStorageChanged,
 * which is re-raised from here. When the plant structure reports that an element connected, the
 * files of that element marked for notification are collected and raised through Notify. Publish,
 * DiscardWork and GetFile find replicas by case-insensitive name, and the methods here lock the
 * list itself while reading or changing it. Both subscriptions are made in the private
 * constructor, so replicas announced before the first read of Current are not seen.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.TempStorage;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using System.Threading;

// Handles a list of files that are in local cache and should be replicated when the machine gets online.
namespace DRAVEVIO.Robotics.Paint.RobView.Replica.TempStorage
{
	public class RobViewTempStorage
    {
        /// <summary>
        /// Created on the first read of Current and reused afterwards.
        /// </summary>
        private static RobViewTempStorage m_current;
    	/// <summary>
    	/// Static list of tracked replicas; it is also the object every method here locks on.
    	/// </summary>
    	private static List<RobViewReplica> _robviewReplicas = new List<RobViewReplica>();
    	/// <summary>
    	/// Its ElementConnected event drives the Notify event.
    	/// </summary>
    	private PlantStructureHandler _plantStructureHandler = new PlantStructureHandler();
        private EventHandler<TempStorageNotifyEventArgs> m_notify;
        private EventHandler<TempStorageChangedEventArgs> m_tempStorageChanged;

        public static RobViewTempStorage Current
        {
            get
            {
                if (m_current == null)
                {
                    m_current = new RobViewTempStorage();
                }
                return m_current;
            }
        }

    	public event EventHandler<TempStorageNotifyEventArgs> Notify
        {
    		add
            {
                EventHandler<TempStorageNotifyEventArgs> snapshot;
    			EventHandler<TempStorageNotifyEventArgs> found = m_notify;
                // Lock-free add: combine the handler with a snapshot and install it only if the
                // field still holds that snapshot; if another thread changed the field in between,
                // retry with the value CompareExchange returned.
                do
                {
                    snapshot = found;
                    EventHandler<TempStorageNotifyEventArgs> desired = (EventHandler<TempStorageNotifyEventArgs>)Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<EventHandler<TempStorageNotifyEventArgs>>(ref this.m_notify, desired, snapshot);
                }
                while ((object)found != (object)snapshot);
            }
    		remove
            {
    			EventHandler<TempStorageNotifyEventArgs> found = this.m_notify;
                EventHandler<TempStorageNotifyEventArgs> snapshot;
                do
                {
                    snapshot = found;
                    // Same compare-and-swap retry as add, using Delegate.Remove.
                    EventHandler<TempStorageNotifyEventArgs> desired = (EventHandler<TempStorageNotifyEventArgs>)Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<EventHandler<TempStorageNotifyEventArgs>>(ref this.m_notify, desired, snapshot);
                }
                while ((object)found != (object)snapshot);
            }
		}

    	public event EventHandler<TempStorageChangedEventArgs> TempStorageChanged
        {
    		add
            {
    			EventHandler<TempStorageChangedEventArgs> snapshot;
                EventHandler<TempStorageChangedEventArgs> found = m_tempStorageChanged;
                do
                {
                    snapshot = found;
                    EventHandler<TempStorageChangedEventArgs> desired = (EventHandler<TempStorageChangedEventArgs>)Delegate.Combine(snapshot, value);
                    // Same compare-and-swap pattern as Notify, for the forwarded change event.
                    found = Interlocked.CompareExchange<EventHandler<TempStorageChangedEventArgs>>(ref this.m_tempStorageChanged, desired, snapshot);
                }
                while ((object)found != (object)snapshot);
            }
    		remove
            {
    			EventHandler<TempStorageChangedEventArgs> found = this.m_tempStorageChanged;
                EventHandler<TempStorageChangedEventArgs> snapshot;
                do
                {
                    snapshot = found;
                    EventHandler<TempStorageChangedEventArgs> desired = (EventHandler<TempStorageChangedEventArgs>)Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<EventHandler<TempStorageChangedEventArgs>>(ref this.m_tempStorageChanged, desired, snapshot);
                }
                while ((object)found != (object)snapshot);
            }
    	}

		/// <summary>
		/// Returns the live list that the other members lock on; no lock is taken and no copy is
		/// made here.
		/// </summary>
		internal static List<RobViewReplica> RobviewReplicasList
    	{
			get { return _robviewReplicas; }
    	}

    	private RobViewTempStorage()
    	{
			// The plant-structure and factory subscriptions are the only way the list and the
			// Notify event are fed.
			_plantStructureHandler.ElementConnected += new EventHandler<ElementConnectedEventArgs>(plantStructureHandler_ElementConnected);
            
            RobViewReplicaFactory.ReplicaCreatedOrRemoved += new EventHandler<ReplicaCreatedOrRemovedEventArgs>(RobViewReplicaFactory_ReplicaCreatedOrRemoved);
        }

        private void OnNotify(TempStorageNotifyEventArgs args)
        {
			if (m_notify != null)
			{
				m_notify(this, args);
			}
        }
        
        // Adds and removes replicas from robviewReplicas. Unregister/Register to the TempStorageChanged event
        void RobViewReplicaFactory_ReplicaCreatedOrRemoved(object sender, ReplicaCreatedOrRemovedEventArgs e)
        {
            if (e.Created)
            {
                // Created events with no replica are ignored.
                if (e.RobViewReplica != null)
                {
                    lock (_robviewReplicas)
                    {
						_robviewReplicas.Add(e.RobViewReplica);
                    }
                    
                    // Each tracked replica's change events are forwarded through
                    // TempStorage_TempStorageChanged.
                    e.RobViewReplica.TempStorage.TempStorageChanged += new EventHandler<TempStorageChangedEventArgs>(TempStorage_TempStorageChanged);
                }
            }
            else
            {
            	// A removal may carry the replica itself or only an id; in the second case the id
            	// is compared against replica names by GetReplica.
            	RobViewReplica robviewReplica = e.RobViewReplica;
            	if (robviewReplica == null && e.ReplicaId != null)
            	{
            		robviewReplica = GetReplica(e.ReplicaId) as RobViewReplica;
            	}
                
                lock (_robviewReplicas)
                {
					if (_robviewReplicas.Contains(robviewReplica))
                    {
						_robviewReplicas.Remove(robviewReplica);
                    }
                }
                
                if (robviewReplica != null)
                {
                    // A new delegate over the same target and method compares equal, so this
                    // unsubscribes the handler added on creation.
                    robviewReplica.TempStorage.TempStorageChanged -= new EventHandler<TempStorageChangedEventArgs>(TempStorage_TempStorageChanged);
                }
            }
        }

        private void TempStorage_TempStorageChanged(object sender, TempStorageChangedEventArgs e)
        {
            // Re-raises with this object as sender, so subscribers get the shared storage rather
            // than the replica's own temp storage.
            if (m_tempStorageChanged != null)
            {
                m_tempStorageChanged(this, e);
            }
        }
        
        // Gets all temp storage file info for all replicas.
        public List<RobViewTempStorageInfo> GetAll()
        {
            // Lists every file in every tracked replica's temp storage, searching from the root
            // across all subdirectories; the replica's Name goes into the info's replicaId slot.
            List<RobViewTempStorageInfo> list = new List<RobViewTempStorageInfo>();
			
			lock (_robviewReplicas)
			{
				foreach (RobViewReplica replica in _robviewReplicas)
				{
					IList<ITempStorageFile> files = replica.TempStorage.GetFiles("", "*.*", System.IO.SearchOption.AllDirectories);
					foreach (ITempStorageFile file in files)
					{
						list.Add(new RobViewTempStorageInfo(file.Path, replica.Machine.Name, replica.Name, file.Description));
					}
				}
			}
            
            return list;
        }

        // Gets a list entry with all ReplicatorElements and a count of the number of files in TempStorage.
		public Dictionary<ReplicatorElement, int> GetConnectedElementsFiles()
		{
			// Keys are the element kind, not the replica, so counts from several connected
			// replicas of the same kind overwrite each other: Controller replicas with 3 and then
			// 5 files leave Controller mapped to 5.
			Dictionary<ReplicatorElement, int> files = new Dictionary<ReplicatorElement, int>();

			int count = 0;
			lock (_robviewReplicas)
			{
				foreach (RobViewReplica robviewReplica in _robviewReplicas)
				{
					// Only replicas whose own Controller or IPS element is present and connected
					// are counted.
					if (ReplicaControllerConnected(robviewReplica) || ReplicaIpsConnected(robviewReplica))
					{
						count = robviewReplica.TempStorage.GetFiles("", "*.*", System.IO.SearchOption.AllDirectories).Count;
						// Replicas with empty temp storage add no entry.
						if (count > 0)
						{
							if (files.ContainsKey(robviewReplica.ReplicaElement))
							{
								files[robviewReplica.ReplicaElement] = count;
							}
							else
							{
								files.Add(robviewReplica.ReplicaElement, count); 
							}
						}
					}
				}
			}
			
            return files;
        }

        // Checks if the controller is online
        private bool ReplicaControllerConnected(RobViewReplica robviewReplica)
        {
			// True only for a Controller replica whose machine has a connected controller.
			return robviewReplica.ReplicaElement == ReplicatorElement.Controller && robviewReplica.Machine.Controller != null && robviewReplica.Machine.Controller.Connected;
        }

        // Checks if the IPS is online
        private bool ReplicaIpsConnected(RobViewReplica robviewReplica)
        {
			// True only for an IPS replica whose machine has a connected IPS.
			return robviewReplica.ReplicaElement == ReplicatorElement.IPS && robviewReplica.Machine.IPS != null && robviewReplica.Machine.IPS.Connected;
        }

        // Discard any work made and use the stored cache version.
        public void DiscardWork(string replicaName, string path)
        {
			// Deleting the temp copy leaves the replica's cached version as the current one.
			IReplica replica = GetReplica(replicaName);
			replica.TempStorage.DeleteFile(path);
        }

        // Publish the file which is in the tempStorage to the replica.
        public void Publish(string replicaName, string path)
        {
            // Publishing needs a RobViewReplica; an unknown name throws ReplicaException.
            RobViewReplica replica = GetReplica(replicaName) as RobViewReplica;
			if (replica == null)
			{
				throw new ReplicaException("ReplicaName do not exist");
			}
			// Only an Online file service gets the file saved; Offline and ConnectionFailure log
			// an operator error, and any other state does nothing.
			if (replica.GetFileServiceState() == FileServiceState.Online)
			{
                IFile file = replica.TempStorage.GetFile(path);
				if (replica.Save(path, file.GetReadStream(), true))
				{
					// The temp copy is removed only after a successful save, so after a failed
					// publish it is still there for a later attempt.
					DiscardWork(replicaName, path);
				}
				else
				{
					// RobViewReplica.Save can fail, inform the user of the outcome.
					Logger.Operator.LogErrorMessage(true, "Temp storage", "Error occued while trying to publish file, check connection to machine. \nSee internal log for more details");
				}
			}
			else if (replica.GetFileServiceState() == FileServiceState.Offline || replica.GetFileServiceState() == FileServiceState.ConnectionFailure)
			{
				Logger.Operator.LogErrorMessage(true, "Temp Storage", "Trying to publish files to a offline machine, this is not allowed. Check conection to machine then try again");
			}
        }

		public IFile GetFile(string replicaName, string path)
		{
			IReplica replica = GetReplica(replicaName);
			return replica.TempStorage.GetFile(path);
		}

        // Plant structure event handler for elements(controller/ips) connection.
		private void plantStructureHandler_ElementConnected(object sender, ElementConnectedEventArgs e)
		{
			// Stays empty when the element disconnected, so Notify is still raised, with no files.
			List<RobViewTempStorageInfo> list = new List<RobViewTempStorageInfo>();
			
			if (e.ElementConnected)
			{
				IList<ITempStorageFile> files = null;
				// The first non-null of Controller, Ips and FileServer decides whose temp storage
				// is read.
				if (e.Controller != null)
				{
					files = e.Controller.Replica.TempStorage.GetFiles("", "*.*", System.IO.SearchOption.AllDirectories);
				}
				else if (e.Ips != null)
				{
					files = e.Ips.Replica.TempStorage.GetFiles("", "*.*", System.IO.SearchOption.AllDirectories);
				}
                else if (e.FileServer != null)
                {
                    files = e.FileServer.Replica.TempStorage.GetFiles("", "*.*", System.IO.SearchOption.AllDirectories);
                }
				
				foreach (ITempStorageFile file in files)
				{
					// The cast assumes the temp storage returns TempStorageFile instances, which
					// carry the notify flag.
					if (((TempStorageFile)file).NeedNotify)
					{
						// Unlike GetAll, this uses the file's own ReplicaId and the machine taken
						// from the event.
						list.Add(new RobViewTempStorageInfo(file.Path, e.GetMachine().Name, file.ReplicaId, file.Description));
					}
				}
			}

			OnNotify(new TempStorageNotifyEventArgs(list));
		}

		private IReplica GetReplica(string replicaName)
		{
			// Names are matched after lowering both sides, so "Robot1" matches "ROBOT1"; the first
			// match wins and null is returned when nothing matches.
			lock (_robviewReplicas)
			{
				foreach (IReplica replica in _robviewReplicas)
				{
					if (replica.Name.ToLower() == replicaName.ToLower())
					{
						return replica;
					}
				}
			}

			return null;
		}
	}

}
