using System.Data.Entity;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Data
{
    /// <summary>
    /// The life-cycle counter database (LcmData): robots, the LCM items of their IPS and the
    /// history rows of each item. The tables are the ones the migrations create.
    /// </summary>
    public class LcmDataContext : DbContext
    {
        public LcmDataContext()
            : base("LcmData")
        {
        }

        public static LcmDataContext GetContext()
        {
            return new LcmDataContext();
        }

        public DbSet<Robot> Robots { get; set; }

        public DbSet<LcmItemMetadata> LcmItems { get; set; }

        public DbSet<LcmItemHistory> LcmItemHistories { get; set; }
    }
}
