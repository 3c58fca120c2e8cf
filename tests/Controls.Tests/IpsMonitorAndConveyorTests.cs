using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.Controls;
using DRAVEVIO.Robotics.Paint.RobView.Controls.Conveyor;
using DRAVEVIO.Robotics.Paint.RobView.Controls.ProtoTypes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using Moq;
using Xunit;
using CurveView = DRAVEVIO.Robotics.Paint.RobView.Controls.IPSCurveView.IPSCurveView;

namespace Controls.Tests
{
    /// <summary>The IPS monitor's device pages and the conveyor prototype's object list.</summary>
    public class IpsMonitorAndConveyorTests
    {
        static Mock<IDataServerTag> Tag(string name, object value, string unit)
        {
            var tag = new Mock<IDataServerTag>();
            tag.SetupGet(t => t.Name).Returns(name);
            tag.SetupProperty(t => t.Value, value);
            tag.SetupGet(t => t.Unit).Returns(unit);
            tag.Setup(t => t.ValueToString()).Returns(() => System.Convert.ToString(tag.Object.Value, System.Globalization.CultureInfo.CurrentCulture));
            return tag;
        }

        [Fact]
        public void DevicePageListsTheGroupsTagsAndWritesAnEditedValue()
        {
            var server = new Mock<IDataServer>();
            server.SetupGet(s => s.DataProgId).Returns("DRAVEVIO.IPS.OPC.Server");
            var flow = Tag("Ips.Device.A1Fluid.Param.Flow", 120.0, "ccm");
            var group = new Mock<IDataServerGroup>();
            group.SetupGet(g => g.TagList).Returns(new[] { flow.Object, Tag("Ips.Device.A1Fluid.Signal.Actual", 3.5, "bar").Object });

            using (var page = new DeviceParam())
            {
                page.Databind(group.Object, server.Object, "A1Fluid");
                var grid = page.Controls.OfType<DataGridView>().Single();

                // Names are the device and the last part of the tag; values and units as the tags give them.
                Assert.Equal(new[] { "A1Fluid.Flow", "A1Fluid.Actual" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
                Assert.Equal("ccm", grid.Rows[0].Cells[2].Value);

                grid.Rows[0].Cells[1].Value = (150.5).ToString(System.Globalization.CultureInfo.CurrentCulture);
                typeof(DataGridView).GetMethod("OnCellEndEdit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(grid, new object[] { new DataGridViewCellEventArgs(1, 0) });
                Assert.Equal(150.5, flow.Object.Value);

                // Unbinding empties the page.
                page.Databind(null, null, null);
                Assert.Equal(0, grid.Rows.Count);
            }
        }

        [Fact]
        public void ConveyorObjectsAreEditedAsCopiesAndStoredAsScreenText()
        {
            var item = new ConveyorObjectData { Header = "Car", PositionSignal = "Pos", Signal1 = "Color", SignalHeader1 = "Colour", Width = 80, Background = Color.Red, Style = ConveyorObjectStyle.ImageBelowText };
            using (var editor = new ConveyorObjectEditorForm())
            {
                editor.Databind(new List<ConveyorObjectData> { item.Copy() }, null);
                editor.AddItem();
                editor.MoveSelected(-1);
                List<ConveyorObjectData> edited = editor.GetItems();
                Assert.Equal(new[] { "Empty", "Car" }, edited.Select(o => o.ToString()));
                editor.RemoveSelected();
                Assert.Equal("Car", editor.GetItems().Single().Header);
            }

            var converter = new ConveyorObjectDataConverter();
            string text = (string)converter.ConvertTo(null, null, new List<ConveyorObjectData> { item }, typeof(string));
            var back = ((List<ConveyorObjectData>)converter.ConvertFrom(null, null, text)).Single();
            Assert.Equal(new object[] { "Car", "Pos", "Color", "Colour", 80, Color.Red.ToArgb(), ConveyorObjectStyle.ImageBelowText },
                         new object[] { back.Header, back.PositionSignal, back.Signal1, back.SignalHeader1, back.Width, back.Background.ToArgb(), back.Style });
            // A record with fewer than the eight leading fields is refused.
            Assert.Throws<System.IndexOutOfRangeException>(() => converter.ConvertFrom(null, null, "Car;Pos|"));
        }

        [Fact]
        public void ConveyorObjectNamesWithSeparatorsComeBackAsStored()
        {
            var item = new ConveyorObjectData { Header = "Car;Body|1", PositionSignal = @"Pos\", Signal1 = @"C:\Color", Width = 80 };
            var converter = new ConveyorObjectDataConverter();
            string text = (string)converter.ConvertTo(null, null, new List<ConveyorObjectData> { item }, typeof(string));
            var back = ((List<ConveyorObjectData>)converter.ConvertFrom(null, null, text)).Single();
            Assert.Equal(new object[] { "Car;Body|1", @"Pos\", @"C:\Color", 80 }, new object[] { back.Header, back.PositionSignal, back.Signal1, back.Width });
            // Names without separators are written as before.
            Assert.StartsWith(@"Car;Pos;C:\Color;Colour;", (string)converter.ConvertTo(null, null, new List<ConveyorObjectData> { new ConveyorObjectData { Header = "Car", PositionSignal = "Pos", Signal1 = @"C:\Color", SignalHeader1 = "Colour" } }, typeof(string)));
        }

        [Fact]
        public void CellComboBoxWritesAFirstChoiceOfZeroToItsArgument()
        {
            IRobView previous = RobView.API;
            RobView.API = new Mock<IRobView> { DefaultValue = DefaultValue.Mock }.Object;
            try
            {
                using (var group = new CellGroup())
                using (var box = new CellComboBox { CellGroup = group, ArgumentNumber = PaintCommandsArgs.Arg2 })
                {
                    box.Items = new List<CellComboBoxItem> { new CellComboBoxItem("Off", 0), new CellComboBoxItem("On", 1) };
                    var arg = group.GetArg(2);
                    arg.InternalValue = 5;
                    box.InitPlugin();
                    for (int i = 0; i < 500 && box.IsInitializing; i++)
                    {
                        Thread.Sleep(10);
                        Application.DoEvents();
                    }

                    // The operator picks "Off": the argument follows the list.
                    box.Controls.OfType<ComboBox>().Single().SelectedIndex = 0;
                    Assert.Equal(0, arg.InternalValue);
                }
            }
            finally
            {
                RobView.API = previous;
            }
        }

        [Fact]
        public void CurveViewKeepsOnlyTheNewMachinesDeviceSubscribedWhenTheMachineChangesDuringTheDeviceLookup()
        {
            var lookingUpA = new ManualResetEvent(false);
            var subscribedA = new ManualResetEvent(false);
            var subscribed = new Dictionary<string, int> { { "A", 0 }, { "B", 0 } };
            Mock<IMachine> Machine(string name)
            {
                var curve = new Mock<ICurve>();
                curve.SetupGet(c => c.CalPoints).Returns(new List<float>());
                curve.SetupGet(c => c.DynPoints).Returns(new List<float>());
                curve.SetupAdd(c => c.CurveChanged += It.IsAny<CurveChangedDelegate>()).Callback(() => { subscribed[name]++; if (name == "A") subscribedA.Set(); });
                curve.SetupRemove(c => c.CurveChanged -= It.IsAny<CurveChangedDelegate>()).Callback(() => subscribed[name]--);
                var device = new Mock<IDevice>();
                device.SetupGet(d => d.Name).Returns("Fluid");
                device.SetupGet(d => d.Curve).Returns(curve.Object);
                var machine = new Mock<IMachine>();
                machine.SetupGet(m => m.Name).Returns(name);
                // A's devices take a second to arrive, and B's lookup waits until A's device is subscribed.
                machine.SetupGet(m => m.IPS.Devices).Returns(() =>
                {
                    if (name == "A") { lookingUpA.Set(); Thread.Sleep(1000); } else subscribedA.WaitOne(5000);
                    return new List<IDevice> { device.Object };
                });
                return machine;
            }

            using (var view = new CurveView { Device = "Fluid" })
            {
                var select = typeof(CurveView).GetMethod("_machineSelector_SelectedChangedEvent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                select.Invoke(view, new object[] { null, new MachineSelectorEventArgs(Machine("A").Object) });
                Assert.True(lookingUpA.WaitOne(5000));
                select.Invoke(view, new object[] { null, new MachineSelectorEventArgs(Machine("B").Object) });

                for (int i = 0; i < 100 && view.Header != "Fluid - B"; i++) Thread.Sleep(50);
                Assert.Equal("Fluid - B", view.Header);
                Assert.Equal(0, subscribed["A"]);
                Assert.Equal(1, subscribed["B"]);
            }
        }

        [Fact]
        public void CurveViewRefreshesTheLimitsWhenALimitChangesOnADeviceWithoutAWarningLimit()
        {
            SignalChangedDelegate absChanged = null;
            var rel = new Mock<IParameter>();
            rel.SetupProperty(p => p.Value, 5.0);
            var abs = new Mock<IParameter>();
            abs.SetupProperty(p => p.Value, 2.0);
            abs.SetupAdd(p => p.ValueChanged += It.IsAny<SignalChangedDelegate>()).Callback<SignalChangedDelegate>(h => absChanged = h);
            var device = new Mock<IDevice>();
            device.SetupGet(d => d.Name).Returns("Fluid");
            device.SetupGet(d => d.Curve.CalPoints).Returns(new List<float>());
            device.SetupGet(d => d.Curve.DynPoints).Returns(new List<float>());
            device.Setup(d => d.FindParameterByName("CompRelLim")).Returns(rel.Object);
            device.Setup(d => d.FindParameterByName("CompAbsLim")).Returns(abs.Object);
            var machine = new Mock<IMachine>();
            machine.SetupGet(m => m.Name).Returns("A");
            machine.SetupGet(m => m.IPS.Devices).Returns(new List<IDevice> { device.Object });

            using (var view = new CurveView { Device = "Fluid" })
            {
                typeof(CurveView).GetMethod("_machineSelector_SelectedChangedEvent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(view, new object[] { null, new MachineSelectorEventArgs(machine.Object) });
                for (int i = 0; i < 100 && view.Header != "Fluid - A"; i++) Thread.Sleep(50);
                Assert.NotNull(absChanged);

                // The IPS gives the limits as doubles; the device has no CompWarnLim.
                abs.Object.Value = 3.0;
                absChanged(abs.Object);
                Assert.Equal(3f, view.IPSCurves[0].AbsLimit.Value);
                Assert.Equal(5f, view.IPSCurves[0].RelLimit.Value);
            }
        }

        [Fact]
        public void CurveViewKeepsItsAxisRangeWhileItsCurvesHaveNoPoints()
        {
            using (var view = new CurveView { Width = 300, Height = 200 })
            using (var bitmap = new Bitmap(300, 200))
            {
                // A device whose curve arrays are still empty.
                view.AddCurve(new DRAVEVIO.Robotics.Paint.RobView.Controls.IPSCurveView.IPSCurve());
                view.DrawToBitmap(bitmap, new Rectangle(0, 0, 300, 200));
                Assert.Equal(new[] { 0.0, 1.0, 0.0, 1.0 }, new[] { view.XMin, view.XMax, view.YMin, view.YMax });
            }
        }
    }
}
