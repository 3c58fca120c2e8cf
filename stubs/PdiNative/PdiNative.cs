// Stand-in for the native part of 106 Obreria: the C++/CLI module functions (Module1) over the
// Polhemus PDI serial tracker library, which is a device layer and not served here. Only the
// members Tracker calls. The block layout is the one Tracker reads: the serial object at offset
// 12 (its COM port first), the connected flag at offset 20. No tracker ever connects.
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Size = 32)]
public struct native_pdi
{
}

[StructLayout(LayoutKind.Explicit, Size = 8)]
public struct CPDIser
{
    [FieldOffset(0)] public int Port;
}

public static unsafe class Module1
{
    /// <summary>operator new: a zeroed native block.</summary>
    public static void* @new(uint size)
    {
        IntPtr p = Marshal.AllocHGlobal((int)size);
        byte* b = (byte*)p;
        for (int i = 0; i < size; i++) b[i] = 0;
        return (void*)p;
    }

    /// <summary>operator delete.</summary>
    public static void delete(void* p)
    {
        if (p != null) Marshal.FreeHGlobal((IntPtr)p);
    }

    /// <summary>The native_pdi constructor: serial port 1, not connected.</summary>
    public static native_pdi* bl(native_pdi* pdi)
    {
        ((CPDIser*)((byte*)pdi + 12))->Port = 1;
        *(int*)((byte*)pdi + 20) = 0;
        return pdi;
    }

    /// <summary>CPDIser: the COM port.</summary>
    public static int eg(CPDIser* ser) => ser->Port;

    /// <summary>CPDIser: sets the COM port.</summary>
    public static void eh(CPDIser* ser, int port) => ser->Port = port;
}
