using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.Entity.Migrations.Model;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;
using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Data;
using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Model;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid;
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
    /// <summary>The object-context models and the EF migrations' target models, without a server.</summary>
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

        private static string Column(string name, string type, bool nullable) => name + ":" + type + (nullable ? "?" : "");

        // Alarm center and RFID jobs: a new database, taken through the migrations in the
        // migrator's order, ends with the tables and columns of the entities, and the last
        // migration's target (the model the migrator holds the context's against) has the
        // entities' properties too.
        [Fact]
        public void Migrations_EndWithTheEntitiesColumns()
        {
            var migrations = new Dictionary<Type, Type[]>
            {
                [typeof(AlarmContext)] = new[] { typeof(Alarms.initial), typeof(Alarms.SignalNameToDescription), typeof(Alarms.UserToAlarmEvent), typeof(Alarms.PlantName), typeof(Alarms.EntityColumns) },
                [typeof(RfidContext)] = new[] { typeof(Rfid.initial), typeof(Rfid.raw), typeof(Rfid.EntityColumns) },
            };
            PropertyInfo operations = typeof(DbMigration).GetProperty("Operations", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (var context in migrations)
            {
                var tables = new Dictionary<string, Dictionary<string, string>>();
                XDocument target = null;
                foreach (DbMigration migration in context.Value.Select(t => (DbMigration)Activator.CreateInstance(t)).OrderBy(m => ((IMigrationMetadata)m).Id))
                {
                    migration.Up();
                    foreach (MigrationOperation operation in (IEnumerable<MigrationOperation>)operations.GetValue(migration))
                    {
                        if (operation is CreateTableOperation create) tables[create.Name] = create.Columns.ToDictionary(c => c.Name, c => Column(c.Name, c.Type.ToString(), c.IsNullable != false));
                        if (operation is AddColumnOperation add) tables[add.Table].Add(add.Column.Name, Column(add.Column.Name, add.Column.Type.ToString(), add.Column.IsNullable != false));
                        if (operation is DropColumnOperation drop) Assert.True(tables[drop.Table].Remove(drop.Name));
                    }
                    using (var zip = new GZipStream(new MemoryStream(Convert.FromBase64String(((IMigrationMetadata)migration).Target)), CompressionMode.Decompress))
                    {
                        target = XDocument.Load(zip);
                    }
                }
                foreach (Type entity in context.Key.GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)).Select(p => p.PropertyType.GetGenericArguments()[0]))
                {
                    var expected = entity.GetProperties().Where(p => p.CanWrite && !p.IsDefined(typeof(NotMappedAttribute)))
                        .Select(p => Column(p.Name, (Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType).Name, !p.PropertyType.IsValueType || Nullable.GetUnderlyingType(p.PropertyType) != null)).OrderBy(c => c);
                    XElement type = target.Descendants().Single(e => e.Name.LocalName == "EntityType" && e.Name.NamespaceName.EndsWith("/edm") && (string)e.Attribute("Name") == entity.Name);
                    string table = "dbo." + (string)target.Descendants().Single(e => e.Name.LocalName == "EntitySet" && (string)e.Attribute("Name") == entity.Name && e.Attribute("Table") != null).Attribute("Table");
                    Assert.Equal(expected, tables[table].Values.OrderBy(c => c));
                    Assert.Equal(expected, type.Elements().Where(e => e.Name.LocalName == "Property").Select(e => Column((string)e.Attribute("Name"), (string)e.Attribute("Type"), (string)e.Attribute("Nullable") != "false")).OrderBy(c => c));
                    tables.Remove(table);
                }
                Assert.Empty(tables);
            }
        }

        // Alarm center and RFID jobs: the migrators can make their contexts themselves, and these
        // open the databases the user settings AlarmConnectionString and RfidConnectionString
        // name, as the plug-ins' own contexts do.
        [Fact]
        public void Migrators_UseTheConnectionsTheSettingsName()
        {
            var host = new Mock<IRobView>();
            host.Setup(h => h.Config.GetUserDataSetting(It.IsAny<string>())).Returns((string key) => "Data Source=127.0.0.1,1;Initial Catalog=" + key);
            typeof(RobView).GetProperty("API").SetValue(null, host.Object);
            try
            {
                Assert.Equal("Data Source=127.0.0.1,1;Initial Catalog=AlarmConnectionString", new DbContextInfo(typeof(AlarmContext)).ConnectionString);
                Assert.Equal("Data Source=127.0.0.1,1;Initial Catalog=RfidConnectionString", new DbContextInfo(typeof(RfidContext)).ConnectionString);
            }
            finally
            {
                typeof(RobView).GetProperty("API").SetValue(null, null);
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

        // Alarm center job: a saved alarm configuration reloads the alarms, and without a
        // database the database error shows again beside them.
        [Fact]
        public void AlarmManager_ShowsTheDatabaseErrorAgainAfterTheConfigurationIsSaved()
        {
            string plant = Path.Combine(Path.GetTempPath(), "Database.Tests.AlarmConfig");
            Directory.CreateDirectory(Path.Combine(plant, "Cell"));
            var host = new Mock<IRobView>();
            host.Setup(h => h.Config.GetUserDataSetting("AlarmConnectionString")).Returns("Data Source=127.0.0.1,1;Initial Catalog=AlarmHistory;Connect Timeout=1");
            host.Setup(h => h.PlantStructure.Path).Returns(plant);
            host.Setup(h => h.PlantStructure.GetAllElements<IMachine>()).Returns(new IMachine[0]);
            typeof(RobView).GetProperty("API").SetValue(null, host.Object);
            FieldInfo instance = typeof(AlarmManager).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic);
            object before = instance.GetValue(null);

            try
            {
                AlarmManager manager = AlarmManager.Instance;
                var config = new List<AlarmDescription> { new AlarmDescription { Name = "PaintPressureLow", Title = "Paint pressure low", Description = "", Source = "Robot1", Severity = 300, SignalName = "Pressure" } };
                typeof(AlarmManager).GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(manager, new object[] { config });
                var alarms = (List<IAlarm>)typeof(AlarmManager).GetProperty("Alarms", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
                Assert.Equal(new[] { "AlarmCenterDatabaseError", "PaintPressureLow" }, alarms.Select(a => a.Name).OrderBy(n => n));
            }
            finally
            {
                instance.SetValue(null, before);
                typeof(RobView).GetProperty("API").SetValue(null, null);
                Directory.Delete(plant, true);
            }
        }
    }
}
