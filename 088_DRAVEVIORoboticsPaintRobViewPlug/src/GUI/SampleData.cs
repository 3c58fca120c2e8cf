/*
 * Provides design-time sample data. DemoData builds a controller mock with sixteen fake items,
 * eight each for Robot1 and Robot2, with grouping on. LcmItem gives one fake item. The mocks hide
 * base members with new rather than overriding them, so code that holds a ControllerVm or
 * LcmDeviceVm reference still reaches the base members.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.GUI
{
	public class SampleData
	{
		public static ControllerVm DemoData
		{
			get
			{
				var controller1 = new ControllerVmMock()
				{
					iitems = new ObservableCollection<LcmDeviceVm>()
					{
						new LcmDeviceVmMock("Robot1"),
						new LcmDeviceVmMock("Robot1"),
						new LcmDeviceVmMock("Robot1"),
						new LcmDeviceVmMock("Robot1"),
						new LcmDeviceVmMock("Robot1"),
						new LcmDeviceVmMock("Robot1"),
						new LcmDeviceVmMock("Robot1"),
						new LcmDeviceVmMock("Robot1"),

						new LcmDeviceVmMock("Robot2"),
						new LcmDeviceVmMock("Robot2"),
						new LcmDeviceVmMock("Robot2"),
						new LcmDeviceVmMock("Robot2"),
						new LcmDeviceVmMock("Robot2"),
						new LcmDeviceVmMock("Robot2"),
						new LcmDeviceVmMock("Robot2"),
						new LcmDeviceVmMock("Robot2")
					},
					GroupByMachine = true
				};

				var l = controller1.ItemsFiltered;

				// This sets the mock's own EmptyList, because the static type of controller1 is
				// ControllerVmMock.
				controller1.EmptyList = false;

				return controller1;
			}
		}

        public static LcmDeviceVm LcmItem
		{
			get
			{
				// Each read returns a new mock and advances the shared counter, so item names keep
				// rising across calls.
				return new LcmDeviceVmMock("Robot1");
			}
		}
	}

	class ControllerVmMock
		: ControllerVm
	{
		/// <summary>
		/// Holds the backing items for the mock view, filled by the object initializer in DemoData.
		/// </summary>
		public ObservableCollection<LcmDeviceVm> iitems = new ObservableCollection<LcmDeviceVm>();

		public new ListCollectionView ItemsFiltered
		{
			get
			{
				// Each read builds a new view over iitems.
				var result = new ListCollectionView(iitems);

				// Grouping on MachineName puts the Robot1 and Robot2 items under separate group
				// headers.
				if (GroupByMachine)
					result.GroupDescriptions.Add(new PropertyGroupDescription("MachineName"));

				return result;
			}
		}
		public new bool EmptyList { get; set; }

		public new bool GroupByMachine { get; set; }
	}

	class LcmDeviceVmMock
		: LcmDeviceVm
	{
		private string name;
		/// <summary>
		/// Alarm and online are each drawn once per instance, true about half the time, and then
		/// stay fixed. Total, Limit, UpdateCounter and PercentageUsed instead draw a new value on
		/// every read.
		/// </summary>
		private bool isAlarm = random.NextDouble() > 0.5;
		private bool isOnline = random.NextDouble() > 0.5;

		static int count = 1;

		static Random random = new Random();

		public LcmDeviceVmMock(string robotName)
			: base(null)
		{
			MachineName = robotName;
			// count is incremented before the parity test. The first mock, "Test 1", sees count 2
			// and gets A1Atom, and "Test 2" sees 3 and gets A1Shape.
			this.name = "Test " + (count++).ToString();

			if (count % 2 == 0)
				DeviceName = "A1Atom";
			else
				DeviceName = "A1Shape";
		}

		public new string Name
		{
			get { return name; }
		}

		public new string MachineName { get; set; }

		public new string DeviceName { get; set; }

		public new DateTime Created
		{
			get { return DateTime.Now; }
		}

		public new DateTime LastUpdated
		{
			get { return DateTime.Now; }
		}

		public new double Total
		{
			// The value is a random double below 5,000,000 on each read, in place of the base's
			// formatted string.
			get { return random.NextDouble() * 5000000; }
		}

		public new string Mode
		{
			get { return "Cycle, zero"; }
		}

		public new double Limit
		{
			get { return random.NextDouble() * 50000; }
		}

		public new bool IsAlarm
		{
			get { return isAlarm; }
		}

		public new bool IsOnline
		{
			get { return isOnline; }
		}
		public new int UpdateCounter
		{
			get { return (int)(random.NextDouble() * 50000); }
		}

		public new double PercentageUsed
		{
			get { return random.NextDouble() * 100; }
		}
	}
}
