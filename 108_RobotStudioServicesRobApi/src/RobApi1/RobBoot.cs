using System;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RobApi1
{
    /// <summary>
    /// Systems and the software update inbox of the controller. These services go through the
    /// RWS connection of the controller; RemoveSystem and GetInboxPath, which that connection
    /// hands back to RobApi1, are not available.
    /// </summary>
    internal class RobBoot : IRobBoot
    {
        private RobControllerConnectionRobApi1 _conn;

        internal RobBoot(RobControllerConnectionRobApi1 conn)
        {
            _conn = conn;
        }

        private IRobBoot Rws => _conn.GetRWS().Boot;

        public Task<string> GetSystemName() => Rws.GetSystemName();

        public Task<string[]> GetSystemNames() => Rws.GetSystemNames();

        public Task InstallPendingSystemUpdate(string packagePathName) => Rws.InstallPendingSystemUpdate(packagePathName);

        public Task RemoveSystem(string systemName) => Task.FromException(new NotSupportedException("RemoveSystem"));

        public Task<RobSysInboxState> GetSysInboxState() => Rws.GetSysInboxState();

        public Task<bool> IsInboxBusy() => Rws.IsInboxBusy();

        public Task<string> GetInboxPath() => Task.FromException<string>(new NotSupportedException("GetInboxPath"));

        public Task InvokeInboxOperation(RobInboxOperation operation) => Rws.InvokeInboxOperation(operation);
    }
}
