/*
 * Declares the COM and WCF contracts that managed code uses to talk to native controller services.
 * These include event and IPC sink interfaces that the native side calls into, enumerators, a
 * virtual-controller launcher, install-media queries, and a WCF service with a separate callback
 * contract. The structs mirror native memory layouts with explicit packing so they can be passed
 * by reference across the COM boundary. Strings cross as BSTRs and object fields as VARIANTs, so
 * field order, packing and method order must match the native definitions exactly.
 */
using System;
using System.Runtime.InteropServices;
using RobotStudio.Services.RobApi.Internal;
using System.ServiceModel;
using RobotStudio.Services.RobApi;
using RobotStudio.Services.RobApi.Interop;
using RobotStudio.Services.RobApi.RobInstallInterop;

namespace RobotStudio.Services.RobApi.Interop
{
    /// <summary>
    /// Because this is an IUnknown-based ComImport interface, calls bind by vtable slot, not by
    /// name. Reordering, inserting or removing methods here would make calls land on the wrong
    /// native method.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("4DE7E747-CDAA-11D2-84F2-00C04F8EC595")]
    public interface _IRobObjectEvents
    {
        /// <summary>
        /// Passed by reference so the marshaller converts the native struct in place, including the
        /// VARIANT held in Data.
        /// </summary>
        void OnChange([In] ref RobEventDataInternal Data);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("11C3F110-16E5-4a54-99E5-C44D08C545CA")]
    public interface _IRobIPCMessages
    {
        /// <summary>
        /// SizeParamIndex 2 points at the zero-based third parameter, so the marshaller sizes pdata
        /// from size. For example, a size of 16 yields a 16-byte managed array.
        /// </summary>
        void OnMessage([In] ref RobIPCHeaderInternal ipcHdr, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] pdata, [In] int size);
    }

    public enum NetScanCtrlIdentificationType
    {
        /// <summary>
        /// Numbering starts at 1, so the following members are 2 and 3, and zero matches no named
        /// member.
        /// </summary>
        StaticCtrlDefinition = 1,
        DynamicCtrlDefinition,
        RemoteCtrlDefinition
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("590B17DF-1938-43C9-8C07-80F7E67A281B")]
    public interface IRobEnumCtrlIdentity
    {
        /// <summary>
        /// prgElems is declared as a single out struct, and pcFetched reports how many elements the
        /// native side wrote.
        /// </summary>
        void RemNext([In] uint cElems, out AvailableCtrlsListItem prgElems, out uint pcFetched);
        void Skip([In] uint cElems);
        void Reset();
        void Clone([Out, MarshalAs(UnmanagedType.Interface)] out IRobEnumCtrlIdentity ppenum);
        /// <summary>
        /// Sort and Filter take raw int modes whose values are not defined by any enum in this
        /// code.
        /// </summary>
        void Sort([In] int mode);
        void Filter([In] int mode);
        void UnFilter();
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("95681FD4-15E1-4ED7-8CF0-2841FBFEB5B9")]
    public interface IRobEnumSubscriptionSet
    {
        /// <summary>
        /// Each call fills one RobEventSetType, whose BSTR fields are converted to managed strings
        /// on return.
        /// </summary>
        void Next([In] uint celt, out RobEventSetType pEventSet, out uint pceltFetched);
        void Skip([In] uint celt);
        void Clone([Out, MarshalAs(UnmanagedType.Interface)] out IRobEnumSubscriptionSet ppenum);
        void Reset();
    }

    [ComImport]
    [Guid("FF10D6CA-325E-4FFC-853C-2504853DC5BF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRobNetScanSubscribe
    {
        /// <summary>
        /// The subscription parameters are passed by reference as a blittable-or-marshalled struct.
        /// </summary>
        void Subscribe([In] ref RobEventParams pRep, out uint cookie);
        void Unsubscribe([In] uint dw);
    }

    /// <summary>
    /// With Pack 4, each BSTR field is stored as a pointer, and the nested RobEventParams is laid
    /// out inline after them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct RobEventSetType
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string url;
        [MarshalAs(UnmanagedType.BStr)]
        public string prop;
        [MarshalAs(UnmanagedType.BStr)]
        public string propArg;
        public RobEventParams RobEventParams;
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("076E2299-25A2-11d4-B132-00C04F61170E")]
    interface _IRobCallback
    {
        void Complete([In] ref RobOutParams prop);
        void Timeout(out int cont, ref uint timeout, uint userDef);
    }

    public enum RobCallType
    {
        Async,
        Sync
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct RobInParams
    {
        /// <summary>
        /// An IntPtr passes through unchanged, so any memory it points to must stay alive for the
        /// whole native call.
        /// </summary>
        public IntPtr riid;
        /// <summary>
        /// Marshalled as a raw IUnknown pointer, so any COM-visible managed object can be passed as
        /// the callback.
        /// </summary>
        [MarshalAs(UnmanagedType.IUnknown)]
        public Object pCallback;
        public RobCallType callType;
        public uint timeOut;
        public uint userDef;
        public uint reserved;
        public uint cid;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct RobRetrievalCursor
    {
        /// <summary>
        /// ByValArray embeds exactly four uints, 16 bytes, inline in the struct rather than as a
        /// pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] cursor;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct RobRetrievalParams
    {
        public uint mark;
        public RobRetrievalCursor cursor;
        public int noOfElts;
        public int bLast;
    }

    /// <summary>
    /// Pack 8 lets the 16-byte VARIANT align on 8. userDef sits at offset 0, Data at 8 after 4
    /// bytes of padding, time at 24, status at 32 and eventId at 36, for 40 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct RobEventDataInternal
    {
        public uint userDef;
        [MarshalAs(UnmanagedType.Struct)]
        public Object Data;
        public FILETIME time;
        /// <summary>
        /// UnmanagedType.Error marshals the int as an HRESULT.
        /// </summary>
        [MarshalAs(UnmanagedType.Error)]
        public int status;
        public uint eventId;
    }

    /// <summary>
    /// Uses the same Pack 8 reasoning as RobEventDataInternal, so status at offset 0 is followed by
    /// padding before the VARIANT.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal struct RobOutParams
    {
        public int status;
        [MarshalAs(UnmanagedType.Struct)]
        public Object var;
        public uint userDef;
        public uint reserved;
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("897AB146-832C-4B85-AD42-007B543A3708")]
    interface IRobVC
    {
        /// <summary>
        /// PreserveSig returns the HRESULT as an int instead of throwing, so callers must check it.
        /// The other methods here throw a COMException on a failing HRESULT.
        /// </summary>
        [PreserveSig]
        int Launch(string bstrSystemPath, RobVCStartMode mode, out string pSystemID);
        void Kill();
        void IsRunning(out int bRunning);
        void SetProcessPriorityClass(uint dwPriorityClass, out uint dwPreviousPriorityClass);
    }

    enum RobVCStartMode
    {
        /// <summary>
        /// Warm start is 1 and cold start is 2, and zero is not a named mode.
        /// </summary>
        VCWarmstart = 1,
        VCColdstart
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct VCInterface
    {
        /// <summary>
        /// This is the same raw-pointer ownership rule as RobInParams.riid.
        /// </summary>
        public IntPtr vc_riid;
        [MarshalAs(UnmanagedType.IUnknown)]
        public Object pVC;
    }

    /// <summary>
    /// Both operations return void and carry no data.
    /// </summary>
    [ServiceContract]
    public interface IWcfSystemBuilderCallback
    {
        [OperationContract]
        void Initialized();
        [OperationContract]
        void Exiting();
    }
    
    /// <summary>
    /// Every operation returns an int status code rather than a fault. Out parameters such as key
    /// and info are returned in the reply message.
    /// </summary>
    [ServiceContract]
    public interface IWcfSystemBuilderService
    {
        [OperationContract]
        int GetSystemOptions(string systemPath, string optionsFile);
        [OperationContract]
        int SetSystemOptions(string systemPath, string optionsFile);
        [OperationContract]
        int CreateSystem(string systemPath, string key, string robotWarePath);
        [OperationContract]
        int CopySystem(string systemPath, string newPath);
        [OperationContract]
        int GenerateVirtualKey(string robotWarePath, bool paint, RobInstallKeyType keyType, out string key);
        [OperationContract]
        int AddDriveModule(string systemPath, string key, UInt16 moduleNumber);
        [OperationContract]
        int RemoveDriveModule(string systemPath, UInt16 moduleNumber);
        [OperationContract]
        int AddAdditionalOption(string systemPath, string key, string programPath);
        [OperationContract]
        int RemoveAdditionalOption(string systemPath, string programName);
        [OperationContract]
        int SetProgramPath(string systemPath, RobInstallProgramType programType, string programName, string programPath);
        [OperationContract]
        int GetKeyStringInfo(string key, out KeyStringInfo info);
        [OperationContract]
        int CreateSystemFromBackup(string systemPath, string backupPath, string robotWarePath, string[] additionalOptions);
        [OperationContract]
        int ReplaceKeyString(string systemPath, string oldKey, string newKey);
        [OperationContract]
        int ChangeBootServer(string programPath, string hostAddress, string loginName, string password);
        [OperationContract]
        int CheckFTPConnection(string hostName);
        [OperationContract]
        int EstablishConnection(string hostName, string loginName, string password);
    }
}

namespace RobotStudio.Services.RobApi.RobInstallInterop
{
    [ComImport]
    [Guid("BA5E53B4-972F-4505-9753-428E80270872")]
    [InterfaceType(1)]
    public interface IRobInstallMedia
    {
        void InitMedia([In, MarshalAs(UnmanagedType.BStr)] string bstrProgramPath);
        void GetProgramInfo(out ushort wMajor, out ushort wMinor, out ushort wRevision, out ushort wBuild, [MarshalAs(UnmanagedType.BStr)] out string bstrTitle, [MarshalAs(UnmanagedType.BStr)] out string bstrDescription, [MarshalAs(UnmanagedType.BStr)] out string bstrDate);
        void GetProgramRevision(out ushort wRevision);
        void GetProgramType(out RobInstallProgramType Type);
        void GetProgramName([MarshalAs(UnmanagedType.BStr)] out string bstrProgramName);
        void GetProgramVersion(out ushort wMajor, out ushort wMinor);
        void GetProgramSignatureNr([MarshalAs(UnmanagedType.BStr)] out string bstrSignatureNr, out uint pCount);
        void GetProgramDescription([MarshalAs(UnmanagedType.BStr)] out string bstrProgramDescription);
        void GetBuildNr(out ushort wBuild);
        void GetVCKey([In]ushort wSignatureNr, [In] RobInstallOwner Owner, [MarshalAs(UnmanagedType.BStr)] out string bstrKey);
        /// <summary>
        /// In COM interop, bool defaults to a 2-byte VARIANT_BOOL, unlike the int flags used in
        /// IRobVC.
        /// </summary>
        void GetMediaPath([In, MarshalAs(UnmanagedType.BStr)] string bstrSearchOption, [In] bool bRelativePath, [MarshalAs(UnmanagedType.BStr)] out string bstrOptionPath);
        void GetProgramInfoEx(out RobInstallProgramInfo pInfo);
    }

    /// <summary>
    /// This interface has its own IID and vtable, so its two methods occupy separate slots from
    /// IRobInstallMedia.
    /// </summary>
    [ComImport]
    [Guid("9937BE64-944B-4274-9F08-E2B08B62C2FD")]
    [InterfaceType(1)]
    public interface IRobInstallMedia2
    {
        void GetRWProgramSignatureNr([In] RobInstallKeyType Type, [MarshalAs(UnmanagedType.BStr)] out string bstrSignatureNr, out uint pCount);
        void GetRWProgramSignatureNr2([In] RobInstallKeyType Type, [In] RobInstallOwner Owner, [MarshalAs(UnmanagedType.BStr)] out string bstrSignatureNr, out uint pCount);
    }
}
