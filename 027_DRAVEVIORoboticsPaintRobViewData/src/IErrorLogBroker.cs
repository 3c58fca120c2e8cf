using System.Collections.Generic; 

namespace DRAVEVIO.Robotics.Paint.RobView.Database.ErrorLog
{
    /// <summary>
    /// Simple broker for dealing with errorlogs
    /// </summary>
    public interface IErrorLogBroker: IRobViewTableBroker
    {
        /// <summary>
        /// Get the latest error messages (latest errors)
        /// </summary>
        /// <param name="numberOfErrorMessages">Number of error messages to return</param>
        /// <returns>Asked number of error messages</returns>
        List<IErrorLogMessage> GetLatestErrorMessages(int numberOfErrorMessages);
        /// <summary>
        /// Get the latest messages
        /// </summary>
        /// <param name="numberOfMessages">Ammount of messages to return</param>
        /// <returns>Asked ammount of messages (if there are)</returns>
        List<IErrorLogMessage> GetLatestMessages(int numberOfMessages);
        /// <summary>
        /// Save the errorlog message to database
        /// </summary>
        /// <param name="errorLogMessage">Message to save</param>
        void Save(IErrorLogMessage errorLogMessage);
        /// <summary>
        /// Save a List of ErrorLogMessages to database
        /// </summary>
        /// <param name="errorLogMessages">List with all the messages to save</param>
        void Save(List<IErrorLogMessage> errorLogMessages);
    }

    internal interface IErrorLogBrokerInternal: IErrorLogBroker, IRobViewTableBroker
    {   
        // Functions including internal types

        /// <summary>
        /// Remove Errorlogs to given date: Remove all up to 'toDate'
        /// </summary>
        /// <param name="toDate">To and including this date remove messages</param>
        /// <returns>_Actual_ ammount of rows affected by delete</returns>
        int RemoveErrorLogsTo(System.DateTime toDate);// remove all up to 'toDate'
    }
}
