/*
 * Manages a controller's interprocess message queues, listing, looking up, creating and deleting
 * them and turning slot information into IpcQueue objects. Queue listings come from a controller
 * adapter built in the constructor, are read under a lock and are copied into IPCSlot values. The
 * size, id and name queries go to the IPC adapter of the internal controller instead. Those
 * queries trace failures and return -1 or an empty string rather than throwing. GetQueue confirms
 * that a queue exists before searching the slot list.
 */
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Messaging;
using Adapters;
using DRAVEVIO.Robotics.Controllers.Internal;
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.Messaging
{
public class Ipc: SDKBase
{
	
	[Obsolete("IPC_MAXMSGSIZE is deprecated, please use GetMaximumMessageSize() instead", false)]	public const int IPC_MAXMSGSIZE=444;
	private DRAVEVIO.Robotics.Controllers.Internal.ControllerInternal _controller;
	
	internal Ipc(Url ControllerUrl, DRAVEVIO.Robotics.Controllers.Internal.ControllerInternal controller)
	{
			_controller = controller;
			_adaptCtrl  = new Adapters.ControllerAdapter(controller, ControllerUrl);
	}
	
	[Obsolete("MaxMessageSize is deprecated, please use GetMaximumMessageSize() instead")]	public static int MaxMessageSize {
		get {
			return IPC_MAXMSGSIZE;
		}
	}
	
	/// <summary>
	/// A fixed value that does not depend on the controller, unlike GetMaximumPackageSize, which
	/// asks the adapter.
	/// </summary>
	[Obsolete("MaxPackageSize is deprecated, please use GetMaximumPackageSize() instead.")]	public static int MaxPackageSize {
		get {
			return 5000;
		}
	}
	
	private const int InvalidNo = -1;
	private Adapters.ControllerAdapter _adaptCtrl;
	/// <summary>
	/// Serializes the slot queries made by GetIpcSlots on this instance.
	/// </summary>
	private object _lock = new Object();
	
	/// <summary>
	/// Builds new IpcQueue objects, one per slot, on every read, and returns an empty array when
	/// there are no slots.
	/// </summary>
	public IpcQueue[] Queues {
		get {
			IpcQueue[] ret = Array.Empty<IpcQueue>();
			IPCSlot[] slots = GetIpcSlots();
			if(slots != null) {
				if(slots.Length > 0) {
					ret = new IpcQueue[slots.Length];
					for(int i = 0; i < slots.Length; i++) {
						IPCSlot slot = slots[i];
						ret[i] = new IpcQueue(_controller, slot.Name, slot.Id, slot.QueueSize, slot.MaxMsgSize, slot.Accessible);
					}
				}
			}
			return ret;
		}
	}
	
	[Obsolete("GetMaxPackageSize is deprecated, please use GetMaximumPackageSize() instead", false)]	public int GetMaxPackageSize
	{
		get
		{
			int packageSize = -1;
			try
			{
				packageSize = GetIpcAdapter().GetMaxPackageSize();
			}
			catch (Exception e)
			{
				CapiDebug.TraceException(e, "[Ipc.GetMaxPackageSize]");
			}
			return packageSize;
		}
	}
	
	public int GetMaximumMessageSize()
	{
			// A result of -1 means the adapter call failed; the exception is traced, not rethrown.
			int messageSize = -1;
			try
			{
				messageSize = GetIpcAdapter().GetMaxMessageSize();
			}
			catch (Exception e)
			{
				CapiDebug.TraceException(e, "[Ipc.GetMaximumMessageSize]");
			}
			return messageSize;
	}

	public int GetMaximumPackageSize()
	{
			int packageSize = -1;
			try
			{
				packageSize = GetIpcAdapter().GetMaxPackageSize();
			}
			catch (Exception e)
			{
				CapiDebug.TraceException(e, "[Ipc.GetMaximumPackageSize]");
			}
			return packageSize;
	}
			
	public IpcQueue CreateQueue(string name, int capacity, int msgSize)
	{
			IpcQueue result=null;		
			DRAVEVIO.Robotics.Controllers.Internal.IIpcAdapter ipcAdapter = GetIpcAdapter();
			// The name, a duplicate name, the capacity and the size are all checked before the
			// adapter is asked to create anything. Exists itself queries the adapter, and the size
			// limit is queried again on every call.
			if (string.IsNullOrEmpty(name) || Exists(name))
			{
				throw new ArgumentException("Invalid queue name " + name, "name");
			}
			if (!(capacity > 0))
			{
				throw new ArgumentException(string.Format("Invalid capacity {0}", capacity), "capacity");
			}
			// If GetMaximumMessageSize fails it returns -1, so every msgSize is rejected.
			if (!(msgSize > 0 && msgSize <= GetMaximumMessageSize()))
			{
				throw new ArgumentException(string.Format("Invalid message size {0}", msgSize), "msgSize");
			}
			int Id = ipcAdapter.CreateQueue(name, (short)capacity, (short)msgSize);		
			// An id of zero or less leaves the result null instead of throwing.
			if (Id > 0)
			{
				result = new IpcQueue(_controller, name, Id, capacity, msgSize, true);
			}
			return result;
	}
	
	public void DeleteQueue(int id)
	{
			// Zero passes this check, and only negative ids are rejected.
			if (id<0)
			{
				throw new ArgumentException("id");	
			}		
			GetIpcAdapter().DeleteQueue((short)id);
	}
	
	public bool Exists(string name)
	{
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException("name");
			}
			DRAVEVIO.Robotics.Controllers.Internal.IIpcAdapter ipcAdapter = GetIpcAdapter();
			// Any exception from the id lookup, whatever its cause, is read as a missing queue.
			bool exists = true;
			try
			{
				ipcAdapter.GetQueueId(name);
			}
			catch
			{
				exists = false;
			}
			return exists;
	}
	
	public int GetQueueId(string name)
	{		
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException("name");
			}
			int queueId;
			try
			{
				queueId = GetIpcAdapter().GetQueueId(name);
			}
			catch (Exception ex)
			{
				CapiDebug.TraceException(ex, "[Ipc.GetQueueId(string name)]");
				// InvalidNo (-1) is the value GetQueue tests for when it rejects unknown names.
				queueId = InvalidNo;
			}
			return queueId;
		}

	public string GetQueueName(int id)
	{
			if (id < 0)
			{
				throw new ArgumentException("id");
			}
			string queueName;
			try
			{
				queueName = GetIpcAdapter().GetQueueName((short)id);
			}
			catch (Exception ex)
			{
				CapiDebug.TraceException(ex, "[Ipc.GetQueueName(int Id)]");
				queueName = string.Empty;
			}
			return queueName;
	}
	
	public IpcQueue GetQueue(string name)
	{
			IpcQueue ipcQueue = null;
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException("name");
			}
			if (GetQueueId(name) == InvalidNo)
			{
				throw new ArgumentException("name");
			}
			// The slot list is fetched again after the id check, so a queue that disappears in
			// between yields null rather than an exception.
			IPCSlot[] slots = GetIpcSlots();
			if (slots != null && slots.Length != 0)
			{
				foreach (IPCSlot slot in slots)
				{
					if (slot.Name == name)
					{
						ipcQueue = new IpcQueue(_controller, slot.Name, slot.Id, slot.QueueSize, slot.MaxMsgSize, slot.Accessible);
						break;
					}
				}
			}
			return ipcQueue;
	}
	
	public IpcQueue GetQueue(int id)
	{
			IpcQueue result = null;
			if (id < 0)
			{
				throw new ArgumentException("id");
			}
			// An empty name from GetQueueName means the lookup failed, so the id is rejected.
			if (string.IsNullOrEmpty(GetQueueName(id)))
			{
				throw new ArgumentException("id");
			}
			IPCSlot[] slots = GetIpcSlots();
			if (slots != null && slots.Length != 0)
			{
				foreach (IPCSlot slot in slots)
				{
					if (slot.Id == id)
					{
						result = new IpcQueue(_controller, slot.Name, slot.Id, slot.QueueSize, slot.MaxMsgSize, slot.Accessible);
						break;
					}
				}
			}
			return result;
	}
	
	/// <summary>
	/// Always the internal controller's adapter, not the _adaptCtrl built in the constructor.
	/// </summary>
	internal DRAVEVIO.Robotics.Controllers.Internal.IIpcAdapter GetIpcAdapter()
	{
		return _controller.ControllerAdapter;
	}

	/// <summary>
	/// Copies each slot info field by field into a new IPCSlot, keeping list order; an empty list
	/// gives an empty array.
	/// </summary>
	private IPCSlot[] CreateSlots(List<Adapters.IpcSlotInfo> list)
	{
		IPCSlot[] ret = new IPCSlot[list.Count];
		for(int i = 0; i < list.Count; i++) {
			ret[i] = new IPCSlot(list[i].slotName, list[i].slotId, list[i].queueSize, list[i].maxMessageSize, list[i].remoteAccessible); 
		}
		return ret;
	}

	private IPCSlot[] GetIpcSlots()
	{
		lock (_lock)
		{						
			List<Adapters.IpcSlotInfo> list = _adaptCtrl.GetSlotInformation();
			return CreateSlots(list);
		}
	}
}

}
