// Stand-in for the OPC COM interop assemblies (OPCDA, OPCCOMN, OPC_AE, OpcEnumLib), which are not
// served. Only the interfaces, structures and constants folder 010 calls, declared from its calls.
// Nothing here can be activated: Mono has no COM activation, so the OPC client finds no server.
using System;

namespace OPCCOMN
{
    public interface IOPCCommon
    {
        void SetClientName(string szName);
        void GetErrorString(int dwError, out string ppString);
    }

    public interface IOPCShutdown
    {
        void ShutdownRequest(string szReason);
    }

    public interface IConnectionPoint
    {
        void Advise(object pUnkSink, out uint pdwCookie);
    }

    public interface IConnectionPointContainer
    {
        void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP);
    }
}

namespace OPCDA
{
    public struct _FILETIME
    {
        public uint dwLowDateTime;
        public uint dwHighDateTime;
    }

    public enum tagOPCSERVERSTATE
    {
        OPC_STATUS_RUNNING = 1,
        OPC_STATUS_FAILED,
        OPC_STATUS_NOCONFIG,
        OPC_STATUS_SUSPENDED,
        OPC_STATUS_TEST
    }

    public struct tagOPCSERVERSTATUS
    {
        public _FILETIME ftStartTime;
        public _FILETIME ftCurrentTime;
        public _FILETIME ftLastUpdateTime;
        public tagOPCSERVERSTATE dwServerState;
        public ushort wMajorVersion;
        public ushort wMinorVersion;
        public ushort wBuildNumber;
        public string szVendorInfo;
    }

    public struct tagOPCITEMDEF
    {
        public string szItemID;
        public int bActive;
        public uint hClient;
    }

    public struct tagOPCITEMRESULT
    {
        public uint hServer;
        public uint dwAccessRights;
    }

    public enum tagOPCBROWSETYPE
    {
        OPC_BRANCH = 1,
        OPC_LEAF,
        OPC_FLAT
    }

    /// <summary>Category of OPC DA 1.0 servers.</summary>
    public interface CATID_OPCDAServer10
    {
    }

    /// <summary>Category of OPC DA 2.0 servers.</summary>
    public interface CATID_OPCDAServer20
    {
    }

    /// <summary>Enumerates strings; the client reads it through the runtime's IEnumString.</summary>
    public interface IEnumString
    {
    }

    public interface IOPCServer
    {
        void AddGroup(string szName, int bActive, uint dwRequestedUpdateRate, uint hClientGroup, IntPtr pTimeBias, IntPtr pPercentDeadband, uint dwLCID, out uint phServerGroup, out uint pRevisedUpdateRate, ref Guid riid, out object ppUnk);
        void GetStatus(out IntPtr ppServerStatus);
        void RemoveGroup(uint hServerGroup, int bForce);
    }

    public interface IOPCItemMgt
    {
        /// <summary>Returns the HRESULT (1 when some items failed).</summary>
        int AddItems(int dwCount, tagOPCITEMDEF[] pItemArray, out IntPtr ppAddResults, out IntPtr ppErrors);
    }

    public interface IOPCItemProperties
    {
        void GetItemProperties(string szItemID, uint dwCount, uint[] pdwPropertyIDs, out IntPtr ppvData, out IntPtr ppErrors);
    }

    public interface IOPCSyncIO
    {
        void Write(uint dwCount, uint[] phServer, object[] pItemValues, out IntPtr ppErrors);
    }

    public interface IOPCGroupStateMgt
    {
        void SetState(ref uint pRequestedUpdateRate, out uint pRevisedUpdateRate, ref int pActive, IntPtr pTimeBias, IntPtr pPercentDeadband, IntPtr pLCID, IntPtr phClientGroup);
    }

    public interface IOPCBrowseServerAddressSpace
    {
        void BrowseOPCItemIDs(tagOPCBROWSETYPE dwBrowseFilterType, string szFilterCriteria, ushort vtDataTypeFilter, uint dwAccessRightsFilter, out IEnumString ppIEnumString);
    }

    public interface IOPCDataCallback
    {
        void OnDataChange(uint dwTransid, uint hGroup, int hrMasterquality, int hrMastererror, uint dwCount, IntPtr phClientItems, IntPtr pvValues, IntPtr pwQualities, IntPtr pftTimeStamps, IntPtr pErrors);
        void OnReadComplete(uint dwTransid, uint hGroup, int hrMasterquality, int hrMastererror, uint dwCount, ref uint phClientItems, ref object pvValues, ref ushort pwQualities, ref _FILETIME pftTimeStamps, ref int pErrors);
        void OnWriteComplete(uint dwTransid, uint hGroup, int hrMastererr, uint dwCount, ref uint pClienthandles, ref int pErrors);
        void OnCancelComplete(uint dwTransid, uint hGroup);
    }
}

namespace OPC_AE
{
    public struct _FILETIME
    {
        public uint dwLowDateTime;
        public uint dwHighDateTime;
    }

    public enum OPCEVENTSERVERSTATE
    {
        OPCAE_STATUS_RUNNING = 1,
        OPCAE_STATUS_FAILED,
        OPCAE_STATUS_NOCONFIG,
        OPCAE_STATUS_SUSPENDED,
        OPCAE_STATUS_TEST
    }

    public struct OPCEVENTSERVERSTATUS
    {
        public _FILETIME ftStartTime;
        public _FILETIME ftCurrentTime;
        public _FILETIME ftLastUpdateTime;
        public OPCEVENTSERVERSTATE dwServerState;
        public ushort wMajorVersion;
        public ushort wMinorVersion;
        public ushort wBuildNumber;
        public string szVendorInfo;
    }

    public struct ONEVENTSTRUCT
    {
        public string szSource;
        public _FILETIME ftTime;
        public string szMessage;
        public uint dwSeverity;
    }

    /// <summary>Category of OPC alarm and event servers.</summary>
    public interface OPCEventServerCATID
    {
    }

    public interface IOPCEventServer
    {
        void GetStatus(out IntPtr ppEventServerStatus);
        void CreateEventSubscription(int bActive, uint dwBufferTime, uint dwMaxSize, uint hClientSubscription, ref Guid riid, out object ppUnk, out uint pdwRevisedBufferTime, out uint pdwRevisedMaxSize);
    }

    public interface IOPCEventSink
    {
        void OnEvent(uint hClientSubscription, int bRefresh, int bLastRefresh, uint dwCount, ref ONEVENTSTRUCT pEvents);
    }
}

namespace OpcEnumLib
{
    public interface IEnumGUID
    {
        void Next(uint celt, out Guid rgelt, out uint pceltFetched);
    }

    public interface IOPCServerList
    {
        void EnumClassesOfCategories(uint cImplemented, ref Guid rgcatidImpl, uint cRequired, ref Guid rgcatidReq, out IEnumGUID ppenumClsid);
        void GetClassDetails(ref Guid clsid, out string ppszProgID, out string ppszUserType);
    }

    /// <summary>The OPC server list object of a machine (OpcEnum).</summary>
    public class OpcServerListClass
    {
    }
}
