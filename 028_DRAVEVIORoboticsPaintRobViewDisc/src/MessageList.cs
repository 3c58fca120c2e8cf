using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Discovery;

namespace DRAVEVIO.Robotics.Paint.RobView.Discovery
{
	/// <summary>
	/// Class, derived from List of message, that is equipped with additional control methods.
	/// </summary>
	public class MessageList : List<Message>
	{
		/// <summary>
		/// Thread safe method to add a singel message to the list.
		/// </summary>
		/// <returns>The added message.</returns>
		public Message Add(MessageType messageType, string strSenderUser, string strSenderVersion, int senderInPort, string message, DateTime dtTimeStamp) // thread safe
		{
			Message msg;

			// Every method that reads or changes the list locks this instance, so one MessageList
			// can be shared across threads.
			lock (this)
			{
				msg = new Message(messageType, strSenderUser, strSenderVersion, senderInPort, message, dtTimeStamp);
				base.Add(msg);
			}

			return msg;
		}

		/// <summary>
		/// Thread safe method to add a message object to the list.
		/// </summary>
		/// <returns>The provided message.</returns>
		public Message AddMessage(Message msg) // thread safe
		{
			// The message is stored only when no message of the same type from the same sender
			// address is present. The argument is returned either way.
			if (null == Find(msg.Type, msg.SenderIPAddress))
			{
				lock (this)
				{
					base.Add(msg);
				}
			}
			return msg;
		}

		/// <summary>
		/// Find a message determined by provided parameters.
		/// </summary>
		/// <returns>A message with the provided senderIPAddress or null.</returns>
		public Message Find(MessageType messageType, string senderIPAddress) // thread safe
		{
			Message msg = null;

			lock (this)
			{
				// The first match in insertion order wins. A stored message with a null
				// SenderIPAddress would throw here.
				foreach (Message lmsg in this)
				{
					if (lmsg.Type == messageType
						&& lmsg.SenderIPAddress.CompareTo(senderIPAddress) == 0)
					{
						msg = lmsg;
						break;
					}
				}
			}

			return msg;
		}

		/// <summary>
		/// Find a message determined by provided parameters.
		/// </summary>
		/// <returns>A message with the provided senderIPAddress or null.</returns>
		public Message Find(string senderIPAddress) // thread safe
		{
			Message msg = null;

			lock (this)
			{
				foreach (Message lmsg in this)
				{
					if (lmsg.SenderIPAddress.CompareTo(senderIPAddress) == 0)
					{
						msg = lmsg;
						break;
					}
				}
			}

			return msg;
		}

		/// <summary>
		/// Find the main instances.
		/// </summary>
		/// <returns>A list of preferable main instances.</returns>
		public MessageList FindMains() // thread safe
		{
			// The result is a new list, but it holds the same message objects as this one.
			MessageList lstMsgMain = new MessageList();
			
			lock (this)
			{
				foreach (Message msg in this)
				{
					if (msg.IsMain())
					{
						lstMsgMain.Add(msg);
					}
				}
			}

			return lstMsgMain;
		}

		/// <summary>
		/// Find a list of messages with a specified message type.
		/// </summary>
		/// <returns>A list of messages.</returns>
		public MessageList FindMessages(MessageType messageType) // thread safe
		{
			Message msg = null;
			MessageList lstMessages = new MessageList();

			lock (this)
			{
				foreach (Message lmsg in this)
				{
					// MessageTypeAny matches every type. The result keeps only the first message
					// per sender address, so messages of different types from one address collapse
					// to the earliest one.
					if (MessageType.MessageTypeAny == messageType)
					{
						msg = lstMessages.Find(lmsg.SenderIPAddress);
						if (null == msg)
						{
							lstMessages.Add(lmsg);
						}
					}
					else if (lmsg.Type == messageType)
					{
						msg = lstMessages.Find(lmsg.SenderIPAddress);
						if (null == msg)
						{
							lstMessages.Add(lmsg);
						}
					}
				}
			}

			return lstMessages;
		}

		/// <summary>
		/// Returns the messages of messageType in lstToCompareWith whose sender address is not yet
		/// stored here with that type.
		/// </summary>
		public MessageList FindMessages(MessageType messageType, MessageList lstToCompareWith) // thread safe
		{
			Message msg = null;
			MessageList lstMessages = new MessageList();

			lock (this)
			{
				foreach (Message lmsg in lstToCompareWith)
				{
					if (lmsg.Type == messageType)
					{
						// Find locks this again. Monitor locks are re-entrant, so the nested lock
						// does not deadlock.
						msg = Find(messageType, lmsg.SenderIPAddress);
						if (null == msg)
						{
							lstMessages.Add(lmsg);
						}
					}
				}
			}

			return lstMessages;
		}

		/// <summary>
		/// Thread safe method to add messages to this very messageList.
		/// </summary>
		/// <returns>An integer representing the count of added messages.</returns>
		public int AddMessages(MessageType messageType, MessageList lstMessages) // thread safe
		{
			int nAddedMsgCount = 0;
			Message msg = null;

			// Each added message is visible to the next Find, so duplicate addresses within
			// lstMessages are added only once.
			foreach (Message lmsg in lstMessages)
			{
				if (lmsg.Type == messageType)
				{
					msg = Find(messageType, lmsg.SenderIPAddress);
					// A message with this IP address was not already in the list, so we add the message.
					if (null == msg)
					{
						lock (this)
						{
							base.Add(lmsg);
						}
						nAddedMsgCount++;
					}
				}
			}

			return nAddedMsgCount;
		}

		/// <summary>
		/// Thread safe method to remove all message with supplied sender IP address.
		/// </summary>
		/// <returns>The count of removed messages.</returns>
		public int Remove(string senderIPAddress) // thread safe
		{
			int nRemovedMsgCount = 0;

			lock (this)
			{
				Message msg = null;
				// Index advances only when nothing was removed, because a removal shifts the next
				// item into the current slot.
				for (int Index = 0; Index < this.Count; )
				{
					msg = this[Index];
					if (msg.SenderIPAddress.CompareTo(senderIPAddress) == 0)
					{
						base.Remove(msg);
						nRemovedMsgCount++;
						continue;

					}
					++Index;
				}
			}

			return nRemovedMsgCount;
		}

		/// <summary>
		/// Thread safe method to remove all messages with a supplied message type.
		/// </summary>
		/// <returns>The count of removed messages.</returns>
		public int Remove(MessageType msgType) // thread safe
		{
			int nRemovedMsgCount = 0;

			lock (this)
			{
				Message msg = null;
				for (int Index = 0; Index < this.Count; )
				{
					msg = this[Index];
					if (msg.Type == msgType)
					{
						base.Remove(msg);
						nRemovedMsgCount++;
						continue;

					}
					++Index;
				}
			}

			return nRemovedMsgCount;
		}

		/// <summary>
		/// Thread safe method to find the oldest Time stamped message in this very MessageList.
		/// </summary>
		/// <returns>The oldest message or null.</returns>
		public Message FindOldest() // thread safe
		{
			// An empty list yields null. On equal time stamps, the message stored earlier is kept.
			Message msgOldest = null;

			lock (this)
			{
				foreach (Message msg in this)
				{
					if (null == msgOldest)
					{
						msgOldest = msg;
					}
					else
					{
						if (msg.TimeStamp < msgOldest.TimeStamp)
						{
							msgOldest = msg;
						}
					}
				}
			}

			return msgOldest;
		}
	}
}
