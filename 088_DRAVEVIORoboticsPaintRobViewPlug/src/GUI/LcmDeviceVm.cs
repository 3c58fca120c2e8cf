using DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using System;
using System.Globalization;
using System.Text;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.GUI
{
    /// <summary>
    /// View model of a single LCM item.
    /// </summary>
    public class LcmDeviceVm : BindableBase
    {
        private LcmItemMetadata _lcmDevice = null;

        /// <summary>
        /// ctor
        /// </summary>
        public LcmDeviceVm(LcmItemMetadata lcmDevice)
        {
            _lcmDevice = lcmDevice;
        }

        /// <summary>
        /// Name of LCM item.
        /// </summary>
        public string Name
        {
            get { return _lcmDevice.Name; }
        }

        /// <summary>
        /// Name of the machine the LCM item belongs to.
        /// </summary>
        public string MachineName
        {
            get { return _lcmDevice.Robot.Name; }
        }

        /// <summary>
        /// Creation time of LCM item.
        /// </summary>
        public DateTime Created
        {
            // Items without a current record report DateTime's default value rather than null.
            get { return _lcmDevice.Current == null ? new DateTime() : _lcmDevice.Current.Created; }
        }

        /// <summary>
        /// Last update of LCM item.
        /// </summary>
        public DateTime LastUpdated
        {
            get { return _lcmDevice.Current == null ? new DateTime() : _lcmDevice.Current.LastUpdated; }
        }

        /// <summary>
        /// Current value of LCM item formatted according to its mode.
        /// </summary>
        public string Total
        {
            get
            {
                // No current record shows as "0" without a unit, whatever the mode.
                if (_lcmDevice.Current == null)
                    return "0";

                if (_lcmDevice.Mode == "time")
                {
                    // The value is read as seconds; for example 93784 seconds shows as "1 days 2
                    // h", while 3725 shows as "1 h 2 min".
                    var t = TimeSpan.FromSeconds(_lcmDevice.Current.Value);

                    if (t.Days > 0)
                        return string.Format("{0} days {1} h", t.Days, t.Hours);
                    else if (t.Hours > 0)
                        return string.Format("{0} h {1} min", t.Hours, t.Minutes);
                    else
                        return string.Format("{0} min {1} sec", t.Minutes, t.Seconds);
                }
                else if (_lcmDevice.Mode == "cycle")
                {
                    // Invariant "N0" rounds to whole counts with comma grouping, so 12345.6 shows
                    // as "12,346 counts".
                    return string.Format(CultureInfo.InvariantCulture,"{0} {1}", _lcmDevice.Current.Value.ToString("N0", CultureInfo.InvariantCulture), "counts");
                }
                else
                {
                    // Any mode other than "time" or "cycle" shows up to two decimals plus the
                    // stored unit, for example "3.5 bar".
                    return string.Format(CultureInfo.InvariantCulture, "{0} {1}",
                        _lcmDevice.Current.Value.ToString("0.##", CultureInfo.InvariantCulture),_lcmDevice.Unit);
                }
            }
        }

        /// <summary>
        /// LCM item triggering mode type.
        /// </summary>
        public string Mode
        {
            get { return _lcmDevice.Mode + ", " + _lcmDevice.Variant; }
        }

        /// <summary>
        /// Indicator as to if limit has been reached.
        /// </summary>
        public bool IsAlarm
        {
            get
            {
                if (_lcmDevice.Current == null)
                    return false;

                // For "negaccu" and "min" the alarm fires below the limit; every other variant
                // alarms above it. A value equal to the limit never alarms.
                if (_lcmDevice.Variant == "negaccu" || _lcmDevice.Variant == "min")
                    return _lcmDevice.Current.Value < _lcmDevice.Limit;
                else
                    return _lcmDevice.Current.Value > _lcmDevice.Limit;
            }
        }

        public bool UsePercentage
        {
            get
            {
                // A zero limit would make the percentage meaningless, and "peak" items are shown
                // as a percentage only when their unit is "sec".
                if (_lcmDevice.Limit == 0
                    || (_lcmDevice.Mode == "peak" && _lcmDevice.Unit != "sec"))
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Share of the limit used, in percent.
        /// </summary>
        public double PercentageUsed
        {
            get
            {
                if (_lcmDevice != null
                    && _lcmDevice.Current != null
                    && _lcmDevice.Limit != 0)
                {
                    // Absolute values keep the ratio positive for negative limits or values; for
                    // example value -150 with limit -200 gives 75.0, rounded to one decimal.
                    return Math.Round(Math.Abs(_lcmDevice.Current.Value) / Math.Abs(_lcmDevice.Limit) * 100, 1);
                }

                return 0;
            }
        }

        /// <summary>
        /// DataBound PercentageUsedString.
        /// </summary>
        public string PercentageUsedString
        {
            get { return string.Format("{0}%", PercentageUsed); }
        }

        /// <summary>
        /// Indicate if node and controller lost communication
        /// </summary>
        public bool IsOnline
        {
            get
            {
                if (_lcmDevice.Current != null)
                {
                    // Compared against local time, so LastUpdated is expected to be stored in
                    // local time.
                    var diff = DateTime.Now - _lcmDevice.Current.LastUpdated;

                    // if last db update is larger than two times interval assume lost connection to node and robot
                    return diff.TotalMilliseconds < 2 * LcmController.DatabaseUpdateIntervalInMs;
                }

                return false;
            }
        }

        public int UpdateCounter
        {
            get { return _lcmDevice.Current == null ? 0 : _lcmDevice.Current.UpdateCounter; }
        }

        /// <summary>
        /// Count how many times LCM task have received robot status.
        /// </summary>
        public int SampleCounter
        {
            // Taken from the robot, so all items of one machine show the same sample count.
            get { return _lcmDevice.Robot == null ? 0 : _lcmDevice.Robot.SampleCounter; }
        }

        /// <summary>
        /// Limit
        /// </summary>
        public double Limit
        {
            get { return _lcmDevice.Limit; }
        }

        /// <summary>
        /// Unit of measurement type.
        /// </summary>
        public string Unit
        {
            get { return _lcmDevice.Unit; }
        }

        public string Robot
        {
            get { return _lcmDevice.Robot.IpsName; }
        }

        public string DeviceName
        {
            get { return _lcmDevice.NodeName + "/" + _lcmDevice.LcmDeviceName; }
        }

        internal LcmItemMetadata LcmItem
        {
            get { return _lcmDevice; }
        }

        /// <summary>
        /// Get info as string
        /// </summary>
        public string ToolTipValue
        {
            get
            {
                var sb = new StringBuilder();
                sb.Append(Translation.GetString("lblLimit"));
                sb.Append(" ");
                // "N0" drops the decimals of the limit, so 1500.7 shows as "1,501".
                sb.AppendLine(Limit.ToString("N0", CultureInfo.InvariantCulture));

                sb.Append(Translation.GetString("lblSamples"));
                sb.Append(" ");
                sb.Append(SampleCounter.ToString("N0", CultureInfo.InvariantCulture));

                return sb.ToString();
            }
        }
    }
}
