using System;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;

namespace Internal
{
    /// <summary>
    /// The interface for accessing the controller system data. 
    /// </summary>
    [CLSCompliant(false)]
    public interface IDataAdapter : IDisposable
    {
        /// <summary>
        /// Get the value of the data adapter.
        /// </summary>
        string Get();

        /// <summary>
        /// Set the value of the data adapter.
        /// </summary>
        /// <param name="value">The value to be setted.</param>
        /// <param name="log">Write to log or not.</param>
        void Set(string value, bool log);

        /// <summary>
        /// Subscribe to changes.
        /// </summary>
        /// <param name="fullSymbolUrl">The URL of the symbol to subscribe to.</param>
        /// <param name="sender">The sender.</param>
        /// <param name="handler">The callback method to be invoked.</param>
        /// <param name="priority">The priority of the callback.</param>
        /// <returns>Identity of the subscription. Use this identity when unsubscribing.</returns>
        uint Subscribe(DRAVEVIO.Robotics.Url fullSymbolUrl, object sender, EventHandler handler, EventPriority priority);
    }
}
