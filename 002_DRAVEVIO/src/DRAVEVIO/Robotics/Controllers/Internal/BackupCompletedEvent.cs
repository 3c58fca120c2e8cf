/*
 * Binds the backup-completed event ID to controller adapter sources with BackupEventArgs.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    internal class BackupCompletedEvent : Event<Adapters.Controller, BackupEventArgs>
    {
        public BackupCompletedEvent(EventServer server) : base(server, Adapters.EventId.BackupCompleted)
        {
        }
    }
}
