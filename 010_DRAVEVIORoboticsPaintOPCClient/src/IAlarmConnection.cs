/*
 * Connects to an OPC Alarms & Events server, reads its status and receives its event callbacks.
 * ConnectServer reuses the COM object from another connection if that object supports
 * IOPCEventServer, and otherwise creates one from the type. It then opens an event subscription
 * and advises this object on the subscription's IOPCEventSink connection point, so the server
 * calls OnEvent. The status and event timestamps arrive as FILETIMEs and are converted to local
 * DateTime values.
 */
using System;
using System.Runtime.InteropServices;

namespace DRAVEVIO.Robotics.Paint.OPC.Client
{
	class IAlarmConnection : IServerConnection, OPC_AE.IOPCEventSink
	{
		public IAlarmConnection(Server owner, ServerLocationData location)
			: base(owner, location)
		{
		}

		protected override void UpdateServerStatus(ref ServerStatus status)
		{
			IntPtr pt;
			// GetStatus returns COM task memory, so the struct is copied into managed memory
			// before it is freed.
			mServer.GetStatus(out pt);
			OPC_AE.OPCEVENTSERVERSTATUS st = (OPC_AE.OPCEVENTSERVERSTATUS)Marshal.PtrToStructure(pt, typeof(OPC_AE.OPCEVENTSERVERSTATUS));
			Marshal.FreeCoTaskMem(pt);

			status.State = (ServerStatus.States)st.dwServerState;
			// Version and vendor are filled only on the first read, while Version is still null.
			if (status.Version == null)
			{
				status.Version = new Version(st.wMajorVersion, st.wMinorVersion, st.wBuildNumber);
				status.Vendor = st.szVendorInfo;
			}
			status.StartTime = ConvertAeTime(st.ftStartTime);
			status.UpdateTime = ConvertAeTime(st.ftLastUpdateTime);
			status.CurrentTime = ConvertAeTime(st.ftCurrentTime);
		}

		protected override void ConnectServer(Type type, IServerConnection try_first)
		{
			if (try_first != null)
				mServer = try_first.ServerInterface() as OPC_AE.IOPCEventServer;
			if (mServer == null)
				mServer = (OPC_AE.IOPCEventServer)Activator.CreateInstance(type);
			uint ca = 0;
			// Requests an active subscription with buffer time 0 and at most 1 event per callback;
			// the server writes its revised values back into ca and ra.
			uint ra = 1;
			object unk;
			Guid iidSink = typeof(OPCCOMN.IConnectionPointContainer).GUID;
			mServer.CreateEventSubscription(1, ca, ra, 0, ref iidSink, out unk, out ca, out ra);
			m_cpc = unk as OPCCOMN.IConnectionPointContainer;
			iidSink = typeof(OPC_AE.IOPCEventSink).GUID;
			OPCCOMN.IConnectionPoint m_cp;
			m_cpc.FindConnectionPoint(ref iidSink, out m_cp);
			uint cookie;
			m_cp.Advise(this, out cookie);
		}
		protected override void DisconnectServer()
		{
			m_cpc = null;
			mServer = null;
		}
		public override object ServerInterface()
		{
			return mServer;
		}

		protected override string ConnectionType()
		{
			return ("OPC Alarm Connection");
		}

		private DateTime ConvertAeTime(OPC_AE._FILETIME ft)
		{
			// Joins the two 32-bit halves into one tick count of 100 ns units: high 1 and low 0
			// give 4294967296.
			return DateTime.FromFileTime(
			   (((long)ft.dwHighDateTime) << 32) | ((long)ft.dwLowDateTime)
			   );
		}

		OPC_AE.IOPCEventServer mServer;

		OPCCOMN.IConnectionPointContainer m_cpc;

		public void OnEvent(uint hClientSubscription, int bRefresh, int bLastRefresh, uint dwCount, ref OPC_AE.ONEVENTSTRUCT pEvents)
		{
			// pEvents refers only to the first event, so any further events in the same callback
			// are not logged.
			mOwner.LogAlarm(ConvertAeTime(pEvents.ftTime), pEvents.szSource, pEvents.dwSeverity, pEvents.szMessage);
			// Only log 1 event at a time!
			if (dwCount > 1)
				LogMsg("Unexpected AlarmEvent");
		}
	}
}
