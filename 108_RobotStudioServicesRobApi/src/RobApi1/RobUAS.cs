/*
 * Reads and writes the user authorization configuration over a RobApi1 connection, one
 * configuration part per command, and fetches the user and grant name lists. Replies are decoded
 * with Unpack.DecodeUasXml, or with UasParser for the lists. The static members describe password
 * and name limits, and CheckPassword tests a password against them locally without contacting the
 * controller.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.RobApi1
{
	public class RobUAS : IRobUAS
	{
		private RobControllerConnectionRobApi1 _conn;

		internal RobUAS(RobControllerConnectionRobApi1 conn)
		{
			_conn = conn;
		}

		public Task<string> GetUASConfiguration(RobUasConfigPart part)
		{
			// There is a limit to the data size that can be transmitted in one
			// RW response. Because of that, UAS configuration is separated into
			// smaller sets of data instead of sending the configuration as one big set.
			string request = "UASConfig ";

			// ApplicationGrants is sent as "AppGrants". A value not listed here adds no -Part
			// argument to the request.
			switch (part)
			{
				case RobUasConfigPart.Users:
					request += "-Part Users";
					break;
				case RobUasConfigPart.Groups:
					request += "-Part Groups";
					break;
				case RobUasConfigPart.Grants:
					request += "-Part Grants";
					break;
				case RobUasConfigPart.GroupsTemplate:
					request += "-Part GroupsTemplate";
					break;
				case RobUasConfigPart.ApplicationGrants:
					request += "-Part AppGrants";
					break;
			}

			return _conn.SendCommand("READ", "", request, "", (s) => { return Unpack.DecodeUasXml(s); });
		}

		/// <summary>
		/// Only Users and Groups can be written. Any other part returns an already-failed task
		/// instead of throwing, and the XML passes through Unpack.EncodeUasXml before sending.
		/// </summary>
		public Task SetUASConfiguration(RobUasConfigPart part, string xml)
		{
			string request = "UASConfig ";

			switch (part)
			{
				case RobUasConfigPart.Users:
					request += "-Part Users";
					break;
				case RobUasConfigPart.Groups:
					request += "-Part Groups";
					break;
				default: 
					return TaskUtils.Fail(new ArgumentException("SetUASConfiguration: Not allowed config part", "part"));
			}

			return _conn.SendCommand("WRITE", "", request, Unpack.EncodeUasXml(xml));
		}

		public Task<string[]> GetUserList()
		{
			return _conn.SendCommand("Get", "", "UASUsers", "", (s) => { return UasParser.GetValues(s, "User", "name"); });
		}

		public Task<string[]> GetGrantList()
		{
			return _conn.SendCommand("Get", "", "UASGrants", "", (s) => { return UasParser.GetValues(s, "Grant", "name"); });
		}

		public static string AllowedPasswordCharacters
		{
			get { return "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_-1234567890,;.:!#%/\\()=?*@${[]}£ "; }
		}

		public static int MaxNameLength
		{
			get { return 16; }
		}

		/// <summary>
		/// Returns combinable flags: a length above maxPasswordLength sets TooLong, and any
		/// character outside AllowedPasswordCharacters sets InvalidCharacters. For example,
		/// "abc&amp;" gives only InvalidCharacters, an empty string gives None, and a null string
		/// throws NullReferenceException.
		/// </summary>
		public static RobUasStringErrors CheckPassword(string pw, int maxPasswordLength = 16)
		{
			RobUasStringErrors res = RobUasStringErrors.None;

			if (pw.Length > maxPasswordLength)
			{
				res |= RobUasStringErrors.TooLong;
			}
			if (pw.Any(c => !AllowedPasswordCharacters.Contains(c)))
			{
				res |= RobUasStringErrors.InvalidCharacters;
			}

			return res;
		}
	}
}
