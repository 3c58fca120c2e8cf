namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Interface for controller IO.
    /// </summary>
    /// <remarks>
    /// This is an OMG Service Interface (OSI) that is shared between multiple providers.
    /// </remarks>
    public interface IRobController
    {
        /// <summary>
        /// The connection this interface works through.
        /// </summary>
        RobControllerConnection Connection { get; }

        /// <summary>
        /// Send a message acknowledge to system.
        /// Some operations must be confirmed by an operator. This function works the same way as pressing the Confirm soft key on the FlexPendant.
        /// </summary>
        /// <param name="ack"></param>
        /// <returns></returns>
        /// <remarks>
        /// POST /ctrl?action=acknowledge&ack={TYPE}
        /// </remarks>
        Task Acknowledge(RobAcknowledgeType ack);

        /// <summary>
        /// The controller id is separate from the controller name. See GetControllerName and
        /// SetControllerName.
        /// </summary>
        Task<string> GetControllerId();

        /// <summary>
        /// Read the XML formatted file of the specified type containing the controller information.
        /// </summary>
        /// <param name="type">The file type to be read.</param>
        /// <returns>The requested controller information in xml format.</returns>
        /// <remarks>
        /// GET /ctrl/info?type={TYPE}
        /// </remarks>
        Task<string> GetControllerInfoXml(RobControllerInfoType type);

        /// <summary>
        /// Save the runtime data to the given destination path.
        /// </summary>
        /// <param name="destPath"></param>
        /// <returns></returns>
        /// <remarks>
        /// POST /ctrl?action=save_runtime&destpath={PATH}
        /// </remarks>
        Task SaveSystemFilesToController(string destPath);

        Task<string> GetControllerName();

        Task<RobControllerState> GetControllerState();

        /// <summary>
        /// Retrieves the value of an environment variable.
        /// A call with an empty string returns a string with all environment variables as following syntax:
        /// &lt;VARIABLE1-NAME&gt;=&lt;VARIABLE1_VALUE&gt; &lt;VARIABLE2-NAME&gt;=&lt;VARIABLE2_VALUE&gt; ...
        /// </summary>
        /// <param name="var"></param>
        /// <returns></returns>
        /// <remarks>
        /// GET /ctrl?action=get_env&var={VAR}
        /// </remarks>
        Task<string> GetEnvironmentVariable(string var);

        /// <summary>
        /// Reports the status of a screen dump requested with ReqFlexPendantScreenDump.
        /// </summary>
        Task<RobHResult> GetFlexPendantScreenDumpStatus();

        Task<RobLANAdaptorInfo> GetLANAdaptorInfo();

        // Description: Retrieves the IP adaptor information and the port seed adapter. It is used in the Ethernet configuration field of
        //              the setup telepolyscope.
        // GET /ctrl?action=get_lan_adaptor_config
        Task<RobLANAdaptorIPConfigInfo> GetLANAdaptorIPConfig();

        // Description: Retrieves the IP Address Info TCP/IP Methods and Port Speed for the blackline connection.
        //              It is used in the IO network Ethernet Configuration field of the setup telepolyscope.
        // GET /ctrl?action=get_iso_lan_config
        Task<RobIONetworkIPConfigInfo> GetIONetworkIPConfig();

        Task<RobNetworkInterface[]> GetNetworkInterfaces();

        Task<RobControllerOperatingMode> GetOperatingMode();

        /// <summary>
        /// Takes a product name, unlike GetVersionName, which takes no argument.
        /// </summary>
        Task<string> GetProductVersionName(string productName);

        Task<int> GetSpeedRatio();

        Task<RobStorageDevice[]> GetStorageDevices();

        Task<RobSysEnergyState> GetSysEnergyState();

        Task<DateTime> GetSystemClock();

        Task<DateTime> GetSystemStartupClock();

        Task<string> GetTimeServer();

        Task<string> GetTimeZone();

        Task<RobMediaVersion> GetVersionInfo();

        Task<string> GetVersionName();

        /// <summary>
        /// Options and features are checked separately. IsFeaturePresent covers features.
        /// </summary>
        Task<bool> IsOptionPresent(string option);

        Task<bool> IsFeaturePresent(string feature);

        /// <summary>
        /// Only makes the request. Follow it with GetFlexPendantScreenDumpStatus.
        /// </summary>
        Task ReqFlexPendantScreenDump();

        Task SaveDiagnosticsInfoToController(string destFile);

        Task SetControllerId(string id);

        Task SetControllerName(string name);

        Task SetControllerState(RobControllerState state);

        Task SetControllerStateKeyLess(RobControllerState state);

        /// <summary>
        /// The two overloads differ in parameter order as well as type. This one starts with the IP
        /// method; the other ends with the port speed.
        /// </summary>
        Task SetLANAdaptorIP(RobIPMethod ipMethod, string ipAddress, string subnetMask, string gateway);

        Task SetLANAdaptorIP(string ipAddress, string subnetMask, string gateway, RobNetworkPortSpeed portSpeed);

        Task SetIONetworkIPConfig(RobIPMethod ipMethod, string ipAddress, string subnetMask, RobNetworkPortSpeed portSpeed);

        Task SetOperatingModeKeyLess(RobControllerOperatingMode opMode);

        Task SetSpeedRatio(int ratio);

        Task SetSystemClock(DateTime sysTime);

        Task SetTimeServer(string serverAddress);

        Task SetTimeZone(string timeZone);

        /// <summary>
        /// The callback gets a bool and the RobAutoCondition array together.
        /// </summary>
        Task<uint> SubscribeOnAutoConditionEvent(Action<bool, RobAutoCondition[]> callback);

        /// <summary>
        /// The callback runs without a SynchronizationContext. Use the overload that takes a
        /// context when it must run on a given thread.
        /// </summary>
        Task<uint> SubscribeOnModeChange(Action<RobControllerOperatingMode> callback);

        Task<RobPathPlannerClient> GetPathPlannerClient();

        Task<uint> SubscribeOnPathPlannerClientChange(Action<RobPathPlannerClient> callback);

        /// <summary>
        /// Pass the context of the thread that must run the callback, such as a UI thread.
        /// </summary>
        Task<uint> SubscribeOnModeChange(SynchronizationContext ctx, Action<RobControllerOperatingMode> callback);

        /// <summary>
        /// Same pair as SubscribeOnModeChange: with and without a SynchronizationContext.
        /// </summary>
        Task<uint> SubscribeOnStateChange(Action<RobControllerState> callback);

        Task<uint> SubscribeOnStateChange(SynchronizationContext ctx, Action<RobControllerState> callback);

        Task<uint> SubscribeOnSysEnergyStateChange(Action<RobSysEnergyState> callback);

        /// <summary>
        /// Returns a DateTime rather than a success flag.
        /// </summary>
        Task<DateTime> TestTimeServer(string serverAddress);
    }
}
