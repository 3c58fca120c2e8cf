using System;
using System.Collections.Generic;

namespace Internal
{
    /// <summary>
    /// Browse the controller system
    /// </summary>
    public interface IObjectBrowserAdapter : IDisposable
    {
        /// <summary>
        /// Get children
        /// </summary>
        /// <returns>The children</returns>
        List<string> GetChildren();
    }
}
