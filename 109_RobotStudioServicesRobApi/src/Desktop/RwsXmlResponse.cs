/*
 * Parses the XHTML form of an RWS reply. Each li under the ul of the body's div with class "state"
 * becomes an RwsXmlResponseItem. When at least one item was found, a link with rel "next" in that
 * div gives the following page, made absolute with the head's base href.
 */
using System;
using System.Linq;
using System.Net;
using System.Xml.Linq;
namespace RobotStudio.Services.RobApi.Desktop
{
    public class RwsXmlResponse : RwsResponseBase
    {
        public RwsXmlResponse()
        {
        }

        /// <summary>
        /// A page with no items yields a null nextUrl even when it has a next link, which ends
        /// paging; text that is not valid XML throws from XDocument.Parse.
        /// </summary>
        public override void ParseResponseText(string text, out string nextUrl)
        {
            var doc = XDocument.Parse(text);
            var stateDiv = doc.Root
                ?.Element(_ns + "body")
                ?.Elements(_ns + "div")
                .FirstOrDefault(e => (string)e.Attribute("class")=="state");
            bool gotItems = false;
            var itemsElem = stateDiv?.Element(_ns + "ul");
            if (itemsElem != null)
                foreach (var item in from e in itemsElem.Elements(_ns + "li")
                                     select new RwsXmlResponseItem(e))
                {
                    AddItem(item);
                    gotItems = true;
                }
            if (gotItems)
            {
                // Handle pagination
                var nextLink = stateDiv.Elements(_ns + "a")
                    .FirstOrDefault(e => (string)e.Attribute("rel") == "next");
                nextUrl = nextLink?.Attribute("href")?.Value;
                if (nextUrl != null)
                {
                    // Seems UI Data RWS gets confused by relative links except on the first page for some strange reason (bug)
                    // Therefore we convert this to an absolute link
                    string baseHref = doc.Root?.Element(_ns + "head")?.Element(_ns + "base")?.Attribute("href")?.Value;
                    if (baseHref == null)
                        throw new ArgumentException("Missing base href");
                    // Both parts are HTML-decoded and simply concatenated, with no separator added
                    // between them.
                    nextUrl = WebUtility.HtmlDecode(baseHref) + WebUtility.HtmlDecode(nextUrl);
                }
            }
            else
            {
                nextUrl = null;
            }
        }

        private static readonly XNamespace _ns = "http://www.w3.org/1999/xhtml";
    }
}
