/*
 * Carries the polling interval, the last sample time and the database-connection flag to
 * DataBaseUpdated handlers; only the constructor sets these values.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm
{
    public class LcmDatabaseUpdatedEventArgs
    {
        public DateTime LastUpdated { get; private set; }

        public double DatabaseUpdateIntervalInMs { get; private set; }

        public bool DbConnectionOK { get; private set; }

        public LcmDatabaseUpdatedEventArgs(double databaseUpdateIntervalInMs, DateTime _lastUpdated, bool dbConnectionOK)
        {
            DatabaseUpdateIntervalInMs = databaseUpdateIntervalInMs;
            LastUpdated = _lastUpdated;
            DbConnectionOK = dbConnectionOK;
        }
    }
}
