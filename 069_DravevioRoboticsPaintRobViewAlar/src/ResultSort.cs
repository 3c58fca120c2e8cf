/*
 * Compares two alarm history rows by one of three time columns for the history grid's custom sort.
 * It parses the stored time strings to DateTime and honours the requested direction.
 */
using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Vm;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System;
using System.Collections;
using System.ComponentModel;

namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin
{

    class ResultSort : IComparer
    {
        private string columnName;
        private ListSortDirection direction;

        public ResultSort(ListSortDirection direction)
        {
            this.direction = direction;
        }

        public ResultSort(ListSortDirection direction, string column) : this(direction)
        {
            this.columnName = column;
        }

        public int Compare(object x, object y)
        {
            AlarmHistoryVm ahx = x as AlarmHistoryVm;
            AlarmHistoryVm ahy = y as AlarmHistoryVm;

            // If either item is not an AlarmHistoryVm, the pair counts as equal.
            if (ahx != null && ahy != null)
            {
                // An unrecognised column name leaves both dates at MinValue, so every pair
                // compares equal.
                DateTime dateX = DateTime.MinValue;
                DateTime dateY = DateTime.MinValue;

                if (columnName == "AckCol")
                {
                    // Blank acknowledge or cleared times become DateTime.MinValue, so
                    // unacknowledged or uncleared rows sort first when ascending and last when
                    // descending.
                    dateX = String.IsNullOrWhiteSpace(ahx.AcknowledgeTime) ? DateTime.MinValue : DateTime.Parse(ahx.AcknowledgeTime);
                    dateY = String.IsNullOrWhiteSpace(ahy.AcknowledgeTime) ? DateTime.MinValue : DateTime.Parse(ahy.AcknowledgeTime);
                }
                else if (columnName == "ClearCol")
                {
                    dateX = String.IsNullOrWhiteSpace(ahx.ClearedTime) ? DateTime.MinValue : DateTime.Parse(ahx.ClearedTime);
                    dateY = String.IsNullOrWhiteSpace(ahy.ClearedTime) ? DateTime.MinValue : DateTime.Parse(ahy.ClearedTime);
                }
                else if (columnName == "RecCol")
                {
                    dateX = DateTime.Parse(ahx.ReceivedTime);
                    dateY = DateTime.Parse(ahy.ReceivedTime);
                }

                if (direction == ListSortDirection.Ascending)
                {
                    return dateX.CompareTo(dateY);
                }
                else
                {
                    // Descending swaps the operands: with X earlier than Y, ascending returns a
                    // negative value and this branch returns a positive one.
                    return dateY.CompareTo(dateX);
                }

            }
            else {
                return 0;
            }

        }

    }
}
