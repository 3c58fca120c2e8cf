/*
 * Turns S4 RAPID files into IRC5 modules. For one file, Convert sets the message paths and loads
 * the source with the S4 Rapid definitions. It then renames the module and the main routine,
 * comments out or rewrites instructions, and exports the brush tables. Next it saves the edited
 * document to the new path and reloads that file with the IRC5 definitions to report instructions
 * they do not recognise. ConvertFolder repeats this for each file that matches the search
 * patterns. The converters, the instruction list and the settings are shared across all files.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DRAVEVIO.Robotics.Paint.Rapid;
using System.IO;
using DRAVEVIO.Robotics.Paint.RobView.S4pConverter.Converters;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.S4pConverter
{
    internal partial class S4pConverter : IS4pConverter
    {
        #region Members

        /// <summary>
        /// These are the per-instruction converters, looked up by name. Only PaintL is registered.
        /// </summary>
        private List<IInstructionConverter> m_converters = new List<IInstructionConverter>();
        /// <summary>
        /// Holds the S4 instructions that have no IRC5 form, stored lower-case. Lookups lower-case
        /// the instruction name to match.
        /// </summary>
        private List<string> m_oldInstructions = new List<string>();
        /// <summary>
        /// Set by Cancel, checked between files in ConvertFolder, and reset when a new folder run
        /// starts.
        /// </summary>
        private bool m_cancel = false;
        private S4pConverterSettings m_settings = new S4pConverterSettings();
        private Converters.BrushConverter m_brushConverter = new Converters.BrushConverter();
        private Converters.MainProcConverter m_mainProcConverter = new Converters.MainProcConverter();
        private Converters.ModuleConverter m_moduleConverter = new Converters.ModuleConverter();

        #endregion Members

        #region Construction

        public S4pConverter()
        {
            m_oldInstructions.AddRange(new[] {
                "EnableEquip",
                "DisableEquip",
                "IpsSaveDyn",
                "PaintLCSync",
                "SetColor",
                "UseBrushTab",
                "UseBrushTab5",
                "UseBrushName",
                "SetBrushFac",
                "GetBrushFac",
                "WcAccSet",
                "WcAccGet",
                "SetLastBrush",
            }.Select(x => x.ToLower()));
            m_converters.Add(new Converters.PaintLConverter());

        }

        #endregion

        #region Public members

        public List<IConverterMessage> Convert(string oldfilePath, string newFilePath)
        {
            // This must come first, since every message made below takes these paths.
            ConverterMessage.Configure(oldfilePath, newFilePath);
            SendProgressEvent(Path.GetFileName(oldfilePath));
            List<IConverterMessage> messages = new List<IConverterMessage>();
            messages.Add(ConverterMessage.CreateInfo(0, "Conversion started on " + oldfilePath));

            // Load the source
            Document oldDocument = new Document();
            // The S4 definitions are loaded from beside the assembly before the source file is
            // loaded.
            oldDocument.Rapid.FromFile(S4pRapidConfigFile());
            oldDocument.Load(oldfilePath);

            // These four steps edit the same document in order, so each one sees the edits of the
            // steps before it.
            messages.AddRange(m_moduleConverter.Convert(oldDocument, newFilePath));
            messages.AddRange(UpdateMainRoutine(oldDocument, newFilePath));
            messages.AddRange(ConvertInstructions(oldDocument));
            messages.AddRange(ExtractBrushdata(oldDocument, FindBrushFolder(oldfilePath)));

            // Save the converted document
            oldDocument.Save(newFilePath);

            // The saved file is read again with the IRC5 definitions. CheckInstructions then
            // compares this parse with the S4 parse of the edited document.
            Document converterDocument = new Document();
            converterDocument.Rapid.FromFile(irc5RapidConfigFile());
            converterDocument.Load(newFilePath);
            messages.AddRange(CheckInstructions(oldDocument, converterDocument));

            // The closing message uses the line count of the converted document as its line
            // number.
            messages.Add(ConverterMessage.CreateInfo(oldDocument.Lines, "Conversion finished new file is " + newFilePath));

            return messages;
        }

        public List<IConverterMessage> Convert(string fileName)
        {
            // The target goes in the settings' convert-to folder beside the source. GetNewFileName
            // then derives the name, for example P10 gives m10.mod.
            string convertToFolder = CreateConvertToFolder(Path.GetDirectoryName(fileName));

            return this.Convert(fileName, GetNewFileName(convertToFolder, Path.GetFileNameWithoutExtension(fileName)));
        }

        public List<IConverterMessage> ConvertFolder(string folder)
        {
            m_cancel = false;
            List<IConverterMessage> messages = new List<IConverterMessage>();

            string convertToFolder = CreateConvertToFolder(folder);
            // Patterns are separated by ';'. The default "*.mod;*.prg;*.sys" gives three searches,
            // each in the top folder only, so the convert-to subfolder is not searched.
            string[] searchPatterns = m_settings.SearchPattern.Split(';');

            foreach (string pattern in searchPatterns)
            {
                string[] filesToConvert = Directory.GetFiles(folder, pattern);

                foreach (string fileToConvert in filesToConvert)
                {
                    // Cancel is checked before each file. A file already being converted finishes,
                    // and messages gathered so far are returned.
                    if (m_cancel)
                    {
                        return messages;
                    }
                    // The full path is passed, but GetNewFileName uses only its file name.
                    messages.AddRange(Convert(fileToConvert, GetNewFileName(convertToFolder, fileToConvert)));
                }
            }
            return messages;
        }

        /// <summary>
        /// A name that is 'p' followed only by digits becomes 'm' plus those digits; .mod is always
        /// added. P10 gives m10.mod, Pmain gives Pmain.mod, and 'p' alone gives m.mod.
        /// </summary>
        private string GetNewFileName(string convertToFolder, string filePath)
        {
            string newFileName = Path.GetFileNameWithoutExtension(filePath);
            // The 'p' prefix is matched without regard to case, so P10 and p10 both qualify.
            if (newFileName.ToLower().StartsWith("p"))
            {
                bool isModule = true;
                foreach (char c in newFileName.ToCharArray(1, newFileName.Length - 1))
                {
                    if (!Char.IsDigit(c))
                    {
                        isModule = false;
                    }
                }
                if (isModule)
                {
                    newFileName = "m" + newFileName.Substring(1, newFileName.Length - 1);
                }
            }
            newFileName += ".mod";
            return Path.Combine(convertToFolder, newFileName);
        }

        public void Configure(S4pConverterSettings settings)
        {
            if (settings == null)
            {
                // Null is refused, and the previous settings stay in place.
                throw new NullReferenceException("Null is not allowed");
            }
            m_settings = settings;
        }

        public void Cancel()
        {
            // Only ConvertFolder reads this flag, so a single-file Convert runs to its end.
            m_cancel = true;
        }

        #endregion  Public members

        #region Private members

        private List<IConverterMessage> UpdateMainRoutine(Document s4pDocument, string newFilePath)
        {
            return m_mainProcConverter.Convert(s4pDocument, newFilePath);
        }

        private List<IConverterMessage> ExtractBrushdata(Document s4pDocument, string brushFolder)
        {
            return m_brushConverter.Convert(s4pDocument, brushFolder);
        }

        /// <summary>
        /// Comments out the instructions IRC5 does not have and hands the others to their
        /// converter. The document is edited from its last instruction up with parsing off, so the
        /// ranges of the instructions still to come stay valid; it is parsed again at the end.
        /// </summary>
        private List<IConverterMessage> ConvertInstructions(Document s4pDocument)
        {
            // Instructions are gathered module by module and routine by routine before any edit is
            // made.
            List<Instruction> instructions = new List<Instruction>();
            foreach (Module module in s4pDocument.Modules)
            {
                foreach (Routine routine in module.Routines)
                {
                    instructions.AddRange(routine.Instructions);
                }
            }

            List<IConverterMessage> messages = new List<IConverterMessage>();
            s4pDocument.Parsing = false;
            for (int index = instructions.Count - 1; index >= 0; index--)
            {
                Instruction instruction = instructions[index];
                TextRange range = instruction.Range;
                string name = instruction.Name;
                if (m_oldInstructions.Contains(name.ToLower()))
                {
                    for (int line = range.End.Line; line > range.Start.Line; line--)
                    {
                        s4pDocument.Insert(new TextPosition(line, 0), "!", out TextRange _);
                    }
                    s4pDocument.Insert(range.Start, "!", out TextRange _);
                    messages.Add(ConverterMessage.CreateWarning(range.Start.Line + 1, name + " does not exist in IRC5 and is commented out"));
                    continue;
                }
                IInstructionConverter converter = GetConverter(name);
                // No message is added when no converter matches or the converter returns null.
                IConverterMessage message = (converter != null) ? converter.Convert(s4pDocument, instruction) : null;
                if (message != null)
                {
                    messages.Add(message);
                }
            }
            s4pDocument.Parsing = true;
            // Messages were gathered bottom-up; reversing them puts them in document order.
            messages.Reverse();
            return messages;
        }

        /// <summary>
        /// The converted file read with the IRC5 definitions must hold every instruction that the
        /// S4 definitions find in it; each one it does not is reported.
        /// </summary>
        private List<IConverterMessage> CheckInstructions(Document convertedDocument, Document irc5Document)
        {
            List<IConverterMessage> messages = new List<IConverterMessage>();
            foreach (Module module in convertedDocument.Modules)
            {
                foreach (Routine routine in module.Routines)
                {
                    // Routines are matched by module name and routine name, and instructions by
                    // equal start position. A missing module or routine flags every instruction in
                    // it.
                    Module irc5Module = irc5Document.GetModule(module.Name);
                    Routine irc5Routine = (irc5Module != null) ? irc5Module.GetRoutine(routine.Name) : null;
                    foreach (Instruction instruction in routine.Instructions)
                    {
                        if (irc5Routine == null || !irc5Routine.Instructions.Exists(i => i.Range.Start == instruction.Range.Start))
                        {
                            messages.Add(ConverterMessage.CreateWarning(instruction.Range.Start.Line + 1, instruction.Name + " is no valid IRC5 instruction"));
                        }
                    }
                }
            }
            return messages;
        }

        private IInstructionConverter GetConverter(string instructionName)
        {
            foreach (IInstructionConverter converter in m_converters)
            {
                // The first converter whose name matches, ignoring case, is returned.
                if (converter.InstructionName.Equals(instructionName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return converter;
                }
            }
            return null;
        }

        private string CreateConvertToFolder(string folder)
        {
            // An existing folder is reused; a missing one is created.
            string convertToFolder = Path.Combine(folder, m_settings.ConvertToFolderName);

            if (!Directory.Exists(convertToFolder))
            {
                Directory.CreateDirectory(convertToFolder);
            }
            return convertToFolder;
        }

        private string FindBrushFolder(string fileName)
        {
            // With the default settings, the brush folder is BrushTables inside s4pConverted
            // beside the source file. It is created if it is missing.
            string brushFolder = m_settings.GetBrushFolder(fileName);
            if (!Directory.Exists(brushFolder))
            {
                Directory.CreateDirectory(brushFolder);
            }

            return brushFolder;
        }

        private void SendProgressEvent(string fileName)
        {
            // With no subscribers nothing is raised. The event fires once per file, before that
            // file is converted.
            if (ConverterProgress != null)
            {
                ConverterProgress(this, new S4pConverterEventArgs(fileName));
            }
        }

        private string S4pRapidConfigFile()
        {
            // The definitions are found beside the assembly file, so the Resources/Rapid folder
            // must sit next to it.
            string folder = Path.GetDirectoryName(this.GetType().Assembly.ManifestModule.FullyQualifiedName);
            return Path.Combine(folder, "Resources", "Rapid", "Rapid s4p.xml");
        }

        private string irc5RapidConfigFile()
        {
            string folder = Path.GetDirectoryName(this.GetType().Assembly.ManifestModule.FullyQualifiedName);
            return Path.Combine(folder, "Resources", "Rapid", "Rapid irc5.xml");
        }

        #endregion Private members

        #region IS4pConverter Members

        public event EventHandler<S4pConverterEventArgs> ConverterProgress;

        #endregion
    }
}
