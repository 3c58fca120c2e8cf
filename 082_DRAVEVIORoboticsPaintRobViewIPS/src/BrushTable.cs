/*
 * Holds the brushes of one .bt table file as rows of numeric channel values, each with an optional
 * description. The file is read lazily from the replica on first access to Brushes or Channels.
 * Each line is split on ',' or ';' with '.' as the decimal separator, and text after '#' becomes
 * the description; Save and SaveAs write the same format back. Loading reuses existing Brush
 * objects by row position, so callers keep their references across reloads, and the number parsed
 * from a 'TableN' file name drives sorting through CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using System.IO;
using DRAVEVIO.Robotics.Paint.Logging;
using File = DRAVEVIO.Robotics.Paint.IO.File;
using System.Globalization;


namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
	internal class BrushTable : IBrushTable, IComparable
    {
		private IFile _file; //Contains info such as path and name of the file.
        /// <summary>
        /// Set true by Load(stream) and AddBrush, and cleared by Load() and Save(). Loading from a
        /// caller's stream therefore marks the table as needing a save.
        /// </summary>
        private bool _isDirty;
        /// <summary>
        /// Set only when a load succeeds, so a table whose first load failed tries again on the
        /// next Brushes or Channels access.
        /// </summary>
        private bool _loadedOnce;
        private string _name = "";
        /// <summary>
        /// Stays -1 when the file name does not start with 'table' or its suffix fails to parse.
        /// Such tables sort before numbered ones.
        /// </summary>
        private int _number = -1;
        /// <summary>
        /// Reported until a load finds at least one brush.
        /// </summary>
        private int _channels = 4;


        private List<IBrush> _brushes = new List<IBrush>();
        private NumberFormatInfo _formatProvider = new NumberFormatInfo();

        

		#region construction
		internal BrushTable (IFile file)
		{
            try
            {
                _formatProvider = new NumberFormatInfo();
                // Uses a '.' decimal separator regardless of the current culture, both when
                // parsing and when writing values.
                _formatProvider.NumberDecimalSeparator = ".";

                _file = file;

                // Drops the last three characters as the '.bt' extension, then anything up to the
                // last slash or backslash. For example, 'A1Brush\Table12.bt' gives 'Table12' and
                // number 12.
                _name = (file.Name.Length) > 3 ? file.Name.Substring(0, file.Name.Length - 3) : file.Name; //remove .bt
                _name = _name.Substring(_name.LastIndexOfAny(new char[] {'\\','/'}) + 1);

                if (_name.ToLower().StartsWith("table"))
                {
                    // A name like 'TableA' makes Parse throw. The catch keeps the name already set
                    // and leaves the number at -1.
                    _number = Int32.Parse(_name.Substring(5));
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                Logger.Internal.LogMessage(Severity.Error, "Failed to create brushtable based on file {0}", file.Name);
            }

        }

		#endregion construction

		#region public methods

        #region IBrushTable Members
        internal IFile File
        {
            get { return _file; }
        }


        public IList<IBrush> Brushes
        {
            get 
            {
                // The first read loads the file. The result is a read-only view over the live
                // list.
                LoadIfNotLoadedOnce();
                return _brushes.AsReadOnly();
            }
        }


        public bool IsDirty
        {
            get { return _isDirty; }
            internal set { _isDirty = value; }
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// The table number that is extracted from the name of the table.
        /// "Table2" = 2.
        /// </summary>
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
        /// Reads from a fresh read stream of the file, which Load(stream) closes, and returns that
        /// load's result.
        /// </summary>
        public bool Load()
        {
            Stream stream = null;
            stream = _file.GetReadStream();
            bool retVal = Load(stream);

            // set IsDirty to false since we do not want to save when we just loaded from device
            _isDirty = false;

            return retVal;
        }

        /// <summary>
        /// Rows are matched to existing brushes by position: row n updates brush n in place, extra
        /// rows append new brushes, and surplus brushes are cut from the end. For example, with 5
        /// brushes and a 3-line file, the first three are updated and the last two dropped. Empty
        /// lines are skipped and do not count as rows.
        /// </summary>
        public bool Load(System.IO.Stream stream)
        {
            string line; 
            int numberOfBrushesRead = 0; 
            System.IO.StreamReader reader = null;
            
            
            
            try
            {
                reader = new System.IO.StreamReader(stream);

                while (!reader.EndOfStream)
                {
                    line = reader.ReadLine();

                    if (line.Length > 0)
                    {

                        string comment = "";
                        // Everything after the first '#' is the description. For example,
                        // '1.5,2;3#Red' gives description 'Red' and values 1.5, 2 and 3.
                        if (line.Contains("#"))//There is a Brush description!
                        {
                            var i = line.IndexOf("#");
                            comment = line.Substring(i+1);
                            line = line.Substring(0, i);
                        }
                        string[] values = line.Split(new char[] { ',', ';' });

                        if (values.Length > 0)
                        {
                            double[] v = ConvertValues(values);

                            //check if we already have this brush
                            if (_brushes.Count <= numberOfBrushesRead)
                            {
                                Brush tmpBrush = new Brush(v, this);
                                tmpBrush.Description = comment;
                                _brushes.Add(tmpBrush);
                            }
                            else
                            {
                                if (_brushes[numberOfBrushesRead] == null)
                                {
                                    Brush tmpBrush = new Brush(v, this);
                                    tmpBrush.Description = comment;
                                    _brushes[numberOfBrushesRead] = tmpBrush;
                                }
                                else
                                {
                                    ((Brush)_brushes[numberOfBrushesRead]).Values = v;
                                    ((Brush)_brushes[numberOfBrushesRead]).Description = comment;
                                }
                            }
                            numberOfBrushesRead++;
                        }
                        else
	                    {
                            Log.Msg(Log.Severity.Error, "BrushTable::Load()", "Values in line {0} has zero length", numberOfBrushesRead.ToString());
	                    }
                    }
                }

                if (_brushes.Count > numberOfBrushesRead)
                {
                    Logger.Internal.LogDebugMessage("BrushTable::Load()", "{0}: File contains less brushes than the object model. Deleting removed brushes. (m_Brushes.Count = {1}, brushCount = {2})", _name, _brushes.Count, numberOfBrushesRead);
                    //more brushes in our list than in the file, remove the brushes left
                    _brushes.RemoveRange(numberOfBrushesRead, _brushes.Count - numberOfBrushesRead);
                }
                // An empty file leaves no brushes, so the channel count keeps its previous value.
                if (_brushes.Count > 0)
                {
                    // Rows may differ in length; only the first brush sets the channel count.
                    _channels = _brushes[0].Values.Length;
                }

                _isDirty = true;
                _loadedOnce = true;
            }
            catch (Exception ex)
            {
                // Returns false without setting _loadedOnce or _isDirty. Rows read before the
                // error stay applied.
                Log.Msg(Log.Severity.Error, "BrushTable", "Failed to load BrushTable - " + _file.Path, ex);
                return false;
            }
            finally
            {
                // Closes both the reader and the passed-in stream, so a caller's stream cannot be
                // reused after Load.
                if (reader != null)
                {
                    reader.Close();
                }

                if (stream != null)
                    stream.Close();
            }

            return true;
        }

        /// <summary>
        /// Truncates the file, then writes one line per brush: the values joined by commas,
        /// followed by a tab, '#' and the description if there is one. For example, values 1.5 and
        /// 2 with description 'Red' give '1.5,2\t#Red'.
        /// </summary>
        public bool Save()
        {
            if (_file != null)
            {
                Stream stream = null;
                System.IO.StreamWriter writer = null;
                
                try
                {
                    stream = _file.GetWriteStream();
                    stream.SetLength(0);

                    writer = new System.IO.StreamWriter(stream);
                    
                    foreach (IBrush brush in Brushes)
                    {
                        for (int i = 0; i < brush.Values.Length; i++)
                        {
                            if (i != 0 && i != brush.Values.Length)
                            {
                                writer.Write(',');
                            }
                            writer.Write(brush.Values[i].ToString(_formatProvider));
                        }

                        if (!string.IsNullOrEmpty(brush.Description))
                        {
                            writer.Write("\t#"+ brush.Description);
                        }

                        writer.WriteLine();
                    }
                }
                catch (Exception ex)
                {
                    Log.Msg(Log.Severity.Error, "Brush", "Failed to save BrushTable - " + _file.Path);
                    Log.Exception(ex);
                    return false;
                }
                finally
                {
                    if (writer != null)
                    {
                        writer.Flush();
                        writer.Close();
                    }
                    if (stream != null)
                        stream.Close();
                }
            }
            // With no file, nothing is written, yet the table is still marked clean and true is
            // returned.
            _isDirty = false;
            return true;
        }

        /// <summary>
        /// Reading Channels may load the file first. The new brush gets that many zero values and
        /// is appended at the end.
        /// </summary>
        public IBrush AddBrush()
        {
			double[] values = new double[Channels];
            Brush brush = new Brush(values , this);
            _brushes.Add(brush);
            _isDirty = true;
            return brush;
        }

        public void Remove(IBrush brush)
        {
            if (_brushes.Contains(brush))
            {
                _brushes.Remove(brush);
            }
        }

        #endregion IBrushTable Members
		#endregion public methods
		#region Object mehtods
		public override string ToString()
        {
            return Name;
        }

        #endregion Object mehtods

		#region Interface methods
		#region IComparable
		/// <summary>
		/// Orders by Number only, so tables with equal numbers compare equal and unnumbered tables
		/// (-1) come first. Null or a non-BrushTable object sorts before this one, since 1 is
		/// returned.
		/// </summary>
		public int CompareTo(object obj)
		{
			BrushTable brushTable = obj as BrushTable;
			if (brushTable == null)
			{
				return 1;
			}

			if (_number < brushTable.Number)
			{
				return -1;
			}
			else if (_number == brushTable.Number)
			{
				return 0;
			}
			else if (_number > brushTable.Number)
			{
				return 1;
			}
			else 
			{
				return 2;
			}

		}
		#endregion IComparable
		#endregion Interface methods

        #region private methods
        private void LoadIfNotLoadedOnce()
        {
            if (!_loadedOnce)
            {
                Load();
            }
        }

        /// <summary>
        /// Blank entries stay 0. The first entry that fails to convert stops the loop and its
        /// exception is logged, leaving that entry and all later ones at 0. For example, '1,,3'
        /// gives 1, 0, 3, and '1,x,3' gives 1, 0, 0.
        /// </summary>
        private double[] ConvertValues(string[] values)
        {
            int numChannels = values.Length;
            double[] v = new double[numChannels];
			try
			{
				for (int i = 0; i < numChannels; i++)
				{
					string val = values[i];
					if (!String.IsNullOrWhiteSpace(val))
					{
						v[i] = System.Convert.ToDouble(val, _formatProvider);
					}
				}
			}
			catch (Exception ex)
			{
				Log.Exception(ex);
			}
            return v;
        }
        #endregion private methods

        #region IBrushTable Members

        /// <summary>
        /// Saves the content of the table to the specified stream
        /// </summary>
        public bool SaveAs(Stream stream)
        {
            // Writes the same line format as Save but does not truncate, and only flushes, leaving
            // the stream open for the caller. A null stream writes nothing and returns true.
            if (stream != null)
            {
                StreamWriter writer = null;

                try
                {
                    writer = new System.IO.StreamWriter(stream);

                    foreach (IBrush brush in Brushes)
                    {
                        for (int i = 0; i < brush.Values.Length; i++)
                        {
                            if (i != 0 && i != brush.Values.Length)
                            {
                                writer.Write(',');
                            }
                            writer.Write(brush.Values[i].ToString(_formatProvider));
                        }

                        if (!string.IsNullOrEmpty(brush.Description))
                        {
                            writer.Write("\t#" + brush.Description);
                        }

                        writer.WriteLine();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                    return false;
                }
                finally
                {
                    if (writer != null)
                    {   
                        writer.Flush();
                    }
                }

            }
            return true;
        }

        #endregion
    }
}
