using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process
{
	/// <summary>
	/// The type indexer returns the first process assignable to the given type, in list order. It
	/// returns null when nothing matches.
	/// </summary>
	public sealed class Processes : List<IProcess>
	{
		/// <summary>
		///     Searches the list for a spray process of a specific type.
		/// </summary>
		/// <param name="process">Impelemted Type to search for</param>
		/// <returns>A spray process if no match is found returns null.</returns>
		public IProcess this[Type process]
		{
			get
			{
				foreach (IProcess i in this)
				{
					if (process.IsAssignableFrom(i.GetType()))
					{
						return i;
					}
				}
				return null;
			}
		}
	}
}
