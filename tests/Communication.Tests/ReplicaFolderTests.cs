using System;
using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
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
                var paint = new PaintProcess(machine.Object);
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
    }
}
