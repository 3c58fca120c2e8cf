/*
 * Keeps one OPC DA group on a server in step with a ServerGroup: it creates the server group and
 * its items, applies activation and rate changes, flushes queued writes and turns data-change
 * callbacks into item updates. UpdateGroupChanges drives the lifecycle, tearing the group down
 * when the item list is flagged modified and rebuilding it through ConnectGroup, which adds the
 * items before advising the callback. A null mGrpHandle means no server group exists, while
 * mActualActive and mLastRequestedRate remember what was last sent so only differences trigger
 * SetState. The item list lock is shared with OnDataChange, which runs on a server callback, and
 * COM-allocated result arrays are freed after they are read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using DRAVEVIO.Robotics.Paint.Logging;
using OPCCOMN;
using OPCDA;

namespace DRAVEVIO.Robotics.Paint.OPC.Client
{
	internal class IGroupConnection : IOPCDataCallback
	{
		/// <summary>
		/// Server-side group handle returned by AddGroup and passed to RemoveGroup; reset to 0 on
		/// disconnect.
		/// </summary>
		uint mServerSideHandle;

		/// <summary>
		/// Group interface from AddGroup; null means no server group exists, which makes
		/// UpdateGroupChanges reconnect.
		/// </summary>
		private IOPCGroupStateMgt mGrpHandle;

		/// <summary>
		/// Active flag last sent to the server (0 or 1), compared with the group's requested flag
		/// to decide whether SetState is needed.
		/// </summary>
		private int mActualActive;

		/// <summary>
		/// Update rate last sent through AddGroup or SetState, compared with mGroupUpdateRate to
		/// detect rate changes.
		/// </summary>
		private uint mLastRequestedRate;

		public ServerGroup mGroup;

		public IGroupConnection(ServerGroup group)
		{
			mGroup = group;
		}

		public void DisconnectGroup(IDataConnection da_server)
		{
			// Does nothing when not connected, so a second call is a no-op.
			if (mGrpHandle != null)
			{
				var group_mgr = (IOPCServer)da_server.ServerInterface();
				if (group_mgr != null)
				{
					try
					{
						ServerGroup group = mGroup;
						// Deactivates the group before removing it; a failure here skips
						// RemoveGroup and is logged the same way.
						if (group != null) ChangeActiveRate(group, 0);
						group_mgr.RemoveGroup(mServerSideHandle, 0);
					}
					catch (Exception e)
					{
						Log.Exception(e);
						da_server.LogMsg("RemoveGroup failed : " + e.Message);
					}
				}
				// Cleared even when removal failed or no server interface was available, so the
				// next UpdateGroupChanges builds a fresh group.
				mGrpHandle = null;
				mServerSideHandle = 0;
			}
		}
		public void ConnectGroup(IDataConnection da_server, ServerGroup group)
		{
			var group_mgr = (IOPCServer)da_server.ServerInterface();
			Guid id = typeof(IOPCItemMgt).GUID;

			object handle;
			// Creates the group inactive at the requested rate; the server writes its revised rate
			// straight into group.mActualUpdateRate.
			group_mgr.AddGroup(string.Empty, 0, group.mGroupUpdateRate, 0, IntPtr.Zero, IntPtr.Zero, 0, out mServerSideHandle, out group.mActualUpdateRate, ref id, out handle);

			mLastRequestedRate = group.mGroupUpdateRate;
			// Starts inactive so UpdateGroupChanges sees a mismatch for a group requested active
			// and calls SetState.
			mActualActive = 0;

			if (mLastRequestedRate != group.mActualUpdateRate) da_server.LogMsg("Group update rate adjusted");

			mGrpHandle = (IOPCGroupStateMgt)handle;

			AddGroupItems(da_server, group);

			IConnectionPointContainer cpc = (IConnectionPointContainer)mGrpHandle;
			id = typeof(IOPCDataCallback).GUID;
			IConnectionPoint cp;
			cpc.FindConnectionPoint(ref id, out cp);
			cp.Advise(this, out _);
		}

		private string GetItemUnit(IDataConnection da_server, string path)
		{
			string unit = string.Empty;
			try
			{
				var prop_srvr = (IOPCItemProperties)da_server.ServerInterface();
				// A single property code is requested, so only the first entry of the data and
				// error arrays is read.
				uint[] codes = { 100 };

				prop_srvr.GetItemProperties(path, (uint)codes.Length, codes, out IntPtr datas, out IntPtr errs);

				// The unit stays empty when the server reports an error for the property or the
				// call throws.
				if (Marshal.ReadInt32(errs) == 0) unit = Marshal.GetObjectForNativeVariant(datas).ToString();

				Marshal.FreeCoTaskMem(datas);
				Marshal.FreeCoTaskMem(errs);
			}
			catch (Exception e)
			{
				Log.Exception(e);
				da_server.LogMsg("GetItemProperties failed for item '" + path + "' : " + e.Message);
			}
			return unit;
		}

		private void AddGroupItems(IDataConnection da_server, ServerGroup svr_group)
		{
			var mgr = (IOPCItemMgt)mGrpHandle;

			int count;

			tagOPCITEMDEF[] item_array;

			// Builds the item definitions under the lock and clears mModified, so any change made
			// during the COM calls flags the list again.
			lock (svr_group.Items)
			{
				count = svr_group.Items.Count;
				if (count < 1) return;

				item_array = new tagOPCITEMDEF[count];
				for (int c = 0; c < count; c++)
				{
					item_array[c].bActive = 1;
					// The item's IUnknown pointer serves as the client handle; OnDataChange turns
					// it back into the ServerItem.
					item_array[c].hClient = (uint)(int)Marshal.GetIUnknownForObject(svr_group.Items[c]);
					item_array[c].szItemID = svr_group.Items[c].Path;
				}
				svr_group.Items.mModified = false;
			}

			int hr = mgr.AddItems(count, item_array, out IntPtr results, out IntPtr errors);
			// 0 and 1 are S_OK and S_FALSE, where S_FALSE means some items failed and is handled
			// per item below; any other result flags the list again so the next update retries the
			// whole group.
			if ((hr != 0) && (hr != 1))
			{
				svr_group.Items.mModified = true;
				throw new Win32Exception(hr);
			}

			for (int c = 0; c < count; c++)
			{
				int err = Marshal.ReadInt32(errors, c * 4);
				if (err != 0)
				{
					da_server.LogMsg("AddItems failed with item '" + item_array[c].szItemID + "' : " + da_server.GetErrorText(err));
				}
				else
				{
					// Results form an array of tagOPCITEMRESULT, so entry c starts at results plus
					// c struct sizes, e.g. entry 2 at twice the struct size.
					IntPtr item = new IntPtr((int)results + (c * Marshal.SizeOf(typeof(tagOPCITEMRESULT))));
					var result = (tagOPCITEMRESULT)Marshal.PtrToStructure(item, typeof(tagOPCITEMRESULT));

					string unit = GetItemUnit(da_server, item_array[c].szItemID);
					lock (svr_group.Items)
					{
						// If the list changed during AddItems, index c may no longer match the
						// request, so no further results are applied and the list is rebuilt on
						// the next pass.
						if (svr_group.Items.mModified)
						{
							break;
						}

						var svr_item = svr_group.Items[c];
						svr_item.mUnit = unit;
						svr_item.mHandle = result.hServer;
						// Access-right bit 2 marks the item writable (flag 2, Setable), otherwise
						// 1; a failed new item is left at 0 and reports Unavailable quality.
						svr_item.mCreationFlag = (result.dwAccessRights & 2) == 2 ? 2 : 1;
					}
				}
			}

			Marshal.FreeCoTaskMem(results);
			Marshal.FreeCoTaskMem(errors);
		}

		private void WriteGroupItems(IDataConnection server, uint count, uint[] handles, object[] values, ServerItem[] items)
		{
			var sync_io = (IOPCSyncIO)mGrpHandle;
			// Synchronous write; the returned error array runs parallel to handles and items.
			sync_io.Write(count, handles, values, out IntPtr errors);
			for (int loop = 0; loop < count; loop++)
			{
				int err = Marshal.ReadInt32(errors, loop * 4);
				if (err != 0)
				{
					server.LogMsg("Write failed for item '" + items[loop].Path + "' : " + server.GetErrorText(err));
				}
			}
			Marshal.FreeCoTaskMem(errors);
		}
		public void UpdatePendingWrites(IDataConnection server)
		{
			uint[] handles;
			object[] values;
			ServerItem[] items;

			var count = (uint)0;
			ServerGroup group = mGroup;
			if (group == null) return;

			// Drains the queue under the lock so values queued during the write go to the next
			// pass; drained writes that fail are only logged, not requeued.
			lock (group.mWriteItems)
			{
				items = group.mWriteItems.ToArray();
				if (items.Length == 0) return;

				handles = new uint[items.Length];
				values = new object[items.Length];
				count = 0;
				for (; count < items.Length; count++)
				{
					handles[count] = items[count].mHandle;
					// mSetValue holds the latest value queued for the item, so repeated writes
					// before a flush collapse to the last one.
					values[count] = items[count].mSetValue;
				}
				group.mWriteItems.Clear();
			}
			try
			{
				WriteGroupItems(server, count, handles, values, items);
			}
			catch (Exception e)
			{
				Log.Exception(e);
			}
		}

		/// <summary>
		/// Returns true when the group was just created or its active state or rate changed,
		/// telling the caller a fresh read is due; returns false after any failure.
		/// </summary>
		public bool UpdateGroupChanges(IDataConnection server)
		{
			bool kick_read = false;

			ServerGroup group = mGroup;
			if (group != null)
			{
				// A modified item list forces a full teardown, and the group is rebuilt below with
				// the current items.
				if (group.Items.mModified) DisconnectGroup(server);
				try
				{
					if ((mGrpHandle == null) && (group.Items.Count > 0))
					{
						ConnectGroup(server, group);
						kick_read = true;
					}

					if (mGrpHandle != null)
					{
						if ((mActualActive != group.mRequestedActive) || (mLastRequestedRate != group.mGroupUpdateRate))
						{
							ChangeActiveRate(group, group.mRequestedActive);
							kick_read = true;
						}
					}

				}
				catch (UnauthorizedAccessException ex)
				{
					Log.Msg(Log.Severity.Info, "UserScreen", ex.Message + ". Failed to advise OPC connection, check DCOM setup on PC.");
					kick_read = false;
				}
				catch (Exception e)
				{
					Log.Exception(e);
					kick_read = false;
				}
			}

			return kick_read;
		}

		/// <summary>
		/// Sends the requested rate and the given active flag, stores the server's revised rate and
		/// records both values so UpdateGroupChanges stops seeing a difference.
		/// </summary>
		private void ChangeActiveRate(ServerGroup group, int active)
		{
			uint rate = group.mGroupUpdateRate;
			mGrpHandle.SetState(ref rate, out uint revised_rate, ref active, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
			group.mActualUpdateRate = revised_rate;
			mActualActive = active;
			mLastRequestedRate = rate;
		}
		public void VerifyDataCallback(IDataConnection server, bool stalled)
		{
			// Compares the state the callback should be in with the requested state, e.g.
			// requested 1, actual 1 and stalled gives false against true, so items are marked Out
			// of Service, mActualActive drops to 0 and every item is pushed to clients.
			bool should_be_active = (mActualActive != 0) && (!stalled);
			if (should_be_active != (!(mGroup.mRequestedActive == 0)))
			{
				if (mActualActive != 0)
				{
					lock (mGroup.Items)
						foreach (ServerItem item in mGroup.Items)
						{
							item.SetInactiveQuality();
						}
					// Clearing the actual flag on a stall makes the next UpdateGroupChanges resend
					// SetState.
					if (stalled) mActualActive = 0;
				}
				// When the group should be active, every item is pushed, carrying either the
				// quality set above or its current data.
				if (mGroup.mRequestedActive != 0)
				{
					List<ServerItem> send_list;
					lock (mGroup.Items)
					{
						send_list = new List<ServerItem>(mGroup.Items.Count);
						foreach (ServerItem item in mGroup.Items)
						{
							send_list.Add(item);
						}
					}
					SendDataChanges(server, send_list);
				}
			}
		}

		/// <summary>
		/// A null server marks a call from OnDataChange, where an exception clears mActualActive so
		/// the next UpdateGroupChanges activates the group again instead of logging to the server.
		/// </summary>
		private void SendDataChanges(IDataConnection server, List<ServerItem> send_list)
		{
			try
			{
				mGroup.SendOnDataChanged(send_list);
			}
			catch (Exception e)
			{
				Log.Exception(e);
				if (server != null) server.LogMsg("OnDataUpdate (client) has thrown an exception : " + e.Message);
				else mActualActive = 0;
			}
		}
		#region IOPCDataCallback Members

		public void OnCancelComplete(uint dwTransid, uint hGroup)
		{ }

		public void OnReadComplete(uint dwTransid, uint hGroup, int hrMasterquality, int hrMastererror, uint dwCount, ref uint phClientItems, ref object pvValues, ref ushort pwQualities, ref _FILETIME pftTimeStamps, ref int pErrors)
		{ }

		public void OnDataChange(uint dwTransid, uint hGroup, int hrMasterquality, int hrMastererror, uint dwCount, IntPtr phClientItems, IntPtr pvValues, IntPtr pwQualities, IntPtr pftTimeStamps, IntPtr pErrors)
		{
			var send_list = new List<ServerItem>((int)dwCount);

			lock (mGroup.Items)
			{
				// While the item list is flagged modified the client handles may be stale, so the
				// whole batch is dropped.
				if (!mGroup.Items.mModified)
				{
					object[] values = Marshal.GetObjectsForNativeVariants(pvValues, (int)dwCount);
					for (int loop = 0; loop < dwCount; loop++)
					{
						// Client handles are read at a 4-byte stride and qualities at a 2-byte
						// stride; only items that report a value or quality change, or still hold
						// undelivered changes, are forwarded.
						IntPtr client = Marshal.ReadIntPtr(phClientItems, loop * 4);
						if ((Marshal.GetObjectForIUnknown(client) is ServerItem s_item) && s_item.InternalUpdate(values[loop], (ushort)Marshal.ReadInt16(pwQualities, loop * 2)))
						{
							send_list.Add(s_item);
						}
					}
				}
			}

			// Events are raised outside the item lock.
			if (send_list.Count > 0) SendDataChanges(null, send_list);
		}

		public void OnWriteComplete(uint dwTransid, uint hGroup, int hrMastererr, uint dwCount, ref uint pClienthandles, ref int pErrors)
		{ }

		#endregion
	}
}
