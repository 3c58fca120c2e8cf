/*
 * Data holder for a custom text attached to an error number, with a type code and a row id;
 * CustomErrorTable builds it from a CustomError row and writes its ErrorNumber, CustomBody and
 * Type back.
 */
using System;
using System.Data.SqlClient;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.SQL
{
    public class CustomError : ICustomError
    {
	    #region class Constructors

	    public CustomError()
	    {
	    }
	    public CustomError(int id, int errorNumber, string customBody, int type)
	    {
		    m_customErrorId = id;
		    m_errorNumber = errorNumber;
		    m_customBody = customBody;
		    m_type = type;
	    }
	    #endregion

        #region ICustomError Members
        public int Id
        {
            get { return m_customErrorId; }
            set { m_customErrorId = value; }
        }
        public int ErrorNumber
        {
            get { return m_errorNumber; }
            set { m_errorNumber = value; }
        }
        public string CustomBody
        {
            get { return m_customBody; }
            set { m_customBody = value; }
        }
        public int Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
        #endregion

   
        #region Class Variables
        int m_errorNumber;
        string m_customBody;
        int m_type;
        /// <summary>
        /// Stays -1 for an object made with the parameterless constructor until Id is set.
        /// </summary>
        int m_customErrorId = -1;
        #endregion

    }
}
