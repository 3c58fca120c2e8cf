// Stand-in for the uHidDrive wrapper of the PacDrive/uHID LED output boards (USB HID devices, not
// served here). Only the members 062 TeachDriveInterface calls. Initialize finds no board, so the
// caller never drives outputs; the getters describe board "none".
using System;
using System.Windows.Forms;

public class uHidDrive
{
    private int _boards;

    public uHidDrive(Control owner) { }

    /// <summary>Returns the number of boards found: none on this machine.</summary>
    public int Initialize()
    {
        _boards = 0;
        return _boards;
    }

    public string GetDeviceType(int board) => Board(board, "");
    public int GetVendorId(int board) => Board(board, 0);
    public int GetProductId(int board) => Board(board, 0);
    public string GetProductName(int board) => Board(board, "");
    public int GetVersionNumber(int board) => Board(board, 0);
    public string GetVendorName(int board) => Board(board, "");
    public string GetSerialNumber(int board) => Board(board, "");
    public string GetDevicePath(int board) => Board(board, "");

    public bool SetLEDStates(int board, bool[] states)
    {
        Board(board, 0);
        return false;
    }

    public void Shutdown() { _boards = 0; }

    private T Board<T>(int board, T value)
    {
        if (board < 0 || board >= _boards)
            throw new ArgumentOutOfRangeException(nameof(board), "No uHID board with this index is attached.");
        return value;
    }
}
