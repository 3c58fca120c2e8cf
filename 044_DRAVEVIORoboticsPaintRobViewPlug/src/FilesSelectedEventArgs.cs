using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool
{
    /// <summary>
    /// The temporary storage files checked in a view, and the machine whose replicas hold them.
    /// </summary>
    public class FilesSelectedEventArgs : EventArgs
    {
        public FilesSelectedEventArgs(List<ITempStorageFile> files, IMachine machine)
        {
            Files = files;
            Machine = machine;
        }

        public List<ITempStorageFile> Files { get; }

        public IMachine Machine { get; }
    }
}
