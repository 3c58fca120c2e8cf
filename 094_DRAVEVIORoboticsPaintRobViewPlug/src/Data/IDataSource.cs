using System;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data
{
    /// <summary>
    /// The delegate for the tag list change event
    /// </summary>
    /// <param name="sender">The sender of the event</param>
    /// <param name="newTagList">The tags just added</param>
    public delegate void TagListChangeEventHandler(IDataSource sender, IDataServerTag[] newTagList);
    /// <summary>
    /// The delegate for the data update event
    /// </summary>
    /// <param name="sender">The sender of the event</param>
    /// <param name="newValue">The updated tags and their new values</param>
    public delegate void DataUpdateEventHandler(IDataSource sender, IDataServerTag[] newValue);

    /// <summary>
    /// Represents a generic data source, typically implemented on top of a IDataServer
    /// </summary>
    public interface IDataSource
    {
        /// <summary>
        /// The event that is triggered when the underlying data in IDataSource changes
        /// </summary>
        event DataUpdateEventHandler OnDataUpdate;

        /// <summary>
        /// Triggered when there is a change of subscribed tags
        /// </summary>
        event TagListChangeEventHandler OnTagListChanged;

        /// <summary>
        /// Meta data for this IDataSource, may be null if not defined
        /// </summary>
        IGroupDescriptor MetaData { get; }

        /// <summary>
        /// The name of the data source, can be anything
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The update rate of the tags, 0 = no updates
        /// </summary>
        uint UpdateRate { get; }

        /// <summary>
        /// Return the IDataServerTag given by the name
        /// </summary>
        IDataServerTag[] Tags { get; }

        /// <summary>
        /// Returns whether the LP have been generated or not
        /// </summary>
        bool Ready { get; }

        /// <summary>
        /// Queues some work to be executed inside the GUI thread and returns instantly
        /// </summary>
        /// <param name="work">Some work to be executed</param>
        void QueueGuiWork(Action work);

        /// <summary>
        /// Method retrieves a tag by name
        /// </summary>
        /// <param name="name">Name of tag to retrieve</param>
        /// <returns>The tag</returns>
        IDataServerTag GetTag(string name);

        /// <summary>
        /// Method retrieves a tag by name with optional cancellation token
        /// </summary>
        /// <param name="name">Name of tag to retrieve</param>
        /// <param name="token">To stop task if robot controller is connecting</param>
        /// <returns>The tag</returns>
        IDataServerTag GetTag(string name, CancellationToken token);
    }
}
