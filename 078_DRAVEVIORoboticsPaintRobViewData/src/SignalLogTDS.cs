using System;
using System.Data;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog
{
    /// <summary>
    /// Typed data set of the samples a logger collects between two saves. SignalLogBroker.SaveTDS
    /// bulk-copies each table into the database table of the same name; the columns follow the
    /// database order SignalId, Timestamp (ticks), Value, keyed by SignalId and Timestamp.
    /// </summary>
    public class SignalLogTDS : DataSet
    {
        public SignalLogTDS()
        {
            DataSetName = "SignalLogTDS";
            AnalogValue = new AnalogValueDataTable();
            DigitalValue = new DigitalValueDataTable();
            Tables.Add(AnalogValue);
            Tables.Add(DigitalValue);
        }

        public AnalogValueDataTable AnalogValue { get; }

        public DigitalValueDataTable DigitalValue { get; }

        private static void AddColumns(DataTable table, Type valueType)
        {
            DataColumn signalId = table.Columns.Add("SignalId", typeof(int));
            DataColumn timestamp = table.Columns.Add("Timestamp", typeof(long));
            table.Columns.Add("Value", valueType);
            table.PrimaryKey = new[] { signalId, timestamp };
        }

        public class AnalogValueDataTable : DataTable
        {
            public AnalogValueDataTable() : base("AnalogValue")
            {
                AddColumns(this, typeof(double));
            }

            public int Count => Rows.Count;

            public AnalogValueRow FindBySignalIdTimestamp(int signalId, long timestamp)
            {
                return (AnalogValueRow)Rows.Find(new object[] { signalId, timestamp });
            }

            public AnalogValueRow AddAnalogValueRow(int signalId, long timestamp, double value)
            {
                return (AnalogValueRow)Rows.Add(signalId, timestamp, value);
            }

            protected override Type GetRowType() => typeof(AnalogValueRow);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new AnalogValueRow(builder);
        }

        public class DigitalValueDataTable : DataTable
        {
            public DigitalValueDataTable() : base("DigitalValue")
            {
                AddColumns(this, typeof(bool));
            }

            public int Count => Rows.Count;

            public DigitalValueRow FindBySignalIdTimestamp(int signalId, long timestamp)
            {
                return (DigitalValueRow)Rows.Find(new object[] { signalId, timestamp });
            }

            public DigitalValueRow AddDigitalValueRow(int signalId, long timestamp, bool value)
            {
                return (DigitalValueRow)Rows.Add(signalId, timestamp, value);
            }

            protected override Type GetRowType() => typeof(DigitalValueRow);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new DigitalValueRow(builder);
        }

        public class AnalogValueRow : DataRow
        {
            internal AnalogValueRow(DataRowBuilder builder) : base(builder)
            {
            }
        }

        public class DigitalValueRow : DataRow
        {
            internal DigitalValueRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
