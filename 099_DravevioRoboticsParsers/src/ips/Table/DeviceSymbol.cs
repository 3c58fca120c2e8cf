/*
 * Symbol-table entry pairing a device name with a DeviceType that is set only at construction.
 */
namespace Dravevio.Robotics.Parsers.ips.Table {

  internal class DeviceSymbol : Symbol {

    public DeviceSymbol(string name, DeviceType type) : base(name) {
      this.Devicetype = type;
    }

    public DeviceType Devicetype { get; private set; }
  }
}
