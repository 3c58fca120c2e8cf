/*
 * Parses one JSON page of an RWS reply into response items. The text is deserialized into
 * RwsJsonResult in simple dictionary format, so each "_state" entry becomes a plain key-value
 * dictionary, and each one is wrapped as an RwsJsonResponseItem. The "next" link, if there is one,
 * is returned so that RwsClient fetches the following page.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Transport.RWS
{
    public class RwsJsonResponse : RwsResponseBase
    {
        static readonly DataContractJsonSerializerSettings _serializerSettings = new DataContractJsonSerializerSettings() { UseSimpleDictionaryFormat = true }; 

        public RwsJsonResponse() : base()
        {
            // Setting IsJson makes RwsClient append json=1 to the request URL.
            IsJson = true;
        }

        public override void ParseResponseText(string text, out string nextUrl)
        {
            // The full text is logged whether or not tracing is on.
            InternalLoggerHelper.AddToRobApiLog(text);
            //
            // Parse JSON data returned (on text form) from the controller 
            // and convert it to IRwsResponseItems which we add to Items
            //
            using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
            {
                var ser = new DataContractJsonSerializer(typeof(RwsJsonResult), _serializerSettings);
                var data = (RwsJsonResult)ser.ReadObject(memoryStream);
                if (data.Links.TryGetValue("next", out var link))
                {
                    // The link is HTML-decoded, so "&amp;" becomes "&" before it is sent as the
                    // next URL.
                    nextUrl = WebUtility.HtmlDecode(link.HRef);
                }
                else
                {
                    nextUrl = null;
                }
            foreach (var dict in data.Embedded.State)
            {
                    var item = new RwsJsonResponseItem(dict);
                AddItem(item);
            }
        }
    }

    }
}
