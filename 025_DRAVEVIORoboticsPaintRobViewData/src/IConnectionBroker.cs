/*
 * Hands out SqlConnection objects, optionally for a named caller or with a timeout in seconds.
 */
using System.Data.SqlClient;

namespace DRAVEVIO.Robotics.Paint.RobView.Database
{
    public interface IConnectionBroker
    {
        SqlConnection GetConnection(string callerName);

        SqlConnection GetConnection();

        SqlConnection GetConnection(int timeoutInSecounds);
    }
}
