using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data
{
    /// <summary>
    /// Nodes used in ISignalDataSource
    /// </summary>
    public interface IDataNode
    {
        /// <summary>
        /// The sub children of this node
        /// </summary>
        IList<IDataNode> Children { get; }

        /// <summary>
        /// The value representing this node, if not null
        /// </summary>
        object Value { get;  }
    }
}
