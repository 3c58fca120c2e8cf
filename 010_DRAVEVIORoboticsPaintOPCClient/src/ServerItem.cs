/*
 * Holds one OPC item's latest value, quality and unit for clients and routes writes to its group.
 * Values and qualities arrive through InternalUpdate, which sets a pending-change flag;
 * SendOnItemChanged raises the event and clears the flag only when a handler is attached, so
 * changes stay pending until someone listens.
 */
using System;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.OPC.Client
{
	public sealed class ServerItem
	{
		public enum Qualities
		{
			Good,
			Uncertain,
			Bad,
			Unavailable
		}

		public delegate void DataUpdateDelegate(ServerItem item);

		public event DataUpdateDelegate OnItemChanged;

		internal void SendOnItemChanged()
		{
			try
			{
				if (OnItemChanged != null && mHasChanges)
				{
					OnItemChanged(this);
					mHasChanges = false;
				}
			}
			catch (Exception ex)
			{
				Log.Exception(ex);
				ServerGroup serverGroup = mGroup;
				serverGroup?.Server.LogMsg("ServerItem", "OnItemChanged (client) has thrown an exception: -  " + ex.Message);
			}
		}

		internal ServerGroup mGroup;

		internal object mSetValue;

		internal uint mHandle;

		internal string mUnit;

		/// <summary>
		/// 0 until the item is added on the server, then 1 for read-only or 2 for writable.
		/// </summary>
		internal int mCreationFlag;

		private readonly string mPath;

		private object mTag;

		private bool mHasChanges;

		private object mValue;

		private ushort mQuality;

		public ServerGroup Group => mGroup;

		public string Path => mPath;

		public object Value
		{
			get
			{
				return mValue;
			}
			set
			{
				ServerGroup serverGroup = mGroup;
				// Setting queues a background write; the getter keeps the old value until the
				// server reports the new one.
				serverGroup?.KickBackGroundWrite(this, value);
			}
		}

		public string Unit => mUnit;

		public bool Setable => mCreationFlag == 2;

		public Qualities Quality
		{
			get
			{
				// Before the item is added on the server, quality is Unavailable regardless of
				// mQuality.
				if (mCreationFlag == 0)
				{
					return Qualities.Unavailable;
				}
				// The top two quality bits pick the class: 0 is Bad, 0xC0 is Good, and 0x40 or
				// 0x80 is Uncertain.
				switch (mQuality & 0xC0)
				{
				case 0:
					return Qualities.Bad;
				case 192:
					return Qualities.Good;
				default:
					return Qualities.Uncertain;
				}
			}
		}

		public string QualityDetails
		{
			get
			{
				string text = Quality.ToString();
				// Quality and substatus bits, without the low limit bits, pick the detail, e.g.
				// 0x1C gives 28, so an added item reads Bad : (Out of Service), while a new item
				// with 32 reads Unavailable : (Waiting for Initial Data).
				switch (mQuality & 0xFC)
				{
				case 24:
					text += " : (Comm Failure)";
					break;
				case 4:
					text += " : (Config Error)";
					break;
				case 12:
					text += " : (Device Failure)";
					break;
				case 84:
					text += " : (Engineering Unit Exceeded)";
					break;
				case 20:
					text += " : (Last Known)";
					break;
				case 68:
					text += " : (Last Usable)";
					break;
				case 216:
					text += " : (Local Override)";
					break;
				case 8:
					text += " : (Not Connected)";
					break;
				case 28:
					text += " : (Out of Service)";
					break;
				case 80:
					text += " : (Sensor Cal)";
					break;
				case 16:
					text += " : (Sensor Failure)";
					break;
				case 88:
					text += " : (Sub Normal)";
					break;
				case 32:
					text += " : (Waiting for Initial Data)";
					break;
				}
				return text;
			}
		}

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

		internal ServerItem(ServerGroup group, string path, object tag)
		{
			mTag = tag;
			mQuality = 32; // WaitingForInitialData
			mValue = null;
			mUnit = string.Empty;
			mGroup = group;
			mPath = path;
			mHasChanges = true;
		}

		internal void SetInactiveQuality()
		{
			// Only Good or Uncertain items are downgraded; Bad and Unavailable items keep their
			// quality.
			if (Quality < Qualities.Bad)
			{
				mQuality = 0x1C; // OutOfService;
				mHasChanges = true;
			}
		}

		internal bool InternalUpdate(object value, ushort quality)
		{
			if (quality != mQuality)
			{
				mQuality = quality;
				mHasChanges = true;
			}
			// Compares object references, so a freshly boxed value counts as changed even when it
			// is equal.
			if (value != mValue)
			{
				mValue = value;
				mHasChanges = true;
			}
			// Stays true while an earlier change is undelivered.
			return mHasChanges;
		}

	}
}
