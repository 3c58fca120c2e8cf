using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Custom;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using Moq;

namespace Controls.Tests
{
    /// <summary>A server tag whose value the server (the test) sets and screens may write.</summary>
    class TestTag : ServerTagBase
    {
        public TestTag(string name) : base(name) { }
        public override object Value { get { return _value; } set { _value = value; FireDataChanged(); } }
        public override string Unit => "";
        public override TagQuality Quality => TagQuality.Good;
        public override void SetValueNoChangeLogEntry(object value) { _value = value; }
    }

    /// <summary>A server's tag group, on the servers' own group base; Publish is one refresh.</summary>
    class TestGroup : DataServerGroupBase
    {
        private readonly List<IDataServerTag> _tags = new List<IDataServerTag>();
        private readonly Func<string, TestTag> _tagByName;
        public TestGroup(string name, Func<string, TestTag> tagByName) { Name = name; _tagByName = tagByName; }
        public override string Name { get; }
        public override bool Active { get; set; }
        public override uint UpdateRate { get; set; }
        public override IDataServerTag[] TagList => _tags.ToArray();
        public override IDataServerTag AddTag(string name) { var t = _tagByName(name); _tags.Add(t); return t; }
        public override bool RemoveTag(IDataServerTag tag) => _tags.Remove(tag);
        public override bool RemoveAllTags() { _tags.Clear(); return true; }
        public void Publish() { if (Active) FireOnGroupDataUpdate(); }
    }

    /// <summary>
    /// The host (012) as the screens see it: a plant structure holding one data server
    /// ("Srv") whose tags the test owns.
    /// </summary>
    class TestPlant
    {
        public readonly Dictionary<string, TestTag> Tags = new Dictionary<string, TestTag>();
        public readonly List<TestGroup> Groups = new List<TestGroup>();
        private readonly List<IDataServer> _servers = new List<IDataServer>();

        public TestPlant()
        {
            AddServer("Srv");
            var plant = new Mock<IPlantStructure>();
            plant.Setup(p => p.GetAllElements<IDataServer>()).Returns(() => { lock (_servers) return new List<IDataServer>(_servers); });
            plant.Setup(p => p.GetAllElements<IMachine>()).Returns(new List<IMachine>());
            plant.Setup(p => p.Path).Returns("");
            var host = new Mock<IRobView>();
            host.Setup(h => h.PlantStructure).Returns(plant.Object);
            host.Setup(h => h.UAS).Returns(new Mock<IUAS>().Object);
            host.Setup(h => h.UserPlugins).Returns(new Mock<IUserPlugins>().Object);
            host.Setup(h => h.DataPath).Returns(AppDomain.CurrentDomain.BaseDirectory);
            RobView.API = host.Object;
        }

        /// <summary>Adds a data server, e.g. one that comes up after the screen was set up.</summary>
        public void AddServer(string name)
        {
            var server = new Mock<IDataServer>();
            server.Setup(s => s.Name).Returns(name);
            server.As<IMachineElement>().Setup(s => s.Name).Returns(name); // the global tag list finds it by name
            server.Setup(s => s.AddServerGroup(It.IsAny<string>())).Returns((string n) =>
            {
                var g = new TestGroup(n, Tag);
                lock (Groups) Groups.Add(g);
                return g;
            });
            lock (_servers) _servers.Add(server.Object);
        }

        public TestTag Tag(string name)
        {
            lock (Tags)
            {
                if (!Tags.TryGetValue(name, out var t))
                    Tags[name] = t = new TestTag(name);
                return t;
            }
        }

        public void Publish()
        {
            lock (Groups) foreach (var g in Groups) g.Publish();
        }
    }
}
