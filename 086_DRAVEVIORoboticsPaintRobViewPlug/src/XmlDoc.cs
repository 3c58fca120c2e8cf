/*
 * Loads an XML file once and answers lookups by building XPath descendant searches (`//tag`)
 * against its root element. Single-node reads match one attribute value, quoted through
 * ToXPathLiteral. List reads collect every matching element into dictionaries or arrays. Inner
 * text is normalized by splitting on whitespace runs and rejoining with single spaces. Per-node
 * failures are logged at debug level and skipped, so results can be partial.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor
{
    class XmlDoc
    {

        XmlNode DocumentRoot
        {
            get;
            set;
        }

        public XmlDoc(string path)
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps Load from fetching external DTDs or entities referenced by the
            // file.
            doc.XmlResolver = null;
            doc.Load(path);
            this.DocumentRoot = doc.DocumentElement;
        }

        /// <summary>
        /// XPath 1.0 string literals have no escape character, so this picks whichever quote the
        /// value lacks. When both quotes occur it splices the apostrophes in with concat: a'b"c
        /// becomes concat('a',"'",'b"c').
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (value == null)
            {
                return "''";
            }
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        public string ReadNodeAttribVal(string tag, string attr, string attrVal, string attrReq)
        {
            string val = null;
            // The lookup value is upper-cased, so only attributes stored in upper case can match.
            // A null attrVal throws here, before the search runs.
            attrVal = attrVal.ToUpperInvariant();
            // tag and attr are inserted unquoted, so they must already be valid XPath names; only
            // the value is escaped.
            string nodeSearchStr = string.Format("//{0}[@{1}={2}]", tag, attr, ToXPathLiteral(attrVal));
            XmlNode node = DocumentRoot.SelectSingleNode(nodeSearchStr);
            if (node != null)
            {
                try
                {
                    // If the found node lacks attrReq, the indexer yields null and .Value throws.
                    // The catch below then leaves val null, the same result as no matching node.
                    val = node.Attributes[attrReq].Value;
                    val = val.Trim();
                }
                catch (Exception e)
                {
                    Internal.LogExceptionAsDebug(e);
                }
            }
            return val;
        }

        public Dictionary<string, string> ReadNodesAttribValsAsDict(string tag, string attr,
            string attrReq)
        {
            Dictionary<string, string> dic = new
                Dictionary<string, string>();
            string nodesSearchStr = string.Format("//{0}", tag);
            XmlNodeList nodes = DocumentRoot.SelectNodes(nodesSearchStr);
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    // Nodes missing either attribute are silently skipped rather than treated as
                    // errors.
                    XmlNode bysIdNode = node.Attributes.GetNamedItem(attr);
                    XmlNode txtNode = node.Attributes.GetNamedItem(attrReq);
                    if (bysIdNode != null && txtNode != null)
                    {
                        string key = bysIdNode.Value.Trim();
                        string txt = txtNode.Value.Trim();
                        // A repeated key makes Add throw, and with no catch in this method the
                        // whole call fails.
                        dic.Add(key, txt);
                    }
                }
            }
            return dic;
        }

        public Dictionary<string, string> ReadNodesInnerTextsAsDict(string tag,
            string attr, bool useInnerTextAsKey)
        {
            Dictionary<string, string> dic = new
                Dictionary<string, string>();
            string nodesSearchStr = string.Format("//{0}", tag);
            XmlNodeList nodes = DocumentRoot.SelectNodes(nodesSearchStr);
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    try
                    {
                        string txt = node.InnerText;
                        // A node without attr throws here and is skipped through the catch below.
                        string bysId = node.Attributes[attr].Value;
                        // Splitting "  A\n B " yields "", "A", "B", "", so empty pieces are
                        // filtered out to leave just A and B.
                        IEnumerable<string> txts = Regex.Split(txt ?? string.Empty, @"\s+")
                            .Where(l => !string.IsNullOrEmpty(l));
                        if (useInnerTextAsKey)
                        {
                            foreach (string item in txts)
                            {
                                // Each token becomes its own key mapping to the same id. A token
                                // already present throws, which drops that node's remaining tokens
                                // while keeping the ones already added.
                                dic.Add(item, bysId);
                            }
                        }
                        else
                        {
                            txt = string.Join(" ", txts);
                            dic.Add(bysId, txt);
                        }
                    }
                    catch (Exception e)
                    {
                        Internal.LogExceptionAsDebug(e);
                    }
                }
            }
            return dic;
        }

        public string[] ReadNodesInnerTexts(string tag, string attr)
        {
            List<string> list = new List<string>();
            string nodesSearchStr = string.Format("//{0}", tag);
            XmlNodeList nodes = DocumentRoot.SelectNodes(nodesSearchStr);
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    try
                    {
                        string txt = node.InnerText;
                        // Runs of whitespace collapse to single spaces, with leading and trailing
                        // space removed.
                        txt = string.Join(" ", Regex.Split(txt ?? string.Empty, @"\s+").Where(l => !string.IsNullOrEmpty(l)));
                        list.Add(txt);
                    }
                    catch (Exception e)
                    {
                        Internal.LogExceptionAsDebug(e);
                    }
                }
            }
            return list.ToArray();
        }

        public string ReadNodeInnerText(string tag, string attr, string attrVal)
        {
            string val = null;
            // Unlike ReadNodeAttribVal, the value is matched with its case unchanged. The method
            // returns null when nothing matches.
            string nodeSearchStr = string.Format("//{0}[@{1}={2}]", tag, attr, ToXPathLiteral(attrVal));
            XmlNode node = DocumentRoot.SelectSingleNode(nodeSearchStr);
            if (node != null)
            {
                try
                {
                    val = node.InnerText;
                    val = string.Join(" ", Regex.Split(val ?? string.Empty, @"\s+").Where(l => !string.IsNullOrEmpty(l)));
                }
                catch (Exception e)
                {
                    Internal.LogExceptionAsDebug(e);
                }
            }
            return val;
        }
    }
}
