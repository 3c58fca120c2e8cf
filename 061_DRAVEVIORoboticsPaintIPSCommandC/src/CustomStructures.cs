namespace DRAVEVIO.Robotics.Paint.IPS.CommandClient
{
	/// <summary>
	/// Signature shared by the connection and readiness events; the sender is the object whose
	/// state changed.
	/// </summary>
	public delegate void ChangedEventHandler<TSender>(TSender sender);

	/// <summary>
	/// delegate used for custom polling function (started by UserCommandClient.AddPollHandler())
	/// </summary>
	public delegate void PollEventHandler();

}
