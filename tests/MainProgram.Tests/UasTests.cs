using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.UAS;
using Xunit;

namespace MainProgram.Tests
{
    /// <summary>The UAS reports log-in changes through the host, as in the program.</summary>
    [Collection("RobView.API")]
    public class UasTests
    {
        public UasTests()
        {
            RobView.API = new Host();
        }

        [Fact]
        public void UserLogsInAndGetsTheAccessOfHisGroup()
        {
            UASBase uas = new UASBase();
            uas.UASEnabled = true;
            Function edit = uas.AddProduct("Alias Editor", "").AddFunction("Update", "", FunctionType.Show);
            Group painters = uas.AddGroup("Painters", "");
            painters.SetAccess(edit, AccessLevel.READONLY);
            User anna = uas.AddUser("anna", "", "en", "secret");
            anna.JoinGroup(painters);

            Assert.Equal(AccessLevel.NoAccess, uas.GetAccessLevel("Alias Editor", "Update"));
            Assert.True(uas.Login("anna", "secret"));
            Assert.Equal(AccessLevel.READONLY, uas.GetAccessLevel("Alias Editor", "Update"));
            Assert.Equal(AccessLevel.NoAccess, uas.GetAccessLevel("Alias Editor", "Delete"));
            uas.Logout();
            Assert.Null(uas.CurrentUser);
        }

        [Fact]
        public void LoginRefusesWrongPasswordLockedUserAndSecondUser()
        {
            UASBase uas = new UASBase();
            uas.UASEnabled = true;
            User bob = uas.AddUser("bob", "", "en", "pw");
            string message;

            Assert.False(uas.Login("bob", "wrong", null, out message));
            Assert.Contains("Wrong password", message);
            Assert.False(uas.Login("nobody", "pw", null, out message));
            bob.Locked = true;
            Assert.False(uas.Login("bob", "pw", null, out message));
            bob.Locked = false;
            Assert.True(uas.Login("bob", "pw"));
            Assert.False(uas.Login("admin", "admin", null, out message));
            Assert.Contains("already logged in", message);
        }

        [Fact]
        public void EveryRobotUserIsSavedAndLoadedAgain()
        {
            string xmlFile = Path.Combine(Path.GetDirectoryName(typeof(UASBase).Assembly.Location), "UAS.xml");
            try
            {
                UASBase uas = new UASBase();
                uas.AddRobotUser("sys1", "127.0.0.1", "Default User", "robotics");
                uas.AddRobotUser("sys2", "127.0.0.2", "Painter", "paint");

                UASBase loaded = new UASBase();
                loaded.LoadConfig();
                Assert.Equal(new[] { "sys1", "sys2" }, loaded.RobotUsers.Select(u => u.SystemId).ToArray());
                Assert.Equal("robotics", loaded.GetRobotUserBySystemId("sys1").Password);
                Assert.Equal("Painter", loaded.GetRobotUserByIpAddress("127.0.0.2").User);
            }
            finally
            {
                File.Delete(xmlFile);
            }
        }

        [Fact]
        public void DisabledUasGivesFullAccessWithoutLogin()
        {
            UASBase uas = new UASBase();
            uas.UASEnabled = false;
            Function f = uas.AddProduct("P", "").AddFunction("F", "", FunctionType.Show);
            Assert.Equal(AccessLevel.FullAccess, uas.GetAccessLevel(f));
            Assert.True(uas.Login("anyone", "anything"));
        }
    }
}
