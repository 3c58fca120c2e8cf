/*
 * Reads and writes a brush table stored as text, one brush per line: numbers separated by commas
 * or semicolons, with an optional description after a '#'. The text comes either from an IFile or
 * from a path on disk. The file name without its extension gives the table name, and a name
 * starting with "table" also gives the table number, which CompareTo uses for sorting. Brushes and
 * Channels load the file lazily on first access. Save loads before it truncates the file, so a
 * table that was never read is not written out empty. Brush edits set IsDirty through
 * IEditableBrushTable, and a full Load() or a successful Save() clears it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor
{
    internal class BrushTable : IBrushTable, IComparable, IEditableBrushTable
    {
        private bool _isDirty;
        /// <summary>
        /// Set only by a Load(stream) that runs to the end. Until then, each access to Brushes,
        /// Channels, Save or AddBrush tries to load again.
        /// </summary>
        private bool _loadedOnce;
        private string _name = "";
        /// <summary>
        /// Stays -1 when the name does not start with "table", so such tables sort before the
        /// numbered ones.
        /// </summary>
        private int _number = -1;
        /// <summary>
        /// Brush width used until a load takes it from the first brush's value count.
        /// </summary>
        private int _channels = 4;
        private List<IBrush> _brushes = new List<IBrush>();
        private string _filePath;
        private IFile _file;

        /// <summary>
        /// Only the file name is parsed here, and the file itself is read on first access. An error
        /// from parsing the table number is logged and swallowed, which leaves _number at -1.
        /// </summary>
        internal BrushTable(string filePath)
            : this()
        {
            try
            {
                _filePath = filePath;
                _name = System.IO.Path.GetFileNameWithoutExtension(filePath);
                FindTableNumber();
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Unlike the path constructor, this one lets a failing table-number parse reach the
        /// caller.
        /// </summary>
        public BrushTable(IFile file)
            : this()
        {
            _file = file;
            _name = System.IO.Path.GetFileNameWithoutExtension(file.Name);
            FindTableNumber();
        }

        readonly System.Globalization.NumberFormatInfo _formatProvider = new System.Globalization.NumberFormatInfo();

        /// <summary>
        /// Both public constructors chain here, so values are parsed and written with '.' as the
        /// decimal separator whatever the current culture.
        /// </summary>
        private BrushTable()
        {
            _formatProvider = new System.Globalization.NumberFormatInfo();
            _formatProvider.NumberDecimalSeparator = ".";
        }

        private void FindTableNumber()
        {            
            if (_name.ToLower().StartsWith("table"))
            {
                // Everything after the five-letter prefix must be an integer: "Table12" gives 12,
                // while "table_a" makes int.Parse throw.
                _number = int.Parse(_name.Substring(5));
            }
        }

        public IList<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IBrush> Brushes
        {
            get
            {
                LoadIfNotLoadedOnce();
                // Returns a read-only wrapper, so callers change the list only through AddBrush
                // and Remove.
                return _brushes.AsReadOnly();
            }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            internal set { _isDirty = value; }
        }

        bool IEditableBrushTable.IsDirty { get => IsDirty; set => IsDirty = value; }

        public string Name
        {
            get { return _name; }
        }

        public int Number
        {
            get { return _number; }
        }

        public int Channels
        {
            get
            {
                LoadIfNotLoadedOnce();
                return _channels;
            }
        }

        /// <summary>
        /// Opens the source for reading and parses it. IsDirty is cleared afterwards because the
        /// parse itself sets it, both directly and through the brush setters.
        /// </summary>
        public bool Load()
        {
            Stream stream = null;
            if (_file != null)
            {
                stream = _file.GetReadStream();
            }
            else
            {
                stream = File.Open(_filePath, FileMode.Open);
            }

            bool result = Load(stream);

            _isDirty = false;

            return result;
        }

        /// <summary>
        /// Parses the stream and closes it in every case. Brushes are reused by position, so
        /// references held elsewhere see the new values. Extra lines append new brushes, and
        /// surplus brushes are dropped. Any exception is logged and gives false; this includes a
        /// source with no brush lines, where reading the first brush throws.
        /// </summary>
        public bool Load(Stream stream)
        {
            string strLine;
            int brushCount = 0;
            StreamReader sr = null;
            try
            {
                sr = new StreamReader(stream);
                while (!sr.EndOfStream)
                {
                    strLine = sr.ReadLine();
                    if (strLine.Length > 0)
                    {
                        string commentLine = "";
                        if (strLine.Contains("#"))
                        {
                            // Text after the first '#' becomes the description: "1.5,2;3\t#red"
                            // splits into "1.5", "2" and "3\t" with the description "red".
                            int tabPos = strLine.IndexOf("#");
                            commentLine = strLine.Substring(tabPos + 1);
                            strLine = strLine.Substring(0, tabPos);
                        }
                        string[] strValues = strLine.Split(new Char[] { ',', ';' });
                        if (strValues.Length > 0)
                        {
                            double[] values = ConvertValues(strValues);
                            // A position past the current list gets a new brush, and a null slot
                            // is filled. Otherwise the existing brush is updated in place.
                            if (_brushes.Count <= brushCount)
                            {
                                var brushItem = new IpsBrush(values, this);
                                brushItem.Description = commentLine;
                                _brushes.Add(brushItem);
                            }
                            else if (_brushes[brushCount] == null)
                            {
                                var brushItem = new IpsBrush(values, this);
                                brushItem.Description = commentLine;
                                _brushes[brushCount] = brushItem;
                            }
                            else
                            {
                                ((IpsBrush)_brushes[brushCount]).Values = values;
                                ((IpsBrush)_brushes[brushCount]).Description = commentLine;
                            }
                            brushCount++;
                        }
                        else
                        {
                            Logger.Internal.LogMessage(Severity.Error, "BrushTable::Load()", "Values in line {0} has zero length", brushCount.ToString());
                        }
                    }
                }

                // Trims what an earlier, longer load left behind: 5 brushes in the model and 3
                // lines read removes indexes 3 and 4.
                if (_brushes.Count > brushCount)
                {
                    Logger.Internal.LogDebugMessage("BrushTable::Load()", "{0}: File contains less brushes than the object model. Deleting removed brushes. (m_Brushes.Count = {1}, brushCount = {2})", _name, _brushes.Count, brushCount);
                    _brushes.RemoveRange(brushCount, _brushes.Count - brushCount);
                }

                // The channel count follows the first brush only; later lines may hold a different
                // number of values.
                _channels = _brushes[0].Values.Length;
                // A direct call to Load(stream) leaves the table marked as changed; only Load()
                // clears the flag afterwards.
                _isDirty = true;
                _loadedOnce = true;
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Error, "BrushTable", "Failed to load BrushTable - " + (_file == null ? _filePath : _file.Name), ex);
                return false;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Writes each brush as comma-separated values with '.' decimals, plus a tab and '#'
        /// description when one is set. For example, {1.5, 0, 2} with "red" becomes
        /// "1.5,0,2\t#red". The load must come before GetWriteStream, because FileMode.Create
        /// truncates the file that Brushes would otherwise read. Closing the writer also closes the
        /// target stream.
        /// </summary>
        public bool Save()
        {
            StreamWriter sw = null;
            try
            {
                LoadIfNotLoadedOnce();
                var stream = GetWriteStream();
                sw = new StreamWriter(stream);
                foreach (IBrush brush in this.Brushes)
                {
                    for (int ix = 0; ix < brush.Values.Length; ix++)
                    {
                        if (ix != 0 && ix != brush.Values.Length)
                        {
                            sw.Write(',');
                        }
                        sw.Write(brush.Values[ix].ToString(_formatProvider));
                    }
                    if (!String.IsNullOrEmpty(brush.Description))
                    {
                        sw.Write("\t#" + brush.Description);
                    }
                    sw.WriteLine();
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Error, "IpsBrush", "Failed to save BrushTable - " + (_file == null ? _filePath : _file.Name));
                Logger.Internal.LogException(ex);
                return false;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Flush();
                    sw.Close();
                }
            }

            // Reached only when writing succeeded; a failure leaves IsDirty as it was.
            _isDirty = false;
            return true;
        }

        private Stream GetWriteStream()
        {
            if (_file != null)
            {
                return _file.GetWriteStream();
            }
            return File.Open(_filePath, FileMode.Create);
        }

        /// <summary>
        /// Reading Channels forces a load first. The new brush therefore has as many zero values as
        /// the loaded brushes and is appended after them.
        /// </summary>
        public IBrush AddBrush()
        {
            double[] values = new double[this.Channels];

            IpsBrush ipsBrush = new IpsBrush(values, this);
            _brushes.Add(ipsBrush);

            _isDirty = true;
            return ipsBrush;
        }

        /// <summary>
        /// Does nothing for a brush that is not in this table.
        /// </summary>
        public void Remove(IBrush brush)
        {
            if (_brushes.Contains(brush))
            {
                _brushes.Remove(brush);
            }
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Orders tables by number, so Table2 sorts before Table10, which a string sort would
        /// reverse. Anything that is not a BrushTable, including null, counts as smaller than this
        /// table.
        /// </summary>
        public int CompareTo(Object obj)
        {
            BrushTable tabNr = obj as BrushTable;


            if (tabNr == null)
                return 1;
            else
            {
                if (this._number < tabNr.Number)
                {
                    return -1;
                }
                else if (this._number == tabNr.Number)
                {
                    return 0;
                }
                else if (this._number > tabNr.Number)
                {
                    return 1;
                }
            }

            return 2;
        }

        private void LoadIfNotLoadedOnce()
        {
            if (!_loadedOnce)
            {
                Load();
            }
        }

        /// <summary>
        /// Converts each field with '.' decimals, and blank fields stay 0. The first field that
        /// fails to parse stops conversion and is logged, so "1,x,3" gives {1, 0, 0} instead of an
        /// exception.
        /// </summary>
        private double[] ConvertValues(string[] values)
        {
            int length = values.Length;
            double[] resValues = new double[length];

            try
            {
                for (int ix = 0; ix < length; ix++)
                {
                    string valStr = values[ix];
                    if (!String.IsNullOrWhiteSpace(valStr))
                        resValues[ix] = Convert.ToDouble(valStr, _formatProvider);
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }

            return resValues;
        }


        /// <summary>
        /// Writes the same format as Save to a stream the caller supplies; Brushes still loads the
        /// table if needed. The writer is flushed but not closed, so the stream stays open for the
        /// caller. A null stream writes nothing and returns true.
        /// </summary>
        public bool SaveAs(Stream stream)
        {
            if (stream != null)
            {
                StreamWriter sw = null;
                try
                {
                    sw = new StreamWriter(stream);
                    foreach (IBrush brush in this.Brushes)
                    {
                        for (int ix = 0; ix < brush.Values.Length; ix++)
                        {
                            if (ix != 0 && ix != brush.Values.Length)
                            {
                                sw.Write(',');
                            }
                            sw.Write(brush.Values[ix].ToString(_formatProvider));
                        }
                        if (!String.IsNullOrEmpty(brush.Description))
                        {
                            sw.Write("\t#" + brush.Description);
                        }
                        sw.WriteLine();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                    return false;
                }
                finally
                { if (sw != null) sw.Flush(); }
            }
            return true;
        }
    } // class BrushTable
} // namespace
