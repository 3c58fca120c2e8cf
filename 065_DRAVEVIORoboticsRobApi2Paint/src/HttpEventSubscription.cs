namespace DRAVEVIO.Robotics.RobApi2.Paint
{
	/// <summary>
	/// Subscription data object
	/// </summary>
	internal class HttpEventSubscription
	{
		/// <summary>
		/// Mmediate (0)/low (1)/medium (2)/high (3)
		/// </summary>
		public string Priority { get; internal set; } = "1";

		/// <summary>
		/// Can create only internally
		/// </summary>
		/// <param name="url"></param>
		/// <param name="handler"></param>
		internal HttpEventSubscription(string url, HtmlEventHandler handler)
		{
			// Group is left unset until SetSubscriptionGroup is called.
			Handler = handler;
			Url = url;
		}

		public string Url { get; private set; }

		/// <summary>
		/// Subscription group id, this id is associated with (immediate/low/medium/high)
		/// </summary>
		public string Group { get; private set; }

		internal HtmlEventHandler Handler { get; private set; }

		/// <summary>
		/// Group is assigned after construction, once it is known.
		/// </summary>
		internal void SetSubscriptionGroup(string group)
		{
			Group = group;
		}
	}
}
