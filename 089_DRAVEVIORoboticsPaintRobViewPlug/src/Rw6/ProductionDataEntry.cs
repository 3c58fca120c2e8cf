/*
 * Holds one production record from an Rw6-style log as settable text fields plus a date, filled by
 * the Rw6 ProductionDataParser with one setter per ProductionLogColumnType. It has two renderings:
 * the parameterless ToString writes every non-blank field in a fixed alphabetical order, while
 * ToString(config) follows the configured column order and keeps empty columns. GetValueOf maps a
 * column type back to its property, and the configured rendering reads values through it.
 */
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
using System;
using System.Linq;
using System.Text;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl.Rw6
{
    /// <summary>
    /// Every string field starts as null and stays null unless the parser sets it; Date stays
    /// default(DateTime), that is DateTime.MinValue, when no date column is parsed.
    /// </summary>
    internal class ProductionDataEntry
    {
        private string _brushTable;
        public string BrushTable
        {
            get { return _brushTable; }
            set { _brushTable = value; }
        }

        /// <summary>
        /// Cycle time is kept as raw log text; only the parameterless ToString converts its decimal
        /// point.
        /// </summary>
        private string _cycleTime;

        public string CycleTime
        {
            get { return _cycleTime; }
            set { _cycleTime = value; }
        }

        /// <summary>
        /// Date is the only field that is not a string; the parser stores DateTime.MinValue when
        /// the text does not parse.
        /// </summary>
        private DateTime _date;
        public DateTime Date
        {
            get { return _date; }
            set { _date = value; }
        }
        
        private string _inModuleDuration;
        public string InModuleDuration
        {
            get { return _inModuleDuration; }
            set { _inModuleDuration = value; }
        }

        /// <summary>
        /// Literal holds text from columns whose format code is not one of the known codes.
        /// </summary>
        private string _literal;
        public string Literal
        {
            get { return _literal; }
            set { _literal = value; }
        }

        private string _loadDuration;
        public string LoadDuration
        {
            get { return _loadDuration; }
            set { _loadDuration = value; }
        }

        private string _materialConsumption;
        public string MaterialConsumption
        {
            get { return _materialConsumption; }
            set { _materialConsumption = value; }
        }

        private string _materialIndex;
        public string MaterialIndex
        {
            get { return _materialIndex; }
            set { _materialIndex = value; }
        }

        private string _mcDuration;
        public string McDuration
        {
            get { return _mcDuration; }
            set { _mcDuration = value; }
        }

        private string _moduleName;
        public string ModuleName
        {
            get { return _moduleName; }
            set { _moduleName = value; }
        }

        private string _postMainDuration;
        public string PostMainDuration
        {
            get { return _postMainDuration; }
            set { _postMainDuration = value; }
        }

        private string _preMainDuration;
        public string PreMainDuration
        {
            get { return _preMainDuration; }
            set { _preMainDuration = value; }
        }

        private string _programIndex;
        public string ProgramIndex
        {
            get { return _programIndex; }
            set { _programIndex = value; }
        }

        private string _programOption1;
        public string ProgramOption1
        {
            get { return _programOption1; }
            set { _programOption1 = value; }
        }

        private string _programOption2;
        public string ProgramOption2
        {
            get { return _programOption2; }
            set { _programOption2 = value; }
        }

        private string _programOption3;
        public string ProgramOption3
        {
            get { return _programOption3; }
            set { _programOption3 = value; }
        }

        public string UserMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Ignores any column configuration and lists fields in this class's own order: brush
        /// table, cycle time, in-module duration, literal, load duration, material consumption and
        /// so on through user message.
        /// </summary>
        public override string ToString()
        {
            // Separators come from API.ExportCultureInfo rather than the current culture, so the
            // field delimiter follows the export settings.
            var listSeperator = API.ExportCultureInfo.TextInfo.ListSeparator;

            StringBuilder sb = new StringBuilder();

            // The date is always written, even at DateTime.MinValue, using the current culture's
            // default format.
            sb.Append(this.Date);
            sb.Append(listSeperator);

            // Blank or whitespace-only fields are skipped entirely, so the column a value lands in
            // varies between entries: an entry without a brush table puts its cycle time in the
            // second column. Every written field, the last included, is followed by a separator.
            if (!string.IsNullOrWhiteSpace(this.BrushTable))
            {
                sb.Append(this.BrushTable);
                sb.Append(listSeperator);
            }

            if (!string.IsNullOrWhiteSpace(this.CycleTime))
            {
                // For example, "12.5" becomes "12,5" when the export culture uses a comma;
                // ToString on a string returns the same text.
                sb.Append(this.CycleTime.ToString().Replace(".", API.ExportCultureInfo.NumberFormat.NumberDecimalSeparator));
                sb.Append(listSeperator);
            }

            if (!string.IsNullOrWhiteSpace(this.InModuleDuration))
            {
                sb.Append(this.InModuleDuration);
                sb.Append(listSeperator);
            }

            if (!string.IsNullOrWhiteSpace(this.Literal))
            {
                sb.Append(this.Literal);
                sb.Append(listSeperator);
            }

            if (!string.IsNullOrWhiteSpace(this.LoadDuration))
            {
                sb.Append(this.LoadDuration);
                sb.Append(listSeperator);
            }

            if (!string.IsNullOrWhiteSpace(this.MaterialConsumption))
            {
                sb.Append(this.MaterialConsumption);
                sb.Append(listSeperator);
            }

            if (!string.IsNullOrWhiteSpace(this.MaterialIndex))
            {
                sb.Append(this.MaterialIndex);
                sb.Append(listSeperator);
            }

            if (!string.IsNullOrWhiteSpace(this.McDuration))
            {
                sb.Append(this.McDuration);
                sb.Append(listSeperator);
            }

            if (!string.IsNullOrWhiteSpace(this.ModuleName))
            {
                sb.Append(this.ModuleName);
                sb.Append(listSeperator);
            }

            if (!string.IsNullOrWhiteSpace(this.PostMainDuration))
            {
                sb.Append(this.PostMainDuration);
                sb.Append(listSeperator);
            }

            if (!string.IsNullOrWhiteSpace(this.PreMainDuration))
            {
                sb.Append(this.PreMainDuration);
                sb.Append(listSeperator);
            }

            if (!string.IsNullOrWhiteSpace(this.ProgramIndex))
            {
                sb.Append(this.ProgramIndex);
                sb.Append(listSeperator);
            }

            if (!string.IsNullOrWhiteSpace(this.ProgramOption1))
            {
                sb.Append(this.ProgramOption1);
                sb.Append(listSeperator);
            }

            if (!string.IsNullOrWhiteSpace(this.ProgramOption2))
            {
                sb.Append(this.ProgramOption2);
                sb.Append(listSeperator);
            }

            if (!string.IsNullOrWhiteSpace(this.ProgramOption3))
            {
                sb.Append(this.ProgramOption3);
                sb.Append(listSeperator);
            }

            if (!string.IsNullOrWhiteSpace(this.UserMessage))
            {
                sb.Append(this.UserMessage);
                sb.Append(listSeperator);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes exactly one value per configured column, in index order from 0, with a separator
        /// between values and none after the last, so empty or null values still keep their column.
        /// Values are written as stored: cycle time keeps its dot and the date uses its default
        /// text form.
        /// </summary>
        internal string ToString(ProductionDataConfig config)
        {
            var listSeperator = API.ExportCultureInfo.TextInfo.ListSeparator;
            var sb = new StringBuilder();
            // Count() enumerates GetColumns once to get the column total; GetColumnTypeFromIndex
            // must then resolve every index below that total.
            int columns = config.GetColumns().Count();
            for (int i = 0; i < columns; ++i)
            {
                var column = config.GetColumnTypeFromIndex(i);
                // A null string appends nothing to the StringBuilder, which leaves an empty cell.
                var data = this.GetValueOf(column.Type);
                sb.Append(data);

                if (i + 1 != columns)
                {
                    sb.Append(listSeperator);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the property that matches a column type, boxing Date as a DateTime and the
        /// others as strings; a value outside the enum gives an empty string.
        /// </summary>
        internal object GetValueOf(ProductionLogColumnType type)
        {
            switch (type)
            {
                case ProductionLogColumnType.BrushTable:
                    return this.BrushTable;
                case ProductionLogColumnType.CycleTime:
                    return this.CycleTime;
                case ProductionLogColumnType.Date:
                    return this.Date;
                case ProductionLogColumnType.InModuleDuration:
                    return this.InModuleDuration;
                case ProductionLogColumnType.Literal:
                    return this.Literal;
                case ProductionLogColumnType.LoadDuration:
                    return this.LoadDuration;
                case ProductionLogColumnType.MaterialConsumption:
                    return this.MaterialConsumption;
                case ProductionLogColumnType.MaterialIndex:
                    return this.MaterialIndex;
                case ProductionLogColumnType.McDuration:
                    return this.McDuration;
                case ProductionLogColumnType.ModuleName:
                    return this.ModuleName;
                case ProductionLogColumnType.PostMainDuration:
                    return this.PostMainDuration;
                case ProductionLogColumnType.PreMainDuration:
                    return this.PreMainDuration;
                case ProductionLogColumnType.ProgramIndex:
                    return this.ProgramIndex;
                case ProductionLogColumnType.ProgramOption1:
                    return this.ProgramOption1;
                case ProductionLogColumnType.ProgramOption2:
                    return this.ProgramOption2;
                case ProductionLogColumnType.ProgramOption3:
                    return this.ProgramOption3;
                case ProductionLogColumnType.UserMessage:
                    return this.UserMessage;
                default:
                    return string.Empty;
            }
        }
    }
}
