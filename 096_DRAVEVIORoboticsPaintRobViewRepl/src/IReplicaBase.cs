/*
 * Declares the replica contract used by this code: save and fetch file streams by path, expose a
 * cache identifier, and report file changes.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica
{
    interface IReplicaBase
    {
        event EventHandler<FileChangedEventArgs> FileChanged;

        void Save(string path, Stream stream);

        Stream Get(string path);

        string CacheId { get; }
    }
}
