using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Database
{
    /// <summary>
    /// Hold information in help checking for table.
    /// </summary>
    public abstract class TableCheckerHelper
    {
        /// <summary>
        /// Name of table to check for.
        /// </summary>
        public abstract string TableName { get; }

        /// <summary>
        /// Create script of the table.
        /// </summary>
        public abstract string TableCreateScript { get; }

        /// <summary>
        /// List of indexes that need to be checked (function is similar to tablecheck).
        /// </summary>
        public abstract IList<ITableIndexChecker> TableIndexes { get; }

        /// <summary>
        /// Thing you want to do before checking for the table.
        /// Usually it is to remove keys and triggers.
        /// </summary>
        public virtual void BeforeCheck(Microsoft.SqlServer.Management.Smo.Database database)
        {
           
        }

        /// <summary>
        /// Thing you want to do after checking for the table.
        /// Usually it is to add keys and triggers that was removed in the "BeforeCheck" function.
        /// </summary>
        public virtual void AfterCheck(Microsoft.SqlServer.Management.Smo.Database database)
        {
           
        }
    }

    /// <summary>
    /// IndexChecker (implemented version of <see cref="ITableIndexChecker"/> ).
    /// </summary>
    public class TableIndexChecker : ITableIndexChecker
    {
        private string m_indexName;
        private string m_indexCreateScript;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="indexName"></param>
        /// <param name="createScript"></param>
        public TableIndexChecker(string indexName, string createScript)
        {
            m_indexCreateScript = createScript;
            m_indexName = indexName;
        }

        /// <summary>
        /// Name of the index.
        /// </summary>
        public string IndexName { get { return m_indexName; } }

        /// <summary>
        /// Create script.
        /// </summary>
        public string IndexCreateScript { get { return m_indexCreateScript; } }
    }

    /// <summary>
    /// Interface for checking index.
    /// </summary>
    public interface ITableIndexChecker
    {
        /// <summary>
        /// Name of the index to check for.
        /// </summary>
        string IndexName { get; }

        /// <summary>
        /// Create script of the index.
        /// </summary>
        string IndexCreateScript { get; }
    }
}
