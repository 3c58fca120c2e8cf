/*
 * Parses Rw6-style production log text into ProductionDataEntry objects, using a
 * ProductionDataConfig that lists the columns of a line in order. Each non-blank line is cut from
 * left to right: a column's data ends where the next column's Remove text begins, the last column
 * takes whatever remains, and SetData strips the Remove text and stores the value by column type.
 * A failure in one column is logged, the rest of the line is still parsed, and the entry is added
 * anyway.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl.Rw6
{
    internal class ProductionDataParser
    {
        /// <summary>
        /// Supplies the column count, each column's Remove delimiter and its type; it is held for
        /// the parser's lifetime.
        /// </summary>
        private ProductionDataConfig _config;

        public ProductionDataParser(ProductionDataConfig config)
        {
            _config = config;
        }

        public List<ProductionDataEntry> Parse(string input)
        {
            List<ProductionDataEntry> ret = new List<ProductionDataEntry>();
            // Splitting on '\n' and removing '\r' below handles both "\n" and "\r\n" line endings.
            string[] lines = input.Split('\n');
            foreach (var line in lines)
            {
                string l = line.Replace("\r", "");
                ProductionDataEntry PDEntry = new ProductionDataEntry();

                // Blank lines, including the empty piece after a trailing newline, produce no
                // entry.
                if (!string.IsNullOrWhiteSpace(line.Trim()))
                {
                    // not last column
                    if (this._config.Columns > 1)
                    {
                        // Example with column 0 as ProgramIndex with Remove "P:" and column 1 as
                        // MaterialIndex with Remove " M:": for "P:5 M:2", start is 2, the index of
                        // " M:" is 3, data is "P:5" and l becomes " M:2"; SetData then yields "5",
                        // and the last column gets " M:2" and yields "2".
                        for (int i = 0; i < this._config.Columns -1; i++)
                        {
                            var column = this._config.GetColumnTypeFromIndex(i);
                            var next = this._config.GetColumnTypeFromIndex(i+1);

                            // Searches for the next column's Remove text, past this column's own
                            // leading delimiter. If it is missing, this column takes the rest of
                            // the line and the following columns get empty data.
                            int start = (!string.IsNullOrEmpty(column.Remove) && l.StartsWith(column.Remove)) ? column.Remove.Length : 0;
                            int index = l.IndexOf(next.Remove, start);
                            if (index < 0)
                            {
                                index = l.Length;
                            }
                            // Cutting the consumed text from l makes the next pass begin at the
                            // next column's delimiter, so each column's own Remove text sits at
                            // the start of l.
                            string data = l.Substring(0, index);
                            l = l.Remove(0, index);
                            try
                            {
                                this.SetData(i, data, PDEntry);

                            }
                            catch (Exception ex)
                            {
                                Logger.Internal.LogException(ex);
                            }
                        }
                    }
                    // last column
                    try
                    {
                        // With a single configured column the whole line goes here; otherwise l
                        // now holds only the text from the last delimiter found onward.
                        this.SetData(this._config.Columns-1, l, PDEntry);
                    }
                    catch (Exception ex)
                    {
                        Logger.Internal.LogException(ex);
                    }
                    ret.Add(PDEntry);
                }
            }
            return ret;
        }

        /// <summary>
        /// Remove text is stripped with Replace, so every occurrence inside the data goes, not only
        /// the leading one; a whitespace-only Remove is left in place here even though the cutting
        /// loop uses it as a delimiter.
        /// </summary>
        private void SetData(int index, string data, ProductionDataEntry entry)
        {
            var logcolumn = this._config.GetColumnTypeFromIndex(index);
            if (!string.IsNullOrWhiteSpace(logcolumn.Remove))
            {
                data = data.Replace(logcolumn.Remove, "");
            }
            switch (logcolumn.Type)
            {
                case ProductionLogColumnType.BrushTable:
                    entry.BrushTable = data;
                    break;
                case ProductionLogColumnType.CycleTime:
                    entry.CycleTime = data;
                    break;
                case ProductionLogColumnType.Date:
                    // An unparseable date is stored as DateTime.MinValue, and the entry is still
                    // kept.
                    DateTime d = new DateTime();
                    if (DateTime.TryParse(data, out d))
                    {
                        entry.Date = d;
                    }
                    else
                    {
                        entry.Date = DateTime.MinValue;
                    }
                    break;
                case ProductionLogColumnType.InModuleDuration:
                    entry.InModuleDuration = data;
                    break;
                case ProductionLogColumnType.Literal:
                    entry.Literal = data;
                    break;
                case ProductionLogColumnType.LoadDuration:
                    entry.LoadDuration = data;
                    break;
                case ProductionLogColumnType.MaterialConsumption:
                    entry.MaterialConsumption = data;
                    break;
                case ProductionLogColumnType.MaterialIndex:
                    entry.MaterialIndex = data;
                    break;
                case ProductionLogColumnType.McDuration:
                    entry.McDuration = data;
                    break;
                case ProductionLogColumnType.ModuleName:
                    entry.ModuleName = data;
                    break;
                case ProductionLogColumnType.PostMainDuration:
                    entry.PostMainDuration = data;
                    break;
                case ProductionLogColumnType.PreMainDuration:
                    entry.PreMainDuration = data;
                    break;
                case ProductionLogColumnType.ProgramIndex:
                    entry.ProgramIndex = data;
                    break;
                case ProductionLogColumnType.ProgramOption1:
                    entry.ProgramOption1 = data;
                    break;
                case ProductionLogColumnType.ProgramOption2:
                    entry.ProgramOption2 = data;
                    break;
                case ProductionLogColumnType.ProgramOption3:
                    entry.ProgramOption3 = data;
                    break;
                case ProductionLogColumnType.UserMessage:
                    entry.UserMessage = data;
                    break;
                default:
                    break;
            }
        }
    }
}
