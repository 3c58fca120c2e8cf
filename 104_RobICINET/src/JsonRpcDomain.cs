/*
 * Gives raw JSON-RPC access through the connection. Execute sends a prepared request with a
 * one-minute timeout. ExecuteMethod builds the parameter object from key/value pairs first.
 */
using Newtonsoft.Json.Linq;
using RobICI.NET.JsonRpc;
using System.Collections.Generic;

namespace RobICI.NET
{
    public class JsonRpcDomain
    {
        RobIciConnection _robIciConnection;
        public JsonRpcDomain (RobIciConnection robIciConnection)
        {
            _robIciConnection = robIciConnection;
        }

        public Response Execute (Request request)
        {
            return _robIciConnection.Execute (request,new System.TimeSpan(0,1,0));           
        }

        public Response ExecuteMethod(string methodName , List<KeyValuePair<string,object>> par)
        {
            var param = new JObject ();
            if(par != null)
            {
                foreach (var item in par)
                {
                    // Every value is sent as its ToString() text, so numbers and booleans arrive
                    // as JSON strings. A null value throws, and a repeated key makes JObject.Add
                    // throw ArgumentException.
                    param.Add (item.Key, item.Value.ToString ());
                }
            }

           
            var request = new Request(methodName , param);
            return Execute (request);
        }
    }
}
