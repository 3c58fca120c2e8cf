/*
 * Holds one Pareto row (message number, source, severity and occurrence count) plus a title that
 * can be set after construction, and orders rows so that List.Sort puts the most frequent first.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Pareto
{
    internal class ParetoData : IParetoData, IComparable
    {
        int m_number, m_errorCount;
        string m_title, m_souce;
        Severity m_severity;

        /// <summary>
        /// Title starts as an empty string; ParetoDataBroker fills it later through the setter.
        /// </summary>
        public ParetoData(int number, int errorCount, Severity severity, string source)
            : this(number, errorCount, severity, source, "")
        {
        }
        public ParetoData(int number, int errorCount, Severity severity, string source, string title)
        {
            m_souce = source;
            m_title = title;
            m_number = number;
            m_severity = severity;
            m_errorCount = errorCount;
        }

        #region IParetoData Members

        public string Source
        {
            get { return m_souce; }
        }

        public int ErrorCount
        {
            get { return m_errorCount; }
        }

        public string Title
        {
            get
            {
                return m_title;
            }
            set
            {
                m_title = value;
            }
        }

        public int Number
        {
            get { return m_number; }
        }

        public Severity Severity
        {
            get { return m_severity; }
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Sorts by ErrorCount descending, then by Number descending: counts 10 and 4 return -1,
        /// and equal counts with numbers 20 and 10 also return -1. Equal count and number return 1,
        /// so 0 is never returned; an argument that is not IParetoData returns -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            IParetoData data = obj as IParetoData;
            if (data != null)
            {
                if (ErrorCount == data.ErrorCount)
                {
                    if (this.Number > data.Number)
                        return -1;
                    return 1;
                }
                if (ErrorCount > data.ErrorCount)
                    return -1;
                return 1;
            }
            return -1;
        }

        #endregion
    }
}
