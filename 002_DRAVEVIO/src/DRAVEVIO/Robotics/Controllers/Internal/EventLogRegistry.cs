/*
 * Reads a text registry XML document and maps message domains and number ranges to
 * culture-specific text file paths. Parse runs three namespace-qualified XPath queries in turn:
 * domain sources, entries and titles. Each match is passed to a callback that adds to one of three
 * lists. Paths are formed by placing the culture's two-letter language code between a prefix and a
 * suffix attribute, and GetTextPath searches the entries in document order.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Globalization;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	internal class EventLogRegistry
	{
		private delegate void ExpressionCallback(CultureInfo info, XPathNavigator current);
		
		private List<Domain> _entries = new List<Domain>();
		private List<string> _titles = new List<string>();
		private List<string> _domainSources = new List<string>();

		private EventLogRegistry()
		{
		}

		/// <summary>
		/// Returns the path of the first entry whose domain equals domain and whose inclusive range
		/// holds number. For example, an entry with min 1 and max 100 matches 1 and 100 but not
		/// 101. With no match it throws SystemDirectoryCorruptException.
		/// </summary>
		public string GetTextPath(int domain, int number)
		{
			foreach (Domain entry in _entries)
			{
                string path = entry.GetPath(domain, number);
				
				if (path != null)
					return path;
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
			EventLogRegistry element = new EventLogRegistry();

			XmlTextReader reader = new XmlTextReader(registry);
			reader.XmlResolver = null;
			XPathDocument doc = new XPathDocument(reader);

			XPathNavigator nav = doc.CreateNavigator();

			// The reg prefix is bound in RunExpression, so these paths only match elements in that
			// namespace.
			RunExpression("//reg:elogtext_registry/reg:domains", nav, culture, new ExpressionCallback(element.AddDomainSources));
			RunExpression("//reg:elogtext_registry/reg:entry", nav, culture, new ExpressionCallback(element.AddEntries));
			RunExpression("//reg:elogtext_registry/reg:titles", nav, culture, new ExpressionCallback(element.AddTitles));
			return element;
		}

		private void AddDomainSources(CultureInfo culture, XPathNavigator current)
		{
			_domainSources.Add(CombineLocalizedPath(culture, current));
		}

		private void AddEntries(CultureInfo culture, XPathNavigator current)
		{
			Domain entry = CreateDomain(culture, current);
			_entries.Add(entry);
		}

		private void AddTitles(CultureInfo culture, XPathNavigator current)
		{
			_titles.Add(CombineLocalizedPath(culture, current));
		}

		private static string CombinePath(string pre, CultureInfo culture, string post)
		{
			if (pre == null || post == null)
				throw new FormatException();

			// For example, prefix "text/", an English culture and suffix "/titles.xml" give
			// "text/en/titles.xml".
			return pre + culture.TwoLetterISOLanguageName + post;
		}
		
		private static Domain CreateDomain(CultureInfo culture, XPathNavigator nav)
		{
			string min = null; 
			string max = null;
			string domain = null;
			string pre = null;
			string post = null;

			// Stops once all five attributes are seen or the attributes run out, and unknown
			// attribute names are ignored. A missing min, max or domain_no makes int.Parse throw
			// ArgumentNullException before CombinePath can throw FormatException for a missing
			// prepath or postpath.
			for (bool valid = nav.MoveToFirstAttribute(); valid && (min == null || max == null || domain == null || pre == null || post == null); valid = nav.MoveToNextAttribute())
				MapAttributeToValue(nav, ref min, ref max, ref domain, ref pre, ref post);

			return new Domain(int.Parse(domain), int.Parse(min), int.Parse(max), CombinePath(pre, culture, post));
		}
		
		private string CombineLocalizedPath(CultureInfo culture, XPathNavigator nav)
		{
			string pre = null;
			string post = null;

			// Only the first two attributes are read. The first is the prefix if named prepath and
			// otherwise the suffix; the second is the suffix if named postpath and otherwise the
			// prefix, so either order works. Fewer than two attributes throw FormatException.
			if (!nav.MoveToFirstAttribute())
				throw new FormatException();

			if (nav.Name == "prepath")
				pre = nav.Value;
			else
				post = nav.Value;

			if (!nav.MoveToNextAttribute())
				throw new FormatException();

			if (nav.Name == "postpath")
				post = nav.Value;
			else
				pre = nav.Value;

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
				XmlNamespaceManager resolver = new XmlNamespaceManager(new NameTable());
				resolver.AddNamespace("reg", "urn:dravevio-robotics-registry-elog-text");
				expr.SetContext(resolver);
				XPathNodeIterator iterator = nav.Select(expr);

				while (iterator.MoveNext())
					callback(culture, iterator.Current);
			}
			finally 
			{
				// The shared navigator is returned to the root whether or not a callback throws,
				// so the next query in Parse starts from the same place.
				nav.MoveToRoot();
			}
		}
		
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

			public string GetPath(int domain, int number)
			{
				string path = (domain == this._domain && number >= this._min && number <= this._max ? this._path : null);
				return path;
			}
		}
	}
}
