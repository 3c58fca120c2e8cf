// Stand-in for Managed DirectX DirectInput (game controllers are devices, not served here). Only
// the members 062 TeachDriveInterface calls. The device list is always empty: no game controller
// is attached on this machine, so the caller reports a failed start.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectInput
{
    public enum DeviceClass { All = 0, Device = 1, Pointer = 2, Keyboard = 3, GameControl = 4 }

    [Flags]
    public enum EnumDevicesFlags { AllDevices = 0, AttachedOnly = 1 }

    [Flags]
    public enum CooperativeLevelFlags { Exclusive = 1, NonExclusive = 2, Foreground = 4, Background = 8 }

    public enum DeviceDataFormat { Mouse, Keyboard, Joystick }

    public struct DeviceInstance
    {
        public Guid InstanceGuid { get; set; }
    }

    /// <summary>The attached devices of one class, walked with MoveNext/Current.</summary>
    public class DeviceList : IEnumerator
    {
        private readonly List<DeviceInstance> _devices;
        private int _index = -1;

        internal DeviceList(List<DeviceInstance> devices) { _devices = devices; }

        public int Count => _devices.Count;
        public object Current => _devices[_index];
        public bool MoveNext() => ++_index < _devices.Count;
        public void Reset() => _index = -1;
    }

    public static class Manager
    {
        public static DeviceList GetDevices(DeviceClass deviceClass, EnumDevicesFlags flags)
        {
            return new DeviceList(new List<DeviceInstance>());
        }
    }

    public class JoystickState
    {
        private readonly byte[] _buttons = new byte[128];
        public byte[] GetButtons() => (byte[])_buttons.Clone();
    }

    public class Device : IDisposable
    {
        private bool _acquired;

        public Device(Guid instanceGuid) { InstanceGuid = instanceGuid; }

        public Guid InstanceGuid { get; }

        public void SetCooperativeLevel(Control control, CooperativeLevelFlags flags) { }
        public void SetDataFormat(DeviceDataFormat format) { }
        public void Acquire() { _acquired = true; }
        public void Unacquire() { _acquired = false; }

        /// <summary>No device answers: polling an instance fails as for an unplugged controller.</summary>
        public void Poll()
        {
            throw new InvalidOperationException(_acquired ? "The device is not attached." : "The device is not acquired.");
        }

        public JoystickState CurrentJoystickState => new JoystickState();

        public void Dispose() { _acquired = false; }
    }
}
