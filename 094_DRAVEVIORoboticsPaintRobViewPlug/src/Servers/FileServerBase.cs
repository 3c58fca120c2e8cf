/*
 * Abstract file server that registers as ServerTypes.FileServer and keeps a root and an optional
 * replica; the FileService is left to subclasses. Disposal goes through ServerBase, which frees
 * the image and calls the abstract Dispose(bool).
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers
{
    public abstract class FileServerBase : ServerBase, IFileServer
    {
        IReplica m_Replica;
        string m_Root;

        /// <summary>
        /// Server type is fixed to FileServer; root is stored as given.
        /// </summary>
        public FileServerBase(string protocol, string name, string node, string root) : base(ServerTypes.FileServer, protocol,  name, node)
        {
            m_Root = root;
        }

        public string Root
        {
            get
            {
                return m_Root;
            }
        }

        /// <summary>
        /// Null until a caller assigns a replica.
        /// </summary>
        public IReplica Replica
        {
            get
            {
                return m_Replica;
            }
            set
            {
                m_Replica = value;
            }
        }

        public abstract FileService FileService { get; }

        /// <summary>
        /// Hides ServerBase.Dispose and calls it, so the image is released and Dispose(true) runs;
        /// concrete subclasses must still implement Dispose(bool).
        /// </summary>
        public virtual void Dispose()
        {
            base.Dispose();
        }
    }
}
