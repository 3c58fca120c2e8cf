/*
 * Parses an XHTML RWS reply into response items and finds the URL of the next page when the reply
 * is paginated.
 */
namespace RobotStudio.Services.RobApi.Transport.RWS
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Xml.Linq;

    public class RwsXmlResponse : RwsResponseBase
    {
        private static readonly XNamespace _ns = "http://www.w3.org/1999/xhtml";

        public RwsXmlResponse()
        {
        }

        /// <summary>
        /// Items come from the li elements of the ul inside the body's div with class state; each
        /// becomes an RwsXmlResponseItem added through AddItem.
        /// </summary>
        public override void ParseResponseText(string text, out string nextUrl)
        {
            XDocument xml = XDocument.Parse(text);

            var list = xml.Root?.Element(_ns + "body")
                ?.Elements(_ns + "div").FirstOrDefault(e => (string)e.Attribute("class") == "state")
                ?.Element(_ns + "ul");

            bool anythingAdded = false;

            if (list != null)
            {
                foreach (var elem in list.Elements(_ns + "li").Select(e => new RwsXmlResponseItem(e)))
                {
                    AddItem(elem);
                    anythingAdded = true;
                }
            }

            // A next link is looked for only when this page had at least one item, so an empty
            // page always ends paging with a null nextUrl.
            if (anythingAdded)
            {
                // Check for a pagination link
                var navList = xml.Root?.Element(_ns + "body")
                    ?.Elements(_ns + "div").FirstOrDefault(e => (string)e.Attribute("class") == "state");
                var nextLink = navList?.Elements(_ns + "a").FirstOrDefault(e => (string)e.Attribute("rel") == "next");
                nextUrl = nextLink?.Attribute("href")?.Value;
                if (nextUrl != null)
                {
                    // There's always a base href and the next URL is always relative
                    var baseUrl = xml.Root?.Element(_ns + "head")?.Element(_ns + "base")?.Attribute("href")?.Value;
                    // A next link without a base href in the head is rejected, since the relative
                    // link could not be resolved.
                    if (baseUrl == null)
                        throw new ArgumentException("Missing base href");

                    // Both parts are HTML-decoded before joining, so entities such as &amp; in the
                    // markup don't get into the URL.
                    nextUrl = WebUtility.HtmlDecode(baseUrl) + WebUtility.HtmlDecode(nextUrl);
                }
            }
            else
            {
                nextUrl = null;
            }
        }
    }
}
