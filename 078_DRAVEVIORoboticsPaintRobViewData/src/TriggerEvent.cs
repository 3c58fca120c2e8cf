using System.ComponentModel.DataAnnotations.Schema;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog
{
    /// <summary>
    /// Trigger event table. Records whether the trigger was issued
    /// by the system or manually by the user.
    /// </summary>
    [Table("TriggerEvent")]
    public class TriggerEvent
    {
        /// <summary>
        /// Primary key for this table.
        /// </summary>
       public int TriggerEventId { get; set; }

        /// <summary>
        /// Log foreign key.
        /// </summary>
       public int LogId {get; set;}


        /// <summary>
        /// Time stamp for the trigger
        /// </summary>
       public long TimeStamp { get; set; }

        /// <summary>
        /// Description of the trigger, for example if it is done manually by the user
        /// or system.
        /// </summary>
       public string TriggerName { get; set; }
    }
}
