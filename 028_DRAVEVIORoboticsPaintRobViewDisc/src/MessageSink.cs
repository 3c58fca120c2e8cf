using System;
using System.Net;
using System.Threading;
using System.DirectoryServices;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Discovery;

namespace DRAVEVIO.Robotics.Paint.RobView.Discovery
{
	/// <summary>
	/// Listens on one port. It answers WhoIsThere with a reply to the asker and raises events for
	/// accepted messages.
	/// </summary>
	public class MessageSink : MessageSourceSinkBase
	{
		public delegate void FileChanged(Message message);
		public delegate void LeavingNetWork(Message message);
		public delegate void MessageReceived(Message message);
		// This event is about to be raised when a "FileChanged" message arrives providing that the sender is not this very instance.
		#region this code replaces this statement; public event FileChanged OnFileChanged;
		private FileChanged m_onFileChanged;
		public event FileChanged OnFileChanged
		{
			add
			{
				FileChanged ef, oldEf;

				ef = this.m_onFileChanged;

				// Retries until no other thread has replaced the delegate between the read and the
				// swap. Combine builds a new delegate, so an invocation already running keeps its
				// old list.
				do
				{
					oldEf = ef;

					ef = System.Threading.Interlocked.CompareExchange(ref this.m_onFileChanged,
						(FileChanged)System.Delegate.Combine(oldEf, value),
						oldEf);
				}
				while (ef != oldEf);
			}
			remove
			{
				FileChanged ef, oldEf;

				ef = this.m_onFileChanged;

				// Removing a handler that is not subscribed leaves the list unchanged. Removing
				// the last one leaves null.
				do
				{
					oldEf = ef;

					ef = System.Threading.Interlocked.CompareExchange(ref this.m_onFileChanged,
						(FileChanged)System.Delegate.Remove(oldEf, value),
						oldEf);
				}
				while (ef != oldEf);
			}
		}
		#endregion this code replaces this statement; public event FileChanged OnFileChanged;

		// This event is about to be raised when a "LeavingNetWork" message arrives providing that the sender is not this very instance.
		#region this code replaces this statement; public event LeavingNetWork OnLeavingNetWork;
		private LeavingNetWork m_onLeavingNetWork;
		public event LeavingNetWork OnLeavingNetWork
		{
			add
			{
				LeavingNetWork ef, oldEf;

				ef = this.m_onLeavingNetWork;

				// Same compare-and-swap retry as OnFileChanged.
				do
				{
					oldEf = ef;

					ef = System.Threading.Interlocked.CompareExchange(ref this.m_onLeavingNetWork,
						(LeavingNetWork)System.Delegate.Combine(oldEf, value),
						oldEf);
				}
				while (ef != oldEf);
			}
			remove
			{
				LeavingNetWork ef, oldEf;

				ef = this.m_onLeavingNetWork;

				do
				{
					oldEf = ef;

					ef = System.Threading.Interlocked.CompareExchange(ref this.m_onLeavingNetWork,
						(LeavingNetWork)System.Delegate.Remove(oldEf, value),
						oldEf);
				}
				while (ef != oldEf);
			}
		}
		#endregion this code replaces this statement; public event LeavingNetWork OnLeavingNetWork;

		// This event is about to be raised when a message (regardless of it's type) has been received and is accepted.
		#region this code replaces this statement; public event MessageReceived OnMessageReceived;
		private MessageReceived m_onMessageReceived;
		public event MessageReceived OnMessageReceived
		{
			add
			{
				MessageReceived ef, oldEf;

				ef = this.m_onMessageReceived;

				// Same compare-and-swap retry as OnFileChanged.
				do
				{
					oldEf = ef;

					ef = System.Threading.Interlocked.CompareExchange(ref this.m_onMessageReceived,
						(MessageReceived)System.Delegate.Combine(oldEf, value),
						oldEf);
				}
				while (ef != oldEf);
			}
			remove
			{
				MessageReceived ef, oldEf;

				ef = this.m_onMessageReceived;

				do
				{
					oldEf = ef;

					ef = System.Threading.Interlocked.CompareExchange(ref this.m_onMessageReceived,
						(MessageReceived)System.Delegate.Remove(oldEf, value),
						oldEf);
				}
				while (ef != oldEf);
			}
		}
		#endregion this code replaces this statement; public event MessageReceived OnMessageReceived;

		private MessageReceive m_messageReceive;    // Instance that actually receives the messages created by all the other MDUs.
		private Transport m_messageSend;    // Instance that actually sends the messages to all the other MDUs.

		private int m_Port = -1;    // Port number to send and receive messages from.

		/// <summary>
		/// This constructor takes a port, mode and path.
		/// </summary>
		/// <param name="strSenderVersion">The RobView version of this instance.</param>
		/// <param name="port">The port number to listen to.</param>
		/// <param name="mode">Edit or Playback.</param>
		/// <param name="path">The files mhf path that is currently open.</param>
		public MessageSink(string strSenderVersion, int port, string mode, string path)
		{
			m_Port = port;
			m_strSenderVersion = strSenderVersion;
			m_strMode = mode;
			m_strPath = path;

			string strUserFullName = GetUserFullName(System.Environment.UserDomainName, System.Environment.UserName);
			// Produces the login name alone, or "login (Full Name)" when a full name was found.
			m_strSenderUser = (null == strUserFullName) ? System.Environment.UserName : System.Environment.UserName + " (" + strUserFullName + ")";
            
			m_messageReceive = new MessageReceive(m_Port);

			m_messageReceive.OnReceiveMessage += OnReceiveMessage;
		}

		/// <summary>
		/// Tries the WinNT directory entry first, then GetUserNameExUtil. Failures are swallowed,
		/// and null means neither produced a name. A null fullname from the directory is returned
		/// without trying the fallback.
		/// </summary>
		internal static string GetUserFullName(string domain, string userName)
		{
			try
			{
				DirectoryEntry userDirEntry = new DirectoryEntry("WinNT://" + domain + "/" + userName + ",User");
				string strFullName = (string)userDirEntry.Properties["fullname"].Value;
				return strFullName;
			}
			catch (Exception)
			{
			}

			try
			{
				string strFullName = GetUserNameExUtil.GetUserFullName();
				return strFullName;
			}
			catch (Exception)
			{
			}

			return null;
		}

		private void SendMessage(Message msg)
		{
			m_messageSend.Send(msg);
		}

		public override void Dispose()
		{
			m_messageReceive.Dispose();
			if( null != m_messageSend )
			{
				m_messageSend.Dispose();
			}
		}

		/// <summary>
		/// Each reply replaces the sending transport with one aimed at the asker's address and
		/// in-port. The previous one is disposed first, so only one sender socket is held.
		/// </summary>
		private void SendWhoIsThereReply(Message msg)
		{
			// Dispose of old instance.
			if (null != m_messageSend)
			{
				m_messageSend.Dispose();
			}

			// Create an object responsible for sending messages, using the specified port of the sender's IP address.
			m_messageSend = new Transport(IPAddress.Parse(msg.SenderIPAddress), msg.SenderInPort);
			// The reply body is "mode;path", the same format the source sends with WhoIsThere.
			string strMessage = m_strMode + ";" + m_strPath;

			Message msgReply = new Message(MessageType.WhoIsThereReply, m_strSenderUser, m_strSenderVersion, m_Port, strMessage, Created);
			// Reply to the sender.
			m_messageSend.Send(msgReply);
		}

		private void OnReceiveFileChanged(Message msg)
		{
			if (null != m_onFileChanged)
			{
				m_onFileChanged(msg);
			}
		}

		private void OnReceiveLeavingNetWork(Message msg)
		{
			if (null != m_onLeavingNetWork)
			{
				m_onLeavingNetWork(msg);
			}
		}

		#region Events when arriving messages
		// Called when a new message arrives.
		// Reply to or process the message.
		private void OnReceiveMessage(Message msg)
		{
			// m_strIPAddress must be non-null here. Empty means our own address is not yet
			// determined, and the first incoming message is used to determine it.
			if (m_strIPAddress.Length == 0)
			{
				m_strIPAddress = FindThisIPAddress(msg.SenderIPAddress);
			}
			
			// Skip messages from ourselves.
			if (msg.SenderIPAddress.CompareTo(m_strIPAddress) == 0)
			{
				return;
			}			

			try
			{
				if (null != m_onMessageReceived)
				{
					// Subscribers are notified before type-specific handling. An exception from a
					// handler skips the switch and propagates to the receiver.
					m_onMessageReceived(msg);
				}

				switch (msg.Type)
				{
					case MessageType.WhoIsThere:
						SendWhoIsThereReply(msg);
						break;

					case MessageType.FileChanged:
						OnReceiveFileChanged(msg);
						break;

					case MessageType.LeavingNetWork:
						OnReceiveLeavingNetWork(msg);
						break;

					case MessageType.MessageTypeAny:
						break;
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		#endregion Events when arriving messages
	}
}
