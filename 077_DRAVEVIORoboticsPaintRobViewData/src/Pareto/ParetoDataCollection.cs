/*
 * Holds the Pareto rows for one From–To window and derives the chart series from them.
 * UpdateIndices sorts the rows, rebuilds the sorted list of distinct sources, and stores message
 * numbers ordered by their summed count. GetErrorCount, GetPercentage and GetIndices all follow
 * that order, so their lists line up index by index. Rows matching an entry in Filter are skipped
 * by every total except GetMaxErrorCount. Assigning Filter reruns UpdateIndices; before the first
 * UpdateIndices call the index list is null and the source list empty.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System.Collections;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Pareto
{
    class ParetoDataCollection : List<IParetoData>, IParetoDataCollection 
    {
        #region Variables

        System.DateTime m_from, m_to;

        List<string> m_sources = new List<string>(); 

        /// <summary>
        /// Message numbers in the order of GetSortedCountDictonary; null until UpdateIndices runs.
        /// </summary>
        IList<int> m_indices = null;
        List<IEventLogMessageFilter> m_filter = null;
        #endregion

        #region Public Methods

        public ParetoDataCollection(DateTime from, DateTime to) : base()
        {
            m_from = from;
            m_to = to;

        }

        #endregion

        #region public properties

        /// <summary>
        /// Sum of ErrorCount over rows not excluded by the filter, recomputed on every read.
        /// </summary>
        public int TotalErrorCount
        {
            get
            {
                int totalErrorCount = 0;
                foreach (ParetoData data in this)
                {
                    if (!PartOfFilter(data))
                        totalErrorCount += data.ErrorCount;
                }
                return totalErrorCount;

            }
        }
        #endregion

        private void SetupSources()
        {
            m_sources = new List<string>();
            foreach (ParetoData data in this)
            {
                if (!m_sources.Contains(data.Source))
                    m_sources.Add(data.Source);
            }
            m_sources.Sort();
        }
        
        /// <summary>
        /// Adds up ErrorCount per message number across sources and severities, skipping filtered
        /// rows. Rows (A, 5, 3), (B, 5, 4) and (A, 7, 2), given as source, number and count, give
        /// number 5 with 7 and number 7 with 2.
        /// </summary>
        private Dictionary<int, int> GetSortedCountDictonary()
        {
            Dictionary<int, int> countDictonary = new Dictionary<int, int>();
            foreach (ParetoData data in this)
            {
                if (!PartOfFilter(data))
                {
                    if (!countDictonary.ContainsKey(data.Number))
                        countDictonary.Add(data.Number, 0);
                    countDictonary[data.Number] = countDictonary[data.Number] + data.ErrorCount;
                }
            }
            countDictonary = SortDictionary(countDictonary);
            return countDictonary;
        }

        private  bool PartOfFilter(ParetoData data)
        {
            if (m_filter != null)
            {
                foreach (IEventLogMessageFilter filter in m_filter)
                {
                    // A filter matches when its number equals the row's and its source is "*" or
                    // the row's source; the filter ("*", 12) removes number 12 for every source.
                    if (filter.Source == "*" || filter.Source == data.Source)
                    {
                         if (filter.Number == data.Number)
                                return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Orders by count descending and, for equal counts, by number ascending, unlike
        /// ParetoData.CompareTo: {5: 7, 9: 7, 7: 2} becomes 5, 9, 7. The order reaches callers
        /// through the insertion order of the new dictionary, which they enumerate.
        /// </summary>
        private Dictionary<int, int> SortDictionary(Dictionary<int, int> data)
        {
            List<KeyValuePair<int, int>> myList = new List<KeyValuePair<int, int>>(data);

            myList.Sort(
                delegate(KeyValuePair<int, int> first,
                               KeyValuePair<int, int> second)
                {
                    if (second.Value.CompareTo(first.Value) == 0)
                        return second.Key.CompareTo(first.Key) * -1;
                    return second.Value.CompareTo(first.Value);
                }
            );
            data = new Dictionary<int, int>();
            foreach (KeyValuePair<int, int> pair in myList)
                data.Add(pair.Key, pair.Value);

            return data;
        }

        #region IParetoDataCollection Members

        public System.DateTime From
        {
            get
            {
                return m_from;
            }
        }

        public System.DateTime To
        {
            get
            {
                return m_to;
            }
        }

        public int GetNumberOfSources()
        {
            return m_sources.Count;
        }
        public IList<int> GetIndices()
        {
            return m_indices;
        }

        public IList<int> GetErrorCount()
        {
            Dictionary<int, int> dic = GetSortedCountDictonary();
            IList<int> errorCount = new List<int>();
            foreach (int count in dic.Values)
            {
                errorCount.Add(count);
            }
            return errorCount;
        }
        /// <summary>
        /// Counts for one source aligned with GetIndices. For each number in m_indices it sums that
        /// source's unfiltered rows with that number, giving 0 if none. An unknown source yields an
        /// empty list.
        /// </summary>
        public IList<int> GetErrorCount(string source)
        {
            IList<int> returnValue = new List<int>();
            if (m_sources.Contains(source))
            {
                int count;
                foreach (int id in m_indices)
                {
                    count = 0;
                    foreach (ParetoData data in this)
                    {
                        if (!PartOfFilter(data))
                        {
                            if (data.Source == source && data.Number == id)
                                count += data.ErrorCount;
                        }
                    }
                    returnValue.Add(count);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// index refers to the sorted source list. Indexes at or past its end give an empty list,
        /// while a negative index throws from the list indexer.
        /// </summary>
        public IList<int> GetErrorCount(int index)
        {
            if (index < m_sources.Count)
                return GetErrorCount(m_sources[index]);
            else 
                return new List<int>(); 
        }

        /// <summary>
        /// Running percentage per number in sorted order: counts 7, 2 and 1 with a total of 10 give
        /// 70, 90 and 100. With no unfiltered rows the loop never runs, so a TotalErrorCount of 0
        /// is never divided by.
        /// </summary>
        public IList<double> GetPercentage()
        {
            IList<double> returnValue = new List<double>();

            Dictionary<int, int> dic = GetSortedCountDictonary();
            double percentage = 0;
            foreach (int count in dic.Values)
            {
                percentage += (count * 100.0 / TotalErrorCount);
                returnValue.Add(percentage);
            }
            return returnValue;
        }

        /// <summary>
        /// Largest single row count, filtered rows included, rather than a per-number total; 0 when
        /// the collection is empty.
        /// </summary>
        public int GetMaxErrorCount()
        {
            int max = 0;
            foreach (ParetoData data in this)
            {
                if (data.ErrorCount > max)
                    max = data.ErrorCount;
            }
            return max;
        }

        /// <summary>
        /// Title of the first row with the number, or an empty string when none matches; the title
        /// itself may be null if GetTitle found no row.
        /// </summary>
        public string GetMesseageTitle(int number)
        {
            foreach (IParetoData data in this)
            {
                if (data.Number == number)
                    return data.Title;
            }
            return "";
        }

        public string GetSource(int index)
        {
            return m_sources[index];
        }

        #endregion

        #region IParetoDataCollection Members

        public System.Collections.Generic.List<IEventLogMessageFilter> Filter
        {
            get
            {
                return m_filter;
            }
            // Only assignment reruns UpdateIndices; editing the returned list in place changes
            // what PartOfFilter skips at once but leaves m_indices and the sources as they were.
            set 
            {
                m_filter = value;
                UpdateIndices();
            }
        }

        #endregion

        /// <summary>
        /// List.Sort uses ParetoData.CompareTo, which puts rows with the highest counts first. The
        /// sources and the index list are then rebuilt from the current rows and filter.
        /// </summary>
        internal void UpdateIndices()
        {
            this.Sort();
            SetupSources();
            Dictionary<int, int> dic = GetSortedCountDictonary();
            m_indices = new List<int>();
            foreach (int number in dic.Keys)
            {
                m_indices.Add(number);
            }

        }
   }
}
