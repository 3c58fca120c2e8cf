/*
 * Loads user-authorization text XML per domain from a registry, merging several files for the same
 * domain into one document. It also builds a map from grant name to localized display text. Grants
 * come from UAS2 or from the UAS grants configuration, depending on CheckVersion(7), and are
 * joined with the "Builtin" domain's text resources by resource id. If fetching grants fails,
 * names are derived from the resource ids instead.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace RobotStudio.Services.RobApi.Retained
{
    public class RobUasTexts
    {
        /// <summary>
        /// TryGetValue writes null to the out value on a miss, so an unknown domain returns null,
        /// not the empty string.
        /// </summary>
        public string GetUasGrantsXml(string domain)
        {
            string result = string.Empty;
            _uasTextsXml.TryGetValue(domain, out result);
            return result;
        }

        /// <summary>
        /// Parses the stored XML on every call; a duplicate resourceID makes ToDictionary throw.
        /// </summary>
        public Dictionary<string, string> GetUasGrantsResources(string domain)
        {
            string uasTextsXml;
            if (_uasTextsXml.TryGetValue(domain, out uasTextsXml))
            {
                XDocument uasDoc = XDocument.Parse(uasTextsXml);
                XNamespace ns = "urn:dravevio-robotics-uas-text";
                return uasDoc.Descendants(ns + "Text").ToDictionary(r => r.Attribute("resourceID").Value, r => TrimTabsAndNewlines(r.Value));
            }
            else
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Null for an unknown grant, and for every grant when no "Builtin" domain was loaded.
        /// </summary>
        public string GetLocalizedUasGrantName(string uasGrant)
        {
            string result;
            _localizedGrantNames.TryGetValue(uasGrant, out result);
            return result;
        }

        /// <summary>
        /// Returns an empty instance when internal file access is missing or the registry can't be
        /// read. A LoadFile failure for any entry throws out of this method.
        /// </summary>
        internal static async Task<RobUasTexts> Load(RobLocalizedTexts parent)
        {
            var ret = new RobUasTexts();

            if (!await parent.CheckInternalFileAccess().ConfigureAwait(false))
            {
                return ret;
            }
            string uasRegistryXml;
            try
            {
                uasRegistryXml = await parent.GetText("(INTERNAL$)/uastext_registry.xml").ConfigureAwait(false);
            }
            catch (System.Exception e)
            {
                RobHostServices.OnInternalException(e);
                return ret;
            }
            var registryDoc = XDocument.Parse(uasRegistryXml);
            XNamespace ns = "urn:dravevio-robotics-registry-uas-text";
            foreach (var entry in registryDoc.Descendants(ns + "entry"))
            {
                string domain = entry.Attribute("domain").Value;
                string uasText = await parent.LoadFile(entry.Attribute("prepath").Value, entry.Attribute("postpath").Value).ConfigureAwait(false);

                // A later file for the same domain has its root's child elements appended to the
                // stored document's root, which is then stored again as a string.
                if (ret._uasTextsXml.ContainsKey(domain))
                {
                    // Merge the texts into the document already loaded for this domain
                    var xmlDoc = XDocument.Load(new StringReader(ret._uasTextsXml[domain]));
                    var langDoc = XDocument.Load(new StringReader(uasText));

                    xmlDoc.Root.Add(langDoc.Root.Elements());
                    ret._uasTextsXml[domain] = xmlDoc.ToString();
                }
                else
                {
                    ret._uasTextsXml.Add(domain, uasText);
                }
            }

            string builtinUAS;
            if (ret._uasTextsXml.TryGetValue("Builtin", out builtinUAS))
            {
                UasResource[] resources = ParseUasResources(builtinUAS);
				try
				{
					UasGrant[] grants;
					if (parent.Connection.CheckVersion(7))
					{
						// Only grants with a matching Builtin resource id survive the join.
						grants = (await parent.Connection.UAS2.GetAllGrants().ConfigureAwait(false)).Select(g => new UasGrant() { Name = g.Id, ResourceId = g.DisplayNameId }).ToArray();
					}
					else
					{
						string uasGrants = await parent.Connection.UAS.GetUASConfiguration(RobUasConfigPart.Grants).ConfigureAwait(false);
						grants = ParseUasGrants(uasGrants);
					}

					// Duplicate grant names make ToDictionary throw, which also lands in the catch
					// below.
					ret._localizedGrantNames = grants
						.Join(resources, grant => grant.ResourceId, resource => resource.ResourceId, (grant, resource) => new { Name = grant.Name, Text = resource.Text })
						.ToDictionary(g => g.Name, r => TrimTabsAndNewlines(r.Text));
				}
				catch
				{
					// Failed to get the grants; derive the grant names from the resource ids.
                    ret._localizedGrantNames = resources
                        .Where(r => !r.ResourceId.StartsWith("HLP_"))
                        .ToDictionary(r => CreateGrantNameFromResourceId(r.ResourceId), r => TrimTabsAndNewlines(r.Text));
                }
            }
            return ret;
        }

        /// <summary>
        /// Example: "FP_ABC" gives "FP_UAS_ABC" and "ABC" gives "UAS_ABC"; "HLP_" resources never
        /// reach here.
        /// </summary>
        private static string CreateGrantNameFromResourceId(string resourceId)
        {
            if (resourceId.StartsWith("FP_"))
            {
                return "FP_UAS_" + resourceId.Substring(3);
            }
            return "UAS_" + resourceId;
        }

        private static UasGrant[] ParseUasGrants(string grantsXml)
        {
            XDocument doc = XDocument.Parse(grantsXml);
            XNamespace ns = "urn:dravevio-robotics-uas-grants";
            return doc.Descendants(ns + "Grant")
                .Select(g => new UasGrant() { Name = g.Attribute("name").Value, ResourceId = g.Attribute("resourceID").Value })
                .ToArray();
        }

        private static UasResource[] ParseUasResources(string uasTextXml)
        {
            XDocument doc = XDocument.Parse(uasTextXml);
            XNamespace ns = "urn:dravevio-robotics-uas-text";
            return doc.Descendants(ns + "Text")
                .Select(r => new UasResource() { ResourceId = r.Attribute("resourceID").Value, Text = r.Value })
                .ToArray();
        }

        private class UasGrant
        {
            public string Name;
            public string ResourceId;
        }
        private class UasResource
        {
            public string ResourceId;
            public string Text;
        }

        /// <summary>
        /// Trims spaces, tabs and line feeds at both ends, but not carriage returns.
        /// </summary>
        private static string TrimTabsAndNewlines(string str)
        {
            return str.Trim('\x20', '\x09', '\x0A');
        }

        /// <summary>
        /// Raw XML per domain, merged when the registry lists a domain more than once.
        /// </summary>
        private Dictionary<string, string> _uasTextsXml = new Dictionary<string, string>();
        private Dictionary<string, string> _localizedGrantNames = new Dictionary<string, string>();
    }
}
