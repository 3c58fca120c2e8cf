using System;
using System.IO;
using RobotStudio.API.Internal;
using Xunit;

namespace RobotStudio.Tests
{
    /// <summary>
    /// The controller helper that keeps a controller's user authorization (UAS users and groups)
    /// in a password-protected zip file.
    /// </summary>
    public class UasZipHelperTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), "uas-" + Guid.NewGuid() + ".zip");

        public void Dispose()
        {
            File.Delete(_file);
        }

        [Fact]
        public void SavedUsersAndGroupsLoadBackWithThePassword()
        {
            const string users = "<Users><User Name=\"Operatör\"/></Users>";
            const string groups = "<Groups><Group Name=\"Admin\"/></Groups>";

            UasZipHelper.Save(users, groups, _file, "secret");

            Assert.True(UasZipHelper.Load(_file, "secret", out string loadedUsers, out string loadedGroups));
            Assert.Equal(users, loadedUsers);
            Assert.Equal(groups, loadedGroups);
        }

        [Fact]
        public void AWrongPasswordOrAMissingFileLoadsNothing()
        {
            UasZipHelper.Save("<Users/>", "<Groups/>", _file, "secret");

            Assert.False(UasZipHelper.Load(_file, "guess", out string users, out string groups));
            Assert.Null(users);
            Assert.Null(groups);
            Assert.False(UasZipHelper.Load(_file + ".missing", "secret", out users, out groups));
        }
    }
}
