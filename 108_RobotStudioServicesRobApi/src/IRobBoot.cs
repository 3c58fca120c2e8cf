namespace RobotStudio.Services.RobApi
{
    using System.Threading.Tasks;

    /// <summary>
    /// Interface for Controller Boot.
    /// </summary>
    /// <remarks>
    /// This is an OMG Service Interface (OSI) that is shared between multiple providers.
    /// </remarks>
    /// <remarks>
    /// GET /ctrl/emos
    /// </remarks>
    /// <remarks>
    /// GET /ctrl/emos?action=get_system_name
    /// </remarks>
    /// <remarks>
    /// GET /ctrl/emos?action=get_system_names
    /// </remarks>
    /// <remarks>
    /// GET /ctrl/emos?action=install_pending_sys_update&name=
    /// </remarks>
    /// <remarks>
    /// GET /ctrl/emos?action=remove_system&system_name=
    /// </remarks>
    public interface IRobBoot
    {
        Task<string> GetSystemName();

        /// <summary>
        /// Returns every system name, while GetSystemName returns a single name.
        /// </summary>
        Task<string[]> GetSystemNames();

        /// <summary>
        /// The package path is sent as the name argument of install_pending_sys_update.
        /// </summary>
        Task InstallPendingSystemUpdate(string packagePathName);

        /// <summary>
        /// Sent as the system_name argument of remove_system.
        /// </summary>
        Task RemoveSystem(string systemName);

        /// <summary>
        /// Inbox operations take time to finish. Poll this for the state and IsInboxBusy for
        /// completion after InvokeInboxOperation.
        /// </summary>
        Task<RobSysInboxState> GetSysInboxState();

        Task<bool> IsInboxBusy();

        /// <summary>
        /// Gets the path to the inbox.
        /// This path was chosen on boot time. That choice depends on the existence and write access for directories /hd0a (USB) and /CDA/BIN.
        /// May return an empty string when inbox not initialized.
        /// </summary>
        /// <returns>Path to the inbox.</returns>
        /// <remarks>
        /// GET /ctrl/emos?action=get_inbox_path
        /// </remarks>
        Task<string> GetInboxPath();

        /// <summary>
        /// Operations done on the inbox take some time to finish.
        /// Use GetSysInboxState to query the state and IsInboxBusy to check if it's done.
        /// </summary>
        /// <param name="operation"></param>
        /// <returns></returns>
        Task InvokeInboxOperation(RobInboxOperation operation);
    }
}
