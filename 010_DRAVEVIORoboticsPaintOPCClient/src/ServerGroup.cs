/*
 * Client-side description of an OPC group: its item list, the requested active flag and rate, and
 * a queue of pending writes. Setters only record a request and wake the server's background
 * update, which applies it to the server group. Change notifications come back through
 * SendOnDataChanged.
 */
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.OPC.Client
{
	public sealed class ServerGroup
	{
		public delegate void DataUpdateDelegate(ServerGroup group);

		public event DataUpdateDelegate OnDataUpdate;

		internal ServerGroup(string GroupName, Server server)
		{
			mServer = server;
			mGroupName = GroupName;
			// Default requested rate until UpdateRate is set.
			mGroupUpdateRate = 200;
			mItems = new ServerItemList(this);
			mWriteItems = new List<ServerItem>();
		}

		public Server Server => mServer;

		public ServerItemList Items => mItems;

		public string GroupName => mGroupName;

		public object Tag
		{
			get
			{
				return mTag;
			}
			set
			{
				mTag = value;
			}
		}

		public bool Active
		{
			get
			{
				return mRequestedActive != 0;
			}
			set
			{
				mRequestedActive = (value ? 1 : 0);
				KickBackGroundUpdate();
			}
		}

		/// <summary>
		/// Reads return the rate the server granted, which may differ from the value last set.
		/// </summary>
		public uint UpdateRate
		{
			get
			{
				return mActualUpdateRate;
			}
			set
			{
				mGroupUpdateRate = value;
				KickBackGroundUpdate();
			}
		}

		public override string ToString()
		{
			return mGroupName;
		}

		internal void KickBackGroundWrite(ServerItem item, object value)
		{
			lock (mWriteItems)
			{
				// An item is queued once; a second write before the flush replaces its value.
				if (!mWriteItems.Contains(item))
				{
					mWriteItems.Add(item);
				}
				item.mSetValue = value;
				KickBackGroundUpdate();
			}
		}

		internal void KickBackGroundUpdate()
		{
			Server server = mServer;
			server?.KickBackGroundUpdate(this);
		}

		internal void SendOnDataChanged(List<ServerItem> send_list)
		{
			// Item events fire first, then one group event for the whole batch.
			foreach (ServerItem item in send_list)
			{
				item.SendOnItemChanged();
			}
			if (OnDataUpdate != null)
			{
				OnDataUpdate(this);
			}
		}

		internal readonly List<ServerItem> mWriteItems;

		internal Server mServer;

		internal int mRequestedActive;

		internal uint mGroupUpdateRate;

		internal uint mActualUpdateRate;

		private object mTag;

		private readonly string mGroupName;

		private readonly ServerItemList mItems;

	}
}
