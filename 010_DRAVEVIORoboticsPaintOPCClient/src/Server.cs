/*
 * Represents one named OPC server connection made of a data-access part and an alarm part, and
 * runs their upkeep from a timer. The constructors check the locations, build both parts and start
 * a timer that calls StatusCheckCallback at once and then every ten seconds. That callback checks
 * data callbacks, flushes queued writes, applies group changes and reconnects both parts when an
 * update fails. Group add, remove and write requests set a pending flag and fire the timer early,
 * and messages are traced and passed to the event handlers.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Net;
using Log = DRAVEVIO.Robotics.Paint.Logging.Log;

namespace DRAVEVIO.Robotics.Paint.OPC.Client
{
	public sealed class Server : IDisposable
	{

		public delegate void EventMessageDelegate(DateTime timeStamp, Server connection, string source, uint severity, string message);
		public event EventMessageDelegate OnEventMessage;
		public event EventMessageDelegate OnAlarmMessage;

		public void StartItemBrowser(ItemBrowser.SearchCompleteCallback searchComplete)
		{
			StartItemBrowser(searchComplete, null);
		}

		public override string ToString()
		{
			return ConnectionName;
		}

		private const int FORMAT_MESSAGE_FROM_SYSTEM = 4096;
		private const int CHECK_INTERVAL = 10000;
		[DllImport("kernel32.dll")]
		private static extern int FormatMessage(int flags, IntPtr source, int messageId, int languageId, StringBuilder buffer, int size, IntPtr arguments);
		internal static string ErrorText(int hresult)
		{
			string result;
			ErrorText(hresult, out result);
			return result;
		}

		/// <summary>
		/// FormatMessage fills the buffer from the system message table for the code; a true result
		/// means text was written, otherwise result is empty.
		/// </summary>
		internal static bool ErrorText(int hresult, out string result)
		{
			StringBuilder buffer = new StringBuilder(256);
			int cch = FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, (IntPtr)0,
								hresult, 0, buffer, buffer.Capacity, (IntPtr)0);
			result = buffer.ToString();

			return cch > 0;
		}

		private bool LocalHost(string host)
		{
			try
			{
				// An empty host counts as local. Names are compared after DNS resolution, so an
				// alias or IP of this machine also matches; a name that fails to resolve is logged
				// and treated as local too.
				if (String.IsNullOrEmpty(host))
					return true;

				IPHostEntry local = Dns.GetHostEntry("");
				IPHostEntry there = Dns.GetHostEntry(host);

				return local.HostName == there.HostName;
			}
			catch (Exception ex) //invalid machine name
			{
				Log.Exception(ex);
				Log.Msg(Log.Severity.Warning, "OPC Client", "host = {0}", host);
				return true;
			}
		}

		private int Verify(ServerLocationData Location)
		{
			// Returns 1 when the location names a server and 0 when it names none; Initialize
			// needs the sum for data and alarm to be nonzero.
			if (String.IsNullOrEmpty(Location.ServerProgId)
				&& Location.ClassId == Guid.Empty)
				return 0;
			bool local_host = LocalHost(Location.HostMachine);
			if (local_host)
			{
				string prog_it = Location.ServerProgId;
				// For local servers the type is resolved by ProgID, then by class ID, then by
				// reading the ProgID text as a GUID; the class ID found and the host "localhost"
				// are written back.
				Type type = String.IsNullOrEmpty(prog_it) ? null : Type.GetTypeFromProgID(prog_it);
				if (type == null && Location.ClassId != Guid.Empty)
					type = Type.GetTypeFromCLSID(Location.ClassId);
				if (type == null) // Possibly ProgId is a string ClassId
					type = Type.GetTypeFromCLSID(new Guid(prog_it));
				Location.ClassId = type.GUID;
				Location.HostMachine = "localhost";
			}
			return 1;
		}

		private string mConnectionName;
		private IDataConnection mDaServer;
		private IAlarmConnection mAeServer;
		private System.Threading.Timer mConnectTimer;
		/// <summary>
		/// Number of StatusCheckCallback runs in progress; a value above one on entry marks the new
		/// run as stalled.
		/// </summary>
		private int mConnectNestCount;
		private object mTag;
		/// <summary>
		/// Set when groups or writes change; a running status check loops until it is clear.
		/// </summary>
		private bool mBackgroundStuffTodo;

		private void Initialize(string ConnectionName, ServerLocation Location)
		{
			int cnt = Verify(Location.DataLocation) + Verify(Location.AlarmLocation);
			if (String.IsNullOrEmpty(ConnectionName) || cnt == 0)
				throw new ArgumentNullException();

			this.mConnectionName = ConnectionName;
			this.mDaServer = new IDataConnection(this, Location.DataLocation);
			this.mAeServer = new IAlarmConnection(this, Location.AlarmLocation);
			// Due time 0 makes the first status check run at once; later ones follow every
			// CHECK_INTERVAL milliseconds.
			mConnectTimer = new System.Threading.Timer(StatusCheckCallback, null, 0, CHECK_INTERVAL);
		}

		public void Dispose()
		{
			mConnectTimer.Dispose();
		}

		private void fill(ref ServerLocationData location, Guid ClassId, string ServerProgId, string HostMachine)
		{
			location.ServerProgId = ServerProgId;
			location.ClassId = ClassId;
			location.HostMachine = HostMachine;
		}

		private void Initialize(ServerCategories category, string ConnectionName, Guid ClassId, string ServerProgId, string HostMachine)
		{
			// None fills only the data location, AlarmServer only the alarm location, and any
			// other category except Merged fills both with the same server.
			if (category == ServerCategories.Merged)
				throw new ArgumentException("invalid merge in this context");
			ServerLocation Location = new ServerLocation();
			if (category != ServerCategories.AlarmServer)
				fill(ref Location.DataLocation, ClassId, ServerProgId, HostMachine);
			if (category != ServerCategories.None)
				fill(ref Location.AlarmLocation, ClassId, ServerProgId, HostMachine);
			Initialize(ConnectionName, Location);
		}

		private void Initialize(string ConnectionName, string DataProgId, string AlarmProgId, string HostMachine)
		{
			ServerLocation Location = new ServerLocation();
			fill(ref Location.DataLocation, Guid.Empty, DataProgId, HostMachine);
			fill(ref Location.AlarmLocation, Guid.Empty, AlarmProgId, HostMachine);
			Initialize(ConnectionName, Location);
		}

		public Server(string ConnectionName, ServerLocation Location)
		{
			Initialize(ConnectionName, Location);
		}

		public Server(string ConnectionName, string DataProgId, string AlarmProgId)
		{
			Initialize(ConnectionName, DataProgId, AlarmProgId, null);
		}

		public Server(string ConnectionName, string DataProgId, string AlarmProgId, string HostMachine)
		{
			Initialize(ConnectionName, DataProgId, AlarmProgId, HostMachine);
		}

		public Server(string ConnectionName, ServerCategories category, string ServerProgId)
		{
			Initialize(category, ConnectionName, Guid.Empty, ServerProgId, null);
		}

		public Server(string ConnectionName, ServerCategories category, string ServerName, string HostMachine)
		{
			Initialize(category, ConnectionName, Guid.Empty, ServerName, HostMachine);
		}

		public Server(string ConnectionName, ServerCategories category, Guid ClassId)
		{
			Initialize(category, ConnectionName, ClassId, null, null);
		}

		public Server(string ConnectionName, ServerCategories category, Guid ClassId, string HostMachine)
		{
			Initialize(category, ConnectionName, ClassId, null, HostMachine);
		}

		public string ConnectionName
		{
			get
			{
				return mConnectionName;
			}
			set
			{
				LogMsg("Renaming", "Renaming to \"" + value + "\"");
				mConnectionName = value;
			}
		}

		public ServerStatus AeStatus
		{
			get
			{
				return mAeServer.GetStatus();
			}
		}

		public ServerStatus DaStatus
		{
			get
			{
				return mDaServer.GetStatus();
			}
		}

		public ServerGroupList Groups
		{
			get
			{
				if (mDaServer == null)
					return null;
				return mDaServer.Groups;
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

		internal void LogMsg(DateTime timeStamp, string source, uint severity, string message)
		{
			Trace.TraceWarning(message);

			try
			{
				// Handler exceptions are logged and swallowed so a failing subscriber does not
				// stop the caller, which may be the timer thread.
				if (OnEventMessage != null)
					OnEventMessage(timeStamp, this, source, severity, message);
			}
			catch (Exception ex)
			{
				Log.Exception(ex);
				Trace.TraceError("OnEventMessage (client) threw an exception : " + ex.Message);
			}
		}

		internal void LogMsg(string source, string message)
		{
			LogMsg(DateTime.Now, source, 100, message);
		}

		internal void LogAlarm(DateTime timeStamp, string source, uint severity, string message)
		{
			Trace.TraceWarning(message);

			try
			{
				if (OnAlarmMessage != null)
					OnAlarmMessage(timeStamp, this, source, severity, message);
			}
			catch (Exception ex)
			{
				Log.Exception(ex);
				Trace.TraceError("OnAlarmMessage (client) threw an exception : " + ex.Message);
			}
		}

		internal void AddServerGroup(ServerGroup group)
		{
			mDaServer.AddServerGroup(group);
			KickBackGroundUpdate(null);
		}

		internal void RemoveServerGroup(ServerGroup group)
		{
			mDaServer.RemoveServerGroup(group);
			KickBackGroundUpdate(null);
		}

		internal void KickBackGroundUpdate(ServerGroup group)
		{
			// Only the first request after a check has run reschedules the timer. While a check is
			// running (nest count not zero), setting the flag is enough, since the callback's loop
			// picks it up.
			if (!mBackgroundStuffTodo)
			{
				mBackgroundStuffTodo = true;
				if (group != null)
				{
					lock (group.mWriteItems)
						if (group.mWriteItems.Count > 0)
							mConnectTimer.Change(0, CHECK_INTERVAL);
				}

				if (mConnectNestCount == 0)
					mConnectTimer.Change(0, CHECK_INTERVAL);
			}
		}

		private void StatusCheckCallback(object state)
		{
			// Interlocked keeps the count right when timer callbacks overlap. A run that starts
			// while another is busy only verifies callbacks and flushes writes, leaving group
			// changes to the busy run.
			bool stalled = (Interlocked.Increment(ref mConnectNestCount)) > 1;
			try
			{
				mDaServer.VerifyDataCallback(stalled);
				// Cleared before the work so a request made during it sets the flag again and is
				// handled by the loop below.
				mBackgroundStuffTodo = false;
				mDaServer.UpdatePendingWrites();
				if (stalled)
				{
					LogMsg("StatusCheck", "Background task stalled");
				}
				else
				{
					bool ok = mDaServer.UpdateGroupChanges();
					// Repeats while new work arrived during the last pass and the data server is
					// connected; ok reflects only the last UpdateGroupChanges.
					while (mBackgroundStuffTodo && mDaServer.ServerInterface() != null)
					{
						mBackgroundStuffTodo = false;
						mDaServer.UpdatePendingWrites();
						ok = mDaServer.UpdateGroupChanges();
					}
					if (!ok)
					{
						// Runs only after a failed group update; each part is checked with the
						// other part passed in, which ConnectServer can use as an existing COM
						// object to try first.
						mAeServer.CheckStatusAndReconnect(mDaServer);
						mDaServer.CheckStatusAndReconnect(mAeServer);
					}
				}
			}
			catch (Exception ex)
			{
				Log.Exception(ex);
				LogMsg("StatusCheck", "Unexpected exception : " + ex.Message);
			}
			Interlocked.Decrement(ref mConnectNestCount);
		}

		public void StartItemBrowser(ItemBrowser.SearchCompleteCallback searchComplete, ItemBrowser.ItemFoundCallback itemFound)
		{
			ItemBrowser search = new ItemBrowser(this, searchComplete, itemFound);
			// The browser runs on the thread pool against the data server's current COM interface
			// and reports back only through the callbacks.
			ThreadPool.QueueUserWorkItem(search.BackgroundSearch, mDaServer.ServerInterface());
		}
	}
}
