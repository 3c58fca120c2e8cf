using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Security;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Action;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.UI;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using DRAVEVIO.Robotics.Paint.RobView.Controls.DataServerGroup;
using DRAVEVIO.Robotics.Paint.Controls.CalreLin;
using DRAVEVIO.Robotics.Paint.RobView.Controls.CalreLin;
using DRAVEVIO.Robotics.Paint.RobView.Controls.SignalSetter;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens;
using DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens.GlobalServerGroup;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens.Host;
using Moq;
using Xunit;

namespace Controls.Tests
{
    /// <summary>
    /// The user-screen runner (093 UserScreenRunForm, as 012 starts it for a stand-alone screen):
    /// it reads a screen file, builds its controls and data sources, and the controls show and
    /// write the values of the server's tags.
    /// </summary>
    public class UserScreenTests
    {
        static string Obj(Type type, string props) =>
            $"<Object Type=\"{type.AssemblyQualifiedName}\">{props}</Object>";

        /// <summary>The designer's trigger editor: BackColor turns red while Speed is above 50.</summary>
        static string SpeedAlarmRule()
        {
            var editor = new TriggerFormController();
            editor.Databind(new ControlBase(), new TriggerList(), new List<IDataSource> { new DataServerGroup { Name = "Signals" } });
            var action = (ChangePropertyAction)editor.CreateAction("Change BackColor");
            action.ActionValue = Color.Red;
            var oper = editor.GetOperator(">");
            oper.TriggerValue = 50;
            var rules = new TriggerList { DataSourceName = "Signals" };
            rules.Add(new Trigger("Speed", oper, action));
            return SecurityElement.Escape(TypeDescriptor.GetConverter(typeof(TriggerList)).ConvertToInvariantString(rules));
        }

        /// <summary>A screen as the designer saves it: a data server group and two controls bound to it.</summary>
        static string WriteScreen(string objects = null)
        {
            string xml = "<UserScreens><Screen><Property Name=\"Screen1\" /><Objects>" + objects +
                (objects != null ? "" :
                Obj(typeof(DataServerGroup), "<Property Name=\"Signals\" /><Property GroupDescriptor=\"50|Speed@Srv;Pump.Running@Srv;Pump.Start@Srv|\" />") +
                Obj(typeof(SignalSetter), "<Property Name=\"Speed\" /><Reference DataSource=\"Signals\" /><Property Signal=\"Speed@Srv\" /><Property ValueDecimals=\"1\" />" +
                    $"<Property Triggers=\"{SpeedAlarmRule()}\" />") +
                Obj(typeof(CalreLin), "<Property Name=\"Pump\" /><Reference DataSource=\"Signals\" /><Property LampSignal=\"Pump.Running@Srv\" />" +
                    "<Property ButtonSignal=\"Pump.Start@Srv\" />")) +
                "</Objects></Screen></UserScreens>";
            string dir = Path.Combine(Path.GetDirectoryName(typeof(UserScreens).Assembly.Location), "Projects");
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "Screen1.xml");
            File.WriteAllText(file, xml);
            return file;
        }

        static void WaitFor(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Application.DoEvents();
                Assert.True(watch.ElapsedMilliseconds < 10000, "timed out waiting for " + what);
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>Raises a control's input event as the window would.</summary>
        static void Invoke(Control control, string method, EventArgs e) =>
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });

        [Fact]
        public void RunnerLoadsAScreenWhoseControlsShowAndWriteTagValuesAndRunItsTriggers()
        {
            var plant = new TestPlant();
            plant.Tag("Speed").Value = 12.34;
            plant.Tag("Pump.Running").Value = 1;

            using (var form = new UserScreenRunForm())
            {
                var handle = form.Handle;
                form.SetFile(WriteScreen());
                WaitFor(() => form.Controls.OfType<ScreenRootControl>().Any(), "the screen");
                var root = form.Controls.OfType<ScreenRootControl>().Single();
                var setter = root.Controls.OfType<SignalSetter>().Single();
                var button = root.Controls.OfType<CalreLin>().Single();
                var lamp = button.Controls.OfType<CalreLin1>().Single();
                TextBox text = setter.Controls.OfType<TextBox>().Single();

                // The group subscribes the tags at the server once the screen is shown.
                WaitFor(() => { plant.Publish(); return text.Text == "12.3"; }, "the value");
                WaitFor(() => { plant.Publish(); return lamp.LampOn; }, "the lamp");
                plant.Tag("Pump.Running").Value = 0;
                WaitFor(() => { plant.Publish(); return !lamp.LampOn; }, "the lamp off");

                // Pressing the button writes its pressed value, releasing it the released one.
                var press = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
                Invoke(lamp, "OnMouseDown", press);
                Assert.Equal("1", plant.Tag("Pump.Start").Value);
                Invoke(lamp, "OnMouseUp", press);
                Assert.Equal("0", plant.Tag("Pump.Start").Value);

                // The operator types a value and presses Enter: it is written to the tag.
                Invoke(text, "OnKeyDown", new KeyEventArgs(Keys.D5));
                text.Text = "56.7";
                Invoke(text, "OnKeyDown", new KeyEventArgs(Keys.Return));
                Assert.Equal("56.7", plant.Tag("Speed").Value);

                // The screen's trigger rule acts on the control once the new value arrives.
                Color before = setter.BackColor;
                Assert.NotEqual(Color.Red, before);
                WaitFor(() => { plant.Publish(); return setter.BackColor == Color.Red; }, "the trigger");
                plant.Tag("Speed").Value = 20.0;
                WaitFor(() => { plant.Publish(); return setter.BackColor == before; }, "the trigger to restore");
            }
        }

        /// <summary>
        /// A group over two servers, where the server of its first tag comes up only after the
        /// second server's tags were subscribed: the group keeps looking and subscribes it then.
        /// </summary>
        [Fact]
        public void AGroupSubscribesTheTagsOfAServerThatComesUpLater()
        {
            var plant = new TestPlant();
            using (var group = new DataServerGroup { Name = "Signals" })
            {
                group.GroupDescriptor = new GroupDescriptor(50, new List<string> { "Flow@Late", "Speed@Srv" });
                WaitFor(() => group.Tags[1] != null, "the tag of the server that is up");
                plant.AddServer("Late");
                WaitFor(() => group.Tags[0] != null, "the tag of the server that came up later");
                Assert.Equal("Flow", group.Tags[0].Name);
            }
        }

        /// <summary>
        /// A screen whose control is bound to the global tag list (081) through GlobalServerGroup,
        /// which the designer's toolbox offers by its [ControlInfo]: it shows a tag of a plant's server.
        /// </summary>
        [Fact]
        public void ScreenOnTheGlobalServerGroupShowsATagOfThePlantsServer()
        {
            var plant = new TestPlant();
            Assert.Equal("GlobalServerGroup", typeof(GlobalServerGroup).GetCustomAttribute<ControlInfo>().ControlName);
            plant.Tag("Flow").Value = 42.5;
            var mapping = new GlobalMapping();
            mapping.ServerInfos.Add(new ServerInfo("s", "Srv"));
            mapping.MappingTagInfos.Add(new MappingTagInfo("GFlow", "Flow", "s", "Fast"));
            GlobalTaglist.Instance.Save(mapping);
            using (var form = new UserScreenRunForm())
            {
                var handle = form.Handle;
                form.SetFile(WriteScreen(Obj(typeof(GlobalServerGroup), "<Property Name=\"GlobalServerGroup\" />") +
                    Obj(typeof(SignalSetter), "<Property Name=\"Flow\" /><Reference DataSource=\"GlobalServerGroup\" /><Property Signal=\"GFlow\" />")));
                WaitFor(() => form.Controls.OfType<ScreenRootControl>().Any(), "the screen");
                TextBox text = form.Controls.OfType<ScreenRootControl>().Single().Controls.OfType<SignalSetter>().Single().Controls.OfType<TextBox>().Single();
                WaitFor(() => { plant.Publish(); return text.Text.StartsWith("42"); }, "the value");
            }
        }

        /// <summary>A screen file opened in the designer (093 View and its BasicHostLoader); returns the view.</summary>
        static object OpenInDesigner(string file, DesignSurface surface, out BasicHostLoader loader)
        {
            Type type = typeof(UserScreens).Assembly.GetType("DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens.View");
            object view = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { null, file, null }, null);
            loader = (BasicHostLoader)type.GetProperty("BasicHostLoader", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
            surface.BeginLoad(loader);
            return view;
        }

        /// <summary>
        /// A screen changed in the designer and saved while the user plug-in list cannot be
        /// written: the file keeps the screen's controls instead of losing them.
        /// </summary>
        [Fact]
        public void AScreenWhoseRebuildFailsOnSaveKeepsItsControls()
        {
            new TestPlant();
            string file = WriteScreen(Obj(typeof(Label), "<Property Name=\"Title\" />"));
            Mock.Get(RobView.API.UserPlugins).Setup(p => p.Remove(It.IsAny<string>())).Throws(new UnauthorizedAccessException("UserPlugins.xml is read-only"));
            using (var surface = new DesignSurface())
            {
                object view = OpenInDesigner(file, surface, out _);
                Label title = ((IDesignerHost)surface.GetService(typeof(IDesignerHost))).Container.Components.OfType<Label>().Single();
                TypeDescriptor.GetProperties(title)["Text"].SetValue(title, "Pump 1");
                view.GetType().GetMethod("Save", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, null);
            }
            Assert.Contains("Title", XDocument.Load(file).Descendants("Object").Elements("Property").Select(p => (string)p.Attribute("Name")));
        }

        /// <summary>The designer's loader saving a screen to a folder that is gone tells its caller.</summary>
        [Fact]
        public void TheLoaderTellsItsCallerWhenTheScreenFileCannotBeWritten()
        {
            new TestPlant();
            string file = WriteScreen();
            using (var surface = new DesignSurface())
            {
                OpenInDesigner(file, surface, out BasicHostLoader loader);
                typeof(BasicHostLoader).GetProperty("ViewFileName", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(loader, Path.Combine(Path.GetDirectoryName(file), "Gone", "Screen1.xml"));
                var error = Assert.Throws<TargetInvocationException>(() => typeof(BasicHostLoader).GetMethod("Save", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(loader, null));
                Assert.IsAssignableFrom<IOException>(error.InnerException);
            }
        }

        /// <summary>
        /// A user-screen project (093 Project, as the plug-in loads and saves it): saved after
        /// loading, its file keeps the project's name beside its screen.
        /// </summary>
        [Fact]
        public void AProjectSavedAfterLoadingKeepsItsName()
        {
            string file = Path.Combine(Path.GetDirectoryName(WriteScreen("")), "Line1.usp");
            File.WriteAllText(file, "<UserScreens><Project Name=\"Line1\"><Screen FileName=\"Screen1.xml\" ViewAccessCategory=\"Category_1\" /></Project></UserScreens>");
            Type type = typeof(UserScreens).Assembly.GetType("DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens.Project");
            object project = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { file, null }, null);
            type.GetMethod("Load", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(project, null);
            type.GetMethod("Save", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(project, null);

            XElement saved = XDocument.Load(file).Root.Element("Project");
            Assert.Equal("Line1", (string)saved.Attribute("Name"));
            Assert.Equal("Screen1.xml", (string)saved.Element("Screen").Attribute("FileName"));
        }
    }
}
