/*
 * Remove finds the first button whose Server is the given instance by reference, removes only that
 * one and returns it. It returns null when no button matches.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls
{
	public class IPSRadioButtonCollection : List<IpsRadioButton>
	{


		#region - Methods -

		public IpsRadioButton Remove(IDataServer server)
		{
			IpsRadioButton result = null;

			for (int i = 0; i < Count; i++)
			{
				if (this[i].Server == server)
				{
					result = this[i];
					RemoveAt(i);
					break;
				}
			}

			return result;
		}
		#endregion

	}
}
