/*
 * Runs one RobICI connection over TCP. A background loop connects with growing delays, then reads
 * JSON messages that follow each other on the stream with no separator, and passes notifications
 * and responses to the base class. SocketReader turns the socket into the TextReader that
 * JsonTextReader needs and decodes UTF-8 across receive boundaries. Whenever the socket closes or
 * fails, the loop builds a new one, until Dispose clears m_running.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RobICI.NET.JsonRpc;

namespace RobICI.NET.Transport
{
	internal class SocketReader : TextReader
	{
		byte[]	m_buffer;
		int		m_buflevel;
		int		m_consumed;
		Socket	m_sock;
		Decoder	m_decoder = Encoding.UTF8.GetDecoder();

		public SocketReader(Socket sock)
		{
			m_sock   = sock;
			m_buffer = new byte[65536];
		}

		public override void Close()
		{
			base.Close( );
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		public override int Peek()
		{
			return base.Peek( );
		}

		/// <summary>
		/// Returns at most what one Receive delivered. The decoder keeps a multi-byte UTF-8
		/// character split between receives, and receives go on until a whole character came. A
		/// Receive of 0 on a closed peer yields 0, which ends the read.
		/// </summary>
		public override int Read(char[] buffer, int index, int count)
		{
			int converted = 0;
			while (converted == 0)
			{
				if (m_consumed == m_buflevel)
				{
					m_buflevel = m_sock.Receive(m_buffer);
					m_consumed = 0;
					if (m_buflevel == 0) return 0;
				}

				int unread = m_buflevel - m_consumed;
				// Taking at most count bytes keeps the output within count chars, because UTF-8
				// never yields more chars than bytes.
				int reading = Math.Min(count, unread);
				// With flush false, a partial character stays in the decoder. The result can then
				// be 0, and the loop receives more data.
				converted = m_decoder.GetChars(m_buffer, m_consumed, reading, buffer, index, false);

				m_consumed += reading;
			}

			return converted;
		}
	}

	public class TcpConnection : Connection
	{
		private IPEndPoint		m_server_ep;
		private Socket			m_command;

		public TcpConnection(IPAddress server_address) : this(server_address, ROBICI_DEFAULT_SERVICE_PORT)
		{
		}

		bool m_running = true;
		int _reconnectCount = 0;
		/// <summary>
		/// The index advances before the sleep and stops at the last entry, so entry 0 is never
		/// used. Failures wait 1 s twice, 5 s three times, 10 s three times, then 30 s each. A
		/// successful connect resets the sequence.
		/// </summary>
		int[] connectIntervall = new[] { 1000, 1000, 1000, 5000, 5000, 5000, 10000, 10000, 10000, 30000 };
		public TcpConnection(IPAddress server_address, int port)
		{
			m_server_ep = new IPEndPoint(server_address, port);

			Task.Run(() => { MonitorConnection(); });
		}

		void MonitorConnection()
		{
			Thread.CurrentThread.Name = "RobICI/TCP(" + m_server_ep.ToString() + ")";
			while (m_running)
			{
				try
				{  
					if (m_command == null)
						m_command = new Socket(SocketType.Stream, ProtocolType.Tcp);

					m_command.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

					// Raised before each attempt while Connected is false, so subscribers see the
					// outage and the base class aborts pending requests.
					FireConnectionChanged();

					// Repeatedly attempt connection until successful

					do
					{
						try
						{
							m_command.Connect(m_server_ep);
						}
						catch (Exception ex)
						{
							Log.LogException(ex);
							if (_reconnectCount < connectIntervall.Length - 1)
								_reconnectCount++;
							Thread.Sleep(connectIntervall[_reconnectCount]);
						}
					} while (!Connected && m_running);

					FireConnectionChanged();
					_reconnectCount = 0;

					// Read and dispatch incoming messages until disconnected; one reader for the
					// connection keeps what a receive delivered beyond the current message.

					JsonReader reader = new JsonTextReader(new SocketReader(m_command)) { SupportMultipleContent = true };

					while (m_command.Connected)
					{
						MessageBase message = ReadNextMessage(reader);

						if (message is Notification)
							FireNotification((message as Notification));
						else if (message is Response)
							FireResponse((message as Response));
						else
							m_command.Close( );
					}

					m_command = null;
				}
				catch (SocketException ex)
				{
					Log.LogException(ex);
					m_command = null;
				}
				catch (ObjectDisposedException)
				{
				}
			}

			FireConnectionChanged();
		}

		public override IPAddress Address
		{
			get { return m_server_ep.Address; }
		}

		public override bool Connected
		{
			get { return m_command != null && m_command.Connected; }
		}

		protected override bool SendData(string message)
		{
			try
			{
				byte[] msgbytes = Encoding.UTF8.GetBytes(message);
				bool success = (m_command.Send(msgbytes) == msgbytes.Length);
				if (!success) m_command.Close();
				return success;
			}
			catch (Exception ex)
			{
				Log.LogException(ex);
				return false;
			}
		}

		/// <summary>
		/// An "id" makes the message a response, otherwise it is a notification built from "method"
		/// and "params". Returns null for a response with both or neither of result and error, and
		/// for any parse failure. Socket and disposal errors are rethrown to the monitor loop
		/// instead.
		/// </summary>
		public static MessageBase ReadNextMessage(JsonReader reader)
		{
			JsonSerializer serializer = new JsonSerializer();
			serializer.CheckAdditionalContent = false; // the next message follows with no separator and is read by the next call
			try
			{
				reader.Read(); // on to the start of the next message
				var jo = serializer.Deserialize(reader) as JObject;
				var jid = jo["id"];
				if (jid != null)
				{
					Response message = new Response();
					message.Id     = (int)jid;
					message.Result = jo["result"];
					var jerr = jo["error"];
					if (jerr != null)
					{
						message.Error           = new Error();
						message.Error.Code      = (int)jerr["code"];
						message.Error.Message   = (string) jerr["message"];
						message.Error.Data      =       jerr["data"];
					}

					// Responses must have either result or error

					if (message.Result == null ^ message.Error == null)
						return message;
				}
				else
				{
					return new Notification((string) jo["method"], jo["params"]);
				}
			}
			catch (ObjectDisposedException)
			{
				throw;
			}
			catch (SocketException)
			{
				throw;
			}
			catch (Exception ex)
			{
				Log.LogException(ex);
			}

			return null;
		}

		#region IDisposable Support
		protected override void Dispose(bool disposing)
		{
			// m_running is cleared before the socket is disposed, so the loop exits instead of
			// reconnecting when the blocked read fails.
			m_running = false;
			m_command?.Dispose();
			base.Dispose(disposing);
		}
		#endregion
	}
}
