/*
 * Builds display text for controller event-log messages by looking up each message code in an XML
 * text catalogue and merging it with the message's own data. GetElogMessageWithText is the entry
 * point: it asks TryGetTitle first, and only when a title is found does it also fetch the action
 * and description. All three lookups share one parsed catalogue through GetIpsDoc, which loads it
 * on first use and caches it in a static field for every instance. Lookup failures are logged at
 * debug level and reported as null rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using System.Xml.Linq;
using ici;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    class ElogTextReader
    {
        private readonly string _elogFileName = "ips_elogtext.xml";
        private readonly string _elogFolder = "IpsElog";
        /// <summary>
        /// Static, so the first successful load is reused by all readers; _fileIsMissing, by
        /// contrast, is tracked per instance.
        /// </summary>
        private static XDocument _ipsDoc;
        /// <summary>
        /// Set once a load throws FileNotFoundException, so later calls stop retrying the load and
        /// return whatever is cached.
        /// </summary>
        private bool _fileIsMissing;

        private string TryGetTitle(int code, List<object> inputArgs)
        {
            try
            {
                XNamespace ips = XNamespace.Get(_elogNameSpace);
                XDocument ipsDoc = GetIpsDoc();

                if (ipsDoc != null)
                {
                    // Wrapping the found Title in new XElement copies it, so replacing its arg
                    // placeholders below never changes the cached catalogue.
                    XElement ipsTitle = new XElement((from x in ipsDoc.Descendants(ips + "Message") where x.Attribute("number").Value == code.ToString() select x).FirstOrDefault().Descendants(ips + "Title").FirstOrDefault());

                    // ToList takes a snapshot because ReplaceWith changes the tree while it is
                    // being walked.
                    foreach (XElement xElement in ipsTitle.Descendants(ips + "arg").ToList())
                    {
                        // Ordinals are 1-based, so an arg with ordinal="2" is replaced by
                        // inputArgs[1].ToString().
                        int arg = int.Parse(xElement.Attribute("ordinal").Value.ToString()) - 1;
                        xElement.ReplaceWith(inputArgs[arg].ToString());
                    }

                    return ipsTitle.Value;
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogExceptionAsDebug(ex);
            }

            // Null is returned when the catalogue is unavailable or any lookup or substitution
            // step throws.
            return null;
        }

        private string TryGetDesc(int code, List<object> inputArgs)
        {
            try
            {
                XNamespace ips = XNamespace.Get("urn:dravevio-robotics-elog-text");
                XDocument ipsDoc = GetIpsDoc();

                if (ipsDoc != null)
                {
                    // Copies the Description element, as TryGetTitle does for Title, so
                    // substitution leaves the cached document untouched.
                    XElement ipsDesc = new XElement((from x in ipsDoc.Descendants(ips + "Message") where x.Attribute("number").Value == code.ToString() select x).FirstOrDefault().Descendants(ips + "Description").FirstOrDefault());

                    foreach (XElement xElement in ipsDesc.Descendants(ips + "arg").ToList())
                    {
                        int arg = int.Parse(xElement.Attribute("ordinal").Value.ToString()) - 1;
                        xElement.ReplaceWith(inputArgs[arg].ToString());
                    }

                    return ipsDesc.Value;
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogExceptionAsDebug(ex);
            }

            return null;
        }

        private string TryGetAction(int code)
        {
            try
            {
                XNamespace ips = XNamespace.Get(_elogNameSpace);
                XDocument ipsDoc = GetIpsDoc();

                if (ipsDoc != null)
                {
                    // The Actions text is returned as stored, with no argument substitution.
                    return (from x in ipsDoc.Descendants(ips + "Message") where x.Attribute("number").Value == code.ToString() select x).FirstOrDefault().Descendants(ips + "Actions").FirstOrDefault().Value;
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogExceptionAsDebug(ex);
            }

            return null;
        }

        private XDocument GetIpsDoc()
        {
            try
            {
                // After a missing-file failure, the cached value is returned without touching the
                // disk again.
                if (_fileIsMissing)
                {
                    return _ipsDoc;
                }

                if (_ipsDoc == null)
                {
                    // A copy under the application's data folder takes precedence over the one
                    // shipped in the Resources folder beside the plugin assembly.
                    if (File.Exists(Path.Combine(Path.Combine(PluginAPI.RobView.API.DataPath, _elogFolder), _elogFileName)))
                    {
                        _ipsDoc = XDocument.Load(Path.Combine(Path.Combine(PluginAPI.RobView.API.DataPath, _elogFolder), _elogFileName));
                    }
                    else
                    {
                        _ipsDoc = XDocument.Load(Path.Combine(Path.Combine(DllPath(), "Resources"), _elogFileName));
                    }
                }
            }
            catch (FileNotFoundException)
            {
                _fileIsMissing = true;
                Logger.Operator.LogWarningMessage(Translation.GetString("IPS Elog"), Translation.GetString("textId3"));
            }
            catch (Exception ex)
            {

                Logger.Internal.LogExceptionAsDebug(ex);
            }

            return _ipsDoc;
        }

        private string DllPath()
        {
            // Directory of the loaded plugin module, used to find the bundled Resources folder.
            return Path.GetDirectoryName(GetType().Assembly.ManifestModule.FullyQualifiedName); 
        }

        static string _elogNameSpace = "urn:dravevio-robotics-elog-text";

        internal ElogMessage GetElogMessageWithText(string addressPath, ici.ElogMessage msg)
        {
            // A timestamp more than 60 minutes from the local clock, either way, is replaced by
            // now; a message stamped 90 minutes ago is therefore shown with the current time.
            DateTime timeStamp = Math.Abs(DateTime.Now.Subtract(msg.TimeStamp).TotalMinutes) > 60 ? DateTime.Now : msg.TimeStamp;
            List<object> args = msg.Arguments.ToList();
            string title = TryGetTitle(msg.Code, args);
            string action = "";
            string desc = "";

            // Description and action are looked up only when the code has a catalogue title.
            if (title != null)
            {
                action = TryGetAction(msg.Code);
                desc = TryGetDesc(msg.Code, args);
            }
            else
            {
                // Without catalogue text, the message's own string form becomes the title, and
                // description and action stay empty.
                title = msg.ToString();
            }

            return new ElogMessage(addressPath, timeStamp, msg.Severity, msg.Unit, msg.Code, msg.Arguments, title, desc, action);
        }
    }
}
