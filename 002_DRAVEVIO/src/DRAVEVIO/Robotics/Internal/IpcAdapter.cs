namespace DRAVEVIO.Robotics.Internal
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.ComponentModel;
	#region ipc protocol
	/// <summary>
	/// Interface for the inter process communication between a local client and the controller
	/// </summary>
	public interface IIpcAdapter : IDisposable
	{
		/// <summary>
		/// Get the maximum package size allowed for this OS
		/// </summary>
		/// <returns>Returns the max package size for this OS</returns>
		int GetMaxPackageSize();
		/// <summary>
		/// Get the maximum message size allowed by the IpcAdapter
		/// </summary>
		/// <returns>Returns the max message size</returns>
		int GetMaxMessageSize();
		/// <summary>
		/// Get the queue name for a given IpcAdapter id
		/// </summary>
		/// <param name="id">The id, signed 16 bit</param>
		/// <returns>A string containing the queue name</returns>
		string GetQueueName(short id);
		/// <summary>
		/// Get an id for a queue
		/// </summary>
		/// <param name="name">The queue name</param>
		/// <returns>A queue ID for this queue name</returns>
		short GetQueueId(string name);
		/// <summary>
		/// Creates an IpcAdapter queue which can be used for bi dir comm.
		/// </summary>
		/// <param name="name">A unique identifier for this queue</param>
		/// <param name="queueSize">Number of messages in the queue</param>
		/// <param name="messageSize">Message size. Note the messageSize is the entire message size. The total message size 
		/// is message size + header size, use private RobotApi.Desktop.GetMaxMessageSize()</param>
		/// <returns>The id of the created queue</returns>
		short CreateQueue(string name, short queueSize, short messageSize);
		/// <summary>
		/// Delete an IpcAdapter queue
		/// </summary>
		/// <param name="id">The queue id</param>
		void DeleteQueue(short id);
		/// <summary>
		/// Receive a message
		/// </summary>
		/// <param name="timeout">Timeout for this receive, in milliseconds</param>
		/// <param name="id">The queue id</param>
		/// <param name="buffer">The message buffer byte[] of MaxMessageSize</param>
		/// <param name="size">The number of bytes received, including message headers</param>
		/// <param name="senderId">The Id of the sender to this queue</param>
		/// <param name="cmd">Used to identify the type of message, and command</param>
		/// <param name="msgType">Contains what service created this message, e.g. IOBus</param>
		/// <param name="userDef">User defined space</param>
		/// <param name="userData">userData integer part of message, typically related to the msgId</param>
		void Receive(int timeout, short id, out 
			byte[] buffer, out int size, out short senderId, out short cmd, out
			short msgType, out short userDef, out int userData);

		/// <summary>
		/// Sends the whole buffer.
		/// </summary>
		void Send(short id, short destinationId, byte[] buffer, short command,
			short type, short userDef, int userData);

		/// <summary>
		/// Sends only the first length bytes of the buffer.
		/// </summary>
		void Send(short id, short destinationId,
			byte[] buffer, int length, short command,
			short type, short userDef, int userData);
	}
	#endregion

	#region RMMP
	/// <summary>
	/// This is not meant to be used, this is a internal mechanism for reserving resources to a client
	/// from a specific client
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum MastershipResource
	{
		/// <summary>
		/// This value is not meant to be used standalone.
		/// </summary>
		Undefined = 0,
		/// <summary>
		/// This value is not meant to be used standalone.
		/// </summary>
		Rapid = 0x00000001,
		/// <summary>
		/// This value is not meant to be used standalone.
		/// </summary>
		Configuration = 0x00000002,
		/// <summary>
		/// This value is not meant to be used standalone.
		/// </summary>
		Motion = 0x00000004,
		/// <summary>
		/// A single bit, like the other resources, so resources can be combined bitwise.
		/// </summary>
		InfoStream = 0x00000008,
		/// <summary>
		/// This value is not meant to be used standalone.
		/// </summary>
		All = 0x0000000A
	}

	/// <summary>
	/// Represents the mastership
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum MastershipStatus
	{
		/// <summary>
		/// Represents no mastership
		/// </summary>
		None,
		/// <summary>
		/// Represents that someone else has mastership
		/// </summary>
		Remote,
		/// <summary>
		/// Represents that this robotapi has mastership
		/// </summary>
		Local,
		/// <summary>
		/// Represents that the mastership is taken by a component internal to the controller (remote FC, TPU). This
		/// takes presedence over the other types of mastership.
		/// </summary>
		Internal
	}

	/// <summary>
	/// Represents mastership for rapid, configuration and motion, if true!!
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum RmmpStatus
	{
		/// <summary>
		/// No Mastership at all
		/// </summary>
		None,
		/// <summary>
		/// Mastership in rapid, motion or configuration --> modify
		/// </summary>
		Modify,
		/// <summary>
		/// Mastership in buffer execution (rapid only)
		/// </summary>
		Execute,
		/// <summary>
		/// Mastership pending for rapid, motion or configuration --> modify
		/// </summary>
		PendingModify
	}
	#endregion
}
