/*
 * Imports StgOpenStorageEx from ole32; the int result is an HRESULT the caller must check, and on
 * success ppObjectOpen holds the object for the interface that riid names.
 */
using System;
using System.Runtime.InteropServices;

namespace RobotStudio.API.Persistence
{
    [CLSCompliant(false)]
    public static class Ole32
    {
        #region Methods

        [DllImport("ole32.dll", EntryPoint = "StgOpenStorageEx")]
        public static extern int StgOpenStorageEx([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, STGM grfMode, STGFMT stgfmt, uint grfAttrs, IntPtr pStgOptions, IntPtr reserved2, [In] ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppObjectOpen);

        #endregion
    }
}
