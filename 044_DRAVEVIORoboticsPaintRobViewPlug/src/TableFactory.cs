/*
 * Builds DataTables that list temporary-storage files, either for one replica or for all replicas
 * a machine exposes: its controller, its IPS and each file server. Each row starts with Sync set
 * to false and carries the file object itself in the Tag column, next to its path, description and
 * NotifyOnReplicaOnline flag. The two GetTable overloads use the same column order except for the
 * second column, which holds the file name for a single replica and a replica-kind label for a
 * machine.
 */
using System.Collections.Generic;

using System.Data;
using System.IO;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;


namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool
{
    internal class TableFactory
    {

        public TableFactory() { }

        /// <summary>
        /// Searches the whole temp-storage tree from an empty root with the "*.*" pattern. Name
        /// comes from Path.GetFileName, so a path of "a/b/job.txt" gives "job.txt".
        /// </summary>
        internal static DataTable GetTable(IReplica replica)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Sync", typeof(bool));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Path", typeof(string));
            table.Columns.Add("Description", typeof(string));
            table.Columns.Add("Tag", typeof(ITempStorageFile));

            table.Columns.Add("NotifyOnReplicaOnline", typeof(bool));

            IList<ITempStorageFile> list = replica.TempStorage.GetFiles("", "*.*", SearchOption.AllDirectories);
            foreach (ITempStorageFile file in list)
            {
                table.Rows.Add(new object[] {false,
                            Path.GetFileName(file.Path),
                            file.Path,
                            file.Description,
                            file,
                            file.NotifyOnReplicaOnline});

            }

            return table;
        }
      
        
        /// <summary>
        /// Returned as object although it is a DataTable. Rows come from the controller first, then
        /// IPS, then file servers in the order of machine.Servers.
        /// </summary>
        internal static object GetTable(IMachine machine)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Sync", typeof(bool));
            table.Columns.Add("Replica", typeof(string));
            table.Columns.Add("Path", typeof(string));
            table.Columns.Add("Description", typeof(string));
            table.Columns.Add("Tag", typeof(ITempStorageFile));
            table.Columns.Add("NotifyOnReplicaOnline", typeof(bool));
            
            
            AddFilesToTable(table, machine.Controller.Replica, "CONTROLLER");
            AddFilesToTable(table, machine.IPS.Replica, "IPS");
            IFileServer myServer;
            foreach (IServer server in machine.Servers)
            {
                // Servers that are not IFileServer give null from the cast and are skipped.
                myServer = server as IFileServer;
                if (myServer != null)
                    AddFilesToTable(table, myServer.Replica, "SERVER");
            }

            return table;
        }

        private static void AddFilesToTable(DataTable table, IReplica replica, string replicaType)
        {
            IList<ITempStorageFile> list = replica.TempStorage.GetFiles("", "*.*", SearchOption.AllDirectories);
            foreach (ITempStorageFile file in list)
            {
                // Values are placed by position, so their order must match the caller's columns:
                // Sync, Replica, Path, Description, Tag, NotifyOnReplicaOnline.
                table.Rows.Add(new object[] {false,
                            replicaType,
                            file.Path,
                            file.Description,
                            file,
                            file.NotifyOnReplicaOnline});

            }
        }
    }
}
