/*
 * A List that can also find items by a string key: each lookup scans the list and compares every
 * item's ToString() with the key, returning the default value when none matches.
 */
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer
{
	public class KeyList<Value> : List<Value>
	{
		public KeyList()
		{
		}

		public KeyList(KeyList<Value> copy) : base(copy)
		{
		}

		public bool ContainsKey(string key)
		{
			foreach (Value v in this)
			{
				if (v.ToString() == key)
				{
					return true;
				}
			}
			return false;
		}

		public Value this[string key]
		{
			get
			{
				foreach (Value v in this)
				{
					if (v.ToString() == key)
					{
						return v;
					}
				}
				return default(Value);
			}
		}
	}
}
