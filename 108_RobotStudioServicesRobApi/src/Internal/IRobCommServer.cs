/*
 * Defines the contract for communicating with a controller: each call carries a uint uid, and
 * results of commands, subscriptions and IPC come back through an Action<RobApiResult> callback
 * rather than a return value. Subscribe returns a uint and delivers events to its RobEventData
 * callback, with ROBCTRL_EVENT_FILTER bits selecting events; Unsubscribe takes a uint cookie. The
 * IPC methods take their structs by ref, so an implementation can write back into the caller's
 * RobEventParams or header.
 */
using System;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Internal
{
    public enum ROBCTRL_EVENT_FILTER : uint
    {
        REF_EVENT_ON_MIRROR_CHANGE = 0x0001,
        REF_EVENT_ON_EVENT = 0x0002,
        REF_EVENT_ON_CONTROLLER = 0x0004,
        REF_EVENT_CLIPRIORITY_HIGH = 0x0008,
    };

    public interface IRobCommServer
    {
        void SendCommand(uint uid, Action<RobApiResult> completeAction, string cmd, string url, string prop, string args, int timeout);

        int GetMaxMessageSize(uint uid);

        uint Subscribe(uint uid, Action<RobApiResult> completeAction, string url, uint subscriptionType, uint pollTime, string prop, string propArg, ROBCTRL_EVENT_FILTER filter, RobContainData containData, Action<RobEventData> callback);
        void Unsubscribe(uint uid, Action<RobApiResult> completeAction, uint cookie, bool throwOnFail);

        Task DisposeAsync(uint uid);

        void SendIPCCommand(uint uid, ref RobEventParams rep, Action<RobApiResult> completeAction, string cmd, string url, string prop, string propArg, ref int proxy);
        void SendIPCMessage(uint uid, ref RobIPCHeaderInternal ipcHdr, byte[] data, Action<RobApiResult> completeAction);

        RobCredentials GetBuiltinCredentials();
    }
}
