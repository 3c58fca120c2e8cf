/*
 * Recomputes the Category of EventLogMessage rows from their Number in one SQL batch. Each block
 * of 10000 numbers maps to one category, and rows outside 10000 to 139999 keep their category.
 * Construct once, then call RunCommand.
 */
using System.Diagnostics;
using System.Data.SqlClient;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog
{
  public class UpdateCategory
  {
    private SqlCommand m_updateCommand;
    
    /// <summary>
    /// Within range, Category is Number divided by 10000, rounded down; 45123 falls in 40000 to
    /// 49999 and gets 4. Half-open ranges put a boundary such as 20000 in exactly one block.
    /// </summary>
    private string m_sqlCommand = "UPDATE EventLogMessage  " +
    "SET Category = 1 WHERE Number >= 10000 AND Number < 20000;" +
    "UPDATE EventLogMessage " + 
    "SET Category = 2 WHERE Number >= 20000 AND Number < 30000;" +
    "UPDATE EventLogMessage  " +
    "SET Category = 3 WHERE Number >= 30000 AND Number < 40000;" +
    "UPDATE EventLogMessage " + 
    "SET Category = 4 WHERE Number >= 40000 AND Number < 50000;" +
    "UPDATE EventLogMessage  " +
    "SET Category = 5 WHERE Number >= 50000 AND Number < 60000;" +
    "UPDATE EventLogMessage " +
    "SET Category = 6 WHERE Number >= 60000 AND Number < 70000;" +
    "UPDATE EventLogMessage  " +
    "SET Category = 7 WHERE Number >= 70000 AND Number < 80000;" +
    "UPDATE EventLogMessage " +
    "SET Category = 8 WHERE Number >= 80000 AND Number < 90000;" +
    "UPDATE EventLogMessage  " +
    "SET Category = 9 WHERE Number >= 90000 AND Number < 100000;" +
    "UPDATE EventLogMessage " +
    "SET Category = 10 WHERE Number >= 100000 AND Number < 110000;" +
    "UPDATE EventLogMessage " +
    "SET Category = 11 WHERE Number >= 110000 AND Number < 120000;" +
    "UPDATE EventLogMessage " +
    "SET Category = 12 WHERE Number >= 120000 AND Number < 130000;" +
    "UPDATE EventLogMessage " +
    "SET Category = 13 WHERE Number >= 130000 AND Number < 140000;";

    public UpdateCategory()
    {
      // Built without a connection; RunCommand attaches a fresh one on each run.
      this.m_updateCommand = new SqlCommand(this.m_sqlCommand);
    }

    public void RunCommand()
    {
      using (SqlConnection connection = ConnectionBrokerFactory.Current.RobView.GetConnection(600))
      {
        connection.Open();
        this.m_updateCommand.Connection = connection;
        // SqlCommand timeouts are in seconds, so the batch may run ten minutes before failing.
        this.m_updateCommand.CommandTimeout = 600;
        this.m_updateCommand.ExecuteNonQuery();
      }
    }
	}
}
