/*
 * Parses a controller's event-log text registry XML into three lists: sources of extra domain
 * files, number-range entries that map a domain and message number to a localized text file, and
 * title paths. Parse runs one namespaced XPath query per list and passes each matched element to a
 * callback that reads its attributes. Every path is built as prepath + two-letter language +
 * postpath. Afterwards GetTextPath finds the text file for one message and GetDomainSources feeds
 * category loading.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Xml;
    using System.Xml.XPath;
    using System;

    using DRAVEVIO.Robotics.Controllers;

    internal class EventLogRegistry
    {
        /// <summary>
        /// Receives the parse culture and each node matched by RunExpression.
        /// </summary>
        private delegate void ExpressionCallback(CultureInfo info, XPathNavigator current);

        private class Domain
        {
            private int _domain;
            private int _min;
            private int _max;
            private string _path;

            public Domain(int domain, int min, int max, string path)
            {
                _domain = domain;
                _min = min;
                _max = max;
                _path = path;
            }

            /// <summary>
            /// Range is inclusive: with domain 1, min 1000 and max 1999, number 1999 returns the
            /// path and 2000 returns null, as does any other domain.
            /// </summary>
            public string GetPath(int domain, int number)
            {
                if (domain != _domain || number < _min || number > _max)
                {
                    return null;
                }

                return _path;
            }
        }

        List<Domain> _entries = new List<Domain>();
        List<string> _titles = new List<string>();
        List<string> _domainSources = new List<string>();

        private EventLogRegistry()
        {
        }

        /// <summary>
        /// Entries are checked in file order and the first covering range wins; no match throws
        /// SystemDirectoryCorruptException.
        /// </summary>
        public string GetTextPath(int domain, int number)
        {
            foreach (Domain dom in _entries)
            {
                string path = dom.GetPath(domain, number);
 
                if (path != null)
                {
                    return path;
                }
            }

            throw new SystemDirectoryCorruptException();
        }

        public List<string> GetTitlePaths()
        {
            return _titles;
        }

        public List<string> GetDomainSources()
        {
            return _domainSources;
        }

        public static EventLogRegistry Parse(CultureInfo culture, Stream registry)
        {
            EventLogRegistry r = new EventLogRegistry();
            XPathDocument doc = new XPathDocument(registry);
            XPathNavigator nav = doc.CreateNavigator();

            // Each query gets the same navigator, which RunExpression moves back to the root
            // afterwards so the next query starts from the top.
            RunExpression(
                 "//reg:elogtext_registry/reg:domains",
                 nav,
                 culture,
                 r.AddDomainSources);
            RunExpression(
                 "//reg:elogtext_registry/reg:entry",
                 nav,
                 culture,
                 r.AddEntries);
            RunExpression(
                 "//reg:elogtext_registry/reg:titles",
                 nav,
                 culture,
                 r.AddTitles);

       
            return r;
        }

        private void AddDomainSources(CultureInfo culture, XPathNavigator current)
        {
            _domainSources.Add(CombineLocalizedPath(culture,current));
        }

        private void AddEntries(CultureInfo culture, XPathNavigator current)
        {
            Domain dom = CreateDomain(culture, current);

            _entries.Add(dom);
        }

        private void AddTitles(CultureInfo culture, XPathNavigator current)
        {
            _titles.Add(CombineLocalizedPath(culture,current));
        }

        /// <summary>
        /// E.g. pre "text/", English culture and post "/elog.xml" give "text/en/elog.xml"; a
        /// missing part throws FormatException.
        /// </summary>
        private static string CombinePath(string pre, CultureInfo culture, string post)
        {
            if (pre == null || post == null)
            {
                throw new FormatException();
            }

            return pre + culture.TwoLetterISOLanguageName + post;
        }

        private static Domain CreateDomain(CultureInfo culture, XPathNavigator nav)
        {
            string min = null;
            string max = null;
            string domain = null;
            string pre = null;
            string post = null;
            // Reads attributes until all five are found or none are left; unknown attribute names
            // are ignored.
            bool more = nav.MoveToFirstAttribute();

            while (more && (min == null || max == null || domain == null || pre == null || post == null))
            {
                MapAttributeToValue(nav, ref min, ref max, ref domain, ref pre, ref post);
                more = nav.MoveToNextAttribute();
            }

            // A missing min, max or domain_no fails in int.Parse, and a missing path part fails in
            // CombinePath.
            return new Domain(
                int.Parse(domain),
                int.Parse(min),
                int.Parse(max),
                CombinePath(pre, culture, post));
        }

        private string CombineLocalizedPath(CultureInfo culture, XPathNavigator nav)
        {
            string pre = null;
            string post = null;

            // Only the first two attributes are read: the first counts as prepath only under that
            // name, else as postpath; the second counts as postpath only under that name, else as
            // prepath. Fewer than two throws FormatException.
            if (!nav.MoveToFirstAttribute())
            {
                throw new FormatException();
            }

            if (nav.Name == "prepath")
            {
                pre = nav.Value;
            }
            else
            {
                post = nav.Value;
            }

            if (!nav.MoveToNextAttribute())
            {
                throw new FormatException();
            }

            if (nav.Name == "postpath")
            {
                post = nav.Value;
            }
            else
            {
                pre = nav.Value;
            }

            return CombinePath(pre, culture, post);
        }

        private static void MapAttributeToValue(XPathNavigator nav, ref string min, ref string max, ref string domain, ref string pre, ref string post)
        {
            string value = nav.Value;

            switch (nav.Name)
            {
                case "min":
                    min = value;
                    break;

                case "max":
                    max = value;
                    break;

                case "domain_no":
                    domain = value;
                    break;

                case "prepath":
                    pre = value;
                    break;

                case "postpath":
                    post = value;
                    break;
            }
        }

        private static void RunExpression(string expression, XPathNavigator nav, CultureInfo culture, ExpressionCallback callback)
        {
            try
            {
                XPathExpression expr = nav.Compile(expression);
                XmlNamespaceManager nsMgr = new XmlNamespaceManager(new NameTable());

                nsMgr.AddNamespace("reg", "urn:dravevio-robotics-registry-elog-text");
                expr.SetContext(nsMgr);

                XPathNodeIterator iter = nav.Select(expr); ;

                while (iter.MoveNext())
                {
                    callback.Invoke(culture, iter.Current);
                }
            }
            finally
            {
                // Restores the shared navigator to the root even when a callback throws.
                nav.MoveToRoot();
            }
        }
    }
}
