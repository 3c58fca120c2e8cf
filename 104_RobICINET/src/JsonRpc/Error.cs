using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RobICI.NET.JsonRpc
{
	/// <summary>
	/// This class stores an error returned in a response.
	/// </summary>
	public class Error
	{
		/// <summary>
		/// Deserializing an error without a code or message throws instead of leaving defaults.
		/// </summary>
		[JsonProperty("code", Required = Required.Always)]
		public int Code;
		// this member can be any type

		[JsonProperty("data")]
		public JToken Data;

		[JsonProperty("message", Required = Required.Always)]
		public string Message;

		public override string ToString()
		{
			return JsonConvert.SerializeObject(this, Formatting.Indented);
		}
	}
}
