using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Action;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.UI;
using Xunit;

namespace PluginApi.Tests
{
    /// <summary>A tag whose value the test sets, built on the servers' own tag base.</summary>
    class TestTag : ServerTagBase
    {
        public TestTag(string name, object value) : base(name) { _value = value; }
        public override object Value { get { return _value; } set { _value = value; } }
        public override string Unit => "";
        public override TagQuality Quality => TagQuality.Good;
        public override void SetValueNoChangeLogEntry(object value) { _value = value; }
    }

    /// <summary>A data source on a user screen, as the screen's server groups are.</summary>
    class TestDataSource : Component, IDataSource
    {
        public event DataUpdateEventHandler OnDataUpdate;
        public event TagListChangeEventHandler OnTagListChanged;
        public string Name { get; set; }
        public IGroupDescriptor MetaData => null;
        public uint UpdateRate => 100;
        public IDataServerTag[] Tags { get; set; }
        public bool Ready => true;
        public void QueueGuiWork(Action work) => work();
        public IDataServerTag GetTag(string name) => Array.Find(Tags, t => t.Name == name);
        public IDataServerTag GetTag(string name, CancellationToken token) => GetTag(name);
        public void Update(params IDataServerTag[] tags) { Tags = tags; OnDataUpdate?.Invoke(this, tags); }
    }

    /// <summary>The trigger engine: rules set up in the editor, saved with the screen, run on data updates.</summary>
    public class TriggerTests
    {
        static Trigger NewTrigger(TriggerFormController editor, string tag, string op, object value, Color color)
        {
            var action = (ChangePropertyAction)editor.CreateAction("Change BackColor");
            action.ActionValue = color;
            var oper = editor.GetOperator(op);
            oper.TriggerValue = value;
            return new Trigger(tag, oper, action);
        }

        /// <summary>A screen with a data source and a lamp control whose triggers went through save and load.</summary>
        static (ControlBase lamp, TestDataSource source) LoadScreen(Func<TriggerFormController, IEnumerable<Trigger>> rules)
        {
            var screen = new ControlBase { Name = "Screen" };
            var source = new TestDataSource { Name = "Signals" };
            screen.ComponentsContainer.Add(source);
            var lamp = new ControlBase { Name = "Lamp", BackColor = Color.Gray };
            screen.Controls.Add(lamp);

            var editor = new TriggerFormController();
            editor.Databind(lamp, new TriggerList(), new List<IDataSource> { source });
            var edited = new TriggerList { DataSourceName = "Signals" };
            foreach (var t in rules(editor)) edited.Add(t);

            var converter = TypeDescriptor.GetConverter(typeof(TriggerList));
            string saved = converter.ConvertToInvariantString(edited);
            lamp.Triggers = (TriggerList)converter.ConvertFromInvariantString(saved);
            lamp.UserScreenLoadFinished();
            return (lamp, source);
        }

        [Fact]
        public void ASignalRuleChangesTheControlAndRestoresItWhenNoLongerTrue()
        {
            var (lamp, source) = LoadScreen(e => new[] { NewTrigger(e, "Pump.Running", "==", 1, Color.Red) });

            source.Update(new TestTag("Pump.Running", 1), new TestTag("Other", 1));
            Assert.Equal(Color.Red, lamp.BackColor);

            source.Update(new TestTag("Pump.Running", 0));
            Assert.Equal(Color.Gray, lamp.BackColor);
        }

        [Fact]
        public void ATrueRuleWinsOverAFalseRuleOnTheSameProperty()
        {
            var (lamp, source) = LoadScreen(e => new[]
            {
                NewTrigger(e, "Level", ">", 0, Color.Green),
                NewTrigger(e, "Level", ">", 5, Color.Blue),
            });

            source.Update(new TestTag("Level", 9));
            Assert.Equal(Color.Blue, lamp.BackColor);    // both true: the last rule is applied last

            source.Update(new TestTag("Level", 3));
            Assert.Equal(Color.Green, lamp.BackColor);   // the later false rule's restore does not undo the true one
        }

        [Theory]
        [InlineData("10", ">", 9, true)]          // numbers compare as numbers, not as text
        [InlineData(2.5, "<", "10", true)]
        [InlineData(true, "==", "1", true)]       // booleans count as 0 and 1
        [InlineData("True", "==", 1, true)]
        [InlineData("Idle", "!=", "Idle", false)] // text compares as text
        [InlineData(null, "==", "0", false)]
        public void OperatorsCompareTheTagValueWithTheTriggerValue(object tagValue, string op, object triggerValue, bool expected)
        {
            var oper = new TriggerFormController().GetOperator(op);
            oper.TriggerValue = triggerValue;
            Assert.Equal(expected, oper.IsTrue(new TestTag("T", tagValue)));
        }
    }
}
