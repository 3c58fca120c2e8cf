using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RobICI.NET.JsonRpc
{
	/// <summary>
	/// A notification is a Request object without an "id" member.
	/// </summary>
	public class Notification:MessageBase
	{
		/// <summary>
		/// Parameterless form for deserialization; Method is then set through its private setter.
		/// </summary>
		internal Notification ()
		{
		}

		internal Notification (string method) :this (method, null)
		{
		}

		internal Notification (string method, JToken parameters)
		{
			Method=method;
			Parameters=parameters;
		}

		/// <summary>
		/// This is a String containing the name of the method to be invoked.
		/// </summary>
		[JsonProperty("method", Required = Required.Always)]
		public string Method
		{
			get;
			private set;
		}

		/// <summary>
		/// This member is an Object which holds the arguments to be used during the method invocation.
		/// </summary>
		[JsonProperty("params")]
		public JToken Parameters;

		/// <summary>
		/// Newtonsoft calls this by name, so a null params member is left out of the JSON.
		/// </summary>
		public bool ShouldSerializeParameters()
		{
			return Parameters!=null;
		}
	}
}
