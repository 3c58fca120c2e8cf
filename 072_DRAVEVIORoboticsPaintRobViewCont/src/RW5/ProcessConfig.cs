/*
 * Builds the controller's paint process configuration. The constructor first sets default paths
 * and mapping file names, then reads config.xml from the controller replica so that any value
 * found in the file replaces its default. Machine settings are read before mappings, and an
 * exception while reading machine settings skips the mappings. Values such as BrushMapType and
 * ProductionLog live in kernel.xml instead, which is fetched once and then read, or rewritten, on
 * every property access.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using System.Linq;
using System.Xml.XPath;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5
{
    public class ProcessConfig:IProcessConfig 
    {
        readonly string CONFIG_FILE_NAME = "config.xml";
        private IRC5Controller _controller;

        /// <summary>
        /// The paint argument is not stored; only the controller is kept, for its name and replica.
        /// </summary>
        public ProcessConfig(IPaint paint, IRC5Controller machine)         
        {
            _controller = machine;
            ProgramsPath = "Programs";
            MaterialChangePath = null;
            SegmentsMappingFile = "programs/segments.ndx";
            MaterialMappingFile = "alias/material.map";
            ProgramMappingFile = "alias/program.map";
            OptionCodeMappingFile = "alias/option.map";
            // Must run after the defaults are set, because it only overwrites values that
            // config.xml actually supplies.
            LoadConfigFile();
        }

        /// <summary>
        /// Filled on the first KernelFile access; if the replica has no kernel.xml it stays null,
        /// so the lookup is repeated on each access.
        /// </summary>
        private IFile _kernelFile;

        public string ProgramsPath
        {
            get;
            private set;
        }
        public string MaterialChangePath
        {
            get;
            private set;
        }
        public string ProgramMappingFile
        {
            get;
            private set;
        }
        public string MaterialMappingFile
        {
            get;
            private set;
        }
        public string OptionCodeMappingFile
        {
            get;
            private set;
        }
        public string SegmentsMappingFile
        {
            get;
            private set;
        }
        public string BrushMapType
        {
            get { return GetValueOf("BrushMapType"); }
        }
        /// <summary>The production log's format as kernel.xml gives it; empty when it gives none.</summary>
        public string ProductionLogFormat
        {
            get { return GetValueOf("ProductionLogFormat"); }
        }
        public bool ProductionLogOn
        {
            get
            {
                // GetValueOf returns "false" when kernel.xml is absent and an empty string when
                // the element or attribute is missing; both give false here.
                string value = GetValueOf("ProductionLog");
                return !string.IsNullOrEmpty(value) && value.Equals(bool.TrueString, StringComparison.InvariantCultureIgnoreCase);
            }
            set
            {
                // bool.ToString writes "True" or "False", which the getter matches ignoring case.
                SetValueOf("ProductionLog", value.ToString());
            }
        }
        


        private void LoadConfigFile()
        {
            Stream stream = null;
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, external resources referenced by the document are not fetched
                // while it loads.
                xmlDocument.XmlResolver = null;

                // Returning here keeps every default from the constructor.
                if (_controller.Replica == null)
                {
                    Logger.Internal.LogMessage(Severity.Error,_controller.Name, "Error LoadConfigFile Replica or FileServices null");
                    return;
                }
                Logger.Internal.LogDebugMessage(_controller.Name, "Getting config file named {0} - (ControllerConfig)", new[] { CONFIG_FILE_NAME });
                IFile file = _controller.Replica.GetFile(CONFIG_FILE_NAME);
               
                if (file == null)
                {
                    const string errorMessage = "Coudl not find config.xml file on controller, this could be a problem. Will try and use default values when creating paint process";
                    Log(errorMessage);
                    Logger.Operator.LogWarningMessage(true, "IRC5P, Process", string.Format("Could not find the file {0} on the controller, will try and use default values when creating paint process", CONFIG_FILE_NAME));
                    return;
                }
                
                Logger.Internal.LogDebugMessage(_controller.Name, "Getting file.StreamRead (ControllerConfig)");
                stream = file.GetReadStream();
                xmlDocument.Load(stream);
                // A document without a Configuration root keeps all defaults and reads neither
                // machines nor mappings.
                if (xmlDocument.SelectSingleNode("/Configuration") == null) {
                    const string errorMessage = "Error reading xml file, check that the xml is valid. Will try and use default values when creating paint process";
                    Log(errorMessage);
                    return;
                }
                
                // An exception thrown in ReadMachineConfig, for example from a missing Path
                // attribute, reaches the catch below, so ReadMappings is skipped. An early return
                // inside it still lets the mappings be read.
                ReadMachineConfig(xmlDocument);
                ReadMappings(xmlDocument);
            }
            catch (Exception ex)
            {
                Log(ex);
            }
            finally
            {
                // Runs on every path after the read stream was opened, including when Load throws.
                if (stream != null)
                    stream.Close();
            }
        }
        private void ReadMappings(XmlDocument xmlDocument)
        {
            XmlNode mappings = xmlDocument.SelectSingleNode("/Configuration/Mappings");
            if(mappings==null)
            {
                Log("Mappings are missing from configuration file. Will use default values");
                return;
            }
            Log(string.Format("Found {0} mapping nodes in config File", mappings.ChildNodes.Count));
            foreach(XmlNode node in mappings.ChildNodes)
            {
                try
                {
                    // Each node has its own try, so one bad mapping is logged and the remaining
                    // nodes are still read.
                    ReadMappingNode(node);
                }
                catch (Exception ex)
                {
                    Log(ex);
                }
            }
           
        }
        private void ReadMappingNode(XmlNode mappingNode)
        {
            // The two-attribute check does not ensure that Type and File are the ones present. If
            // either is absent, the indexer yields null and the .Value access throws; the caller
            // catches and logs that.
            if (mappingNode.Attributes == null || mappingNode.Attributes.Count < 2)
            {
                Log("Mapping node do not contatin nessecary info, check file for missing info, will skip node and use default values");
                return;
            }
            string type = mappingNode.Attributes["Type"].Value;
            string file = mappingNode.Attributes["File"].Value;
            // Type is matched ignoring case, and unrecognised types are ignored. File is stored
            // exactly as written, with no slash handling.
            switch (type.ToLower())
            {
                case "program":
                    ProgramMappingFile = file;
                    break;
                case "material":
                    MaterialMappingFile = file;
                    break;
                case "segments":
                    SegmentsMappingFile = file;
                    break;
                case "option":
                    OptionCodeMappingFile = file;
                    break;
            }
        }
        
        private void ReadMachineConfig(XmlDocument xmlDocument)
        {
            XmlNodeList machines = xmlDocument.SelectNodes("/Configuration/Machines/Machine");
            // Only machines[0] is read; any later Machine elements are ignored.
            if (machines.Count > 1)
            {
                Log("Found more than one machine in config, this is not suported, will use first machine");
            }
            if (machines.Count < 1)
            {
                Log("No machine was found in config, will use default values");
                return;
            }
            XmlNode machine = machines[0];

            //PROGRAMS
            var programsNode = machine["Programs"];
            if (programsNode == null)
            {
                Log("Paint programs configuration for folder missing");
            }
            else
            {
                string strProgramsPath = programsNode.Attributes["Path"].Value;
                // Ensures a trailing slash, so "Paint" becomes "Paint/". The constructor default
                // "Programs" has none.
                if (!strProgramsPath.EndsWith("/"))
                    strProgramsPath += "/";
                ProgramsPath = strProgramsPath;
            }
            
            //MATERIAL CHANGE
            XmlNodeList materialChanges = machine.SelectNodes("MaterialChanges/MaterialChange");
            if (materialChanges.Count > 1)
            {
                Log("Found more than one MaterialChange in config, this is not suported, will use first MaterialChange");
            }
            if (materialChanges.Count < 1)
            {
                Log("No MaterialChange was found in config, will use default values");
                // MaterialChangePath then stays null, its default.
                return;
            }
            ReadMaterialChange(materialChanges[0]);
        }
        private void ReadMaterialChange(XmlNode xmlNode)
        {
            // Taken from the first MaterialChange element only, without a trailing slash.
            MaterialChangePath = xmlNode.Attributes["Path"].Value;
        }
        private void Log(string message)
        {
            Logger.Internal.LogInformationMessage(string.Format("{0}: ControllerConfig", _controller.Name), message);
        }
        private void Log(Exception ex)
        {
            Logger.Internal.LogException(ex);
        }

        private IFile KernelFile
        {
            get
            {
                // kernel.xml is looked up once; later calls reuse the same IFile, but each read or
                // write opens a new stream.
                if (_kernelFile == null)
                {
                    _kernelFile = _controller.Replica.GetFile("kernel.xml");
                }
                return _kernelFile;
            }
        }

        private void SetValueOf(string key, string value)
        {
            if (KernelFile == null)
                return;
            // The whole kernel.xml is loaded, edited in memory and written back; the write stream
            // is opened while this read stream is still open.
            using (var stream = KernelFile.GetReadStream())
            {
                var document = XDocument.Load(stream);
                // Descendants searches the whole tree, so the first element with this name at any
                // depth is used, not only a child of the root.
                var element = document.Descendants(key).FirstOrDefault();
                if (element == null)
                {
                    element = new XElement(key);
                    element.Add(new XAttribute("Value", value));
                    // A new element is created with its Value attribute already set, so it always
                    // reaches the save below.
                    document.Root.Add(element);
                }
                var attribute = element.Attribute("Value");
                // An existing element without a Value attribute is left as it is, and nothing is
                // saved.
                if (attribute != null)
                {
                    attribute.Value = value;
                    using (var stream2 = KernelFile.GetWriteStream())
                    {
                        document.Save(stream2);
                        stream2.Flush();
                    }
                }
            }
        }
        private string GetValueOf(string key)
        {
            // When kernel.xml is missing, the literal "false" is returned for every key, including
            // string settings such as BrushMapType.
            if (KernelFile == null)
                return "false";
            using (var stream = KernelFile.GetReadStream())
            {
                var document = XDocument.Load(stream);
                var element = document.Descendants(key).FirstOrDefault();
                if (element != null)
                {
                    var attribute = element.Attribute("Value");
                    if (attribute != null)
                        return attribute.Value;
                }
                return string.Empty;
            }
        }
    }
}
