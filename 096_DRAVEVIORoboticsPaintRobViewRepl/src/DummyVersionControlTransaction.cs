/*
 * A version-control transaction built over a new, empty replica list, whose commit calls, with or
 * without a comment, do nothing.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica
{
    internal class DummyVersionControlTransaction : VersionControlTransaction
    {
        public DummyVersionControlTransaction()
            : base(new List<IReplica>())
        {
        }

        public override void CommitTransaction()
        {
        }

        /// <summary>
        /// The comment is discarded and nothing is committed.
        /// </summary>
        public override void CommitTransaction(string comment)
        {
        }
    }
}
