// Stand-in for a robot controller: the IRobApiContext that reaches the stand-in controller. The
// application setting RobApiContext = "RobotController.StandInRobApiContext, RobotController"
// makes RobApiDesktopInit.Initialize install it as RobApiSetup.LocalContext; the setting
// StandInControllerFolder names the folder that holds the controller's file system;
// StandInRwsAddress (host:port) the controller's web service (stubs/Rw6Controller), which runs the
// program this side starts and stops: one controller, one execution.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi;
using RobotStudio.Services.RobApi.Internal;
using RobotStudio.Services.RobApi.Transport;

namespace RobotController
{
    public class StandInRobApiContext : IRobApiContext
    {
        private readonly DefaultLocalRobApiContext _local = new DefaultLocalRobApiContext(false);

        public StandInRobApiContext()
            : this(new StandInController(ConfigurationManager.AppSettings["StandInControllerFolder"] ?? Path.Combine(Path.GetTempPath(), "RobotController")))
        {
            string rws = ConfigurationManager.AppSettings["StandInRwsAddress"];
            if (!string.IsNullOrEmpty(rws))
                Controller.CycleOnChanged += on =>
                {
                    // As the controller's default user, whom its web service knows too.
                    using (var client = new WebClient { Credentials = new NetworkCredential("Default User", "robotics") })
                        client.UploadString("http://" + rws + "/rw/rapid/execution?action=" + (on == "on" ? "start" : "stop"), "");
                };
        }

        public StandInRobApiContext(StandInController controller)
        {
            Controller = controller;
        }

        public StandInController Controller { get; }

        public IRobNetscanProvider GetNetscan() => Controller;

        public Task<IRobCommServer> ConnectAsync(string systemId, Action<bool> connectionStateChanged)
        {
            if (Controller.GetNetscanIdFromSystemId(systemId) == 0)
                return Task.FromException<IRobCommServer>(new RobApiException(RobHResult.ROB_E_CONTROLLER_NOT_PRESENT, "No controller " + systemId));
            return Task.FromResult<IRobCommServer>(Controller.Connect(connectionStateChanged));
        }

        // RWS and file transfer work as for any controller on this PC: the file transfer of a
        // local controller uses its folder.

        public IRwsClient CreateRwsClient(string url, NetworkCredential creds, string systemId, SynchronizationContext synchronizationContext, RobCommandLogger cmdLogger)
            => _local.CreateRwsClient(url, creds, systemId, synchronizationContext, cmdLogger);

        public IRwsWebSocket CreateRwsWebSocket(IRwsClient client, SynchronizationContext synchronizationContext)
            => _local.CreateRwsWebSocket(client, synchronizationContext);

        public IRobFileTransfer CreateFileTransfer(RobControllerConnection conn, NetworkCredential creds, bool isInternal)
            => _local.CreateFileTransfer(conn, creds, isInternal);
    }
}
