/*
 * Reads, replaces and deletes rows of the CustomError table, keyed by ErrorNumber. The constructor
 * prepares three SqlCommand objects that every call reuses. Each method locks its command while it
 * sets parameter values, opens a connection, attaches it and executes, so concurrent calls on one
 * instance run one at a time per command. Save first deletes every row with the error number and
 * then inserts the new row, each on its own connection.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.SQL
{
    class CustomErrorTable
    {
        #region Public Methods

        public CustomErrorTable()
        {
            SetupSelectCustomErrorByErrorNumberCommand();
            SetupSaveCommand();
            SetupDeleteCommand();
        }

        void  SetupDeleteCommand()
        {
            m_deleteCommand = new SqlCommand();

            m_deleteCommand.CommandText =
                "Delete from CustomError where ErrorNumber = @ErrorNumber";

            m_deleteCommand.Parameters.Add(
                "@ErrorNumber", System.Data.SqlDbType.Int);
        }
        void  SetupSaveCommand()
        {
            m_saveCommand = new SqlCommand();
            m_saveCommand.CommandText =
               "INSERT INTO [CustomError] ([ErrorNumber], [CustomBody], [Type]) VALUES (@ErrorNumber, @CustomBody, @Type)";
            m_saveCommand.Parameters.Add(
                new SqlParameter("@ErrorNumber", System.Data.SqlDbType.Int));
            // NText with size int.MaxValue, so the parameter places no limit on the body length.
            m_saveCommand.Parameters.Add(
                new SqlParameter("@CustomBody", System.Data.SqlDbType.NText, int.MaxValue));
            m_saveCommand.Parameters.Add(new SqlParameter("@type", System.Data.SqlDbType.Int));
        }
        void SetupSelectCustomErrorByErrorNumberCommand()
        {
            m_selectCustomErrorByErrorNumberCommand = new SqlCommand();

            m_selectCustomErrorByErrorNumberCommand.CommandText =
                "Select * from CustomError where ErrorNumber = @ErrorNumber";

            m_selectCustomErrorByErrorNumberCommand.Parameters.Add(
                "@ErrorNumber", System.Data.SqlDbType.Int);
        }

        /// <summary>
        /// Reads columns by position, so Select * must return them in the order Id, ErrorNumber,
        /// CustomBody, Type. With several matching rows the last one read wins; with none, null is
        /// returned.
        /// </summary>
        public ICustomError GetCustomErrorByErrorNumber(int errorNumber)
        {
            ICustomError customError = null;
            SqlDataReader reader = null;
            SqlConnection connection = null;
            try
            {
                // The lock covers the parameter value and the whole round trip, since the command
                // object is shared between calls.
                lock (m_selectCustomErrorByErrorNumberCommand)
                {
                m_selectCustomErrorByErrorNumberCommand.Parameters[
                    "@ErrorNumber"].Value = errorNumber;
                using (connection = ConnectionBrokerFactory.Current.RobView.GetConnection())
                {
                    connection.Open();
                    m_selectCustomErrorByErrorNumberCommand.Connection =connection;
                    reader = m_selectCustomErrorByErrorNumberCommand.ExecuteReader();
                    while (reader.Read())
                    {
                        int id = reader.GetInt32(0);
                        int er = reader.GetInt32(1);
                        string s = reader.GetString(2);
                        int type = reader.GetInt32(3);
                        customError = new CustomError(id, er, s, type);
                    }
                }
                }
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                if(connection != null)
                    connection.Close();
            }
            return customError;
        }
        
    	/// <summary>
    	/// Removes all rows with the object's ErrorNumber, whatever its Id, and returns the number
    	/// of rows deleted, 0 when none existed.
    	/// </summary>
    	internal int Delete(ICustomError customError)
		{
            SqlConnection connection = null;
            try
            {
                lock (m_deleteCommand)
                {
                    m_deleteCommand.Parameters["@ErrorNumber"].Value = customError.ErrorNumber;
                    using (connection = ConnectionBrokerFactory.Current.RobView.GetConnection())
                    {
                        connection.Open();
                        m_deleteCommand.Connection = connection;
                        return m_deleteCommand.ExecuteNonQuery();

                    }
                }
            }
            finally
            {
                if (connection != null)
                    connection.Close();
            }
		}
        /// <summary>
        /// Replaces by error number: Delete removes any existing rows, then the insert adds one row
        /// and its affected count, normally 1, is returned. Id is not written by the insert.
        /// </summary>
        internal int Save(ICustomError customError)
        {
            if (customError != null)
            Delete(customError);
            
            SqlConnection connection = null;
            try
            {
                lock(m_saveCommand)
                {
                    m_saveCommand.Parameters["@ErrorNumber"].Value = customError.ErrorNumber;
                    m_saveCommand.Parameters["@CustomBody"].Value = customError.CustomBody;
                    m_saveCommand.Parameters["@type"].Value = customError.Type;
                    using (connection = ConnectionBrokerFactory.Current.RobView.GetConnection())
                    {
                        connection.Open();
                        m_saveCommand.Connection = connection;
                        return m_saveCommand.ExecuteNonQuery();

                    }
                }
            }
            finally
            {
                if (connection != null)
                    connection.Close();
            }
        }

        #endregion

        #region Class Variables

        private SqlCommand m_selectCustomErrorByErrorNumberCommand;
        private SqlCommand m_deleteCommand;
		private SqlCommand m_saveCommand;
		#endregion
    }
}
