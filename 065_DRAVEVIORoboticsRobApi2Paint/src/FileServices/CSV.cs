/*
 * Holds a table of string cells as a list of string arrays, loaded from or saved to a stream as
 * comma-separated text. Load splits each non-empty line on commas or semicolons, takes the column
 * count from the first line and rejects later lines of a different width; Save writes commas only.
 * Get, Set and Row share one indexing rule: a negative row or column means the last one, and
 * anything out of range yields an empty string, false or null instead of an exception. The copy
 * constructor and Row hand out cloned arrays, so changes to them never reach the stored rows.
 */
namespace DRAVEVIO.Robotics.RobApi2.Paint.FileServices
{
    #region 

    using System;
    using System.Collections;
    using System.IO;
    using System.Text;

    #endregion

    public class CSV
    {
        /// <summary>
        /// Each element is a string[] row. Rows can differ in length after AddRow, so Get and Set
        /// check each row's own length rather than _columns.
        /// </summary>
        ArrayList _lstLines;
        /// <summary>
        /// This is the width set by the first loaded line, the sized constructor or the last
        /// AddRow. Zero means not yet known, which Load uses to adopt the first line's width.
        /// </summary>
        protected int _columns;

        #region Constructor

        public CSV()
        {
            _columns = 0;
            _lstLines = new ArrayList();
        }

        public CSV(CSV otherCsv)
        {
            this._lstLines = new ArrayList();
            this._columns = otherCsv._columns;

            // Cloning each row means edits to this copy never touch otherCsv's arrays.
            foreach (string[] s in otherCsv._lstLines)
            {
                this._lstLines.Add(s.Clone());
            }
        }

        public CSV(int columns, int rows, string value)
        {
            _lstLines = new ArrayList();

            // One template row is filled once and then cloned per row, so no two rows share an
            // array; for example (2, 3, "x") gives three separate {"x","x"} rows.
            string[] content = new string[columns];
            for (int i = 0; i < columns; i++)
            {
                content[i] = value;
            }

            for (int i = 0; i < rows; i++)
            {
                _lstLines.Add(content.Clone());
            }

            _columns = columns;
        }

        #endregion Constructor

        /// <summary>
        /// Exposes the live row list, not a copy; Equals reads the other table's rows through it.
        /// </summary>
        internal ArrayList Lines
        {
            get { return _lstLines; }
        }

        public int ColumnCount 
        {
            get { return _columns; } 
        }

        public int RowCount 
        {
            get { return _lstLines.Count; }
        }

        public string[] Row(int row)
        {
            // if rowIndex is negative then fall back to last line
            if (row < 0) { row = _lstLines.Count - 1; }

            // Line not available
            if (row >= _lstLines.Count || row < 0)
            {
                return null;
            }

            // A clone is returned so that editing the result leaves the table unchanged.
            return (string[])((string[])_lstLines[row]).Clone();
        }

        /// <summary>
        /// Loads a CSV from a stream.
        /// Needs [Stream stream][= new MemoryStream(Encoding.UTF8.GetBytes(CSV_Content));]
        /// </summary>
        /// <param name="stream">source stream</param>
        /// <returns>success true == good</returns>
        public bool Load(Stream stream)
        {
            // Clear resets _columns to 0, so the width comes from this stream's first line and not
            // from an earlier load.
            Clear();
            // Disposing the reader also closes the caller's stream.
            using (var sr = new StreamReader(stream))
            {
                try
                {
                    while (!sr.EndOfStream)
                    {
                        string line = sr.ReadLine();

                        // avoid empty lines
                        if (line.Length > 0)
                        {
                            // Both separators split, so "a;b,c" gives three cells.
                            var data = line.Split(new[] { ',', ';' });
                            if (_columns == 0)
                            {
                                _columns = data.Length;
                            }
                            else
                            {
                                // A width mismatch stops loading and returns false, and the rows
                                // read before it stay in the table.
                                if (_columns != data.Length) { return false; }
                            }

                            _lstLines.Add(data);
                        }
                    }
                }
                catch
                {
                    // A read error also reports false, and the partial content is kept.
                    return false;
                }
            }

            return true;
        }

        public bool Save(Stream stream)
        {
            // Truncating first stops a shorter table from leaving old trailing bytes; the stream
            // must support seeking and writing, and it is closed when the writer is disposed.
            stream.SetLength(0);
            using (var sw = new StreamWriter(stream))
            {
                try
                {
                    foreach (var strLine in _lstLines)
                    {
                        var line = (string[])strLine;
                        var first = true;
                        foreach (var cell in line)
                        {
                            // Commas go only between cells, so row {"1","2"} is written as "1,2"
                            // followed by a newline.
                            if (!first) { sw.Write(','); }

                            first = false;
                            sw.Write(cell);
                        }

                        sw.WriteLine();
                    }

                    sw.Flush();
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return true;
        }

        public void Clear()
        {
            _columns = 0;
            _lstLines.Clear();
        }

        public string Get(int column, int row)
        {
            // if rowIndex is negative then fall back to last line
            if (row < 0) { row = _lstLines.Count - 1; }

            // Line not available
            if (row >= _lstLines.Count || row < 0)
            {
                // Out-of-range reads give an empty string; on an empty table, row -1 also lands
                // here because Count - 1 is -1.
                return "";
            }

            // if colIndex is negative then fall back to last column
            var line = (string[])_lstLines[row];
            if (column < 0) { column = line.Length - 1; }
            
            // colindex out of line
            if (column >= line.Length || column < 0)
            {
                return "";
            }

            return (string)line.GetValue(column);
        }

        public bool Set(int column, int row, string value)
        {
            // if rowIndex is negative then fall back to last line
            if (row < 0) { row = _lstLines.Count - 1; }

            // Line not available
            if (row >= _lstLines.Count || row < 0)
            {
                return false;
            }

            // if colIndex is negative then fall back to last column
            var line = (string[])_lstLines[row];
            if (column < 0) { column = line.Length - 1; }

            // colindex out of line
            if (column >= line.Length || column < 0)
            {
                return false;
            }
            
            // Null becomes empty and commas become periods, so "1,5" is stored as "1.5" and can't
            // split into extra cells when saved and reloaded.
            value = value == null ? "" : value.Replace(',', '.');

            line.SetValue(value, column);
            return true;
        }

        public int AddRow(int columns)
        {
            // This overwrites _columns with the new width and appends a row of null cells. It
            // returns the new row count, so the added row's index is that count minus one.
            _columns = columns;
            _lstLines.Add(new String[_columns]);
            return _lstLines.Count;
        }

        public bool RemoveRow(int index)
        {
            bool ret = false;
            try
            {
                // An invalid index throws here, and the catch turns that into a false result.
                _lstLines.RemoveAt(index);
                ret = true;
            }
            catch (Exception)
            {
            }

            return ret;
        }

        /// <summary>
        /// Compares size first, then each cell ordinally with CompareTo, stopping at the first
        /// difference.
        /// </summary>
        public bool Equals(CSV other)
        {

            if (this.ColumnCount != other.ColumnCount || this.RowCount != other.RowCount)
            {
                return false;
            }

            bool equal = true;
            for (int rowIndex = 0; equal && rowIndex < other.RowCount; rowIndex++)
            {
                var ti = (string[])this.Lines[rowIndex];
                var to = (string[])other.Lines[rowIndex];
                for (int columnIndex = 0; equal && columnIndex < ti.Length; columnIndex++)
                {
                    // string.Compare treats two nulls as equal, so rows fresh from AddRow compare
                    // equal.
                    equal = string.Compare(ti[columnIndex], to[columnIndex]) == 0;
                }
            }

            return equal;
        }
    }
}
