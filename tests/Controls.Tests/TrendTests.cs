using System;
using System.Drawing;
using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Controls.Trend;
using DRAVEVIO.Robotics.Paint.RobView.Controls;
using DRAVEVIO.Robotics.Paint.RobView.Controls.UserScreen;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System.Windows.Forms;
using Moq;
using Xunit;

namespace Controls.Tests
{
    /// <summary>Trend recording: device signals sampled into the trend, setups saved and loaded.</summary>
    public class TrendTests
    {
        const string FlowTag = "Bell1.ObjectModel.A1Fluid.Flow";
        const string SpeedTag = "Bell1.ObjectModel.A1Atom.Speed";

        static IDataServer Server(TestGroup[] trendGroup, System.Collections.Generic.Dictionary<string, TestTag> tags)
        {
            var server = new Mock<IDataServer>();
            server.Setup(s => s.DataProgId).Returns("IPS");
            server.Setup(s => s.AddServerGroup(It.IsAny<string>())).Returns((string n) =>
                trendGroup[0] = new TestGroup(n, name => tags.TryGetValue(name, out var t) ? t : tags[name] = new TestTag(name)));
            return server.Object;
        }

        static GraphSignalSetup SetupShowingFlow()
        {
            var setup = new GraphSignalSetup();
            setup.Axes.Add(new AnalogAxis("A", 0, 10, true));
            setup.Signals.Add(new AnalogSignal("A1Fluid.Flow") { AxisLabel = "A", Color = Color.Red, Show = true });
            return setup;
        }

        [Fact]
        public void ASignalOfTheSetupIsSubscribedAndSampledIntoTheTrend()
        {
            var tags = new System.Collections.Generic.Dictionary<string, TestTag>();
            var trendGroup = new TestGroup[1];
            IDataServer server = Server(trendGroup, tags);
            var deviceGroup = new TestGroup("Bell1.Signals", n => tags[n] = new TestTag(n));
            deviceGroup.AddTag(FlowTag);
            deviceGroup.AddTag(SpeedTag);

            using (var trend = new DeviceTrend())
            {
                trend.SetNewSignalGroup(deviceGroup, SetupShowingFlow(), server);

                AnalogDocument document = trend.Controls.OfType<SplitContainer>().Single().Panel2.Controls.OfType<AnalogGraph>().Single().AnalogDocument;
                AnalogSignal flow = document.Signals.Single(s => s.Name == "A1Fluid.Flow");
                AnalogSignal speed = document.Signals.Single(s => s.Name == "A1Atom.Speed");
                // The setup's signal is shown on its axis in its colour, and only its tag is
                // taken into the trend's own group.
                Assert.True(flow.Show);
                Assert.Equal("A", flow.Axis.Label);
                Assert.Equal(Color.Red.ToArgb(), flow.Color.ToArgb());
                Assert.False(speed.Show);
                Assert.Equal(new[] { FlowTag }, trendGroup[0].TagList.Select(t => t.Name));

                tags[FlowTag].Value = 42.5;
                tags[SpeedTag].Value = 7;
                Assert.Equal(42.5, flow.CurrentValue);
                Assert.Null(speed.CurrentSample);

                // The auto-scaled axis grows past the sample.
                Assert.True(flow.Axis.AutoScaleAxis());
                Assert.True(flow.Axis.Max > 42.5);

                // Hiding the signal drops its tag from the trend group.
                flow.Show = false;
                Assert.Empty(trendGroup[0].TagList);
            }
        }

        [Fact]
        public void ASetupSavedUnderANameIsListedForItsDeviceAndLoadsBack()
        {
            var document = new AnalogDocument();
            var axis = new AnalogAxis("B", -5, 20);
            document.AddAxis(axis);
            document.AddSignal(new AnalogSignal("A1Fluid.Flow") { Axis = axis, Color = Color.Blue, Show = true });
            document.AddSignalToFilter("A1HV.Voltage");
            string controlPath = Path.GetDirectoryName(typeof(DeviceTrend).Assembly.Location);

            var save = new SaveTrendSetupForm();
            save.DataBind(controlPath, new DeviceTrendSetup(document.SignalFilter, document), "Bell9");
            save.SetupName = "a/b";
            Assert.False(save.Save());
            save.SetupName = "Night shift";
            Assert.True(save.Save());

            var load = new LoadTrendSetupForm();
            load.DataBind("Bell9");
            Assert.Contains("Night shift", load.SetupNames.Cast<string>());
            load.DataBind("Bell10");
            Assert.DoesNotContain("Night shift", load.SetupNames.Cast<string>());
            load.DataBind("Bell9");
            load.SelectedSetupName = "Night shift";

            DeviceTrendSetup loaded = DeviceTrendSetup.Load(controlPath, load.SelectedFileName);
            Assert.Equal(new[] { "A1HV.Voltage" }, loaded.SignalFilter);
            AnalogAxis loadedAxis = Assert.Single(loaded.GraphSignalSetup.Axes);
            Assert.Equal(("B", -5.0, 20.0), (loadedAxis.Label, loadedAxis.Min, loadedAxis.Max));
            AnalogSignal signal = Assert.Single(loaded.GraphSignalSetup.Signals);
            Assert.Equal(("A1Fluid.Flow", "B", true), (signal.Name, signal.AxisLabel, signal.Show));
            Assert.Equal(Color.Blue.ToArgb(), signal.Color.ToArgb());
        }

        [Fact]
        public void AScreenKeepsItsTrendSetupAsTextAndAMissingSetupFileGivesAnEmptySetup()
        {
            var setup = new TrendSetup(Path.GetTempPath(), "ctl2-no-such-setup", "trend1");
            Assert.Empty(setup.DeviceTrendSetup.SignalFilter);
            setup.DeviceTrendSetup.SignalFilter.Add("A1Atom.Speed");

            var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(TrendSetup));
            string text = converter.ConvertToInvariantString(setup);
            var back = (TrendSetup)converter.ConvertFromInvariantString(text);
            Assert.Equal(new[] { "A1Atom.Speed" }, back.DeviceTrendSetup.SignalFilter);
        }
    }
}
