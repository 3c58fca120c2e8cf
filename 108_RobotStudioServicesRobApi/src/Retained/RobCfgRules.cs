using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace RobotStudio.Services.RobApi.Retained
{
    /// <summary>
    /// The localized texts of the configuration rules, by resource id.
    /// </summary>
    public class RobCfgTexts
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>(StringComparer.Ordinal);

        public bool Contains(string resourceId) => resourceId != null && _texts.ContainsKey(resourceId);

        /// <summary>
        /// The text, or the resource id itself when there is none.
        /// </summary>
        public string this[string resourceId] => Contains(resourceId) ? _texts[resourceId] : resourceId;

        internal void Add(string textXml)
        {
            XNamespace ns = "urn:dravevio-robotics-cfg-text";
            foreach (var text in XDocument.Parse(textXml).Descendants(ns + "Text"))
                _texts[text.Attribute("resourceID").Value] = text.Value.Trim();
        }
    }

    /// <summary>
    /// The configuration rules of the controller by configuration domain, read from the files the
    /// cfgrules and cfgtext registries of (INTERNAL$) name.
    /// </summary>
    public class RobCfgRules
    {
        private readonly Dictionary<string, RobCfgDomainRules> _domains = new Dictionary<string, RobCfgDomainRules>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The rules of a domain (e.g. "SYS"), or null when there are none.
        /// </summary>
        public RobCfgDomainRules GetDomainRules(string domain)
        {
            _domains.TryGetValue(domain, out var rules);
            return rules;
        }

        public IEnumerable<string> Domains => _domains.Keys.ToList();

        /// <summary>
        /// Without internal file access, or when a registry cannot be read, the rules are empty.
        /// </summary>
        internal static async Task<RobCfgRules> Load(RobLocalizedTexts parent)
        {
            var ret = new RobCfgRules();
            if (!await parent.CheckInternalFileAccess().ConfigureAwait(false))
                return ret;
            var texts = new RobCfgTexts();
            try
            {
                var textRegistry = XDocument.Parse(await parent.GetText("(INTERNAL$)/cfgtext_registry.xml").ConfigureAwait(false));
                XNamespace nst = "urn:dravevio-robotics-registry-cfg-text";
                foreach (var entry in textRegistry.Descendants(nst + "entry"))
                    texts.Add(await parent.LoadFile(entry.Attribute("prepath").Value, entry.Attribute("postpath").Value).ConfigureAwait(false));

                var rulesRegistry = XDocument.Parse(await parent.GetText("(INTERNAL$)/cfgrules_registry.xml").ConfigureAwait(false));
                XNamespace nsr = "urn:dravevio-robotics-registry-cfg-rules";
                foreach (var entry in rulesRegistry.Descendants(nsr + "entry"))
                {
                    string domain = entry.Attribute("domain").Value;
                    string rulesXml = await parent.GetText(entry.Attribute("path").Value).ConfigureAwait(false);
                    if (!ret._domains.TryGetValue(domain, out var rules))
                        ret._domains[domain] = rules = new RobCfgDomainRules();
                    rules.AddRules(texts, rulesXml);
                }
            }
            catch (Exception e)
            {
                RobHostServices.OnInternalException(e);
            }
            return ret;
        }
    }
}
