/*
 * Loads an S4P+ RAPID program file, from a local path or a replica file, and keeps its text as a
 * list of lines. It finds brushdata variables through the RAPID parser and "Brushtable CFG:" lines
 * by text search. BrushTableS4p takes variables and cfg lines from here and calls Save, which
 * splices the edited declaration and cfg into the line list, reparses through Update and rewrites
 * the whole file. CreateNewTable edits only the line list, so nothing reaches the file until Save.
 * Stored line numbers are 1-based, and each edit to the lines is followed by Update so they stay
 * current.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
    using Dravevio.Robotics.Parsers.Rapid;
    using Dravevio.Robotics.Parsers.Rapid.Dom;
    using Severity = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity;
    using Dravevio.Robotics.Parsers.Rapid.RobApi2;
    
    internal class ProgramFileS4p
    {
        private const string BrushtableCFG = "Brushtable CFG:";
        private const string BrushData = "brushdata";
        private string _filePath = null;
        private IFile _file = null;
        /// <summary>
        /// Keyed by variable name; holds only declarations whose data type contains "brushdata".
        /// </summary>
        private Dictionary<string, Variable> _brushDataVariables = new Dictionary<string, Variable>();
        /// <summary>
        /// Maps the 1-based line number of each line containing the cfg marker to that line's text.
        /// </summary>
        private Dictionary<int, string> _brushTableCfgs = new Dictionary<int, string>();
        private AntlrRapidParserSettings _parserSettingsS4p;
        /// <summary>
        /// The file's lines as read, edited in place by Save and CreateNewTable; index i holds line
        /// i + 1.
        /// </summary>
        private List<string> _listLines = new List<string>();
        /// <summary>
        /// Start line of the parsed module, used as the insert position when no brushdata variable
        /// exists yet.
        /// </summary>
        private int _moduleStartLine;
        private bool _fileError;
        /// <summary>
        /// Holds 3, 4 or 5 once detected, and -1 when FindNumberOfChannels found no hint.
        /// </summary>
        private int _numberOfChannels = -1;
        
        /// <summary>
        /// Both constructors load at once; a failed load is reported through FileError rather than
        /// by an exception.
        /// </summary>
        internal ProgramFileS4p(string filePath, AntlrRapidParserSettings parserSettingsS4p)
        {
            _filePath = filePath;
            this._parserSettingsS4p = parserSettingsS4p;
            Load();
        }

        internal ProgramFileS4p(IFile file, AntlrRapidParserSettings parserSettingsS4p)
        {
            _file = file;
            this._parserSettingsS4p = parserSettingsS4p;
            Load();
        }
        
        public bool IsLocalFile
        {
            get
            {
                if (_file != null) return false;
                return true;
            }
        }

        public string FilePath
        {
            get
            {
                if (_file != null) return _file.Path;
                return _filePath;
            }
        }

        public bool FileError { get { return _fileError;} }

        /// <summary>
        /// Returns a new list on each call, so callers can change it without touching the
        /// dictionary.
        /// </summary>
        public List<string> BrushDataVariableNames { get { return _brushDataVariables.Keys.ToList(); } }

        /// <summary>
        /// Returns a new wrapper on each call, or null when the name is unknown. The dictionary
        /// uses the default comparer, so the lookup is case-sensitive.
        /// </summary>
        public BrushDataS4pVariable BrushDataVariable(string variableName) 
        {
            Variable variable;
            if (_brushDataVariables.TryGetValue(variableName, out variable))
            {
                return new BrushDataS4pVariable(variable);
            }

            return null;
        }

        /// <summary>
        /// Checks lineNumber and then lineNumber - 1 and returns the first cfg found. For a
        /// declaration at LineNumber 10, the caller passes 9, so keys 9 and 8 are tried.
        /// </summary>
        public BrushTableS4pCfg BrushTableCfg(int lineNumber)
        {
            string text = null;
            for(int n = lineNumber; lineNumber - n < 2; n--) 
            {
                if (_brushTableCfgs.TryGetValue(n, out text))
                {
                    return new BrushTableS4pCfg(text, n);
                }
            }
            
            return null;
        }
        
        public bool Load()
        {
            Stream stream = null;
            StreamReader streamReader = null;
            try
            {
                // The same stream is read twice: line by line for the line list and the channel
                // scan, then, after rewinding, as one string for the parser. It therefore has to
                // support seeking.
                stream = GetReadStream();
                // ISO-8859-1 maps each byte to one character, and Save writes with the same
                // encoding.
                streamReader = new StreamReader(stream, Encoding.GetEncoding("iso-8859-1"));
                while(!streamReader.EndOfStream) 
                {
                    string line = streamReader.ReadLine();
                    _listLines.Add(line);
                }
            
                // Dropping the reader's buffered data before rewinding the base stream lets
                // ReadToEnd start again from the first byte.
                streamReader.DiscardBufferedData();
                streamReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                string text = streamReader.ReadToEnd();
                
                FindBrushDataVariables(text);
                FindBrushTableCfgs();
            }
            catch(Exception ex)
            {
                // Any exception, including a duplicate variable name rejected by Dictionary.Add,
                // marks the file as failed and returns false.
                Logger.Internal.LogMessage(Severity.Error, "ProgramFileS4p", "Failed to load S4P+ program file with BrushTables - " + this.FilePath, ex);
                _fileError = true;
                return false;
            }
            finally
            {
                if(streamReader != null)
                {
                    streamReader.Close();
                }
                if(stream != null)
                {
                    stream.Close();
                }   
            }
            
            return true;
        }

        private void FindBrushDataVariables(string text)
        {
            _brushDataVariables.Clear();
            
            // The channel count is taken from the raw lines before parsing because it selects the
            // parser mode set next.
            _numberOfChannels = FindNumberOfChannels();
            SetBrushDataMode(_numberOfChannels);

            // A null module marks the file as failed without throwing; no variables are listed
            // then.
            Module module = AntlrRapidParser.GetDom(text, "N/a", _parserSettingsS4p);
            
            if(module != null)
            {
                _moduleStartLine = module.TextRange.Start.Line;
                var variables = module.Variables;
                if (variables != null)
                {
                    foreach (Variable variable in variables)
                    {
                        // Contains also matches type names with a suffix, such as the "brushdata5"
                        // form that FindNumberOfChannels detects. A repeated variable name makes
                        // Add throw.
                        if (variable.DataType.Contains(BrushData))
                        {
                            _brushDataVariables.Add(variable.Name, variable);
                        }
                    }
                }
                else
                {
                    Logger.Internal.LogMessage(Severity.Info, "ProgramFileS4p", "No brushdata variables found in S4P+ program file - " + this.FilePath);
                }
            }
            else
            {
                Logger.Internal.LogMessage(Severity.Error, "ProgramFileS4p", "Failed to parse S4P+ program file - " + this.FilePath);
                _fileError = true;
            }
        }

        /// <summary>
        /// Writes the mode into the settings object passed to the constructor, so it applies to
        /// every later parse with that object, including Update.
        /// </summary>
        private void SetBrushDataMode(int numberOfChannels)
        {
            if(numberOfChannels == 3)
            {
                _parserSettingsS4p.BrushDataMode = BrushDataScopeMode.Strict3;
            }
            else if(numberOfChannels == 4)
            {
                _parserSettingsS4p.BrushDataMode = BrushDataScopeMode.Strict4;
            }
            else
            {
                _parserSettingsS4p.BrushDataMode = BrushDataScopeMode.LaxParseValue;
            }
        }

        private int FindNumberOfChannels()
        {
            // Scans lines in file order and returns at the first line that yields 3, 4 or 5; lines
            // that give no answer are passed over.
            foreach (string line in _listLines)
            {
                // Lines that start with "!" after leading blanks are RAPID comments and are
                // ignored.
                if (line.Length > 0 && !line.TrimStart().StartsWith("!"))
                {
                    if (line.Contains(BrushData))
                    {
                        int charIndex = line.IndexOf(BrushData) + BrushData.Length;
                        // A "5" directly after the type name gives 5 channels.
                        if (line[charIndex] == '5')
                        {
                            return 5;
                        }

                        // After whitespace, the channel count is read from the first bracketed
                        // group of values instead.
                        if (char.IsWhiteSpace(line[charIndex]))
                        {
                            //Try to extract number of channels from brush values

                            //Find the brackets of brush values
                            int firstBracket = line.IndexOf('[');

                            if (firstBracket > 0)
                            {
                                int startIndex;

                                int index2 = line.IndexOf('{');
                                // With "{" on the line, the values form a list of records, so the
                                // first "[" opens a record and the next "[" is taken as the group.
                                // For "{[600,16,[1,1,1,1],..." that is the "[" before "1,1,1,1".
                                if (index2 > 0) //Brush values if too many to fit on single line
                                {
                                    //{[600,16,[1,1,1,1],[1,2,3,4],-1],
                                    // [650,16,[1,1,1,1],[1,2,3,4],-1]} 
                                    
                                    startIndex = line.IndexOf('[', firstBracket + 1); //2 dim brush values
                                }
                                else
                                {
                                    //[600,16,[1,1,1,1],[1,2,3,4],-1]
                                    
                                    startIndex = firstBracket; //1 dim brush values
                                }
                                
                                if (startIndex > 0)
                                {
                                    int stopIndex = line.IndexOf("]", startIndex);
                                    if (stopIndex < 0) continue;
                                    // The span runs from after the opening bracket up to and
                                    // including the closing one, as in "1,1,1,1]". Splitting it on
                                    // commas counts 4 values, because the trailing bracket adds no
                                    // part.
                                    string spanText = line.Substring(startIndex + 1, stopIndex - startIndex);

                                    string[] textValues = spanText.Split(new char[] {','});
                                    int numberOfChannels = textValues.Length;

                                    // Other counts fall through to later lines.
                                    if (numberOfChannels == 3 || numberOfChannels == 4)
                                    {
                                        return numberOfChannels;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            Logger.Internal.LogMessage(Severity.Debug, "ProgramFileS4p", "Could not determine number of channels in S4P+ program file - " + this.FilePath);
            return -1;
        }

        private void FindBrushTableCfgs()
        {
            _brushTableCfgs.Clear();
            
            // Numbering starts at 1 to match the variables' LineNumber, so BrushTableCfg can
            // compare the two directly.
            int lineNumber = 1;
            foreach(string line in _listLines)
            {
                if(line.Length > 0)
                {
                    if (line.Contains(BrushtableCFG))
                    {
                        _brushTableCfgs.Add(lineNumber, line);
                    }
                }
                
                lineNumber ++;
            }
            
            if(!_brushTableCfgs.Any())
            {
                Logger.Internal.LogMessage(Severity.Info, "ProgramFileS4p", "No brushtable cfg found in S4P+ program file - " + this.FilePath);
            }
        }

        /// <summary>
        /// Rejoins the edited lines with CRLF and reparses them, rebuilding the variables, their
        /// line numbers, the channel count and the cfg map. An exception is logged and yields
        /// false.
        /// </summary>
        public bool Update()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                foreach (string line in _listLines)
                {
                    sb.Append(line);
                    sb.Append("\r\n");
                }
                string text = sb.ToString();
            
                FindBrushDataVariables(text);
                FindBrushTableCfgs();
            }
            catch(Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Error, "ProgramFileS4p", "Failed to update S4P+ program file with BrushTables - " + this.FilePath, ex);
                return false;
            }
            
            return true;
        }

        public bool Save(BrushDataS4pVariable brushDataVariable, BrushTableS4pCfg brushTableCfg)
        {
            Stream stream = null;
            StreamWriter streamWriter = null;
            try
            {
                // The target is truncated before anything is written, so the whole file is
                // replaced by the line list. An exception after this point leaves only what was
                // written so far.
                stream = GetWriteStream();

                stream.SetLength(0);
                streamWriter = new StreamWriter(stream, Encoding.GetEncoding("iso-8859-1"));
            
                // The variable's 1-based LineNumber becomes a list index by subtracting 1.
                int indexBrushData = brushDataVariable.LineNumber - 1;
                // A declaration spread over several lines is replaced as a whole; its other lines are
                // left empty, so the line numbers of the declarations below stay valid.
                int lastBrushData = indexBrushData;
                while (lastBrushData < _listLines.Count - 1 && !_listLines[lastBrushData].Contains(";")) lastBrushData++;
                // Example: a declaration on indices 9 to 11, with ";" on 11, has indices 10 and 11
                // emptied and the new text written at 9.
                for (int i = indexBrushData + 1; i <= lastBrushData; i++) _listLines[i] = string.Empty;
                _listLines[indexBrushData] = brushDataVariable.ToString();

                if (brushTableCfg != null)
                {
                    int indexBrushTableCfg = brushTableCfg.LineNumber - 1;
                    // The cfg line is overwritten at its own position and not inserted here, so a
                    // table loaded without a cfg line stays without one.
                    _listLines[indexBrushTableCfg] = brushTableCfg.ToString();
                }

                // Reparsing before writing refreshes the stored variables and line numbers from
                // the edited lines.
                Update();
            
                foreach(string line in _listLines)
                {
                    // Every line, including those emptied above, is followed by the writer's
                    // newline.
                    streamWriter.Write(line);
                    streamWriter.WriteLine();
                }
            }
            catch(Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Error, "ProgramFileS4p", "Failed to save S4P+ program file with BrushTables - " + this.FilePath, ex);
                return false;
            }
            finally
            {
                if(streamWriter != null) 
                { 
                    streamWriter.Flush(); 
                    streamWriter.Close(); 
                } 
                if(stream != null) 
                { 
                    stream.Close(); 
                } 
            }

            return true;
        }

        private Stream GetReadStream()
        {
            if (_file != null)
                return _file.GetReadStream();
            else
                return File.Open(_filePath, FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// FileMode.Open requires the local file to exist and does not truncate it; Save does that
        /// itself with SetLength.
        /// </summary>
        private Stream GetWriteStream()
        {
            if (_file != null)
                return _file.GetWriteStream();
            else
                return File.Open(_filePath, FileMode.Open);
        }

        /// <summary>
        /// Asks for a table name and size, then edits only the line list and reparses; a later Save
        /// writes the file. Returns the table name, or null when the dialog is cancelled or an
        /// overwrite is declined.
        /// </summary>
        internal string CreateNewTable()
        {
            DlgNewBrushTableS4p dlg = new DlgNewBrushTableS4p(_numberOfChannels);
            Translation.TranslateGUI(this.GetType().Assembly, dlg, null);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                bool okToCreateNew = true;
                bool tableExists = false;

                if (ExistsBrushTable(dlg.TableName))
                {
                    string msg = string.Format(Translation.GetString("AlreadyExistsS4p"), dlg.TableName);
                    string title = Translation.GetString("Overwrite");
                    if (MessageBox.Show(msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    {
                        okToCreateNew = false;
                    }
                    else
                    {
                        tableExists = true;
                    }
                }

                if (okToCreateNew)
                {
                    BrushDataS4pVariable brushDataVariable = new BrushDataS4pVariable(dlg.TableName, dlg.BrushTableS4pCfg.NumberOfChannels, dlg.BrushTableS4pCfg.NumberOfBrushes);

                    int indexBrushData;
                    int indexBrushTableCfg;

                    if (tableExists)
                    {
                        //Overwrite
                        BrushDataS4pVariable previousBrushDataVariable = BrushDataVariable(dlg.TableName);
                        // Replacing follows the same multi-line rule as Save: lines up to the one
                        // with ";" are emptied, and the new declaration goes on the first.
                        indexBrushData = previousBrushDataVariable.LineNumber - 1;
                        int lastBrushData = indexBrushData;
                        while (lastBrushData < _listLines.Count - 1 && !_listLines[lastBrushData].Contains(";")) lastBrushData++;
                        for (int i = indexBrushData + 1; i <= lastBrushData; i++) _listLines[i] = string.Empty;
                        _listLines[indexBrushData] = brushDataVariable.ToString();

                        if (dlg.BrushTableS4pCfg != null)
                        {
                            BrushTableS4pCfg previousBrushTableCfg = BrushTableCfg(previousBrushDataVariable.LineNumber - 1);
                            if (previousBrushTableCfg != null)
                            {
                                indexBrushTableCfg = previousBrushTableCfg.LineNumber - 1;
                                _listLines[indexBrushTableCfg] = dlg.BrushTableS4pCfg.ToString();
                            }
                            else
                            {
                                // Without an old cfg line, the new one is inserted at the
                                // declaration's index. This pushes the declaration down one line,
                                // leaving the cfg directly above it, where BrushTableCfg looks.
                                indexBrushTableCfg = indexBrushData;
                                _listLines.Insert(indexBrushTableCfg, dlg.BrushTableS4pCfg.ToString());
                            }
                        }
                    }
                    else
                    {
                        //Create new table
                        string previousDataVariable = BrushDataVariableNames.LastOrDefault();
                        if (previousDataVariable != null)
                        {
                            // A new table goes after the end of the last listed declaration: the
                            // scan moves from its first line to the line with ";" and then one
                            // further. A declaration on indices 20 to 22 puts the new one at 23.
                            indexBrushData = BrushDataVariable(previousDataVariable).LineNumber - 1;
                            while (indexBrushData < _listLines.Count - 1 && !_listLines[indexBrushData].Contains(";")) indexBrushData++;
                            indexBrushData++;
                        }
                        else
                        {
                            // With no brushdata variable yet, the module's start line is used as
                            // the list index.
                            indexBrushData = _moduleStartLine;
                        }

                        _listLines.Insert(indexBrushData, brushDataVariable.ToString());

                        if (dlg.BrushTableS4pCfg != null)
                        {
                            // Inserting the cfg at the same index pushes the new declaration down,
                            // leaving the cfg right above it.
                            indexBrushTableCfg = indexBrushData;
                            _listLines.Insert(indexBrushTableCfg, dlg.BrushTableS4pCfg.ToString());
                        }
                    }

                    // Reparsing picks up the new or replaced variable and the shifted line numbers
                    // of declarations after the insert.
                    Update();
                    return dlg.TableName;
                }
            }
            
            return null;
        }
        
        /// <summary>
        /// Existence is decided by the variable name alone; a cfg line without a declaration does
        /// not count.
        /// </summary>
        private bool ExistsBrushTable(string tableName)
        {
            //Find BrushData variable
            if (BrushDataVariable(tableName) != null)
            {
                return true;
            }

            return false;
        }
    }
}
