using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS
{
    /// <summary>
    /// Represents an IBrushDevice delegate for IBrushDevice change event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="brushTable"></param>
    /// <param name="changeType"></param>
    public delegate void BrushTableChangeDelegate(IBrushDevice sender, IBrushTable brushTable, FileChangedType changeType);

    /// <summary>
    /// Represents a paint brush device 
    /// </summary>
    public interface IBrushDevice
    {
        /// <summary>
        /// Delegate that is invoked when a brush table bad been changed
        /// </summary>
        event BrushTableChangeDelegate OnBrushTableChanged;

        /// <summary>
        /// Raised when the brush files have been loaded.
        /// </summary>
        event System.EventHandler OnBrushFilesLoaded;

        /// <summary>
        /// The brush tables are kept as files in a folder.
        /// </summary>
        bool FolderMode { get; }

        /// <summary>
        /// The brush tables in the replica are not used.
        /// </summary>
        bool IgnoreBrushInReplica { get; }

        /// <summary>
        /// The brush table with the given number, or null.
        /// </summary>
        IBrushTable GetBrushTable(int tableNumber);

        /// <summary>
        /// The name of the brush device
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The available channels of this brush device
        /// </summary>
        IList<IBrushChannel> Channels { get; }

        /// <summary>
        /// Gets the available brush tables
        /// </summary>
        IList<IBrushTable> BrushTables { get; }

        /// <summary>
        /// Creates a new IBrushTable in the IPS 
        /// </summary>
        /// <param name="brushes">Amount of brushes</param>
        /// <param name="tableNumber">The table number</param>
        /// <returns>IBrushTable or null if brush table could not be created</returns>
        IBrushTable CreateBrushTable(int brushes, int tableNumber);

        /// <summary>
        /// Deletes an IBrushTable from the IPS
        /// </summary>
        /// <param name="brushTable">The brush table to delete</param>
        /// <returns>true if brushTable could be deleted, false otherwise</returns>
        bool DeleteBrushTable(IBrushTable brushTable);

        /// <summary>
        /// Refreshes the BrushTable, Sync with the IPS main module
        /// </summary>
        void RefreshTables();
    }
}
