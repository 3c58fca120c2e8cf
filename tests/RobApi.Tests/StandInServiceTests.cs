using System.Linq;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi;
using RobotStudio.Services.RobApi.Desktop;
using Xunit;

namespace RobApi.Tests
{
    /// <summary>
    /// Log-on and the mastership helper against the stand-in controller, a real (not virtual)
    /// controller that knows its users.
    /// </summary>
    [Collection("StandIn")]
    public class StandInServiceTests
    {
        private static async Task<RobControllerConnection> ConnectAsync()
        {
            RobApiDesktopInit.Initialize(registerRobApiComProvider: false, enableServerCertificateValidationWithDefaultUI: false);
            var found = await RobNetscan.Local.GetAllControllersAsync();
            return await RobControllerConnection.Connect(found.Single().SystemId);
        }

        [Fact]
        public async Task WrongPasswordIsRefusedAndTheRightOneTakenAfterwards()
        {
            var conn = await ConnectAsync();
            try
            {
                var wrong = await Assert.ThrowsAsync<RobApiException>(() => conn.Login(new RobCredentials("Default User", "robotic")));
                Assert.Equal(RobHResult.SYS_CTRL_E_WRONG_PASSW, wrong.RobHResult);
                await conn.Login(RobCredentials.Default);
                Assert.Equal("Default User", conn.LoggedInUser);
            }
            finally
            {
                await conn.DisposeAsync();
            }
        }

        [Fact]
        public async Task MastershipHelperTakesAndGivesBackMastershipOnARealController()
        {
            var conn = await ConnectAsync();
            try
            {
                await conn.Login(RobCredentials.Default);
                bool held = await conn.MastershipHelper.ExecuteWithResourceAsync(RobMastershipResource.RAPID,
                    async () => (await conn.Mastership.GetInfo(RobMastershipResource.RAPID)).HeldByMe);
                Assert.True(held);
                Assert.Equal(RobMastershipStatus.None, (await conn.Mastership.GetInfo(RobMastershipResource.RAPID)).Status);
            }
            finally
            {
                await conn.DisposeAsync();
            }
        }
    }
}
