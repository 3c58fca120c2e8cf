/*
 * Carries the details of a failed replica operation to event handlers: the replica ID, the
 * operation, a string dictionary of extra data and the ReplicaException. All four are set once by
 * the constructor and exposed read-only.
 */
using System;
using System.Collections.Generic;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica
{
    public class ReplicaExceptionEventArgs : EventArgs
    {
        private string m_ReplicaID;
        private ReplicaException m_Exception;
        private ReplicaOperation m_Operation;
        private Dictionary<string, string> m_Data;

        public IDictionary<string, string> Data
        {
            get { return this.m_Data; }
        }

        public ReplicaOperation Operation
        {
            get { return this.m_Operation; }
        }

        public string ReplicaID
        {
            get { return this.m_ReplicaID; }
        }

        public ReplicaException Exception
        {
            get { return this.m_Exception; }
        }

        /// <summary>
        /// The data dictionary is stored by reference, so later changes by the caller show through
        /// Data; null arguments are stored as given.
        /// </summary>
        public ReplicaExceptionEventArgs(string replicaID, ReplicaOperation operation, Dictionary<string, string> data, ReplicaException exception)
        {
            this.m_ReplicaID = replicaID;
            this.m_Exception = exception;
            this.m_Operation = operation;
            this.m_Data = data;
        }
    }
}
