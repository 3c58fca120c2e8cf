using System;
using System.Net;
using System.Threading;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Discovery;

namespace DRAVEVIO.Robotics.Paint.RobView.Discovery
{
	/// <summary>
	/// Broadcasts WhoIsThere and collects replies for TimeOut milliseconds. LeavingNetWork is sent
	/// directly to each known instance.
	/// </summary>
	public class MessageSource : MessageSourceSinkBase
	{
		// This event is about to be raised when any a message (regardless of it's type) is about to be sent.
		#region this code replaces this statement; public event MessageReceived OnMessageReceived;
		private MessageReceived m_onMessageReceived;
		public event MessageReceived OnMessageReceived
		{
			add
			{
				MessageReceived ef, oldEf;

				ef = this.m_onMessageReceived;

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

		// The milliseconds to wait for replies after a message has been sent.
		public int TimeOut
		{
			get { return m_nTimeOut; }
			set { m_nTimeOut = value; }
		}

		public delegate void MessageReceived(Message message);

		private MessageReceive m_messageReceive;    // Instance that actually receives the messages created by all the other MDUs.
		private Transport m_messageSend;    // Instance that actually sends the messages to all the other MDUs.
		private MessageList m_lstReceivedMessages = new MessageList(); // List of messages received so far.
		private MessageList m_lstSentMessages = new MessageList(); // List of messages sent so far.
		private MessageList m_lstOtherRobViews;
		private int m_nInPort = -1; // Port number to receive messages from other RobView instances.
		private int m_nOutPort = -1; // Port number to send messages to to other RobView instances.
		private int m_nTimeOut = 5000;  // The milliseconds (5 seconds) to wait for replies after a message has been sent.

		/// <summary>
		/// This constructor takes an outgoing port and an incoming port and mode and path.
		/// </summary>
		/// <param name="strSenderVersion">The RobView version of the instance that initiates and sends the messages.</param>
		/// <param name="inPort">The port number this instances listens to.</param>
		/// <param name="outPort">The port number this instances uses to send messages to.</param>
		/// <param name="mode">Edit or Playback.</param>
		/// <param name="path">The files mhf path that is currently open.</param>
		/// <param name="lstOtherRobViews">The other RobView instances to notify when leaving the network.</param>
		public MessageSource(string strSenderVersion, int inPort, int outPort, string mode, string path, MessageList lstOtherRobViews)
		{
			m_strSenderVersion = strSenderVersion;
			m_nInPort = inPort;
			m_nOutPort = outPort;
			m_strMode = mode;
			m_strPath = path;

			string strUserFullName = MessageSink.GetUserFullName(System.Environment.UserDomainName, System.Environment.UserName);
			m_strSenderUser = (null == strUserFullName) ? System.Environment.UserName : System.Environment.UserName + " (" + strUserFullName + ")";

			m_lstOtherRobViews = lstOtherRobViews;

			m_messageReceive = new MessageReceive(m_nInPort);
			// The app setting DiscoveryAddress, where present, takes the place of the broadcast address.
			string address = System.Configuration.ConfigurationManager.AppSettings["DiscoveryAddress"];
			// A missing DiscoveryAddress setting means 255.255.255.255. An unparsable value throws
			// FormatException from this constructor.
			m_messageSend = new Transport(address == null ? IPAddress.Broadcast : IPAddress.Parse(address), m_nOutPort);

			m_messageReceive.OnReceiveMessage += OnReceiveMessage;
		}

		/// <summary>
		/// Returns the live received list, not a copy. It keeps filling after the wait and is
		/// cleared by the next request.
		/// </summary>
		public MessageList DoWhoIsThereMessage()
		{
			string strMessage = m_strMode + ";" + m_strPath;
			SendMessageAndWaitForReply(MessageType.WhoIsThere, strMessage);
			return m_lstReceivedMessages;
		}

		public void DoLeavingNetWorkMessage()
		{
			string strMessage = "";
			// Nothing is sent when no other instance is known. Our own address is resolved using
			// the first known instance.
			if (m_lstOtherRobViews.Count > 0)
			{
				// OtherRobViews list tells us who we should notify
				if (m_strIPAddress.Length == 0)
				{
					m_strIPAddress = FindThisIPAddress(m_lstOtherRobViews[0].SenderIPAddress);
				}
				Message msg = new Message(MessageType.LeavingNetWork, m_strSenderUser, m_strSenderVersion, m_nInPort, strMessage, Created);
				foreach (Message osg in m_lstOtherRobViews)
				{
					// Each recipient gets its own short-lived transport, which is disposed right
					// after the single send.
					Transport client = new Transport(IPAddress.Parse(osg.SenderIPAddress), osg.SenderInPort);
					client.Send(msg);
					client.Dispose();
				}
			}
		}

		private MessageList SendMessageAndWaitForReply(MessageType messageType, string message)
		{
			// Clearing before sending keeps replies to an earlier request out of this result. The
			// calling thread then blocks for TimeOut milliseconds (default 5000) while the receive
			// handler fills the list.
			m_lstReceivedMessages.Clear();

			string strMessage = m_strMode + ";" + m_strPath;
			SendMessage(messageType, strMessage);
			Thread.Sleep(TimeOut);

			return m_lstReceivedMessages;
		}

		private void SendMessage(MessageType messageType, string message)
		{
			// Send the message to all other Managers that are listening.
			Message msg = m_lstSentMessages.Add(messageType, m_strSenderUser, m_strSenderVersion, m_nInPort, message, Created);
			m_messageSend.Send(msg);
		}

		public override void Dispose()
		{
			m_messageReceive.Dispose();
			m_messageSend.Dispose();
		}

		#region Events when arriving messages
		// Called when a new message arrives.
		private void OnReceiveMessage(Message msg)
		{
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
				// Add to the received list
				m_lstReceivedMessages.Add(msg);

				// Raise the event
				if (null != m_onMessageReceived)
				{
					m_onMessageReceived(msg);
				}

				switch (msg.Type)
				{
					case MessageType.WhoIsThere:
						break;

					case MessageType.WhoIsThereReply:
						break;

					case MessageType.LeavingNetWork:
						break;

					case MessageType.FileChanged:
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
