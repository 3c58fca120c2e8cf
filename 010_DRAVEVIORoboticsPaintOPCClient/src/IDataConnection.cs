/*
 * Keeps the data-access side of a server connection: it holds the COM server interface and one
 * connection record per registered group, guarded by a lock on the record list. Groups are added
 * at once, but removal only clears a record's group link. The periodic UpdateGroupChanges pass
 * later drops and disconnects those records. ConnectServer and DisconnectServer work on a snapshot
 * of the records outside the lock, and UpdateServerStatus copies the server's native status block
 * into a ServerStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.OPC.Client
{
	internal class IDataConnection : IServerConnection
	{
		private OPCDA.IOPCServer mServer;
		private List<IGroupConnection> mGroups;
		private ServerGroupList mGroupList;

		public IDataConnection(Server owner, ServerLocationData location)
			: base(owner, location)
		{
			mGroups = new List<IGroupConnection>();
			mGroupList = new ServerGroupList(owner);
		}

		public void AddServerGroup(ServerGroup group)
		{
			lock (mGroups)
				mGroups.Add(new IGroupConnection(group));
		}
		public void RemoveServerGroup(ServerGroup group)
		{
			lock (mGroups)
			{
				// A null group means remove every group; each cleared record stays in mGroups
				// until UpdateGroupChanges removes and disconnects it.
				if (group != null)
				{
					group.mServer = null;
					FindGroupConnection(group).mGroup = null;
				}
				else
				{
					// Remove all!
					foreach (IGroupConnection connection in mGroups)
					{
						if (connection.mGroup != null)
							connection.mGroup.mServer = null;
						connection.mGroup = null;
					}
				}
			}
		}

		public ServerGroupList Groups
		{
			get
			{
				return mGroupList;
			}
		}

		private IGroupConnection FindGroupConnection(ServerGroup group)
		{
			foreach (IGroupConnection connection in mGroups)
				if (connection.mGroup == group)
					return connection;
			return null;
		}

		protected override void UpdateServerStatus(ref ServerStatus status)
		{
			IntPtr full;
			mServer.GetStatus(out full);

			// The structure is copied out first because the native block is freed on the next line
			// with the COM task allocator.
			OPCDA.tagOPCSERVERSTATUS OpcStatus = (OPCDA.tagOPCSERVERSTATUS)System.Runtime.InteropServices.Marshal.PtrToStructure(full, typeof(OPCDA.tagOPCSERVERSTATUS));
			System.Runtime.InteropServices.Marshal.FreeCoTaskMem(full);

			status.State = (ServerStatus.States)OpcStatus.dwServerState;
			// Version and vendor are filled once, on the first status read that finds no version;
			// the three times are refreshed on every call.
			if (status.Version == null)
			{
				status.Version = new Version(OpcStatus.wMajorVersion,
											OpcStatus.wMinorVersion,
											OpcStatus.wBuildNumber);
				status.Vendor = OpcStatus.szVendorInfo;
			}

			status.StartTime = ConvertDaTime(OpcStatus.ftStartTime);
			status.UpdateTime = ConvertDaTime(OpcStatus.ftLastUpdateTime);
			status.CurrentTime = ConvertDaTime(OpcStatus.ftCurrentTime);
		}

		protected override void ConnectServer(Type type, IServerConnection try_first)
		{
			// Reuses the other connection's COM object when it is also a data-access server;
			// otherwise a new instance is created from the resolved type.
			if (try_first != null)
				mServer = try_first.ServerInterface() as OPCDA.IOPCServer;
			if (mServer == null)
				mServer = (OPCDA.IOPCServer)Activator.CreateInstance(type);
			IGroupConnection[] groups;
			// Groups are connected from a snapshot so the lock is not held across COM calls; a
			// group removed meanwhile is skipped by the null check.
			lock (mGroups)
				groups = mGroups.ToArray();
			foreach (IGroupConnection conn in groups)
			{
				ServerGroup group = conn.mGroup;
				if (group != null)
					conn.ConnectGroup(this, group);
			}
		}

		public void VerifyDataCallback(bool stalled)
		{
			lock (mGroups)
				foreach (IGroupConnection connection in mGroups)
					if (connection.mGroup != null)
						connection.VerifyDataCallback(this, stalled);
		}

		public void UpdatePendingWrites()
		{
			// Groups with queued writes are collected under the lock and written outside it; the
			// list is allocated only when a first one is found.
			List<IGroupConnection> with_writes = null;
			lock (mGroups)
				foreach (IGroupConnection connection in mGroups)
					if (connection.mGroup != null && connection.mGroup.mWriteItems.Count > 0)
					{
						if (with_writes == null)
							with_writes = new List<IGroupConnection>(mGroups.Count);
						with_writes.Add(connection);
					}
			if (with_writes != null)
				foreach (IGroupConnection connection in with_writes)
					connection.UpdatePendingWrites(this);
		}

		public bool UpdateGroupChanges()
		{
			bool result;
			List<IGroupConnection> done_groups = new List<IGroupConnection>();
			List<IGroupConnection> working_groups = new List<IGroupConnection>();
			lock (mGroups)
			{
				result = mGroups.Count > 0;
				// Walks backwards so removing the current record does not shift unvisited ones.
				// The result is false when there are no groups or when any live group fails to
				// update; three groups where one returns false give false.
				for (int i = mGroups.Count - 1; i >= 0; i--)
				{
					IGroupConnection connection = mGroups[i];
					if (connection.mGroup == null)
					{
						done_groups.Add(connection);
						mGroups.Remove(connection);
					}
					else
						working_groups.Add(connection);
				}
			}
			foreach (IGroupConnection connection in done_groups)
				connection.DisconnectGroup(this);
			foreach (IGroupConnection connection in working_groups)
				if (!connection.UpdateGroupChanges(this))
					result = false;
			return result;
		}

		protected override void DisconnectServer()
		{
			IGroupConnection[] groups;
			lock (mGroups)
				groups = mGroups.ToArray();
			foreach (IGroupConnection conn in groups)
				conn.DisconnectGroup(this);
			mServer = null;
		}

		public override Object ServerInterface()
		{
			return mServer;
		}

		protected override string ConnectionType()
		{
			return "OPC Data Connection";
		}

		private DateTime ConvertDaTime(OPCDA._FILETIME ft)
		{
			// The low word is cast to uint so it is not sign-extended: with high 1 and low -1 the
			// result is 0x1FFFFFFFF, not -1. FromFileTime then gives local time.
			long full = (long)ft.dwHighDateTime << 32 | (uint)ft.dwLowDateTime;
			return DateTime.FromFileTime(full);
		}

	}
}
