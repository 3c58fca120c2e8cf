using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data
{
    /// <summary>
    /// The meta descriptor for a data source
    /// </summary>
    public interface IGroupDescriptor
    {
        /// <summary>
        /// The update rate in ms
        /// </summary>
        int UpdateRate { get; }

        /// <summary>
        /// All the tags that are available
        /// </summary>
        IList<string> Tags { get; }
    }
}
