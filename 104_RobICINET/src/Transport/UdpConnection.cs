/*
 * Carries RobICI over UDP. Each local interface has one multicast socket and one command socket,
 * which are shared by all connections through it. A static monitor thread per interface sends
 * heartbeats, tracks liveness and routes each datagram to every connection whose server address
 * matches the sender. A datagram starts with a sequence byte and a fragment byte, which holds
 * first and last flags and a 5-bit id. Messages larger than one frame are split on send and joined
 * on receive. Multicast datagrams are notifications and also feed discovery, and unicast datagrams
 * are responses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RobICI.NET.JsonRpc;

namespace RobICI.NET.Transport
{
	public class UdpConnection : Connection
	{
		private const byte		FRAG_FIRST = 0x40;
		private const byte		FRAG_LAST = 0x80;
		private const int		HEADER_SZ = sizeof(byte) * 2;

		/// <summary>
		/// -1 until the monitor first checks the connection, then 1 or 0. Starting at -1 makes the
		/// first check always count as a change.
		/// </summary>
		private int				m_connected;
		/// <summary>
		/// Bits 0–31 mark outgoing fragment ids in use. Compare-and-swap updates let concurrent
		/// senders claim different ids.
		/// </summary>
		private int				m_fragids;
		private IPEndPoint		m_server_ep;
		private NetworkInterface m_nic;
		private txinfo			m_request;
		private txinfo			m_response;
		private txinfo			m_multicast;
		private	Dictionary<int, StringBuilder> m_rx_fragments = new Dictionary<int, StringBuilder>();

		/// <summary>
		/// Claims the lowest free bit. If another thread changed the mask in between, the scan
		/// restarts from bit 0. Returns 128 when all 32 ids are in use, and SendData treats that as
		/// a failed send.
		/// </summary>
		private byte frag_id_alloc()
		{
			byte i = 0;
			while (i < 32)
			{
				int mask = 1 << i;
				int oldval = m_fragids;
				if ((oldval & mask) != 0)
				{
					i++;
				}
				else
				{
					if (System.Threading.Interlocked.CompareExchange(ref m_fragids, (oldval | mask), oldval) == oldval)
					{
						return i;
					}
					else
						i = 0;
				}
			}

			return 128;
		}

		private void frag_id_free(byte frag_id)
		{
			int oldval;
			int mask = (1 << frag_id);
			do {
				oldval = m_fragids;
				Debug.Assert((oldval & mask) != 0);
			} while (System.Threading.Interlocked.CompareExchange(ref m_fragids, oldval & ~mask, oldval) != oldval);
		}

		public static event DiscoveryUpdatedEventHandler DiscoveryUpdated;

		public delegate void DiscoveryUpdatedEventHandler();

		/// <summary>
		/// One entry per local address, shared by every connection that reaches its server through
		/// that address. Guarded by a lock on itself.
		/// </summary>
		private static Dictionary<IPAddress, NetworkInterface> m_multicasts = new Dictionary<IPAddress, NetworkInterface>();

		private static UdpDiscovery m_discovery = new UdpDiscovery();

		private static uint		MRU_SIZE	= 0x00010000U;		// Maximum expected size of a UDP datagram  (64KB)
		private static uint		_MTU_SIZE	= 0x000005B4;		// Maximum expected size of a network frame (1536 bytes - 76 bytes for Ethernet/IP/UDP)

		/// <summary>
		/// m_request tracks outgoing datagrams, and m_response and m_multicast track the two
		/// incoming streams. The time field drives the heartbeat and liveness checks.
		/// </summary>
		private struct txinfo
		{
			public DateTime	time;
			public int		sequence_no;				// Sequence numbers are incremented in the range 1 to 255, reset to 0 on heartbeat loss (ยง 13.2.4.1)

			public TimeSpan Age { get { return DateTime.Now - time; } }
		}

		public static uint MTU_SIZE { get { return _MTU_SIZE; } set { _MTU_SIZE = value; } }

		internal static void FireDiscoveryUpdate()
		{
			var handler = DiscoveryUpdated;
			if (handler != null)
				handler();
		}

		public static IPAddress[] GetServers()
		{
			return m_discovery.GetServers();
		}

		public static IPAddress[] GetServers(TimeSpan max_age)
		{
			return m_discovery.GetServers(max_age);
		}

		// Network Interface Monitor

		public static void EnableInterface(IPAddress local_address)
		{
			// Only the first call for an address binds a multicast socket there, joins the group,
			// creates the command socket and starts the monitor thread.
			lock (m_multicasts)
			{
				if (!m_multicasts.ContainsKey(local_address))
				{   
					UdpClient		mc	= new UdpClient();

					mc.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
					mc.Client.Bind(new IPEndPoint(local_address, UDP_DEFAULT_MULTICAST_PORTNO));
					mc.JoinMulticastGroup(IPAddress.Parse(UDP_DEFAULT_MULTICAST_IPADDR), local_address);

					NetworkInterface nic = default(NetworkInterface);
					nic.connections    = new List<UdpConnection>();
					nic.multicast      = mc.Client;
					nic.command        = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

					m_multicasts.Add(local_address, nic);

					nic.task = Task.Run(() => { SyncMonitor(nic); });
				}
			}
		}

		/// <summary>
		/// Holding m_multicasts while searching and creating keeps two FindOrCreate callers from
		/// making duplicates. Monitor locks are reentrant, so the constructor's own lock on it
		/// still succeeds.
		/// </summary>
		public static UdpConnection FindOrCreate(IPAddress server_address)
		{
			lock (m_multicasts)
			{
				// Obtain from the existing connections

				foreach (NetworkInterface q in m_multicasts.Values)
				{
					lock (q.connections)
					{
						foreach (UdpConnection cnx in q.connections)
						{
							if (cnx.Address.Equals(server_address))
								return cnx;
						}
					}
				}

				// Create a new one

				return new UdpConnection(server_address);
			}
		}

		public UdpConnection(IPAddress server_address) : this(server_address, ROBICI_DEFAULT_SERVICE_PORT)
		{
		}

		public UdpConnection(IPAddress server_address, int port)
		{
			// Store server endpoint and add to connections

			m_connected = -1;
			m_server_ep = new IPEndPoint(server_address, port);

			// Determine which interface is attached to the required subnet and attach to it if not already

			var sou = new UdpClient(AddressFamily.InterNetwork);
			// Connecting a UDP socket sends nothing. It only makes the OS choose the local address
			// that routes to the server, and that address picks the interface.
			sou.Client.Connect(server_address, port);
			var local_address = ((IPEndPoint)sou.Client.LocalEndPoint).Address;

			// Start listening when a suitable interface comes up

			EnableInterface(local_address);

			lock (m_multicasts)
			{
				m_nic = m_multicasts[local_address];
			}

			// Register the connection

			lock (m_nic.connections)
			{
				m_nic.connections.Add(this);
			}
		}

		protected override void Dispose(bool disposing)
		{
			lock (m_nic.connections)
			{
				m_nic.connections.Remove(this);

				// Setting -1 makes Connected false, and raising the event then aborts the
				// connection's pending requests.
				m_connected = -1;
				FireConnectionChanged();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Loops forever. Each pass updates the state and heartbeat of every registered connection,
		/// then waits up to 100 ms for datagrams on either socket.
		/// </summary>
		private static void SyncMonitor(NetworkInterface nic)
		{
			// Synchronous network monitor for listening, new requests, heartbeat and connection notification

			Thread.CurrentThread.Name = "RobICI/UDP(" + nic.multicast.LocalEndPoint.ToString() + ")";
			Thread.CurrentThread.Priority = ThreadPriority.Highest;

			EndPoint RxEndPoint = new IPEndPoint(IPAddress.Any, 0);
			List<Socket> checklist = new List<Socket>();
			byte[] rxbuffer = new byte[MRU_SIZE];

			while (true)
			{
				// Manage connections: send heartbeats, ping on connection reestablishment, connection notification

				lock (nic.connections)
				{
					foreach (UdpConnection cnx in nic.connections)
					{
						// Manage connection + heartbeat

						bool heartbeat = false;

						int connected = cnx.IsAlive ? 1 : 0;
						if (cnx.m_connected != connected)
						{
							// On a change to disconnected, the sequence numbers reset and partial
							// fragments are dropped, so the next exchange starts fresh.
							heartbeat = (connected == 0);	// set announce/ping flag
							cnx.m_connected = connected;
							cnx.FireConnectionChanged();
						}

						if (!cnx.Connected && cnx.m_request.Age > TimeSpan.FromMilliseconds(2000))
							heartbeat = true;				// resend announce/ping periodically when disconnected

						if (heartbeat)
						{
							cnx.m_rx_fragments.Clear();

							cnx.m_multicast.sequence_no =
							cnx.m_response.sequence_no =
							cnx.m_request.sequence_no = 0;	// reset sequence numbers
						}
						
						// Send heartbeat if there has been nothing outgoing for a while

						if (cnx.m_request.Age  > TimeSpan.FromMilliseconds(300))
							cnx.SendData(String.Empty);
					}
				}

				// Wait for packets on network

				checklist.Clear();
				checklist.Add(nic.command);
				checklist.Add(nic.multicast);
				// Select cuts checklist down to the sockets that are ready to read. The timeout is
				// in microseconds.
				Socket.Select(checklist, null, null, 100000);

				foreach (Socket sock in checklist)
				{
					int rxsize;
					try
					{
						rxsize = sock.ReceiveFrom(rxbuffer, ref RxEndPoint);
					}
					catch (Exception ex)
					{
						Log.LogException(ex);
						continue;
					}

					if (rxsize < HEADER_SZ)
						continue;

					bool	multicast = (sock == nic.multicast);
					IPAddress	address = (RxEndPoint as IPEndPoint).Address;

					// Every multicast sender is recorded for discovery, even if no connection
					// targets it.
					if (multicast)
						m_discovery.UpdateDiscovery(address);

					lock (nic.connections)
					{
						foreach (UdpConnection cnx in nic.connections)
							if (address.Equals(cnx.m_server_ep.Address))
								cnx.ReceiveData(multicast, rxbuffer, rxsize);
					}
				}
			}
		}

		public override IPAddress Address
		{
			get { return m_server_ep.Address; }
		}

		/// <summary>
		/// ReceiveData clears both timestamps on a sequence gap or parse failure, so this turns
		/// false on the next monitor pass.
		/// </summary>
		private bool IsAlive
		{
			get
			{
				TimeSpan timeout = TimeSpan.FromMilliseconds(3000);

				return m_response.Age < timeout && m_multicast.Age < timeout;
			}
		}

		public override bool Connected
		{
			get { return m_connected > 0; }
		}

		/// <summary>
		/// While disconnected, only the empty heartbeat at sequence 0 is sent, and everything else
		/// returns false. When connected, a message whose UTF-8 form exceeds the frame payload is
		/// fragmented under a fresh id, and any other message goes out as one datagram with both
		/// flags set.
		/// </summary>
		protected override bool SendData(string message)
		{
			byte[] buffer = new byte[MTU_SIZE];
			bool success = false;

			if (Connected && Encoding.UTF8.GetByteCount(message) > (buffer.Length - HEADER_SZ))
			{
				byte frag_id = frag_id_alloc();
				if (frag_id < 128)
				{
					buffer[1] = (byte)(FRAG_FIRST | frag_id);
					success = SendFragments(buffer, message);
					frag_id_free(frag_id);
				}
			}
			else if (Connected || (m_request.sequence_no == 0 && message.Length == 0))
			{
				buffer[1] = FRAG_FIRST | FRAG_LAST;
				int count = HEADER_SZ + Encoding.UTF8.GetBytes(message, 0, message.Length, buffer, HEADER_SZ);
				success = SendFragment(buffer, count);
			}

			return success;
		}

		private bool SendFragments(byte[] buf, string message)
		{
			int		txoff = 0;
			int		txlen = buf.Length - HEADER_SZ;;

			for (;;)
			{
				int remaining = message.Length - txoff;
				txlen = Math.Min(remaining, buf.Length - HEADER_SZ);
				int excess;
				// The chunk shrinks by a third of the byte excess, rounded up, until it fits. For
				// example, with a 1000-byte payload of two-byte chars, 1000 chars (2000 bytes)
				// become 666, then 555, 518, 506, 502 and finally 500 chars, which is exactly 1000
				// bytes.
				while ((excess = Encoding.UTF8.GetByteCount(message.Substring(txoff, txlen)) - (buf.Length - HEADER_SZ)) > 0)
					txlen -= (excess + 2) / 3;
				// A non-final chunk never ends on a high surrogate, so surrogate pairs stay in one
				// fragment and each fragment decodes alone.
				if (txlen < remaining && txlen > 1 && char.IsHighSurrogate(message[txoff + txlen - 1]))
					txlen--;
				if (remaining <= txlen)
				{
					txlen = remaining;
					buf[1] |= FRAG_LAST;
				}

				int bufcount = HEADER_SZ + Encoding.UTF8.GetBytes(message, txoff, txlen, buf, HEADER_SZ);
				if (!SendFragment(buf, bufcount))
					return false;

				if ((buf[1] & FRAG_LAST) != 0)
					return true;					// that was the last fragment

				// Only the first fragment keeps FRAG_FIRST, which SendData set.
				buf[1] = (byte)(buf[1] & ~FRAG_FIRST);	// clear first flag in subsequent fragments
				txoff += txlen;						// increment read offset in string to next block
			}

			// UNREACHABLE
		}

		/// <summary>
		/// The lock gives concurrent senders consecutive numbers. The number wraps from 255 to 1,
		/// so only a reset produces 0.
		/// </summary>
		private bool SendFragment(byte[] buf, int len)
		{
			lock (m_server_ep)
			{
				buf[0] = (byte)m_request.sequence_no;
				m_request.sequence_no = (m_request.sequence_no % 0xff) + 1;

				m_request.time = DateTime.Now;

				try
				{
					return m_nic.command.SendTo(buf, len, SocketFlags.None, m_server_ep) == len;
				}
				catch (Exception ex)
				{
					Log.LogException(ex);
				}
				return false;
			}
		}

		/// <summary>
		/// The datagram is accepted if this stream expects nothing yet (0) or the number matches,
		/// and the stream then expects the next one. The time is refreshed even on a mismatch. For
		/// example, if 5 is expected and 7 arrives, the datagram is rejected and 8 is expected
		/// next.
		/// </summary>
		private bool ReceiveInit(byte sequence_no, ref txinfo txi)
		{
			bool result = (txi.sequence_no == 0 || txi.sequence_no == sequence_no);

			txi.sequence_no = (sequence_no % 255) + 1;
			txi.time = DateTime.Now;

			return result;	// accept if sequence numbers match or first data on this interface
		}

		private void ReceiveData(bool multicast, byte[] buf, int len)
		{
			Debug.Assert(len >= HEADER_SZ);

			byte sequence_no = buf[0];
			byte fragbyte = buf[1];
			bool success = multicast ? ReceiveInit(sequence_no, ref m_multicast) : ReceiveInit(sequence_no, ref m_response);

			if (success)
			{
				string message = Encoding.UTF8.GetString(buf, HEADER_SZ, len - HEADER_SZ);

				if (Defragment(fragbyte, multicast, ref message))
				{
					// Deserialize the JSON and dispatch the object

					MessageBase result = null;
					try {
						if (multicast)
							result = JsonConvert.DeserializeObject<Notification>(message);
						else
							result = JsonConvert.DeserializeObject<Response>(message);
					}
					catch (Exception ex) {
						Log.LogException(ex);
						success = false;
					}

					if (multicast)
						FireNotification(result as Notification);
					else
						FireResponse(result as Response);
				}
			}

			if (!success)
			{
				// Clearing both times makes IsAlive false. The monitor then marks the connection
				// down, resets the sequence numbers and pings again.
				m_multicast.time = m_response.time = DateTime.MinValue;	// trigger resync
			}
		}

		/// <summary>
		/// Partial messages are keyed by the 5-bit id, plus 0x80 for multicast, so the two streams
		/// never mix. A first fragment starts or replaces the buffer and later ones append to it.
		/// The last fragment returns the joined text through message. A continuation with no buffer
		/// is dropped.
		/// </summary>
		private bool Defragment(byte fragbyte, bool multicast, ref string message)
		{
			if (fragbyte == (FRAG_FIRST | FRAG_LAST))
				return true;	// not fragmented

			int frag_id = (fragbyte & 0x1f) | (multicast ? 0x80 : 0x00);

			if ((fragbyte & FRAG_FIRST) != 0)
			{
				m_rx_fragments[frag_id] = new StringBuilder(message);
			}
			else
			{
				StringBuilder stringBuilder;
				if (m_rx_fragments.TryGetValue(frag_id, out stringBuilder))
				{
					stringBuilder.Append(message);
					bool last_fragment = (fragbyte & FRAG_LAST) != 0;

					if (last_fragment)
						message = stringBuilder.ToString();

					return last_fragment;
				}
			}

			return false;
		}
	}
}
