/*
 * Represents one controller IPC queue by its name, id, capacity, message size limit and remote
 * flag, and sends and receives messages through the internal controller's adapter. The largest
 * allowed payload is read from the adapter once in the constructor, and each send is checked
 * against it. Receive fills a caller-supplied IpcMessage and reports any failure as a timeout.
 */
using System;
using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.Messaging
{
	public class IpcQueue : SDKBase, IDisposable
	{
		private DRAVEVIO.Robotics.Controllers.Internal.ControllerInternal _controllerInternal;
		private string _name;
		private int _id;
		private int _capacity;
		private bool _remote;
		private int _msgSize;
		/// <summary>
		/// Read once at construction, so later changes on the controller are not seen by this
		/// queue.
		/// </summary>
		private int _maxPackageSize;

		public string QueueName
		{
			get
			{
				return _name;
			}
		}

		
		public int QueueId
		{
			get
			{
				return _id;
			}
		}
		
		public int Capacity
		{
			get
			{
				return _capacity;
			}
		}
		
		public int MessageSizeLimit
		{
			get
			{
				return _msgSize;
			}
		}
			
		public bool RemoteAccessible
		{
			get
			{
				return _remote;
			}
		}
		
		

		internal IpcQueue(DRAVEVIO.Robotics.Controllers.Internal.ControllerInternal controller, string Name, int Id, int Capacity, int MsgSize, bool Remote)
		{
			if (controller == null)
			{
				throw new ArgumentNullException("controller");
			}
			_controllerInternal = controller;
			_name = Name;
			_id = Id;
			_capacity = Capacity;
			_remote = Remote;
			_msgSize = MsgSize;
			// This adapter call runs on every construction, including each queue built by
			// Ipc.Queues and Ipc.GetQueue.
			_maxPackageSize = controller.ControllerAdapter.GetMaxPackageSize();
		}

		internal DRAVEVIO.Robotics.Controllers.Internal.ControllerInternal ControllerInternal
		{
			get
			{
				return _controllerInternal;
			}
		}
		
		public void Send(IpcMessage Message)
		{
				// Forwards the message's public header fields and its stored Data; Type and
				// Destination are not sent.
				Send(Message.Sender, Message.Cmd, Message.UserDef, Message.UserData, Message.Data);
		}
		
		public void Send(int Sender, int Cmd, int UserDef, int UserData, byte[] Data)
		{		
			if (Data == null)
			{
				throw new ArgumentNullException("Data");
			}
			if(Data.Length > int.MaxValue) {			
				throw new ArgumentOutOfRangeException("Data");
			}
			// Payloads longer than the package limit throw before reaching the adapter; for
			// example, with a limit of 5000, a 5001-byte payload fails.
			if (Data.Length > _maxPackageSize)
			{				
				throw new ArgumentOutOfRangeException("Data");
			}
			DRAVEVIO.Robotics.Controllers.Internal.IIpcAdapter ipcAdapter = ControllerInternal.ControllerAdapter;
			try
			{
				// Payloads above this queue's message size limit are sent with type 5 and all
				// others with type 1; for example, with a limit of 444, 445 bytes use 5.
				short type = (short)((Data.Length > _msgSize) ? 5 : 1);
				ipcAdapter.Send((short)Sender, (short)QueueId, Data, (short)Cmd, type, (short)UserDef, UserData);
			}
			catch (Exception e)
			{
				CapiDebug.TraceException(e, "[IpcQueue.Send()]");
				// The failure is traced and then rethrown with its original stack.
				throw;
			}
		}
		
		
		[System.Obsolete("Use Send(int Sender, int Cmd, int UserDef, int UserData, Byte[] Data) instead.")]
		public void Send(int Sender, int Cmd, int UserDef, int UserData, Byte[] Data, int Length)
		{
			Send(Sender, Cmd, UserDef, UserData, Data);
		}
		
		public IpcReturnType Receive(int Timeout, IpcMessage Msg)
		{			
			// Any exception from the adapter, not only a real timeout, is reported as Timeout.
			IpcReturnType result = IpcReturnType.Timeout;			
			if (Msg == null)
			{
				throw new ArgumentNullException("Msg");
			}
			try
			{			
				byte[] data;				
				int sender;
				int size;
				short type;
				short UserDef;
				short cmd;
				short UserData;				
				ControllerInternal.ControllerAdapter.Receive(Timeout, (short)QueueId, out data, out sender, out type, out cmd, out UserDef, out UserData, out size);
				Msg.Attach(data, type, sender, cmd, UserDef, UserData, size);
				result = IpcReturnType.OK;
			}
			catch
			{
				result = IpcReturnType.Timeout;
			}
			return result;
		}	
	}
}
