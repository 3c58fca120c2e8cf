using System;


namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
	/// <summary>
	/// DataValueChangedEventHandler delegate.
	/// </summary>
    [Obsolete("No longer supported")]
    public delegate void DataValueChangedEventHandler(Object sender, DataValueChangedEventArgs e);

    /// <summary>
    /// Rapid change resolve event handle; user on Ref-variables.
    /// </summary>
    public delegate IRapidData RapidDataResolveEventHandler(Object sender, ResolveEventArgs e);

    /// <summary>
    /// ExecutionStatusChangedEventHandler delegate.
    /// </summary>
    [Obsolete("No longer supported")]
    public delegate void ExecutionStatusChangedEventHandler(Object sender, ExecutionStatusChangedEventArgs e);

    /// <summary>
    /// Inserts a data node.
    /// </summary>
    internal delegate void InsertDelegate(DataNode value);

    /// <summary>
    /// Writes a value to a string builder.
    /// </summary>
    internal delegate void ToStringDelegate(System.Text.StringBuilder sb);

    /// <summary>
    /// UIInstructionEventHandler delegate.
    /// </summary>
    public delegate void UIInstructionEventHandler(Object sender, UIInstructionEventArgs e);
}
