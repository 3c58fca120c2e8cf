/*
 * Declares five versions of a native COM interface that reports identity and status details for
 * the controller selected by the netScanID each call takes. Each later version inherits the one
 * before and adds a single method. COM interop does not carry base members into an imported
 * interface's vtable, so each version repeats every inherited method with new, in the same order,
 * before its own. A caller casts the native object to the newest version it needs; the cast
 * queries the object for that GUID and fails if the object doesn't expose it.
 */
namespace RobotStudio.Services.RobApi.Interop
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;

    /// <summary>
    /// Base version: its seventeen methods take the vtable slots right after IUnknown's three, in
    /// declared order, so GetCtrlType is slot 3 and GetVCInterface slot 19.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("EEC43546-E81D-43DB-9E0E-30F5F44BF4A0")]
    public interface IRobCtrlIdentity
    {
        /// <summary>
        /// Each method returns void because interop hides the native HRESULT, turning a failure
        /// into an exception; the actual result comes back only through the out parameter.
        /// </summary>
        void GetCtrlType([In] UInt32 netScanID, out RobCtrlType pCtrlType);

        void GetCtrlIdentificationType([In] UInt32 netScanID, out NetScanCtrlIdentificationType type);

        void GetCtrlStatus([In] UInt32 netScanID, out RobCtrlAvailability pCtrlStatus);

        /// <summary>
        /// String results arrive as BSTRs, which the marshaler converts to managed strings and
        /// frees, so the caller gets an ordinary string and releases nothing itself.
        /// </summary>
        void GetCtrlName([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pCtrlName);

        void GetCtrlID([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pCtrlID);

        void GetCtrlAddress([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pCtrlAddress);

        void GetSystemName([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pSystemName);

        void GetReleasePath([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pReleasePath);

        void GetSystemID([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pSystemID);

        void GetHostName([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pHostName);

        /// <summary>
        /// Fills only two out parameters; GetControllerVersion2 further down is a separate native
        /// method with a third out parameter for a revision.
        /// </summary>
        void GetControllerVersion([In] UInt32 netScanID, out UInt32 pdwMajor, out UInt32 pdwMinor);

        void GetMacAddress([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pMacAddress);

        void GetCommPortNumber([In] UInt32 netScanID, out UInt32 pPortNumber);

        void GetCtrlLevel([In] UInt32 netScanID, out RobCtrlLevel pCtrlLevel);

        /// <summary>
        /// Fifteenth method, so it sits at slot 17, just before GetRobAPICompatibilityRevision;
        /// moving it would swap which native function each of the two names reaches.
        /// </summary>
        void GetControllerVersion2([In] UInt32 netScanID, out UInt32 pdwMajor, out UInt32 pdwMinor, out UInt32 pdwRevision);

        void GetRobAPICompatibilityRevision([In] UInt32 netScanID, out UInt32 pdwRevision);

        void GetVCInterface([In] UInt32 netScanID, out VCInterface pvci);
    }

    /// <summary>
    /// The seventeen redeclarations below must match the base in order and signature, so that
    /// GetVCProcessID lands in slot 20, the first after the inherited ones.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("2E785E30-A5C5-4DF2-85AB-14A53C809C9A")]
    public interface IRobCtrlIdentity2 : IRobCtrlIdentity
    {
        /// <summary>
        /// The new keyword only hides the identical base member from the C# compiler; for interop,
        /// what counts is that this list reproduces the base order exactly.
        /// </summary>
        new void GetCtrlType([In] UInt32 netScanID, out RobCtrlType pCtrlType);

        new void GetCtrlIdentificationType([In] UInt32 netScanID, out NetScanCtrlIdentificationType type);

        new void GetCtrlStatus([In] UInt32 netScanID, out RobCtrlAvailability pCtrlStatus);

        new void GetCtrlName([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pCtrlName);

        new void GetCtrlID([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pCtrlID);

        new void GetCtrlAddress([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pCtrlAddress);

        new void GetSystemName([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pSystemName);

        new void GetReleasePath([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pReleasePath);

        new void GetSystemID([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pSystemID);

        new void GetHostName([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pHostName);

        new void GetControllerVersion([In] UInt32 netScanID, out UInt32 pdwMajor, out UInt32 pdwMinor);

        new void GetMacAddress([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pMacAddress);

        new void GetCommPortNumber([In] UInt32 netScanID, out UInt32 pPortNumber);

        new void GetCtrlLevel([In] UInt32 netScanID, out RobCtrlLevel pCtrlLevel);

        new void GetControllerVersion2([In] UInt32 netScanID, out UInt32 pdwMajor, out UInt32 pdwMinor, out UInt32 pdwRevision);

        new void GetRobAPICompatibilityRevision([In] UInt32 netScanID, out UInt32 pdwRevision);

        new void GetVCInterface([In] UInt32 netScanID, out VCInterface pvci);

        /// <summary>
        /// Only member new in this version; a native object that answers to IRobCtrlIdentity but
        /// not to this GUID fails the cast, so this call can't be reached on it.
        /// </summary>
        void GetVCProcessID([In] UInt32 netScanID, out UInt32 pdwProcessID);
    }

    /// <summary>
    /// Repeats all eighteen members of version 2, then appends GetCtrlType3 at slot 21; it shares
    /// GetCtrlType's signature but is a distinct native call in its own slot.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("BB9A431D-6205-4898-8CD3-3211F7B006A6")]
    public interface IRobCtrlIdentity3 : IRobCtrlIdentity2
    {
        new void GetCtrlType([In] UInt32 netScanID, out RobCtrlType pCtrlType);

        new void GetCtrlIdentificationType([In] UInt32 netScanID, out NetScanCtrlIdentificationType type);

        new void GetCtrlStatus([In] UInt32 netScanID, out RobCtrlAvailability pCtrlStatus);

        new void GetCtrlName([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pCtrlName);

        new void GetCtrlID([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pCtrlID);

        new void GetCtrlAddress([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pCtrlAddress);

        new void GetSystemName([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pSystemName);

        new void GetReleasePath([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pReleasePath);

        new void GetSystemID([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pSystemID);

        new void GetHostName([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pHostName);

        new void GetControllerVersion([In] UInt32 netScanID, out UInt32 pdwMajor, out UInt32 pdwMinor);

        new void GetMacAddress([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pMacAddress);

        new void GetCommPortNumber([In] UInt32 netScanID, out UInt32 pPortNumber);

        new void GetCtrlLevel([In] UInt32 netScanID, out RobCtrlLevel pCtrlLevel);

        new void GetControllerVersion2([In] UInt32 netScanID, out UInt32 pdwMajor, out UInt32 pdwMinor, out UInt32 pdwRevision);

        new void GetRobAPICompatibilityRevision([In] UInt32 netScanID, out UInt32 pdwRevision);

        new void GetVCInterface([In] UInt32 netScanID, out VCInterface pvci);

        new void GetVCProcessID([In] UInt32 netScanID, out UInt32 pdwProcessID);

        void GetCtrlType3([In] UInt32 netScanID, out RobCtrlType pCtrlType);
    }

    /// <summary>
    /// Nineteen repeated members, then GetCtrlVersionName at slot 22. A member added to any earlier
    /// version would have to be redeclared here at the same position, or every later slot would
    /// shift.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("D38F820D-5CB4-4CD7-8C0C-3C4494267446")]
    public interface IRobCtrlIdentity4 : IRobCtrlIdentity3
    {
        new void GetCtrlType([In] UInt32 netScanID, out RobCtrlType pCtrlType);

        new void GetCtrlIdentificationType([In] UInt32 netScanID, out NetScanCtrlIdentificationType type);

        new void GetCtrlStatus([In] UInt32 netScanID, out RobCtrlAvailability pCtrlStatus);

        new void GetCtrlName([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pCtrlName);

        new void GetCtrlID([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pCtrlID);

        new void GetCtrlAddress([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pCtrlAddress);

        new void GetSystemName([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pSystemName);

        new void GetReleasePath([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pReleasePath);

        new void GetSystemID([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pSystemID);

        new void GetHostName([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pHostName);

        new void GetControllerVersion([In] UInt32 netScanID, out UInt32 pdwMajor, out UInt32 pdwMinor);

        new void GetMacAddress([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pMacAddress);

        new void GetCommPortNumber([In] UInt32 netScanID, out UInt32 pPortNumber);

        new void GetCtrlLevel([In] UInt32 netScanID, out RobCtrlLevel pCtrlLevel);

        new void GetControllerVersion2([In] UInt32 netScanID, out UInt32 pdwMajor, out UInt32 pdwMinor, out UInt32 pdwRevision);

        new void GetRobAPICompatibilityRevision([In] UInt32 netScanID, out UInt32 pdwRevision);

        new void GetVCInterface([In] UInt32 netScanID, out VCInterface pvci);

        new void GetVCProcessID([In] UInt32 netScanID, out UInt32 pdwProcessID);

        new void GetCtrlType3([In] UInt32 netScanID, out RobCtrlType pCtrlType);

        void GetCtrlVersionName([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pVersionName);
    }

    /// <summary>
    /// Twenty repeated members, then GetRobAPI2CommPortNumber at slot 23, the last slot of the
    /// newest version declared here.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("BFC591DE-92C9-44B6-A77E-D8DA468C6B30")]
    public interface IRobCtrlIdentity5 : IRobCtrlIdentity4
    {
        /// <summary>
        /// Calling GetCtrlType through an IRobCtrlIdentity5 reference uses this declaration's slot,
        /// which is why its position must equal the base's.
        /// </summary>
        new void GetCtrlType([In] UInt32 netScanID, out RobCtrlType pCtrlType);

        new void GetCtrlIdentificationType([In] UInt32 netScanID, out NetScanCtrlIdentificationType type);

        new void GetCtrlStatus([In] UInt32 netScanID, out RobCtrlAvailability pCtrlStatus);

        new void GetCtrlName([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pCtrlName);

        new void GetCtrlID([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pCtrlID);

        new void GetCtrlAddress([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pCtrlAddress);

        new void GetSystemName([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pSystemName);

        new void GetReleasePath([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pReleasePath);

        new void GetSystemID([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pSystemID);

        new void GetHostName([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pHostName);

        new void GetControllerVersion([In] UInt32 netScanID, out UInt32 pdwMajor, out UInt32 pdwMinor);

        new void GetMacAddress([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pMacAddress);

        new void GetCommPortNumber([In] UInt32 netScanID, out UInt32 pPortNumber);

        new void GetCtrlLevel([In] UInt32 netScanID, out RobCtrlLevel pCtrlLevel);

        new void GetControllerVersion2([In] UInt32 netScanID, out UInt32 pdwMajor, out UInt32 pdwMinor, out UInt32 pdwRevision);

        new void GetRobAPICompatibilityRevision([In] UInt32 netScanID, out UInt32 pdwRevision);

        new void GetVCInterface([In] UInt32 netScanID, out VCInterface pvci);

        new void GetVCProcessID([In] UInt32 netScanID, out UInt32 pdwProcessID);

        new void GetCtrlType3([In] UInt32 netScanID, out RobCtrlType pCtrlType);

        new void GetCtrlVersionName([In] UInt32 netScanID, [Out, MarshalAs(UnmanagedType.BStr)] out string pVersionName);

        /// <summary>
        /// Same out-parameter shape as GetCommPortNumber but a separate native method in its own
        /// slot; a caller needs an IRobCtrlIdentity5 reference to reach it.
        /// </summary>
        void GetRobAPI2CommPortNumber([In] UInt32 netScanID, out UInt32 pPortNumber);
    }
}
