using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Action;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.UI;
using Xunit;

namespace PluginApi.Tests
{
    /// <summary>A click event of a screen control, bound when the screen has loaded.</summary>
    public class ClickEventTests
    {
        static void Raise(Control control, string handler)
        {
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { System.EventArgs.Empty });
            Application.DoEvents();
        }

        [Fact]
        public void ADoubleClickEventRunsItsActionOnTheDoubleClickOnly()
        {
            using (var screen = new Form())
            {
                var lamp = new ControlBase { Name = "Lamp", BackColor = Color.Gray };
                screen.Controls.Add(lamp);
                screen.Show();
                var editor = new TriggerFormController();
                editor.Databind(lamp, new TriggerList(), new List<IDataSource>());
                var action = (ChangePropertyAction)editor.CreateAction("Change BackColor");
                action.ActionValue = Color.Red;
                new Event(action, "DOUBLECLICK").Databind(lamp, new EventList());
                Application.DoEvents();

                // A double click raises Click, then DoubleClick.
                Raise(lamp, "OnClick");
                Assert.Equal(Color.Gray, lamp.BackColor);
                Raise(lamp, "OnDoubleClick");
                Assert.Equal(Color.Red, lamp.BackColor);
            }
        }
    }
}
