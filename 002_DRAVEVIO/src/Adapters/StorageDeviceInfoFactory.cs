/*
 * Turns RobApi storage device records into StorageDeviceInfo entries. The RobApi device type is
 * mapped to System.IO.DriveType through a lookup table that the constructor builds once. Each
 * AddToStorageDeviceInfoToFactory call appends one entry, and ToList hands back the accumulated
 * list.
 */
using System.Collections.Generic;
using System.IO;
using RobotStudio.Services.RobApi;

namespace Adapters
{
  /// <summary>An internal class for the storage device function.</summary>
  public class StorageDeviceInfoFactory
  {

    // Member fields
    private List<StorageDeviceInfo> _devices;
    /// <summary>
    /// Indexed by the integer value of a RobStorageDeviceType; each slot holds the integer
    /// DriveType for that device type.
    /// </summary>
    private int[] _driveTypeTable;

    // Constructors etc.
    public StorageDeviceInfoFactory()
    {
      this._devices = new List<StorageDeviceInfo>();
      // Five slots. A slot that none of the assignments below reaches stays 0, which reads back as
      // DriveType.Unknown.
      _driveTypeTable = new int[5];
      _driveTypeTable[(int)RobStorageDeviceType.Fixed] = (int)DriveType.Fixed;
      _driveTypeTable[(int)RobStorageDeviceType.Remote] = (int)DriveType.Network;
      _driveTypeTable[(int)RobStorageDeviceType.Removable] = (int)DriveType.Removable;
      _driveTypeTable[(int)RobStorageDeviceType.Ramdisk] = (int)DriveType.Ram;
      _driveTypeTable[(int)RobStorageDeviceType.Unknown] = (int)DriveType.Unknown;
    }

    // Methods
    public void AddToStorageDeviceInfoToFactory(RobStorageDevice objRobStorageDevice)
    {
      StorageDeviceInfo info = new StorageDeviceInfo();
      info.Name = objRobStorageDevice.DeviceName;
      info.ReadOnly = objRobStorageDevice.ReadOnly;
      info.Enabled = objRobStorageDevice.Enabled;
      info.Type = this.GetDriveType(objRobStorageDevice.DeviceType);
      this._devices.Add(info);
    }

    /// <summary>Returns the internal _devices member of the StorageDeviceInfoFactory object.</summary>
    /// <returns>A list of storage device information.</returns>
    public List<StorageDeviceInfo> ToList()
    {
      return this._devices;
    }

    public DriveType GetDriveType(RobStorageDeviceType robDriveType)
    {
      int deviceType = (int)robDriveType;
      // Enum values at or beyond the table length fall back to Unknown instead of indexing past
      // the array.
      if (deviceType >= _driveTypeTable.Length)
        return DriveType.Unknown;
      return (DriveType)_driveTypeTable[deviceType];
    }
  }
}
