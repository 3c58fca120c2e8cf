using System;

namespace DRAVEVIO.Robotics.Internal
{
    /// <summary>
    /// This interface defines a standard way to access and synchronize to a specific adapter in the Robot Application Builder system.
    /// It usually implies a polling from the client side, however it's up to the specific adapter to decide the details of the protocol.
    /// </summary>
	[CLSCompliant(false)]
    public interface IDataAdapter : IDisposable
    {
        /// <summary>
        /// Gets data from the adapter.
        /// </summary>
        /// <returns>The data obtained.</returns>
        string Get();

        /// <summary>
        /// Sets data to the adapter.
        /// </summary>
        /// <param name="value">The data to set</param>
        void Set(string value);

        /// <summary>
        /// Subscribe to changes, calling the specified handler on change.
        /// Note that the underlying implementation may choose to use a combination of subscription and polling
        /// to determine if the adapter has changed.
        /// </summary>
        /// <returns>the subscription token.</returns>
		uint Subscribe(Url fullSymbolUrl, object sender, EventHandler handler, bool priority);
    }
}
