using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Data
{
    /// <summary>
    /// A machine whose IPS delivers LCM items, found again by its IPS name.
    /// </summary>
    public class Robot
    {
        public int RobotId { get; set; }

        /// <summary>Machine name in the plant structure.</summary>
        public string Name { get; set; }

        public string IpsName { get; set; }

        public bool Visible { get; set; }

        /// <summary>Counts the samples the logger took of this robot.</summary>
        public int SampleCounter { get; set; }

        [Timestamp]
        public byte[] RowVersion { get; set; }

        public virtual ICollection<LcmItemMetadata> LcmItems { get; set; }
    }
}
