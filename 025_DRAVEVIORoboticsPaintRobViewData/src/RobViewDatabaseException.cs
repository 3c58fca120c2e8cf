/*
 * Exception type this database layer throws for its own failure conditions, carrying only a
 * message.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Database
{
    public class RobViewDatabaseException : Exception
    {
        public RobViewDatabaseException(string message)
            :base(message)
        {
        }
    }
}
