/*
 * Common base for JSON-RPC messages: it always serializes the fixed "jsonrpc" member as "2.0" and
 * rejects any other assigned value.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RobICI.NET.JsonRpc
{
	public abstract class MessageBase
	{
		private const string c_version="2.0";

		/// <summary>
		/// Always should be "2.0"
		/// </summary>
		[JsonProperty("jsonrpc", Required = Required.Always)]
		public string JsonRPC
		{
			get { return c_version; }
			internal set
			{
				// Nothing is stored, because the getter returns the constant, so an assigned value
				// other than "2.0" throws.
				if (value!=JsonRPC)
					throw new Exception("jsonrpc member must be \""+c_version+"\"");
			}
		}

		public override string ToString()
		{
			return JsonConvert.SerializeObject(this, Formatting.Indented);
		}
	}
}
