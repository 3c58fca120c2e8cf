/*
 * Presents one brushdata variable of an S4P+ RAPID program as an editable brush table.
 * ProgramFileS4p supplies the parsed variable and an optional "Brushtable CFG" line. Load turns
 * each bracketed value string into an IpsBrush with its comment. Save writes values and comments
 * back into those objects and asks the program file to rewrite itself. Brushes and Channels load
 * lazily on first access, and adding, removing or stream-based loading and saving are refused, so
 * the brush count is fixed by the declaration in the file.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
    using Dravevio.Robotics.Parsers.Rapid;
    using Dravevio.Robotics.Parsers.Rapid.Dom;
    using Severity = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity;

    internal class BrushTableS4p : IBrushTable, IComparable, IEditableBrushTable
    {
        private string _name = "";
        private int _number = -1;
        private List<double> _channelsMax;
        /// <summary>
        /// Stays at 4 until Load sets it from the value count of the first brush.
        /// </summary>
        private int _channels = 4;
        private bool _isDirty;
        /// <summary>
        /// Set only when Load completes. Until then, every read of Brushes or Channels calls Load
        /// again.
        /// </summary>
        private bool _loadedOnce;
        private List<IBrush> _brushes = new List<IBrush>();
        /// <summary>
        /// The constructor replaces this with one whose decimal separator is ".", so values are
        /// parsed and formatted without the user's locale.
        /// </summary>
        private NumberFormatInfo _formatProvider = new NumberFormatInfo();
        private ProgramFileS4p _programFile;
        private BrushDataS4pVariable _brushDataVariable;
        private BrushTableS4pCfg _brushTableCfg;

        internal BrushTableS4p(ProgramFileS4p programFile, string name)
        {
            try
            {
                _programFile = programFile;
                _name = name;
                _formatProvider = new NumberFormatInfo();
                _formatProvider.NumberDecimalSeparator = ".";
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }
        
        /// <summary>
        /// S4P+ tables carry no file comment: the getter returns an empty string and assigned
        /// values are discarded.
        /// </summary>
        public string FileComment { get { return string.Empty; } set { } }

        public IList<IBrush> Brushes
        {
            get
            {
                LoadIfNotLoadedOnce();

                return _brushes.AsReadOnly();
            }
        }

        public bool IsDirty { get { return _isDirty;} set { _isDirty = value;} }

        public string Name { get { return _name;} }
        
        public int Number { get { return _number;} }

        public int Channels { get { LoadIfNotLoadedOnce(); return _channels;} }

        /// <summary>
        /// Unlike Channels, this getter does not trigger Load, so it is null until a Load has run
        /// to the end.
        /// </summary>
        public List<double> ChannelsMax { get { return _channelsMax; } }

        public bool IsLocalFile { get { return _programFile.IsLocalFile; } }

        public string FilePath { get { return _programFile.FilePath; } } 

        /// <summary>
        /// Looks up the variable again on every call. A missing variable, an empty value list or an
        /// unparsable value logs where shown and returns false without setting _loadedOnce.
        /// </summary>
        public bool Load()
        {
            int brushNumber = 0;
            
            _brushDataVariable = _programFile.BrushDataVariable(_name);

            if (_brushDataVariable != null)
            {
                // Passing LineNumber - 1 aims the cfg lookup at the line just above the
                // declaration.
                _brushTableCfg = _programFile.BrushTableCfg(_brushDataVariable.LineNumber - 1);
                
                if (_brushDataVariable.BrushValues.Any())
                {
                    foreach (string text in _brushDataVariable.BrushValues)
                    {
                        // Only the first "[" and the last "]" are removed, so "[1.5,2,,4]" becomes
                        // "1.5,2,,4" and splits into four strings. ConvertValues reads the blank
                        // one as 0.
                        string[] strValues = RemoveBrackets(text).Split(new char[] { ',' });
                        if (strValues.Length > 0)
                        {
                            double[] convertedValues = ConvertValues(strValues);
                            if (convertedValues == null)
                            {
                                return false;
                            }

                            string comment = string.Empty;
                            if (_brushTableCfg != null)
                            {
                                // Comments are matched to brushes by their position in the cfg
                                // line.
                                comment = _brushTableCfg.Comments[brushNumber];
                            }

                            // Existing brush objects are updated in place rather than replaced, so
                            // objects already handed out through Brushes see the reloaded values.
                            // Only empty or missing slots get new IpsBrush objects.
                            if (_brushes.Count <= brushNumber)
                            {
                                IpsBrush brushS4p = new IpsBrush(convertedValues, this);
                                brushS4p.Description = comment;
                                _brushes.Add(brushS4p);
                            }
                            else
                            {
                                if (_brushes[brushNumber] == null)
                                {
                                    IpsBrush brushS4p = new IpsBrush(convertedValues, this);
                                    brushS4p.Description = comment;
                                    _brushes[brushNumber] = brushS4p;
                                }
                                else
                                {
                                    ((IpsBrush)_brushes[brushNumber]).Values = convertedValues;
                                    ((IpsBrush)_brushes[brushNumber]).Description = comment;
                                }
                            }

                            brushNumber++;
                        }
                        else
                        {
                            Logger.Internal.LogMessage(Severity.Error, "BrushTableS4p::Load()", "Values on brush {0} has zero length", brushNumber.ToString());
                            return false;
                        }
                    }

                    // Drops brushes left over from an earlier load that had more entries: with 8
                    // cached and 6 read, indices 6 and 7 are removed.
                    if (_brushes.Count > brushNumber)
                    {
                        _brushes.RemoveRange(brushNumber, _brushes.Count - brushNumber);
                    }

                    // The channel count follows the first brush, so "[1,2,3,4]" gives 4.
                    _channels = _brushes[0].Values.Length;

                    if (_brushTableCfg != null)
                    {
                        _channelsMax = _brushTableCfg.ChannelsMax;
                    }
                    else
                    {
                        // Without a cfg line, every channel gets a maximum of 1000.
                        _channelsMax = new List<double>();
                        for (int i = 0; i < _channels; i++)
                        {
                            _channelsMax.Add(1000);
                        }
                    }

                    _isDirty = false;
                    _loadedOnce = true;
                }
                else
                {
                    Logger.Internal.LogMessage(Severity.Error, "BrushTableS4p::Load()", "Values on brushtable {0} has zero length", this.Name);
                    return false;
                }
            }
            else
            {
                Logger.Internal.LogMessage(Severity.Error, "BrushTableS4p::Load()", "Brushdata variable {0} does not exist", this.Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Throws if either bracket is missing, since Remove is then called with index -1.
        /// </summary>
        private static string RemoveBrackets(string text)
        {
            text = text.Remove(text.IndexOf("["), 1);
            text = text.Remove(text.LastIndexOf("]"), 1);
            return text;
        }

        private static string AddBrackets(string text)
        {
            text = text.Insert(0, "[");
            text = text.Insert(text.Length, "]");
            return text;
        }

        public bool Load(Stream stream)
        {
            //Not applicable for S4P+ BrushTables
            return false;
        }

        /// <summary>
        /// Writes each brush to the slot with the same index in the variable's value list, joined
        /// by commas with "." decimals, so values {1.5, 2} become "[1.5,2]". Iterating Brushes
        /// first runs Load if the table was never loaded.
        /// </summary>
        public bool Save()
        {
            int brushNumber = 0;
            
            foreach(IBrush brush in Brushes)
            {
                StringBuilder sb = new StringBuilder();
                for(int i = 0; i < brush.Values.Length; i++) 
                {
                    if(i != 0 && i != brush.Values.Length)
                    {
                        sb.Append(",");
                    }
                    sb.Append(brush.Values[i].ToString(_formatProvider));
                }

                _brushDataVariable.BrushValues[brushNumber] = AddBrackets(sb.ToString());
                
                if (_brushTableCfg != null)
                {
                    _brushTableCfg.Comments[brushNumber] = brush.Description;
                }
                
                brushNumber ++;
            }
                
            _programFile.Save(_brushDataVariable, _brushTableCfg);  
                    
            _isDirty = false;
            return true;
        }

        /// <summary>
        /// The brush count is fixed by the declaration, so adding a brush only logs an error and
        /// returns null.
        /// </summary>
        public IBrush AddBrush()
        {
            Logger.Internal.LogMessage(Severity.Error, "BrushTableS4p::AddBrush()", "Not allowed for S4p tables");
            return null;
        }

        public void Remove(IBrush brush)
        {
            Logger.Internal.LogMessage(Severity.Error, "BrushTableS4p::Remove()", "Not allowed for S4p tables");
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Orders tables by _number. Any object that is not a BrushTableS4p, including null, makes
        /// this table compare as greater.
        /// </summary>
        public int CompareTo(object obj)
        {
            var brushTable = obj as BrushTableS4p;            
            if (brushTable == null)
                return 1;
            else
            {
                if (this._number < brushTable.Number)
                    return -1;
                else if (this._number == brushTable.Number)
                    return 0;
                else if (this._number > brushTable.Number)
                    return 1;
                else
                    return 2;
            }
        }
        
        private void LoadIfNotLoadedOnce()
        {
            if (!_loadedOnce)
            {
                Load();
            }
        }
        
        /// <summary>
        /// Blank entries stay 0. A parse failure is logged instead of thrown, and null is returned.
        /// </summary>
        private double[] ConvertValues(string[] values) 
        {
            int size = values.Length;
            double[] convertedValues = new double[size];
            try
            {
                for(int i = 0; i < size; i++)
                {
                    string s = values[i];
                    if(!string.IsNullOrWhiteSpace(s))
                    {
                        // An exception on any element discards the whole array, so "1,x" logs and
                        // yields null.
                        convertedValues[i] = Convert.ToDouble(s, _formatProvider);
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.Internal.LogException(ex);
                return null;
            }
            return convertedValues;
        }

        /// <summary>
        /// Like Load(Stream), writing to a stream is unsupported; the table can only be saved back
        /// into its program file.
        /// </summary>
        public bool SaveAs(Stream stream)
        {
            Logger.Internal.LogMessage(Severity.Error, "BrushTableS4p::SaveAs()", "Not supported for S4p tables");
            return false;
        }
    }
}
