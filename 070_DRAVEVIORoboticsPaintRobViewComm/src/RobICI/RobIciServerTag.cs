/*
 * Wraps one library signal as a host tag, reading value, unit and quality from it on demand and
 * writing straight to it. After SubscribeBulk, each signal change becomes one timestamped data
 * change.
 */
using RobICI.NET;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System.Collections.Generic;
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Communication.RobICI
{
	public class RobIciServerTag : ServerTagBase
	{
		private Signal sig;
		private RobIciServerGroup robIciServerGroup;
		private RobIciConnection _robIciConnection;

        internal RobIciServerTag(Signal sig, RobIciServerGroup robIciServerGroup, RobIciConnection robIciConnection):base(sig.Path)
		{
			this.sig = sig;
			this.robIciServerGroup = robIciServerGroup;
			this._robIciConnection = robIciConnection;
		}

		public override object Value
		{
			get => sig.Value;
            set => sig.Value = value;
        }

		public override string Unit => sig.Unit;

		public override TagQuality Quality
		{
			get
			{
				// Any signal quality other than Good is reported as Bad.
				return sig.Quality == SignalQuality.Good ? TagQuality.Good : TagQuality.Bad;
			}
		}

		public override void SubscribeBulk()
		{
			sig.Changed += Sig_Changed;

		}

		public override void UnSubscribeBulk()
		{
			sig.Changed -= Sig_Changed;
		}

		private void Sig_Changed(object sender, SignalChanged e)
		{
			// ToFileTime gives UTC ticks of 100 ns; OR with 1 sets the lowest bit, so 1000 becomes
			// 1001 and 1001 stays, and FromFileTime turns it back into local time.
			long filetime = e.DateTimeTimeStamp.ToFileTime() | 1;
			var dataChanges = new List<DataChange>();
			dataChanges.Add(new DataChange(DateTime.FromFileTime(filetime), e.Value));
			FireDataBulkChanged(dataChanges);
		}

		public override void SetValueNoChangeLogEntry(object value)
		{
		}
	}
}
