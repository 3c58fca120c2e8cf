/*
 * Holds one immutable description of an IPC slot: its name, id, queue size, maximum message size
 * and remote accessibility. Ipc builds these from slot information and copies them into IpcQueue
 * objects.
 */
using DRAVEVIO.Robotics.Controllers.Internal;


namespace DRAVEVIO.Robotics.Controllers.Messaging
{
	internal class IPCSlot
	{
		private string _name = string.Empty;
		/// <summary>
		/// The -1 and empty defaults are always overwritten by the class's only constructor.
		/// </summary>
		private int _id = -1;
		private int _qSize = -1;
		private int _maxMsgSize = -1;
		
		private bool _accessible;
		
		public string Name
		{
			get { return _name; }
		}
		
		public int Id
		{
			get { return _id; }
		}
		
		public int QueueSize
		{
			get { return _qSize; }
		}
		
		public int MaxMsgSize
		{
			get { return _maxMsgSize; }
		}
		
		public bool Accessible
		{
			get { return _accessible; }
		}
		
		public IPCSlot(string name, int id, int qSize, int maxSize, bool accessible) {
			_name = name;
			_id = id;
			_qSize = qSize;
			_maxMsgSize = maxSize;
			_accessible = accessible;
		}	
	}
}
