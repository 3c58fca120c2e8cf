using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Xml;

namespace Rss
{
    /// <summary>
    /// One news entry of an RSS 2.0 channel.
    /// </summary>
    public class Item
    {
        public string Title { get; set; }
        public string Link { get; set; }
        public string Description { get; set; }
        /// <summary>The pubDate; DateTime.MinValue when the entry has none or it cannot be read.</summary>
        public DateTime Date { get; set; }
    }

    /// <summary>
    /// Reads the items of the RSS 2.0 feed at Url. A feed that cannot be fetched or read leaves
    /// RssItems empty (the failure is logged).
    /// </summary>
    public class RssManager
    {
        private List<Item> _rssItems = new List<Item>();

        public string Url { get; set; }

        public List<Item> RssItems
        {
            get { return _rssItems; }
        }

        public void GetRSSFeed()
        {
            List<Item> items = new List<Item>();
            try
            {
                XmlDocument document = new XmlDocument { XmlResolver = null };
                using (WebClient client = new WebClient())
                {
                    document.LoadXml(client.DownloadString(Url));
                }
                foreach (XmlNode node in document.SelectNodes("/rss/channel/item"))
                {
                    items.Add(new Item
                    {
                        Title = Text(node, "title"),
                        Link = Text(node, "link"),
                        Description = Text(node, "description"),
                        Date = ParseDate(Text(node, "pubDate"))
                    });
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogWarningMessage("HomePlugin", "Unable to read the news feed '{0}': {1}", Url, ex.Message);
            }
            _rssItems = items;
        }

        private static string Text(XmlNode item, string name)
        {
            XmlNode node = item.SelectSingleNode(name);
            return node != null ? node.InnerText.Trim() : "";
        }

        /// <summary>
        /// RFC 822 dates ("Tue, 10 Jun 2003 04:00:00 GMT" or with a "+0200" offset); anything else
        /// DateTime can read.
        /// </summary>
        private static DateTime ParseDate(string text)
        {
            DateTime date;
            string[] formats = { "ddd, d MMM yyyy HH:mm:ss 'GMT'", "ddd, d MMM yyyy HH:mm:ss zzz", "d MMM yyyy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm zzz" };
            string value = text.Replace("UT", "GMT").Replace("GMTC", "UTC");
            if (value.Length > 5 && (value[value.Length - 5] == '+' || value[value.Length - 5] == '-'))
                value = value.Insert(value.Length - 2, ":");
            if (DateTime.TryParseExact(value, formats, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date))
                return date;
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date))
                return date;
            return DateTime.MinValue;
        }
    }
}
