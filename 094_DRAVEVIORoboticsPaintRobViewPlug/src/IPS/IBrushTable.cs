using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS
{
    /// <summary>
    /// Represents an IBrushTable
    /// </summary>
    public interface IBrushTable
    {
        /// <summary>
        /// Flag that tells if any changes have been made to the brush table
        /// </summary>
        bool IsDirty { get; }

        /// <summary>
        /// Amount of channels in the brush table
        /// </summary>
        int Channels { get; }

        /// <summary>
        /// The name of the brush table
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The number of the brush table
        /// </summary>
        int Number { get; }

        /// <summary>
        /// The brushes in this table
        /// </summary>
        IList<IBrush> Brushes { get; }

        /// <summary>
        /// Adds a new IBrush to the table, 
        /// It is not synchronized with the IPS until Save is executed
        /// </summary>
        /// <returns>An IBrush</returns>
        IBrush AddBrush();

        /// <summary>
        /// Save the brush table back to the IPS if no changes has been made
        /// </summary>
        /// <returns>true if successfully saved, false otherwise</returns>
        bool Save();

        /// <summary>
        /// Save the brush table to a Stream
        /// </summary>
        /// <param name="stream">The Stream to save to</param>
        /// <returns>true if successfully saved, false otherwise</returns>
        bool SaveAs(System.IO.Stream stream);

        /// <summary>
        /// Load a brush table from a Stream
        /// </summary>
        /// <param name="stream">The stream to load from</param>
        /// <returns>True if succesfuly loaded, false otherwise</returns>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        bool Load(System.IO.Stream stream);

        /// <summary>
        /// Sync the IBrushTable to the IPS, i.e. unsaved changes are reverted
        /// </summary>
        /// <returns>True if succesfuly loaded, false otherwise</returns>
        bool Load();

        /// <summary>
        /// Removes a brush from the IBrushTable
        /// </summary>
        /// <param name="brush">The IBrush to remove</param>
        void Remove(IBrush brush);
    }
}
