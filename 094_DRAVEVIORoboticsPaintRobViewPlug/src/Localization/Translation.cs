using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization
{
    public static class Translation
    {
        #region Fields

        /// <summary>
        /// Appended to the assembly's directory. Files are named
        /// "&lt;module&gt;.&lt;language&gt;.xml", e.g. "Robot.de.xml" for Robot.dll.
        /// </summary>
        private static string TRANSLATION_FOLDER = "\\Resources\\Translations\\";
        /// <summary>
        /// FindOrCreateResources and CreateMissingEntry read this field directly, bypassing the
        /// "en" fallback of the property.
        /// </summary>
        private static string m_CurrentLanguage = "en";
        /// <summary>
        /// This variable stores the extension used to mark unhandled resource translation files,
        /// these automatic generated files are only used when executing the clr within the
        /// development environment.
        /// </summary>
        private static string MISSING_EXTENSION = "_MISSING_.xml";

        /// <summary>
        /// Keyed by full file path, so each assembly and language pair is loaded once. Failed loads
        /// are not stored and are retried on the next lookup.
        /// </summary>
        private static Hashtable m_Resources = new Hashtable();
        private static Hashtable m_ResourcesMissing = new Hashtable();
        private static GUITranslation m_GUITranslation = new GUITranslation();
        private static object _lock1 = new object();
        #endregion

        #region Constructor

        /// <summary>
        /// Static constructor, used to cleanup all missing translation files.
        /// </summary>
        static Translation()
        {
            // Runs once per process, before first use; deletion happens only when a debugger is
            // attached.
            CleanupMissingFiles();
        }
        #endregion

        private static void CleanupMissingFiles()
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                var reflectionAssemblyLocation = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                var missingFiles = Directory.GetFiles(reflectionAssemblyLocation, "*" + MISSING_EXTENSION,
                                                      SearchOption.AllDirectories);
                foreach (string missingFile in missingFiles)
                {
                    File.Delete(missingFile);
                }
            }
        }

        #region Language Methods and Properties

        /// <summary>
        /// Gets or sets the current language/culture.
        /// </summary>
        /// <value>The current language.</value>
        public static string CurrentLanguage
        {
            get
            {
                // A null or empty language falls back to "en".
                if (string.IsNullOrEmpty(m_CurrentLanguage))
                {
                    m_CurrentLanguage = "en";
                }
                return m_CurrentLanguage;
            }

            set
            {
                // No event is raised when the value is unchanged; the comparison is
                // case-sensitive.
                if (CurrentLanguage == value)
                {
                    return;
                }

                m_CurrentLanguage = value;

                // Handlers run synchronously on the setter's thread.
                if (LanguageChanged != null)
                {
                    LanguageChanged(value);
                }
            }
        }

        /// <summary>
        /// Event used to notify internal components when the application language has changed.
        /// </summary>
        public static event LanguageChangedEventHandler LanguageChanged;

        #endregion

        #region Get Methods

        /// <summary>
        /// Gets the string identified by "id" as an ambient resource string located in the output directory 
        /// or sub-directory of an ownerAssemby.
        /// </summary>
        /// <param name="id">The resource string id.</param>
        /// <returns>The string corresponding to the given id.</returns>
        public static string GetString(string id)
        {
            return GetString(id, Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// Gets the string identified by "id" as an ambient resource string located in the output directory 
        /// or sub-directory of an ownerAssemby.
        /// </summary>
        /// <param name="id">The resource string id.</param>
        /// <param name="defaultText">text for setting default text if the ID is not localized.</param>
        /// <returns>The string corresponding to the given id.</returns>
        public static string GetString(string id, string defaultText)
        {
            return GetString(id, defaultText, Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// Gets the string identified by "id" as an ambient resource string located in the output directory 
        /// or sub-directory of an ownerAssemby.
        /// </summary>
        /// <param name="id">The resource string id.</param>
        /// <param name="defaultText">text for setting default text if the ID is not localized.</param>
        /// <param name="ownerAssembly">The ownerAssembly from where the resource file is loaded.</param>
        /// <returns>The string corresponding to the given id.</returns>
        public static string GetString(string id, string defaultText, Assembly ownerAssembly)
        {
            var localizedText = GetString(id, ownerAssembly);
            // if GetString returns ReturnMissingIdString(id) it means id is not found in the localized file
            if (localizedText != null)
            {
                // The missing marker is the id in single quotes, e.g. "btnOk" becomes "'btnOk'". A
                // translation whose text equals that marker is also treated as missing.
                if (localizedText == ReturnMissingIdString(id))
                {
                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        CreateMissingEntry(id, defaultText, ownerAssembly);
                    }
                    return defaultText;
                }
                else
                {
                    return localizedText;
                }
            }
            // A null result covers three cases: no file, an entry without Text, and a missing
            // entry outside the debugger. Each falls back to the default.
            return defaultText; 
        }

        /// <summary>
        /// Gets the string identified by "id" as an ambient resource string located in the output directory 
        /// or sub-directory of a ownerAssembly.
        /// </summary>
        /// <param name="id">The resource string id.</param>
        /// <param name="ownerAssembly">The ownerAssembly from where the resource file is loaded.</param>
        /// <returns>The string corresponding to the given id.</returns>
        public static string GetString(string id, Assembly ownerAssembly)
        {
            // Serialises lookups and access to the document cache.
            lock (m_Resources)
            {
                if (ownerAssembly == null)
                {
                    ownerAssembly = Assembly.GetEntryAssembly();
                }

                XmlDocument document = FindOrCreateResources(ownerAssembly);
                if (document != null)
                {
                    try
                    {
                        if (id == null)
                        {
                            Logger.Internal.LogMessage(
                                Severity.Error,
                                Assembly.GetCallingAssembly().FullName,
                                "GetString(string id='null')");
                            return "id='null'";
                        }

                        // The id is quoted by ToXPathLiteral, so ids containing quotes still form
                        // a valid predicate.
                        var node = document.SelectSingleNode("/Resources/Strings/String[@ID=" + ToXPathLiteral(id) + "]");

                        if (node != null)
                        {
                            XmlAttribute attr = node.Attributes["Text"];

                            if (attr != null)
                            {
                                return attr.Value;
                            }

                            // An entry without a Text attribute yields null, so callers fall back
                            // to their default.
                            return null;
                        }
                        else if (System.Diagnostics.Debugger.IsAttached)
                        {
                            CreateMissingEntry(id, "", ownerAssembly);
                            return ReturnMissingIdString(id);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Internal.LogException(ex);
                        return ReturnMissingIdString(id);
                    }
                }

                // no file or no entry
                return null;
            }
        }

        /// <summary>
        /// Gets the available languages.
        /// </summary>
        /// <returns>A list of available languages; otherwise null.</returns>
        public static IList<ILanguage> GetLanguages()
        {
            var assemblyLocation = Assembly.GetCallingAssembly().Location;
            assemblyLocation = Path.GetDirectoryName(assemblyLocation) + TRANSLATION_FOLDER;

            var manifestModuleName = Assembly.GetCallingAssembly().ManifestModule.Name;
            // Strips the last extension, e.g. "Robot.dll" becomes "Robot".
            manifestModuleName = manifestModuleName.Substring(0, manifestModuleName.LastIndexOf('.'));

            IList<ILanguage> list = new List<ILanguage>();

            try
            {
                // Each "?" matches zero or one character, so language codes of up to three
                // characters are listed; "_MISSING_.xml" files do not match.
                var filePaths = Directory.GetFiles(assemblyLocation, manifestModuleName + ".???.xml");

                if (filePaths != null)
                {
                    var doc = new XmlDocument();
                    doc.XmlResolver = null;
                    foreach (string filePath in filePaths)
                    {
                        try
                        {
                            doc.Load(filePath);

                            var fileName = Path.GetFileName(filePath);
                            // Cuts the module prefix and the extension, e.g. "Robot.de.xml"
                            // becomes "de".
                            fileName = fileName.Substring(manifestModuleName.Length + 1);
                            fileName = fileName.Substring(0, fileName.LastIndexOf('.'));

                            var lang = new Language();
                            lang.m_strID = fileName;
                            // The root must be Resources with a Text attribute; otherwise the file
                            // is logged and skipped.
                            lang.m_strText = doc.SelectSingleNode("/Resources").Attributes["Text"].Value;

                            if (lang.ID.Length > 0)
                            {
                                list.Add(lang);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Internal.LogMessage(
                                Severity.Error, manifestModuleName, "Error using translation file named: {0}",
                                filePath);

                            Logger.Internal.LogException(ex);
                        }
                    }
                }
                return list;
            }
            catch
            {
                // Null only when listing the folder fails, e.g. when it does not exist; no
                // matching files gives an empty list.
                return null;
            }
        }
        #endregion

        #region Translate Methods

        /// <summary>
        /// Translates the GUI of a control and its childs.
        /// </summary>
        /// <param name="control">Control whose GUI is to be translated.</param>
		/// <param name="ownerAssembly">Assembly from which resource file is loaded.</param>
        ///<param name="callback"><seealso cref="TranslationCompleteDelegate"/></param>
        public static void TranslateGUI(Assembly ownerAssembly, Control control, TranslationCompleteDelegate callback)
        {
            if (ownerAssembly == null)
            {
                ownerAssembly = Assembly.GetEntryAssembly();
            }

            m_GUITranslation.TranslateGUI(ownerAssembly, control, callback);
        }

        #endregion

        #region Private mehtods

        private static XmlDocument FindOrCreateResources(Assembly ownerAssembly)
        {
            var assemblyLocation = ownerAssembly.Location;
            assemblyLocation = System.IO.Path.GetDirectoryName(assemblyLocation) + TRANSLATION_FOLDER;

            var manifestModuleName = ownerAssembly.ManifestModule.Name;
            manifestModuleName = manifestModuleName.Substring(0, manifestModuleName.LastIndexOf('.'));

            // The language in effect at the time decides both the file and the cache key.
            var translationFileName = assemblyLocation + manifestModuleName + "." + m_CurrentLanguage + ".xml";
            if (m_Resources.Contains(translationFileName))
            {
                return (m_Resources[translationFileName] as XmlDocument);
            }

            // A missing file is not cached, so its existence is checked again on every lookup.
            if (!File.Exists(translationFileName))
            {
                PluginAPI.Logger.Internal.LogDebugMessage(manifestModuleName, "Translation file not found: " + translationFileName);
                return null;
            }

            XmlDocument document = null;
            
            try
            {
                document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(translationFileName);

                m_Resources.Add(translationFileName, document);
            }
            catch (XmlException xe)
            {
                Logger.Internal.LogMessage(Severity.Error,manifestModuleName,"XmlException in {0} - {1}",translationFileName,xe.Message);
                document = null;
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                document = null;
            }

            return document;
        }

        private static string ReturnMissingIdString(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return "";
            }
            return "'" + id + "'";
        }

        private static string ToXPathLiteral(string value)
        {
            if (value == null)
            {
                value = "";
            }
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            // Both quote kinds present: O'Neil "say" becomes concat('O',"'",'Neil "say"').
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Debugger-only. Writes "&lt;module&gt;.&lt;language&gt;_MISSING_.xml" with a
        /// &lt;Strings&gt; root, not Resources/Strings.
        /// </summary>
        private static void CreateMissingEntry(string id, string text, Assembly ownerAssembly)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                try
                {
                    var assemblyLocation = ownerAssembly.Location;
                    assemblyLocation = System.IO.Path.GetDirectoryName(assemblyLocation) +
                                       TRANSLATION_FOLDER;

                    var manifestModuleName = ownerAssembly.ManifestModule.Name;
                    manifestModuleName = manifestModuleName.Substring(0, manifestModuleName.LastIndexOf('.'));

                    var translationFileName = assemblyLocation + manifestModuleName + "." + m_CurrentLanguage +
                                              MISSING_EXTENSION;

                    lock (_lock1)
                    {
                        XmlDocument document = null;

                        if (m_ResourcesMissing.Contains(translationFileName))
                        {
                            document = (m_ResourcesMissing[translationFileName] as XmlDocument);
                        }
                        else
                        {
                            // A file left from an earlier run is deleted the first time this run
                            // touches it, so it only lists ids missed in this run.
                            if (File.Exists(translationFileName))
                            {
                                File.Delete(translationFileName);
                            }

                            document = new XmlDocument();
                            m_ResourcesMissing.Add(translationFileName, document);
                        }

                        if (text == null)
                        {
                            text = "";
                        }

                        if (document.DocumentElement == null)
                        {
                            document.AppendChild(document.CreateElement("Strings"));
                        }

                        var node = document.SelectSingleNode("/Strings/String[@ID=" + ToXPathLiteral(id) + "]");

                        if (node != null)
                        {
                            // An existing entry is overwritten, so a later call with a default
                            // text replaces the empty text written by the plain lookup.
                            node.Attributes["Text"].Value = text;
                        }
                        else
                        {
                            node = document.CreateNode(XmlNodeType.Element, "String", document.NamespaceURI);
                            var attrID = document.CreateAttribute("ID");
                            attrID.Value = id;
                            var attrText = document.CreateAttribute("Text");

                            attrText.Value = text;

                            node.Attributes.Append(attrID);
                            node.Attributes.Append(attrText);

                            // FirstChild is the Strings root, as documents created here have no
                            // other top-level node.
                            document.FirstChild.AppendChild(node);
                        }

                        // The whole file is rewritten on every call, and only if the translations
                        // folder exists.
                        if (Directory.Exists(Path.GetDirectoryName(translationFileName)))
                        {
                            document.Save(translationFileName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);

                }

            }
        }
        #endregion
    }
}
