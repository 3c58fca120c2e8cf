/*
 * Parses XML text and returns the given attribute of each direct child of the root that has the
 * given element name, skipping children that lack the attribute.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace RobotStudio.Services.RobApi.Internal
{
    internal static class UasParser
    {
        internal static String[] GetValues(String xmlText, String name, String attribute)
        {
            var xdoc = XDocument.Parse(xmlText);
            var elems = xdoc.Root.Elements(name).Select(e => (String)e.Attribute(attribute));
            return elems.Where(a => a != null).ToArray();
        }
    }
}
