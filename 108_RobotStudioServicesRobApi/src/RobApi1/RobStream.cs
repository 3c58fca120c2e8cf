using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.RobApi1
{
	/// <summary>
	/// Client for controller file streams. Handles are the fd values returned by Open and must be
	/// passed to Read, Write and Close.
	/// </summary>
	public class RobStream : IRobStream
	{
		private const string _url = "/STREAMS";

		private RobControllerConnectionRobApi1 _conn;

		internal RobStream(RobControllerConnectionRobApi1 conn)
		{
			_conn = conn;
		}

		public Task<uint> Open(string name, RobOpenStreamFlags oflag, uint mode, int? timeout = null)
		{
			// {1:D} sends the numeric value of the flags enum, not its name.
			string par = String.Format("-name {0} -oflag {1:D} -pmode {2}", name, oflag, mode);
			return _conn.SendCommand<uint>("SET", _url, "Open", par, (s) => uint.Parse(Unpack.UnpackProperties(s)["fd"]), timeout);
		}

		public Task Close(uint handle, int? timeout = null)
		{
			return _conn.SendCommand("SET", _url, "Close", String.Format("-fd {0}", handle), timeout);
		}

		public Task<byte[]> Read(uint handle, uint bytesToRead, int? timeout = null)
		{
			string request = String.Format("-fd {0} -bread {1}", handle, bytesToRead);
			// Note: It is very important that the payload has a trailing '\0' character. Encoding it to a char is not enough. This is because
			// the payload will otherwise be converted as a string on the client side, where there will exist such a '\0' character.
			// The reason we encode it to an array then copy that data to a new array with one extra element then add convert.ToByte('\0'),
			// which will have it's unicode value appended to the string.
			byte[] requestBytes = Encoding.UTF8.GetBytes(request);
			// One extra byte holds the trailing '\0'.
			byte[] payloadAsByteArray = new byte[requestBytes.Length + 1];
			Buffer.BlockCopy(requestBytes, 0, payloadAsByteArray, 0, requestBytes.Length);
			payloadAsByteArray[payloadAsByteArray.Length - 1] = Convert.ToByte('\0');
			// The UTF-8 bytes are packed two per char by reading them as UTF-16, so the transport
			// sends back the original bytes. An odd-length buffer leaves a final lone byte, which
			// the decoder turns into a replacement char.
			string payload = Encoding.Unicode.GetString(payloadAsByteArray, 0, payloadAsByteArray.Length);
			return _conn.SendCommand("READ", _url, "Read", payload, (s) =>
			{
				var ser = Marshal.StringToBSTR(s);
				var byteBuf = new byte[s.Length * 2];
				Marshal.Copy(ser, byteBuf, 0, (s.Length * 2));
				// The reply starts with a 16-byte header whose last byte must be '/'. Everything
				// after it is raw file data.
				int prefixLength = 16;
				s = Encoding.UTF8.GetString(byteBuf, 0, byteBuf.Length);
				if (byteBuf[prefixLength - 1] != '/')
				{
					throw new RobApiException(RobHResult.ROB_E_UNEXPECTED, "RobStream Read got unexpected result", null);
				}
				// Only the text before the first '/' is parsed, so '/' bytes in the data are
				// ignored. The byte count comes from "bread".
				var data = new byte[int.Parse(Unpack.UnpackProperties(s.Split(new char[] { '/' }, 2)[0])["bread"])];
				// The copy length comes from the buffer, capped at bread, so a trailing padding
				// byte beyond bread is not copied.
				int dataLength =  Math.Min(byteBuf.Length - prefixLength, data.Length);
				// Start copying from the data part = byteBuf without prefix data
				Buffer.BlockCopy(byteBuf, prefixLength, data, 0, dataLength);
				Marshal.FreeBSTR(ser);
				return data;
			}, timeout);
		}

		public Task<uint> Write(uint handle, byte[] data, int? timeout = null)
		{
			string request = String.Format("Write/-fd {0} -bwrite {1}", handle, data.Length);
			// Note: See comment about trailing '\0' above for Read
			char[] payloadAsChar = new char[data.Length / 2 + (data.Length % 2 == 0 ? 0 : 1)];
			Buffer.BlockCopy(data, 0, payloadAsChar, 0, data.Length);
			string payloadString = new string(payloadAsChar);
			return _conn.SendCommand("WRITE", _url, request, payloadString, (s) =>
			{
				// Undoes the two-bytes-per-char packing of the reply before parsing "bwrite".
				var byteBuff = Encoding.Unicode.GetBytes(s);
				s = Encoding.UTF8.GetString(byteBuff, 0, byteBuff.Length);
				return uint.Parse(Unpack.UnpackProperties(s)["bwrite"]);
			}, timeout);
		}
	}
}
