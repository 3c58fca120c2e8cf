/*
 * Carries one IPC message: public header fields, a type and a destination, and a byte payload that
 * starts out empty. SetData stores the caller's array itself, while GetData returns a copy.
 * IpcQueue.Receive fills a message through Attach.
 */
using System;

namespace DRAVEVIO.Robotics.Controllers.Messaging
{
	public class IpcMessage
	{
		private int _destination;
		
		public int Sender;
		public int Cmd;
		public int UserDef;
		public int UserData;
		public IpcReturnType Status;
		private byte[] _data;
		
		public int Size
		{
			get
			{
				return _data.Length;
			}
		}
		
		/// <summary>
		/// Defaults to 1, and only Attach changes it.
		/// </summary>
		private int _type = 1;
		
		public int Type
		{
			get
			{
				return _type;
			}
		}
		
		public int Destination
		{
			get
			{
				return _destination;
			}
		}
		
		
		[System.Obsolete("IpcMessage(int Capacity) is deprecated, use default constructor IpcMessage() instead.")]
		public IpcMessage(int Capacity)
		{
			if (Capacity < 0)
			{
				throw new ArgumentOutOfRangeException("Capacity");
			}
			_data = new byte[Capacity];
		}

		public IpcMessage()
		{
			_data = Array.Empty<byte>();
		}

		/// <summary>
		/// A null array is ignored and the previous payload is kept.
		/// </summary>
		public void SetData(byte[] data)
		{
			if (data != null)
			{
				_data = data;
			}
		}
		
		
		/// <summary>
		/// Copies data.Length bytes from the start of the payload, so Array.Copy throws if the
		/// target is longer than the payload.
		/// </summary>
		internal void CopyData(byte[] data)
		{
			Array.Copy(_data, 0, data, 0, data.Length);
		}
		
		public byte[] GetData()
		{
		  	byte[] data = new byte[_data.Length];
		  	CopyData(data);
		  	return data;
		}
		
		
		[System.Obsolete("Capacity is deprecated.")]
		public int Capacity
		{
			get
			{
				return _data.Length;
			}
		}

		/// <summary>
		/// Returns the stored array itself, so writes through it change the message.
		/// </summary>
		public byte[] Data
		{
			get
			{
				return _data;
			}
		}
		
		
		/// <summary>
		/// Size always follows the attached array's length, and a null buff keeps the previous
		/// payload.
		/// </summary>
		internal void Attach(byte[] buff, int sender, int size, int cmd, short type, int userdef, int userdata)
		{
			SetData(buff);
			Sender = sender;
			Cmd = cmd;
			_type = type;
			UserDef = userdef;
			UserData = userdata;
		}		
	}
}
