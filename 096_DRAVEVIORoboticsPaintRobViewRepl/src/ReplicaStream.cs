/*
 * Buffers the writes for one replica file in memory. On Flush or Close it passes the whole stream
 * to the replica's Save under the file's path, and skips the save when nothing has been written
 * since the last one.
 */
using System.IO;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica
{
    public class ReplicaStream : MemoryStream
    {
        File m_file;
        IReplicaBase m_replica;
        /// <summary>
        /// Starts true, so the first Flush or Close saves the stream even if nothing was ever
        /// written.
        /// </summary>
        bool m_needFlush = true;

        internal ReplicaStream(IReplicaBase replica, File file)
        {
            m_file = file;
            m_replica = replica;
        }

        public override void Flush()
        {
            this.SaveToReplica();
            base.Flush();
        }

        public override void Close()
        {
            // The save must come before base.Close because a closed MemoryStream can no longer be
            // read.
            this.SaveToReplica();
            base.Close();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void SaveToReplica()
        {
            if (m_needFlush)
            {
                m_replica.Save(m_file.Path, this);
                m_needFlush = false;
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            m_needFlush = true;
            base.Write(buffer, offset, count);
        }

        public override void WriteByte(byte value)
        {
            m_needFlush = true;
            base.WriteByte(value);
        }
    }
}
