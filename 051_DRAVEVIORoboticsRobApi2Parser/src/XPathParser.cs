/*
 * Static helpers that find elements in a parsed XHTML XDocument with LINQ to XML queries. Most
 * queries name elements in the XHTML namespace held in ns, so markup without that default
 * namespace finds nothing through them; the input/select queries match on local name alone, in any
 * namespace. Lookups of a single element take the first match in document order and return null
 * when there is none. The other methods return lazy sequences that are evaluated again on each
 * enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Linq;

namespace DRAVEVIO.Robotics.RobApi2.Parser
{
    /// <summary>
    /// Parser based on XPath of XDocument
    /// </summary>
    public class XPathParser
    {
        /// <summary>
        /// XML Namespace
        /// </summary>
        public static readonly XNamespace ns = "http://www.w3.org/1999/xhtml";

        public static String GetBaseUrl(XDocument doc)
        {
            // Searches the whole document, so the first base element wins when there are several.
            XElement n = (from el in doc.Descendants(ns + "base")
                             select el).FirstOrDefault();

            if (n != null)
            {
                return n.Attribute("href").Value;
            }
            else
            {
                return null;
            }
        }

        public static string GetTitle(XDocument doc)
        {
            XElement n = (from el in doc.Descendants(ns + "title")
                             select el).FirstOrDefault();

            if (n != null)
            {
                // XElement.Value joins all descendant text, so any markup inside the title is
                // flattened into one string.
                return n.Value;
            }
            return null;
        }

        public static XElement GetFormWithName(XDocument doc, String formName)
        {
            // Casting a missing attribute to string yields null, so a null formName matches the
            // first form that has no name attribute, and an unnamed form never matches a non-null
            // formName.
            XElement n = (from x in doc.Descendants(ns + "form")
                             where (String)x.Attribute("name") == formName
                             select x).FirstOrDefault();

            if (n != null)
            {
                return n;
            }
            return null;
        }

        public static XElement GetDivWithClass(XDocument doc, String className)
        {
            // The class is compared as one whole string: a div with class "state main" does not
            // match className "state".
            XElement n = (from x in doc.Descendants(ns + "div")
                             where (String)x.Attribute("class") == className
                             select x).FirstOrDefault();

            if (n != null)
            {
                return n;
            }
            return null;
        }

        public static IEnumerable<XElement> GetFormsInElement(XElement node)
        {
            return from el in node.Descendants(ns + "form") select el;
        }

        /// <summary>
        /// Traverse all descendants of the node and find elements with tagname 'input' or 'select'.
        /// </summary>
        public static IEnumerable<XElement> GetFormFields(XElement node)
        {
            // Matching on LocalName ignores the namespace, and Descendants reaches fields at any
            // depth, including those inside fieldsets.
            return from e in node.Descendants()
                   where e.Name.LocalName == "input" || e.Name.LocalName == "select"
                   select e;
        }

        /// <summary>
        /// Traverse all descendants of the node and find elements with tagname 'fieldset'
        /// Fieldsets in turn contain input/select elements
        /// </summary>
        public static IEnumerable<XElement> GetFieldSets(XElement node)
        {
            // Nested fieldsets are returned too, both the outer and the inner one.
            return from e in node.Descendants(ns + "fieldset")
                   select e;

        }

        /// <summary>
        /// Traverse all descendants of the fieldset node and find elements with tagname 'input' or 'select'
        /// </summary>
        public static IEnumerable<XElement> GetFieldSetFormFields(XElement node)
        {
            return from e in node.Descendants()
                   where e.Name.LocalName == "input" || e.Name.LocalName == "select"
                   select e;

        }

        public static XElement GetList(XElement node)
        {
            // Only the first ul below the node is returned; ol lists are not considered.
            XElement n = (from x in node.Descendants(ns + "ul")
                             select x).FirstOrDefault();

            if (n != null)
            {
                return n;
            }
            return null;
        }

        public static IEnumerable<XElement> GetLinks(XElement node)
        {
            // Descendants finds anchors at any depth, whereas GetTopLevelLinks uses Elements and
            // sees only the node's direct children.
            return from x in node.Descendants(ns + "a")
                   select x;
        }

        public static IEnumerable<XElement> GetTopLevelLinks(XElement node)
        {
            return from x in node.Elements(ns + "a")
                   select x;
        }

        public static IEnumerable<XElement> GetListItems(XElement node)
        {
            return from el in node.Descendants(ns + "li")
                   select el;
        }

        /// <summary>
        /// Returns the first found link with the given relation.
        /// </summary>
        public static XElement GetLinkWithRelation(XElement node, String rel)
        {
            // The rel attribute must equal rel exactly, so a multi-valued rel such as "next first"
            // does not match "next".
            XElement n = (from x in node.Descendants(ns + "a")
                             where (String)x.Attribute("rel") == rel
                             select x).FirstOrDefault();

            if (n != null)
            {
                return n;
            }
            return null;
        }


        public static IEnumerable<XElement> GetSpans(XElement node)
        {
            // Only direct span children are returned, so spans wrapped in other elements are
            // skipped.
            return from x in node.Elements(ns + "span")
                   select x;
        }
    }

}
