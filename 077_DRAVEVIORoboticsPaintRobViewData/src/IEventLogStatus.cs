namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog
{
    /// <summary>
    /// Status (rows, size) of the event log table.
    /// </summary>
    public interface IEventLogStatus : ITableStatus
    {
    }
}
