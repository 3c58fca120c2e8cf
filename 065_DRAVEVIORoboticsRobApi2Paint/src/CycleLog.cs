/*
 * Keeps the latest paint cycle log record that the controller pushes through the subscription
 * managed by ResourceBase. From each notification, the first resource of type "cyclelog" (matched
 * case-insensitively) is turned into a CycleLogEntry by reading fixed, space-separated property
 * names. The entry is stored as LastEntry and then announced through FireChangedEvent, whose args
 * are built from that stored entry. Properties that are missing become null, -1 or
 * DateTime.MinValue, depending on their type.
 */
using System;
using System.Linq;
using DRAVEVIO.Robotics.RobApi2.Parser;
using System.Globalization;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    public class CycleLog : ResourceBase<CycleLogEventArgs>
    {
        private readonly string TYPE_NAME = "cyclelog";
        private CycleLogEntry _lastEntry;
        string _url = "rw/paint/cyclelog";
        private NumberFormatInfo _formatProvider = new NumberFormatInfo();

        internal CycleLog(RwsTransport transport)
            : base(transport)
        {
            _formatProvider = new System.Globalization.NumberFormatInfo();
            // Doubles are parsed with "." as the decimal separator whatever the current culture,
            // so "12.5" gives 12.5; ints and dates are parsed with the current culture.
            _formatProvider.NumberDecimalSeparator = ".";
        }

        /// <summary>
        /// Null until the first cyclelog notification arrives; it is never fetched on demand.
        /// </summary>
        public CycleLogEntry LastEntry
        {
            get
            {
                return _lastEntry;
            }
        }

        private string GetProperty(Resource resource, string propName)
        {
            ResourceProperty resourceProperty = resource.GetResourceProperty(propName);
            if (resourceProperty != null)
            {
                return resourceProperty.Value;
            }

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
        /// A notification without a cyclelog resource leaves LastEntry unchanged and raises no
        /// event.
        /// </summary>
        protected override void SubscriptionCallBack(AppState data)
        {
            var resourceState = data.State as ResourceState;
            var resourceList =
                from x in resourceState.Resources
                where x.TypeName.Equals(TYPE_NAME, StringComparison.OrdinalIgnoreCase)
                select x;

            if (resourceList.Count<Resource>() > 0)
            {
                var resource = resourceList.FirstOrDefault<Resource>();
                CycleLogEntry cycleLogEntry = CreateCycleLogEntry(resource);

                // Stored before firing because GetEventArgs builds the event args from _lastEntry.
                _lastEntry = cycleLogEntry;
                FireChangedEvent();
            }

        }

        private CycleLogEntry CreateCycleLogEntry(Resource resource)
        {
            return new CycleLogEntry()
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
        /// Missing and unparsable text both give DateTime.MinValue, because the default and
        /// TryParse's failure value are the same.
        /// </summary>
        private DateTime GetPropertyAsDateTime(Resource resource, string propName)
        {
            DateTime dateTime = new DateTime();
            string data = GetProperty(resource, propName);
            if (data != null)
            {
                DateTime.TryParse(data, out dateTime);
            }

            return dateTime;
        }
        /// <summary>
        /// A missing property gives -1, but text that TryParse rejects gives 0, because TryParse
        /// writes 0 on failure; "abc" gives 0, an absent property -1.
        /// </summary>
        private double GetPropertyAsDouble(Resource resource, string propName)
        {
            double data = -1;
            string str = GetProperty(resource, propName);
            if (str != null)
            {
                double.TryParse(str, NumberStyles.Number, _formatProvider, out data);
            }

            return data;
        }

        /// <summary>
        /// Same split as for doubles: an absent property gives -1 and unparsable text gives 0.
        /// </summary>
        private int GetPropertyAsInt(Resource resource, string propName)
        {
            int retVal = -1;
            string data = GetProperty(resource, propName);
            if (data != null)
            {
                int.TryParse(data, out retVal);
            }

            return retVal;
        }
    }

    /// <summary>
    /// Setters are internal, so values are filled inside this assembly, as CreateCycleLogEntry
    /// does; consumers can only read them.
    /// </summary>
    public class CycleLogEntry
    {
        public System.DateTime StartTime { get; internal set; }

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

    /// <summary>
    /// Carries the entry that was stored in LastEntry when the event fired.
    /// </summary>
    public class CycleLogEventArgs : EventArgs
    {
        public CycleLogEventArgs(CycleLogEntry entry)
        {
            this.CycleLogEntry = entry;
        }

        public CycleLogEntry CycleLogEntry { get; private set; }
    }
}
