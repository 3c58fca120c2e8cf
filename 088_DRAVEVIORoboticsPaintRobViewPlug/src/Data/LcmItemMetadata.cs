using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Data
{
    /// <summary>
    /// An LCM item of a robot's IPS (node, device, signal, mode and variant), with the limit and
    /// unit the IPS gives it. Current is the history row being counted.
    /// </summary>
    public class LcmItemMetadata
    {
        public LcmItemMetadata()
        {
        }

        public LcmItemMetadata(ILcmItem item)
        {
            NodeName = item.NodeName;
            LcmDeviceName = item.DeviceName;
            SignalNumber = (int)item.SignalNumber;
            SignalName = item.SignalName;
            Mode = item.Mode;
            Variant = item.Variant;
            Limit = item.Limit;
            Unit = item.Unit;
        }

        public int LcmItemMetadataId { get; set; }

        public int RobotId { get; set; }

        public virtual Robot Robot { get; set; }

        public string NodeName { get; set; }

        public string LcmDeviceName { get; set; }

        public int SignalNumber { get; set; }

        public string SignalName { get; set; }

        public string Mode { get; set; }

        public string Variant { get; set; }

        public double Limit { get; set; }

        public string Unit { get; set; }

        public bool Deleted { get; set; }

        [NotMapped]
        public string Name
        {
            get { return SignalName; }
        }

        [NotMapped]
        public LcmItemHistory Current { get; set; }

        /// <summary>
        /// Loads the newest history row of this item into Current (null when it has none).
        /// </summary>
        public void GetCurrent(LcmDataContext db)
        {
            Current = db.LcmItemHistories
                .Where(x => x.LcmItemMetadataId == LcmItemMetadataId)
                .OrderByDescending(x => x.LcmItemHistoryId)
                .FirstOrDefault();
        }

        /// <summary>
        /// Starts a new counting period; it is stored with the context's next SaveChanges.
        /// </summary>
        public void CreateNewHistory(LcmDataContext db)
        {
            var now = System.DateTime.Now;
            Current = new LcmItemHistory { LcmItemMetadataId = LcmItemMetadataId, Created = now, LastUpdated = now };
            db.LcmItemHistories.Add(Current);
        }
    }
}
