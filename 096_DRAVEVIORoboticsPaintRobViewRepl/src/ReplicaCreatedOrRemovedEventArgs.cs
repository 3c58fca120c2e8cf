using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica
{
    /// <summary>
    /// Holds either a replica ID or a RobViewReplica, depending on the constructor used; the other
    /// stays null.
    /// </summary>
    public class ReplicaCreatedOrRemovedEventArgs : EventArgs
    {
        private RobViewReplica m_robViewReplica;
        private string m_replicaId;
        private bool m_created;

        /// <summary>
        /// Creates the event args for replica created or removed
        /// </summary>
        /// <param name="replicaId">Id of the replica</param>
        /// <param name="created">True if replica was created, false if replica was removed</param>
        public ReplicaCreatedOrRemovedEventArgs(string replicaId, bool created)
        {
            m_replicaId = replicaId;
            m_created = created;
        }

        /// <summary>
        /// Creates the event args for replica created or removed.
        /// </summary>
        /// <param name="robviewReplica">The replica, which was created or removed</param>
        /// <param name="created">True if replica was created, false if replica was removed</param>
        public ReplicaCreatedOrRemovedEventArgs(RobViewReplica robviewReplica, bool created)
        {
            // ReplicaId stays null when built this way unless it is set later through the internal
            // setter.
            m_robViewReplica = robviewReplica;
            m_created = created;
        }

        /// <summary>
        /// The Replica ID of the replica which was created/removed
        /// </summary>
        public string ReplicaId
        {
            get { return m_replicaId; }
            // The internal setters let code in this assembly change the values after construction;
            // outside code can only read them.
            internal set { m_replicaId = value; }
        }

        /// <summary>
        /// True if the replica was created, false if the replica was removed.
        /// </summary>
        public bool Created
        {
            get { return m_created; }
            internal set { m_created = value; }
        }

        /// <summary>
        /// The robview replica which was created, removed.
        /// </summary>
        public RobViewReplica RobViewReplica
        {
            get { return m_robViewReplica; }
            internal set { m_robViewReplica = value; }
        }
    }
}
