/*
 * Enumerates every item ID of a data server on a thread-pool thread and keeps them as a read-only
 * string list. Server.StartItemBrowser builds the browser and queues BackgroundSearch with the
 * server's COM interface. Each ID goes to the optional item-found callback as it arrives. The
 * completion callback runs at the end whether or not the browse threw, and any error is kept as
 * the fault text.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Collections;
using Log = DRAVEVIO.Robotics.Paint.Logging.Log;

namespace DRAVEVIO.Robotics.Paint.OPC.Client
{
	public sealed class ItemBrowser : ReadOnlyCollectionBase
	{
		private readonly Server mServer;
		private string mFault = String.Empty;
		private readonly SearchCompleteCallback mCompleteCallback;
		private readonly ItemFoundCallback mItemFoundCallback;

		public string this[int index]
		{
			get { return (string)InnerList[index]; }
		}

		public int IndexOf(string item)
		{
			return InnerList.IndexOf(item);
		}

		public bool Contains(string item)
		{
			return InnerList.Contains(item);
		}

		public string[] ToArray()
		{
			return (string[])InnerList.ToArray(typeof(string));
		}

		public delegate void SearchCompleteCallback(ItemBrowser itemBrowser);
		public delegate void ItemFoundCallback(string itemPath);

		public static void Start(Server serverConnection, SearchCompleteCallback searchComplete)
		{
			serverConnection.StartItemBrowser(searchComplete);
		}

		public static void Start(Server serverConnection, SearchCompleteCallback searchComplete, ItemFoundCallback itemFound)
		{
			serverConnection.StartItemBrowser(searchComplete, itemFound);
		}

		public Server Server
		{
			get { return mServer; }
		}

		public bool Faulted
		{
			// Empty fault text means no error; BackgroundSearch sets it to the exception message.
			get { return !String.IsNullOrEmpty(mFault); }
		}

		public string FaultDescription
		{
			get { return mFault; }
		}

		internal ItemBrowser(Server server, SearchCompleteCallback completionCallback, ItemFoundCallback itemFoundCallback)
		{
			mServer = server;

			if (completionCallback == null)
				throw new ArgumentNullException();

			mCompleteCallback = completionCallback;
			mItemFoundCallback = itemFoundCallback;
		}

		internal void BackgroundSearch(Object arg)
		{
			try
			{
				AddTags((OPCDA.IOPCBrowseServerAddressSpace)arg);
			}
			catch (Exception ex)
			{
				Log.Exception(ex);
				mFault = ex.Message;
			}
			// Runs on success and failure alike, so callers see completion even when the browse
			// threw.
			mCompleteCallback(this);
		}

		private void AddTags(OPCDA.IOPCBrowseServerAddressSpace browser)
		{
			OPCDA.IEnumString baseEnum;
			// A flat browse with an empty filter returns all item IDs in one enumeration.
			browser.BrowseOPCItemIDs(OPCDA.tagOPCBROWSETYPE.OPC_FLAT, String.Empty, (UInt16)0, (UInt32)0, out baseEnum);
			IEnumString enumerator = (IEnumString)baseEnum;

			string[] tags = new string[128];
			int size = tags.Length;
			do
			{
				unsafe
				{
					// size is passed as the requested count and, through its address, receives the
					// count returned. The loop stops after a partial batch: 300 IDs arrive as 128,
					// 128, 44; with exactly 128 the second call returns 0.
					enumerator.Next(size, tags, new IntPtr(&size));
				}
				for (int i = 0; i < size; i++)
				{
					if (mItemFoundCallback != null)
						mItemFoundCallback(tags[i]);
					InnerList.Add(tags[i]);
				}
			}
			while (size == tags.Length);
		}
	}
}
