/*
 * Converts an event-log error description, given as an XML string, into XHTML by running it
 * through an XSLT stylesheet held by one shared instance. The instance is built on first access to
 * Current and loads the English sheet LogView.en.xslt. LoadLocalizedXSLT can later swap in another
 * language's sheet from the Resources folder beside the plugin's module.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogGridView
{
    class XmlHelper
    {
        static XmlHelper m_current;
        /// <summary>
        /// Holds the last stylesheet loaded; a missing file leaves it unchanged.
        /// </summary>
        XslCompiledTransform m_xslt;           

        internal static XmlHelper Current
        {
            get
            {
                // The instance is created on first access and reused afterwards.
                if (m_current == null)
                    m_current = new XmlHelper();
                return m_current;
            }
        }

        XmlHelper()
        {
            m_xslt = new XslCompiledTransform();
            // English is the default until another language is requested.
            LoadLocalizedXSLT("en");  
        }

        internal string TransformErrorDescriptionToXHTML(string description)
        {
            string res = "";

            StringReader stringReader = new StringReader(description);
            var xmlReader = new XmlTextReader(stringReader);
            // A null resolver keeps the reader from fetching external entities or DTDs that the
            // description refers to.
            xmlReader.XmlResolver = null;
            TextWriter stringWriter = new StringWriter();
            var xmlWriter = new XmlTextWriter(stringWriter);
            try
            {
                // Malformed input or stylesheet errors are logged and return an empty string;
                // other exception types reach the caller.
                m_xslt.Transform(xmlReader, xmlWriter);
            }
            catch (XmlException e)
            {
                PluginAPI.Logger.Internal.LogMessage(PluginAPI.Severity.Error,
                                                     "XMLHelper", "XML code in translation sheet are not well-formed. Exception: {0}", e);
                return "";
            }
            catch (XsltException e)
            {
                PluginAPI.Logger.Internal.LogMessage(PluginAPI.Severity.Error,
                                                     "XMLHelper", "Error in translation sheet. Exception: {0}", e);
                return "";
            }
            res = stringWriter.ToString();

            xmlReader.Close();
            stringReader.Close();
            stringWriter.Close();
            xmlWriter.Close();

            return res;
        }

        void LoadLocalizedXSLTFromResourcePath(String path)
        {
            try
            {
                string s1 = System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName;
                // The sheet is looked up in a Resources folder in the directory of the executing
                // module.
                s1 = Path.Combine(Path.GetDirectoryName(s1), "Resources");
                string xsltPath = Path.Combine(s1, path);

                if (File.Exists(xsltPath))
                {
                    m_xslt.Load(xsltPath);
                }
                else
                {
                    // No exception here, so callers cannot tell that the load was skipped.
                    PluginAPI.Logger.Internal.LogWarningMessage("EventLog GridView", "Could not find xslt");
                }
            }
            catch (DirectoryNotFoundException e)
            {
                PluginAPI.Logger.Internal.LogException(e);
            }
            catch (FileNotFoundException e)
            {
                PluginAPI.Logger.Internal.LogException(e);
            }
        }

        internal void LoadLocalizedXSLT(string strLanguage)
        {
            // For example, "de" gives "LogView.de.xslt".
            string fileName = "LogView." + strLanguage + ".xslt";
            LoadLocalizedXSLTFromResourcePath(fileName);
        }        
    }
}
