using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process
{
	/// <summary>
	/// The type indexer returns the first option whose runtime type is assignable to the given
	/// type, so subclasses match too. It returns null when nothing matches.
	/// </summary>
	public sealed class Options : List<IOption>
	{
		/// <summary>
		///     Indexer that returns the (first) option of the specified type.
		/// </summary>
		/// <param name="option">Option category of option to be found.</param>
		/// <returns>@DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.IOption if found, else null</returns>
		public IOption this[Type option]
		{
			get
			{
				foreach (IOption i in this)
				{
					if (option.IsAssignableFrom(i.GetType()))
					{
						return i;
					}
				}
				return null;
			}
		}
	}
}
