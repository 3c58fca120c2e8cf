using System;
using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.Replica;
using Moq;
using Xunit;
using PaintProcess = DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Paint;

namespace Communication.Tests
{
    /// <summary>Folders of a replica on the local disk: renamed, and missing.</summary>
    public class ReplicaFolderTests
    {
        public ReplicaFolderTests()
        {
            Host.Set();
        }

        [Fact]
        public void Replica_RenamesAFolderOfALocalReplica()
        {
            using (var remote = new TempDir())
            using (var root = new TempDir())
            {
                Directory.CreateDirectory(remote["PROG"]);
                File.WriteAllText(remote["PROG/A.MOD"], "A");
                IReplica replica = ReplicaTests.Create(remote.Path, root.Path, "rob6@" + Guid.NewGuid().ToString("N"));
                try
                {
                    ReplicaTests.GoOnline(replica);
                    Wait.Until(() => replica.VersionControlRepositoryExists);
                    ((RobViewReplica)replica).RenameDirectory("/PROG", "/OLD");
                    Assert.Equal("A", File.ReadAllText(remote["OLD/A.MOD"]));
                    Assert.False(Directory.Exists(remote["PROG"]));
                    Assert.Equal("A", replica.GetFile("/OLD/A.MOD").ReadToEnd());
                }
                finally
                {
                    RobViewReplicaFactory.DeleteReplica(replica);
                }
            }
        }

        /// <summary>The paint process (095) of a machine whose controller's files are the replica, with its programs and mapping files in /MODULES.</summary>
        private static PaintProcess PaintOf(IReplica replica)
        {
            var controller = new Mock<IController>();
            controller.Setup(c => c.Replica).Returns(replica);
            controller.Setup(c => c.DataServer).Returns(new Mock<IDataServer>().Object);
            controller.Setup(c => c.Options).Returns(new string[0]);
            var config = new Mock<IProcessConfig>();
            config.Setup(c => c.ProgramsPath).Returns("/MODULES");
            config.Setup(c => c.ProgramMappingFile).Returns("/MODULES/program.ndx");
            config.Setup(c => c.MaterialMappingFile).Returns("/MODULES/material.ndx");
            config.Setup(c => c.OptionCodeMappingFile).Returns("/MODULES/option.ndx");
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.Name).Returns("Machine1");
            machine.Setup(m => m.Controller).Returns(controller.Object);
            machine.Setup(m => m.GetService<IProcessConfig>(It.IsAny<IPaint>())).Returns(config.Object);
            return new PaintProcess(machine.Object);
        }

        [Fact]
        public void Paint_ListsTheProgramsOfAMachineWithNoSegmentsFile()
        {
            using (var remote = new TempDir())
            using (var root = new TempDir())
            {
                Directory.CreateDirectory(remote["MODULES"]);
                File.WriteAllText(remote["MODULES/m5.mod"], "MODULE m5");
                File.WriteAllText(remote["MODULES/m7.mod"], "MODULE m7");
                foreach (string map in new[] { "program", "material", "option" })
                    File.WriteAllText(remote["MODULES/" + map + ".ndx"], "");
                IReplica replica = ReplicaTests.Create(remote.Path, root.Path, "rob7@" + Guid.NewGuid().ToString("N"));
                var paint = PaintOf(replica);
                try
                {
                    ReplicaTests.GoOnline(replica);
                    Wait.Until(() => replica.VersionControlRepositoryExists);
                    Assert.Equal(new[] { 5, 7 }, paint.Programs.Cast<IProgram>().Select(p => p.Index));
                }
                finally
                {
                    paint.Dispose();
                    RobViewReplicaFactory.DeleteReplica(replica);
                }
            }
        }

        /// <summary>Option codes added, renamed and removed but not yet saved stay so when another editor's save reloads the file.</summary>
        [Fact]
        public void Paint_KeepsUnsavedOptionCodeEditsWhenTheFileIsReloaded()
        {
            using (var remote = new TempDir())
            using (var root = new TempDir())
            {
                Directory.CreateDirectory(remote["MODULES"]);
                foreach (string map in new[] { "program", "material" })
                    File.WriteAllText(remote["MODULES/" + map + ".ndx"], "");
                File.WriteAllText(remote["MODULES/option.ndx"], "1,Red\n");
                string name = "rob8@" + Guid.NewGuid().ToString("N");
                IReplica replica = ReplicaTests.Create(remote.Path, root.Path, name);
                var paint = PaintOf(replica);
                try
                {
                    ReplicaTests.GoOnline(replica);
                    IOptionCodes codes = paint.OptionCodes;
                    ((OptionCode)codes.AddDefault()).Alias = "Blue";
                    codes.RemoveOptionCode(1);
                    File.WriteAllText(remote["MODULES/option.ndx"], "1,Red\n3,Green\n");
                    File.SetLastWriteTime(remote["MODULES/option.ndx"], DateTime.Now.AddMinutes(1));
                    CacheFactory.Current.GetCacheFileService(name).UpdateCache();
                    Assert.Equal(new[] { "2 Blue", "3 Green" }, codes.Cast<IOptionCode>().Select(c => c.Index + " " + c.Alias));
                }
                finally
                {
                    paint.Dispose();
                    RobViewReplicaFactory.DeleteReplica(replica);
                }
            }
        }
    }
}
