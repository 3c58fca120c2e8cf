using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.Robotics.Internal
{
    /// <summary>
    /// This interface defines a way to get the next level of the hierarchy of a adapter in the
    /// Robot Application Builder system.
    /// </summary>
    /// 
    /// <example>If track->trackmotion->tool_rob1->tcp1 is the adapter "tcp1", and track->trackmotion
    /// is the current adapter, for which objectPath() is called then this method returns tool_rob1
    /// (the direct child of track->motion)</example>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
    public interface IObjectBrowserAdapter : System.IDisposable
    {
        /// <summary>
        /// Return the name of its child adapters. 
        /// </summary>
        /// <returns>The names of the child adapters.</returns>
        List<string> GetChildren();
    }
}
