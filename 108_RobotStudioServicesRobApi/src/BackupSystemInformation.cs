/*
 * Builds a summary of a backed-up controller system (system name, RobotWare version, options) from
 * system XML and answers whether that system supports SafeMove2. FromSystemXml first looks for a
 * distVersion in INTERNAL/controller.rsf under the optional system path. Only if that gives
 * nothing does it read the UsedMedia entry of the XML, with the rsf's plain version as a further
 * fallback. The internal constructor then parses the version string. Any exception while reading
 * or parsing makes FromSystemXml return null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace RobotStudio.Services.RobApi
{
    public class BackupSystemInformation
    {
        private string _rwVersionName = null;

        public string SystemName { get; }
        public RobMediaVersion RobotWareVersion { get; set; }
        /// <summary>
        /// Prefers the versionName read from the media element, otherwise the parsed version's
        /// text; it is null when neither exists.
        /// </summary>
        public string RobotWareVersionName => _rwVersionName ?? RobotWareVersion?.ToString();
        public ReadOnlyCollection<string> SystemOptions { get; }

        internal BackupSystemInformation(string systemName, string rwVersion, IEnumerable<string> sysOptions, string rwVersionName = null)
        {
            SystemName = systemName;
            // A version string that fails to parse leaves RobotWareVersion null without failing
            // construction, so SupportsSafeMove2 then returns false.
            if (RobMediaVersion.TryParse(rwVersion, out RobMediaVersion version))
                RobotWareVersion = version;
            _rwVersionName = rwVersionName;
            // ToList evaluates the lazy option query once, here; a missing descr attribute throws
            // at this point, which is still inside FromSystemXml's try.
            SystemOptions = sysOptions.ToList().AsReadOnly();
        }

        public static BackupSystemInformation FromSystemXml(string systemXml, string systemPath = null)
        {
            if (systemXml == null)
                return null;

            try
            {
                string version = null;
                XDocument rsfDoc = null;
                if (systemPath != null)
                {
                    var productsXmlFile = Path.Combine(systemPath, "INTERNAL", "controller.rsf");
                    if (File.Exists(productsXmlFile))
                    {
                        rsfDoc = XDocument.Load(productsXmlFile);
                        // A RobotControl distVersion found here takes priority, so the UsedMedia
                        // lookup below is skipped and versionName stays null.
                        version = rsfDoc.Root.Element("Products").Elements("Product").FirstOrDefault(e => e.Attribute("name")?.Value == "RobotControl")?.Attribute("distVersion")?.Value;
                    }
                }

                string versionName = null;

                XDocument doc = XDocument.Parse(systemXml);
                var name = doc.Root.Element("SystemName");
                if (version == null)
                {
                    // Takes the first Media named RobotWare or RobotControl; a missing UsedMedia
                    // element or a Media without a name attribute throws, and the catch turns that
                    // into null.
                    var useMedia = doc.Root.Element("UsedMedia").Elements("Media").Where(e =>
                        e.Attribute("name").Value == "RobotWare" || e.Attribute("name").Value == "RobotControl").FirstOrDefault();
                    var distVersion = useMedia?.Attribute("version");
                    // The rsf's plain version attribute is used only when the media element has
                    // none.
                    if (distVersion == null && rsfDoc != null)
                        distVersion = rsfDoc.Root.Element("Products").Elements("Product").FirstOrDefault(e => e.Attribute("name")?.Value == "RobotControl")?.Attribute("version");

                    versionName = useMedia?.Attribute("versionName")?.Value;
                    version = distVersion?.Value;
                }

                IEnumerable<string> options = doc.Root.Elements("ControlModule")
                    .Elements("Option")
                    .Select(e => e.Attribute("descr").Value);

                // Select never returns null, so this rejects only a missing SystemName or version;
                // an empty option list is accepted.
                if (name == null || options == null || version == null)
                    return null;

                return new BackupSystemInformation(
                    name.Value,
                    version,
                    options,
                    versionName);
            }
            catch
            {
                return null;
            }
        }

        // SafeMove2 requires version 6.5 or later; version 7 always supports it,
        // earlier versions require one of the options 1125-1, 1125-2 or 996-1.
        public bool SupportsSafeMove2 
        {
            get
            {
                // Example: 6.4 gives false, 7.1 gives true with no options, and 6.7 depends on the
                // option prefixes below.
                if (RobotWareVersion == null || RobotWareVersion < new RobMediaVersion(6u, 5u))
                    return false;
                if (RobotWareVersion >= new RobMediaVersion(7u, 0u))
                    return true;
                return SystemOptions.Any(s => s.StartsWith("1125-1") || s.StartsWith("1125-2") || s.StartsWith("996-1"));
            }
        }
    }
}
