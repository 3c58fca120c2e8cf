/*
 * Holds one production record read from an Rw5-style log: a timestamp plus seven text fields, all
 * set by the constructor and exposed only through getters. ToString renders the record as a single
 * export line using the list and decimal separators of API.ExportCultureInfo.
 */
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl.Rw5
{
    public class ProductionDataEntry
    {
        #region Variables

        private DateTime _date;
        private String _startTime;
        private String _programIndex;
        private String _programSegments;
        private String _brushTableIndex;
        private String _materialIndex;
        private String _materialUsage;
        private String _cycleTime;

        #endregion

        #region Constructors

        /// <summary>
        /// The parameter order differs from the column order of ToString: the constructor takes
        /// brush table and material before program data, while the line lists start time and
        /// program first.
        /// </summary>
        public ProductionDataEntry(DateTime date, string brushTableIndex, string materialIndex, string programIndex, string programSegments, string startTime, string cycleTime, string materialUsage)
        {
            _date = date;
            _brushTableIndex = brushTableIndex;
            _materialIndex = materialIndex;
            _programIndex = programIndex;
            _programSegments = programSegments;
            _startTime = startTime;
            _cycleTime = cycleTime;
            _materialUsage = materialUsage;
        }

        #endregion

        #region Properties

        public DateTime Date { get { return _date; } }
        public String StartTime { get { return _startTime; } }
        public String ProgramIndex { get { return _programIndex; } }
        public String ProgramSegments { get { return _programSegments; } }
        public String BrushTableIndex { get { return _brushTableIndex; } }
        public String MaterialIndex { get { return _materialIndex; } }
        public String MaterialUsage { get { return _materialUsage; } }
        public String CycleTime { get { return _cycleTime; } }
        #endregion

        #region Methods

        public override string ToString()
        {
            var listSeperator = API.ExportCultureInfo.TextInfo.ListSeparator;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // Fields go out in a fixed order with seven separators and none after the last, so
            // every line has eight columns even when values are empty; the date uses the current
            // culture's default format, not the export culture.
            sb.Append(Date.ToString() + listSeperator);
            sb.Append(StartTime + listSeperator);
            sb.Append(ProgramIndex + listSeperator);
            sb.Append(ProgramSegments + listSeperator);
            sb.Append(BrushTableIndex + listSeperator);
            sb.Append(MaterialIndex + listSeperator);
            sb.Append(MaterialUsage + listSeperator);
            // Cycle time is kept as text, so only the dot is swapped: with a comma decimal
            // separator, "12.5" becomes "12,5".
            sb.Append(CycleTime.ToString().Replace(".", API.ExportCultureInfo.NumberFormat.NumberDecimalSeparator));

            return sb.ToString();
        }

        #endregion
    }
}
