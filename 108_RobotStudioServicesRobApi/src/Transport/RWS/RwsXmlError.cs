/*
 * Builds an RWS error from the HTTP status and the XHTML error body, reading the code and message
 * spans of the div with class status.
 */
namespace RobotStudio.Services.RobApi.Transport.RWS
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Xml.Linq;

    internal class RwsXmlError : IRwsError
    {
        private static readonly XNamespace _ns = "http://www.w3.org/1999/xhtml";

        public RwsXmlError(HttpStatusCode status, string content)
        {
            HttpStatusCode = status;
            if (content != null)
            {
                try
                {
                    var xml = XDocument.Parse(content);
                    var statusDiv = xml.Root.Element(_ns + "body").Elements(_ns + "div")
                        .FirstOrDefault(e => (string) e.Attribute("class") == "status");

                    var errCodeSpan =
                        statusDiv.Elements(_ns + "span").FirstOrDefault(e => (string)e.Attribute("class") == "code");
                    // The code is parsed as a signed int and reinterpreted as uint, so the text -1
                    // becomes uint.MaxValue.
                    ErrorCode = (RobHResult)(uint)int.Parse(errCodeSpan.Value);

                    var errMsgSpan = statusDiv.Elements(_ns + "span")
                        .FirstOrDefault(e => (string)e.Attribute("class") == "msg");
                    Message = errMsgSpan.Value;
                }
                catch
                {
                    // Fail soft to the content text
                    ErrorCode = (RobHResult)uint.MaxValue;
                    // Any failure, such as non-XML text, a missing status div or span, or a
                    // non-numeric code, lands here with the raw body as the message.
                    Message = content;
                }
            }
            else
            {
                // With no body at all, the code is uint.MaxValue and the message is empty, so only
                // the HTTP status tells what happened.
                ErrorCode = (RobHResult)uint.MaxValue;
                Message = "";
            }
        }

        public HttpStatusCode HttpStatusCode { get; }
        public RobHResult ErrorCode { get; }
        public string Message { get; }
    }
}
