using System.Collections.Generic;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using System.Reflection;
using System.Xml;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using Xunit;
using OSpace = System.Data.Metadata.Edm;

namespace Database.Tests
{
    /// <summary>The object-context models and the EF migrations' target models of issue 16, without a server.</summary>
    public class DatabaseModelTests
    {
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
    }
}
