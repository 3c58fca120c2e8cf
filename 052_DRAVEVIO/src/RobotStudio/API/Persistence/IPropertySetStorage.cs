//  IPropertySetStorage.cs

using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace RobotStudio.API.Persistence
{
  /// <summary>
  /// Defines a system-defined COM Interface used for accessing property values.
  /// This is a Microsoft defined interface.
  /// </summary>
  /// <GUID>0000013A-0000-0000-C000-000000000046</GUID>
  /// <NaturalLanguageName>IPropertySetStorage</NaturalLanguageName>
  [ComImport, Guid("0000013A-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  interface IPropertySetStorage {
    /// <summary>
    /// PreserveSig returns the HRESULT as an int instead of throwing, so callers must check it. The
    /// method order must follow the native vtable.
    /// </summary>
    [PreserveSig]
    int Create([In, MarshalAs(UnmanagedType.Struct)] ref Guid rfmtid,
               [In]IntPtr /* CLSID */ pclsid, [In]int grfFlags,
               [In] int grfMode, ref IPropertyStorage propertyStorage);

    /// <summary>
    /// The format ID is passed by reference because the native signature takes a pointer to it.
    /// </summary>
    [PreserveSig]
    int Open([In, MarshalAs(UnmanagedType.Struct)] ref Guid rfmtid,
             [In] STGM grfMode, out IPropertyStorage propertyStorage);
  }

}
