/*
 * An XML-serialized table of ToolModelMappingData entries, looked up by tooldata name. Deserialize
 * records the requested path in a static field and falls back to a default file when the requested
 * one is missing. When neither file exists it returns an empty instance. Save later writes to the
 * recorded path, so a mapping read from the default file is saved under the requested path.
 * Because the path is static, the latest Deserialize call decides where every instance saves. Read
 * and write errors are logged and swallowed; a failed read returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    public class ToolModelMapping
    {
        /// <summary>
        /// Shared by every instance and set only by Deserialize. It stays empty until that is
        /// called, so an earlier Save fails inside Serialize, and that failure is logged.
        /// </summary>
        private static string _mappingPath = string.Empty;

        /// <summary>
        /// This property is get-only, so XmlSerializer leaves it out of the file.
        /// </summary>
        public string MappingPath
        {
            get
            {
                return _mappingPath;
            }
        }

        // Seralizable structure
        private List<ToolModelMappingData> _data;
        /// <summary>
        /// Public read and write, so XmlSerializer can fill it. It is null in an instance made by
        /// the constructor, and GetMappingDataFromTooldata treats null as having no entries.
        /// </summary>
        public List<ToolModelMappingData> Data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// XmlSerializer requires this parameterless constructor.
        /// </summary>
        public ToolModelMapping()
        {
        }

        public void Save()
        {
            Serialize(_mappingPath);
        }

        public void Serialize(string mappingPath)
        {
            try
            {
                // The parent folder is created first, so that StreamWriter can create the file
                // inside it.
                Directory.CreateDirectory(System.IO.Directory.GetParent(mappingPath).ToString());

                XmlSerializer myXML = new XmlSerializer(typeof(ToolModelMapping));
                TextWriter fw = new StreamWriter(mappingPath);
                myXML.Serialize(fw, this);
                fw.Close();
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        public static ToolModelMapping Deserialize(string mappingPath, string defaultMappingPath)
        {
            _mappingPath = mappingPath;

            // Fallback order: the requested file, then the default file, then a new mapping whose
            // Data is null. Only the first two go through XML reading, which can return null on
            // error.
            if (!File.Exists(mappingPath))
            {
                if (File.Exists(defaultMappingPath))
                {
                    mappingPath = defaultMappingPath;
                }
                else
                {
                    return new ToolModelMapping();
                }
            }

            return Deserialize(mappingPath);
        }

        static ToolModelMapping Deserialize(string mappingPath)
        {
            ToolModelMapping returnValue = null;

            try
            {
                XmlSerializer MyXML = new XmlSerializer(typeof(ToolModelMapping));

                using (FileStream fsToRead = new FileStream(mappingPath, FileMode.Open, FileAccess.Read))
                {
                    // A file containing a DTD makes the reader throw, which is logged and gives
                    // null. With no resolver, no external resources are fetched.
                    XmlReader reader = XmlReader.Create(fsToRead, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
                    returnValue = (ToolModelMapping)MyXML.Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }

            return returnValue;
        }

        /// <summary>
        /// A linear search that compares names case-insensitively through ToLower; the first match
        /// is returned, so later duplicates are never returned. A miss is logged at debug level,
        /// while a null tooldata or null Data returns null without logging.
        /// </summary>
        public ToolModelMappingData GetMappingDataFromTooldata(string tooldata)
        {
            if (tooldata != null && _data != null)
            {
                foreach (ToolModelMappingData mappingData in _data)
                {
                    if (mappingData.Tooldata.ToLower() == tooldata.ToLower())
                    {
                        return mappingData;
                    }
                }

                Logger.Internal.LogDebugMessage("ToolModelMapping", "Tooldata not found in mapping table");
            }

            return null;
        }

    }
}
