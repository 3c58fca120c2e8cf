using System;
using System.Collections;

namespace DRAVEVIO.Robotics.Paint.RobView.Database
{
    /// <summary>
    /// Generic table interface that the broker can access.
    /// All read operations should be logaed internally so they show up in Logger as debug,
    /// but not as an operator message.
    /// </summary>
    public interface IRobViewTableBroker
    {
        /// <summary>
        /// Returns at most the given number of rows. The element type depends on the table.
        /// </summary>
        IList GetTop(int number);

        /// <summary>
        /// Both overloads return the count of deleted rows; the single-date form removes rows up to
        /// that time.
        /// </summary>
        int Delete(DateTime from, DateTime to);

        int Delete(DateTime to);

        ITableStatus GetStatus();
        
    }
}
