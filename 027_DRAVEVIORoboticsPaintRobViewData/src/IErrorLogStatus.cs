namespace DRAVEVIO.Robotics.Paint.RobView.Database.ErrorLog
{
    /// <summary>
    /// Status (rows, size) of the error log table.
    /// </summary>
    public interface IErrorLogStatus : ITableStatus
    {
    }
}
