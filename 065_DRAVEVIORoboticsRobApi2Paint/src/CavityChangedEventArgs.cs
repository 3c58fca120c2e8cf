/*
 * Carries a cavity sequence to changed-event handlers and stores the given sequence itself rather
 * than a copy.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.RobApi2.Parser;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
	public class CavityChangedEventArgs : System.EventArgs
	{
		private IEnumerable<CavityItem> _cavities;

		public CavityChangedEventArgs(IEnumerable<CavityItem> cavities)
		{
			this._cavities = cavities;
		}

		public IEnumerable<CavityItem> Cavities { get => _cavities; }
	}
}
