/*
 * Declares the COM property-storage interface used through interop, and the contract for project
 * objects that persist themselves into a document stream. IPropertyStorage is called through a raw
 * native vtable. IStreamedObject is implemented by objects that a PimDocument loads from, and
 * saves to, a Stream.
 */
using System;
using System.IO;
using DRAVEVIO.Robotics.RobotStudio;
using System.Runtime.InteropServices;

namespace RobotStudio.API.Persistence
{
    /// <summary>
    /// With InterfaceIsIUnknown the methods are bound by their position in the vtable, so their
    /// order must stay as declared; moving or inserting one would call the wrong native slot.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("00000138-0000-0000-C000-000000000046")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IPropertyStorage
    {
        /// <summary>
        /// Each array has as many entries as the first argument says (SizeParamIndex 0), so a
        /// cpspec of 3 passes three PROPSPECs and gets three PROPVARIANTs back.
        /// </summary>
        void ReadMultiple(
            [In] uint cpspec,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)]  PROPSPEC[] rgpspec,
            [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] PROPVARIANT[] rgpropvar);
        void WriteMultiple(
            [In] uint cpspec,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] PROPSPEC[] rgpspec,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] PROPVARIANT[] rgpropvar,
            [In] uint propidNameFirst);
        void DeleteMultiple(
            [In] uint cpspec,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] PROPSPEC[] rgpspec);
        void ReadPropertyNames(
            [In] uint cpropid,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)]  uint[] rgpropid,
            [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 0)] string[] rglpwstrName);
        void WritePropertyNames(
            [In] uint cpropid,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] uint[] rgpropid,
            [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 0)] string[] rglpwstrName);
        void DeletePropertyNames(
            [In] uint cpropid,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] uint[] rgpropid);
        void Commit([In] uint grfCommitFlags);
        void Revert();
        void Enum([MarshalAs(UnmanagedType.Interface)] out IEnumSTATPROPSTG ppEnum);
        void SetTimes(
            [In, MarshalAs(UnmanagedType.LPArray)] FILETIME[] pctime,
            [In, MarshalAs(UnmanagedType.LPArray)] FILETIME[] patime,
            [In, MarshalAs(UnmanagedType.LPArray)] FILETIME[] pmtime);
        void SetClass([In] ref Guid clsid);
        void Stat(
        [Out, MarshalAs(UnmanagedType.LPArray)] STATPROPSETSTG[] pstatpsstg);
    }


    public interface IStreamedObject
    {
        #region Methods

        /// <summary>
        /// Reads this object's data from stream, given its byte length, and reports progress
        /// between progressStart and progressEnd.
        /// </summary>
        void Load(PimDocument doc, Stream stream, long length,
                           ProgressNotification progress, double progressStart, double progressEnd);
        void Save(Stream stream, bool clearDirty);
        #endregion

        #region Properties

        bool IsDirty { get; }
        bool CanDelaySave { get; }
        bool DisposeIfUnused { get; }
        #endregion
    }
}
