using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobApi2;
using Rw6StandIn;
using Xunit;

namespace RobApi2.Tests
{
    public class ResetPPTests
    {
        [Fact]
        public async Task ResetPPPostsTheEmptyFormAndSucceeds()
        {
            using (var controller = new Rw6Controller("operator", "secret"))
            {
                controller.Start();
                using (var connection = new RobApi2Connection(controller.Host, "operator", "secret"))
                {
                    Assert.True(await connection.Rapid.Execution.ResetPPAsync());
                }
            }
        }
    }
}
