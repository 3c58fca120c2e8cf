using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations.Infrastructure;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;
using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Model;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using Moq;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using System.Reflection;
using System.Xml;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using Xunit;
using Alarms = Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Migrations;
using OSpace = System.Data.Metadata.Edm;
using Rfid = DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.Migrations;

namespace Database.Tests
{
    /// <summary>The object-context models and the EF migrations' target models of issue 16, without a server.</summary>
    public class DatabaseModelTests
    {
        // EF's configuration takes the job tests' provider-version hook only before its first use.
        static DatabaseModelTests() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DatabaseJobTests).TypeHandle);

        // Signal logger job: the model parts GetEntities names are embedded and map onto the create
        // scripts' tables (Mono's System.Data.Entity has no schema files to read them, EF6 reads the
        // same versions), and the entity classes with their relationships match the model.
        [Fact]
        public void SignalLog_EntitiesMetadataLoads()
        {
            Assembly assembly = typeof(SignalLog5Entities).Assembly;
            XmlReader[] Part(string ext) => new[] { XmlReader.Create(assembly.GetManifestResourceStream("SignalLog5." + ext)) };
            var edm = new EdmItemCollection(Part("csdl"));
            var mapping = new StorageMappingItemCollection(edm, new StoreItemCollection(Part("ssdl")), Part("msl"));
            var errors = new List<EdmSchemaError>();
            mapping.GenerateViews(errors);
            Assert.Empty(errors);

            var objects = new OSpace.ObjectItemCollection();
            objects.LoadFromAssembly(assembly);
            foreach (StructuralType type in edm.GetItems<EntityType>().Cast<StructuralType>().Concat(edm.GetItems<AssociationType>()))
            {
                Assert.Equal(type.Members.Select(m => m.Name).OrderBy(n => n), objects.GetItems<OSpace.StructuralType>().Single(o => o.Name == type.Name).Members.Select(m => m.Name).OrderBy(n => n));
            }
            var log = new Log();
            log.Signal.Add(new Signal { Name = "Speed@Robot1" });
            Assert.Same(log, log.Signal.Single().Log.Single());
        }

        // Alarm center and RFID jobs: each migration's target model loads, so the migrator can give
        // a new database its tables (the migrations' own tables are in it).
        [Fact]
        public void Migrations_TargetsLoad()
        {
            var migrations = new Dictionary<Type[], string[]>
            {
                [new[] { typeof(Alarms.initial), typeof(Alarms.SignalNameToDescription), typeof(Alarms.UserToAlarmEvent), typeof(Alarms.PlantName) }] = new[] { "AlarmDescriptions", "AlarmEvents" },
                [new[] { typeof(Rfid.initial), typeof(Rfid.raw) }] = new[] { "RfidEntries", "RawEntries", "RfidEntryLastSeens" },
            };
            foreach (var migration in migrations)
            {
                foreach (Type type in migration.Key)
                {
                    using (var zip = new GZipStream(new MemoryStream(Convert.FromBase64String(((IMigrationMetadata)Activator.CreateInstance(type)).Target)), CompressionMode.Decompress))
                    {
                        Assert.Equal(migration.Value, XDocument.Load(zip).Descendants().Where(e => e.Name.LocalName == "EntitySet" && e.Attribute("Table") != null).Select(e => (string)e.Attribute("Table")));
                    }
                }
            }
        }

        // Alarm center job: without a database the alarm manager starts and shows the database
        // error as an alarm instead of failing, also when the migrator fails. The probe's
        // InvalidOperationException that sends a database to the migrator (EF's "model has
        // changed") needs a server: the host's first read of the setting raises it here.
        [Fact]
        public void AlarmManager_StartsWithoutDatabase()
        {
            string plant = Path.Combine(Path.GetTempPath(), "Database.Tests.Plant");
            Directory.CreateDirectory(Path.Combine(plant, "Cell"));
            var host = new Mock<IRobView>();
            int reads = 0;
            host.Setup(h => h.Config.GetUserDataSetting("AlarmConnectionString")).Returns(() => reads++ == 0 ? throw new InvalidOperationException() : "Data Source=127.0.0.1,1;Initial Catalog=AlarmHistory;Connect Timeout=1");
            host.Setup(h => h.PlantStructure.Path).Returns(plant);
            host.Setup(h => h.PlantStructure.GetAllElements<IMachine>()).Returns(new IMachine[0]);
            typeof(RobView).GetProperty("API").SetValue(null, host.Object);

            try
            {
                var alarms = (List<IAlarm>)typeof(AlarmManager).GetProperty("Alarms", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AlarmManager.Instance);
                Assert.Equal("AlarmCenterDatabaseError", alarms.Single().Name);
            }
            finally
            {
                typeof(RobView).GetProperty("API").SetValue(null, null);
            }
        }
    }
}
