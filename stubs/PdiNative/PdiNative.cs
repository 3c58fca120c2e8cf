// Stand-in for the native part of 106 Obreria: the C++/CLI module functions (Module1) over the
// Polhemus PDI serial tracker library, which is a device layer and not served here. Only the
// members Tracker calls. The block layout is the one Tracker reads: the serial object at offset
// 12 (its COM port first), the connected flag at offset 20. The tracker itself is a plain
// stand-in device: it sits on the COM port named by the environment setting PDI_TRACKER_PORT
// (default 1) and streams the records (8-byte header with the payload length at offset 6, then
// the payload) of the file named by PDI_TRACKER_FILE, from its start again after the last one.
// Without that file no tracker answers.
using System;
using System.Collections.Generic;
using System.IO;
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

    private static readonly Dictionary<IntPtr, byte[]> Devices = new Dictionary<IntPtr, byte[]>();
    private static readonly Dictionary<IntPtr, int> Positions = new Dictionary<IntPtr, int>();

    /// <summary>
    /// Opens the tracker on the block's COM port and starts its record stream; sets the connected
    /// flag and returns true when a tracker answers there.
    /// </summary>
    public static bool connect(native_pdi* pdi)
    {
        string file = Environment.GetEnvironmentVariable("PDI_TRACKER_FILE");
        int.TryParse(Environment.GetEnvironmentVariable("PDI_TRACKER_PORT") ?? "1", out int port);
        bool found = !string.IsNullOrEmpty(file) && File.Exists(file) && eg((CPDIser*)((byte*)pdi + 12)) == port;
        lock (Devices)
        {
            if (found)
            {
                Devices[(IntPtr)pdi] = File.ReadAllBytes(file);
                Positions[(IntPtr)pdi] = 0;
            }
        }
        *(int*)((byte*)pdi + 20) = found ? 1 : 0;
        return found;
    }

    /// <summary>
    /// Copies the next whole record the tracker sent into buffer; returns its size, 0 when none
    /// is there (not connected, or no record fits).
    /// </summary>
    public static uint read(native_pdi* pdi, byte* buffer, uint size)
    {
        lock (Devices)
        {
            if (*(int*)((byte*)pdi + 20) == 0 || !Devices.TryGetValue((IntPtr)pdi, out byte[] data) || data.Length < 8)
                return 0;
            int at = Positions[(IntPtr)pdi];
            if (at + 8 > data.Length)
                at = 0;
            int length = 8 + BitConverter.ToInt16(data, at + 6);
            if (length > size || at + length > data.Length)
                return 0;
            Marshal.Copy(data, at, (IntPtr)buffer, length);
            Positions[(IntPtr)pdi] = at + length;
            return (uint)length;
        }
    }

    /// <summary>Stops the record stream and closes the port.</summary>
    public static void disconnect(native_pdi* pdi)
    {
        lock (Devices)
            Devices.Remove((IntPtr)pdi);
        *(int*)((byte*)pdi + 20) = 0;
    }
}
