using System;
using System.ComponentModel.DataAnnotations;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Data
{
    /// <summary>
    /// One counting period of an LCM item; a reset of the item starts a new one.
    /// </summary>
    public class LcmItemHistory
    {
        public int LcmItemHistoryId { get; set; }

        public int LcmItemMetadataId { get; set; }

        public virtual LcmItemMetadata LcmItemMetadata { get; set; }

        public DateTime Created { get; set; }

        public DateTime LastUpdated { get; set; }

        /// <summary>IPS startup time the values since startup are counted from.</summary>
        public DateTime? StartupTime { get; set; }

        /// <summary>The accumulated value of the period.</summary>
        public double Value { get; set; }

        /// <summary>Last value read from the IPS, which counts from the IPS startup.</summary>
        public double ValueSinceStartupTime { get; set; }

        public int UpdateCounter { get; set; }

        public double TotalRunTime { get; set; }

        public double PrevTotalRunTime { get; set; }

        [Timestamp]
        public byte[] RowVersion { get; set; }
    }
}
