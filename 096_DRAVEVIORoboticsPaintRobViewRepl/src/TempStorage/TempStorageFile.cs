/*
 * A temp-storage file built on File, passing true as the base constructor's last argument, that
 * adds a description and a notify-when-online flag. The first constructor reads both values from
 * the owning ReplicaTempStorage; the second takes the description directly and leaves the flag
 * false. Setting NotifyOnReplicaOnline writes both values back through SetTempStorageInfo.
 * TempStorageFileInfo is the XML-attribute record of those two values.
 */
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica.TempStorage
{
    internal class TempStorageFile : File, ITempStorageFile
    {
        private string m_description;
        /// <summary>
        /// False unless loaded from stored info or set through NotifyOnReplicaOnline.
        /// </summary>
        private bool m_needNotify;

        public TempStorageFile(DRAVEVIO.Robotics.Paint.IO.FileSystem.FileSystemInfo fileSystemInfo, IReplicaBase robViewReplica, string replicaId)
            : base(fileSystemInfo, robViewReplica, replicaId, true)
        {
            LoadTempStorageInfo();
        }

        public TempStorageFile(DRAVEVIO.Robotics.Paint.IO.FileSystem.FileSystemInfo fileSystemInfo, IReplicaBase robViewReplica, string description, string replicaId)
            : base(fileSystemInfo, robViewReplica, replicaId, true)
        {
            m_description = description;
        }

        private ReplicaTempStorage TempStorage
        {
            // Null when the IReplicaBase given to the constructor is not a ReplicaTempStorage, and
            // the members that use it need that type.
            get { return _robViewReplica as ReplicaTempStorage; }
        }

        private void LoadTempStorageInfo()
        {
            TempStorageFileInfo tempStorageInfo = TempStorage.GetTempStorageInfo(this);
            // With no stored info, the description stays null and the flag false.
            if (tempStorageInfo != null)
            {
                m_description = tempStorageInfo.Description;
                m_needNotify = tempStorageInfo.NeedNotify;
            }
        }

        public bool NeedNotify
        {
            // Read-only view of the same flag that NotifyOnReplicaOnline sets.
            get { return m_needNotify; }
        }

        public string Description
        {
            get { return m_description; }
        }

        public bool NotifyOnReplicaOnline
        {
            get { return m_needNotify; }
            set
            {
                m_needNotify = value;
                // Stores the current description together with the new flag, so the description
                // already held is written back with it.
                TempStorage.SetTempStorageInfo(this, m_description, m_needNotify);
            }
        }
    }

    /// <summary>
    /// This class represents temp storage file info.
    /// </summary>
    public class TempStorageFileInfo
    {
        private string m_description;
        private bool m_needNotify;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TempStorageFileInfo() { }

        /// <summary>
        /// Creates a temp storage file info.
        /// </summary> 
        /// <param name="description">Description of the temp storage file.</param> 
        /// <param name="needNotify">Notify the user when the replica gets online.</param>
        public TempStorageFileInfo(string description, bool needNotify)
        {
            m_description = description;
            m_needNotify = needNotify;
        }

        /// <summary>
        /// Notify the user when the replica gets online.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public bool NeedNotify
        {
            get { return m_needNotify; }
            set { m_needNotify = value; }
        }

        /// <summary>
        /// Temp storage file description.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }
    }
}
