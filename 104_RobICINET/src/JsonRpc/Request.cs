using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RobICI.NET.JsonRpc
{
	/// <summary>
	/// Request object implements a JSON-RPC 2.0 request
	/// </summary>
	public class Request:Notification
	{
		public Request (string method) :this (method, null)
		{
		}

		public Request (string method, JToken parameters) :base (method, parameters)
		{
			Id=0;
		}

		/// <summary>
		/// This member is an integer containing the unique ID of the request.
		/// </summary>
		[JsonProperty("id")]
		public int Id
		{
			get;
			internal set;
		}

		/// <summary>
		/// An id of 0 is not written, so a Request keeping its default id goes out without one,
		/// shaped like a notification.
		/// </summary>
		public bool ShouldSerializeId()
		{
			return (Id!=0);
		}
	}
}
