/*
 * Tracks the newest paint cycle-log entry on the controller. The subscription callback takes the
 * first cyclelog resource from each notification and converts its labelled properties into a
 * CycleLogEntry. It stores that entry as LastEntry and raises the changed event, whose arguments
 * carry the same entry. The typed readers fall back to fixed values, so a consumer can tell a
 * missing value from one that failed to parse.
 */
using System;
using System.Globalization;
using DRAVEVIO.Robotics.RobApi2.Parser;
using System.Linq;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    public class CycleLog : ResourceBase<CycleLogEventArgs>
    {
        private readonly string TYPE_NAME = "cyclelog";
        private CycleLogEntry _lastEntry;
        private string _url = "rw/paint/cyclelog";
        /// <summary>
        /// Parses doubles with '.' as the decimal separator in any current culture, so "2.5" always
        /// reads as 2.5.
        /// </summary>
        private NumberFormatInfo _formatProvider = new NumberFormatInfo();

        internal CycleLog(RwsTransport transport) : base(transport)
        {
            _formatProvider = new NumberFormatInfo();
            _formatProvider.NumberDecimalSeparator = ".";
        }

        /// <summary>
        /// Null until the first notification that has a cyclelog resource; each later such
        /// notification replaces it.
        /// </summary>
        public CycleLogEntry LastEntry
        {
            get { return _lastEntry; }
        }

        /// <summary>
        /// Returns null when the lookup gives no property; the typed readers use that null to pick
        /// their missing-value default.
        /// </summary>
        private string GetProperty(Resource resource, string propName)
        {
            var property = resource.GetResourceProperty(propName);
            if (property != null) return property.Value;
            return null;
        }

        protected override CycleLogEventArgs GetEventArgs()
        {
            return new CycleLogEventArgs(_lastEntry);
        }

        protected override string GetUrl()
        {
            return _url;
        }

        /// <summary>
        /// Runs on the notification's own thread; a notification without a cyclelog resource leaves
        /// LastEntry as it was and raises nothing.
        /// </summary>
        protected override void SubscriptionCallBack(AppState data)
        {
            var typeName = (data.State as ResourceState)
                .Resources
                .Where(x => x.TypeName.Equals(TYPE_NAME, StringComparison.InvariantCultureIgnoreCase));

            if (typeName.Count() > 0)
            {
                var logEntry = typeName.FirstOrDefault();
                _lastEntry = CreateCycleLogEntry(logEntry);
                FireChangedEvent();
            }
        }

        private CycleLogEntry CreateCycleLogEntry(Resource resource)
        {
            // Each field reads the property with the label shown, spaces included.
            return new CycleLogEntry
            {
                StartTime = GetPropertyAsDateTime(resource, "Start Time"),
                ProgramModule = GetProperty(resource, "Program Module"),
                JobId = GetPropertyAsInt(resource, "Job ID"),
                ProgramIndex = GetPropertyAsInt(resource, "Program Index"),
                MaterialIndex = GetPropertyAsInt(resource, "Material Index"),
                ProgramOption1 = GetProperty(resource, "Program Option 1"),
                ProgramOption2 = GetProperty(resource, "Program Option 2"),
                ProgramOption3 = GetProperty(resource, "Program Option 3"),
                BrushTable = GetPropertyAsInt(resource, "Brush Table"),
                MaterialConsumption = GetPropertyAsDouble(resource, "Material Consumption"),
                MaterialChangeDuration = GetPropertyAsDouble(resource, "Material Change Duration"),
                PreMainDuration = GetPropertyAsDouble(resource, "PreMain Duration"),
                LoadingDuration = GetPropertyAsDouble(resource, "Loading Duration"),
                InModuleDuration = GetPropertyAsDouble(resource, "InModule Duration"),
                PostMainDuration = GetPropertyAsDouble(resource, "PostMain Duration"),
                UserMessage = GetProperty(resource, "User Message")
            };
        }

        /// <summary>
        /// A missing value and an unparsable one both give DateTime.MinValue; parsing follows the
        /// current culture's date formats.
        /// </summary>
        private DateTime GetPropertyAsDateTime(Resource resource, string propName)
        {
            var result = new DateTime();
            var value = GetProperty(resource, propName);
            if (value != null) DateTime.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// A missing value gives -1, but a present, unparsable one gives 0, because TryParse sets
        /// its out value to 0 on failure; for example, "12.75" gives 12.75 and "n/a" gives 0.
        /// </summary>
        private double GetPropertyAsDouble(Resource resource, string propName)
        {
            double result = -1;
            var value = GetProperty(resource, propName);

            if (value != null) double.TryParse(value, NumberStyles.Number, _formatProvider, out result);

            return result;
        }

        /// <summary>
        /// Same rule as the double reader, with culture-dependent int parsing: "7" gives 7, an
        /// absent property gives -1 and "x" gives 0.
        /// </summary>
        private int GetPropertyAsInt(Resource resource, string propName)
        {
            var result = -1;
            var value = GetProperty(resource, propName);
            if (value != null) int.TryParse(value, out result);
            return result;
        }
    }

    /// <summary>
    /// Plain data holder whose setters are internal, so only this assembly fills it.
    /// </summary>
    public class CycleLogEntry
    {
        public DateTime StartTime { get; internal set; }
        public string ProgramModule { get; internal set; }
        public int JobId { get; internal set; }
        public int ProgramIndex { get; internal set; }
        public int MaterialIndex { get; internal set; }
        public string ProgramOption1 { get; internal set; }
        public string ProgramOption2 { get; internal set; }
        public string ProgramOption3 { get; internal set; }
        public int BrushTable { get; internal set; }
        public double MaterialConsumption { get; internal set; }
        public double MaterialChangeDuration { get; internal set; }
        public double PreMainDuration { get; internal set; }
        public double LoadingDuration { get; internal set; }
        public double InModuleDuration { get; internal set; }
        public double PostMainDuration { get; internal set; }
        public string UserMessage { get; internal set; }
    }
}
