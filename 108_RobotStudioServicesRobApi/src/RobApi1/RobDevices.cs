/*
 * Lists and reads the device tree under the controller's /DEVICES root. GetDeviceChildren fetches
 * child entries through the connection's GetChildren and maps each type string with
 * ParseDeviceObjectType. When asked, it also reads each property's value through the shared
 * RobData. The single-value methods pass straight through to RobData with the /DEVICES prefix
 * added.
 */
using RobotStudio.Services.RobApi.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RobApi1
{
  internal class RobDevices : IRobDevices
  {
    RobControllerConnectionRobApi1 _conn;

    public RobDevices(RobControllerConnectionRobApi1 conn)
    {
      _conn = conn;
    }

    /// <summary>
    /// Children are processed one after another, and each value read is awaited before the next
    /// child. Device nodes never get data, only property nodes do.
    /// </summary>
    public async Task<RobDeviceObject[]> GetDeviceChildren(string deviceUrl, bool includeData = false)
    {
      var children = await _conn.ControllerRobApi1.GetChildren("/DEVICES/" + deviceUrl).ConfigureAwait(false);
      List<RobDeviceObject> deviceObjects = new List<RobDeviceObject>(); 
      foreach(var child in children)
      {
        RobDeviceObjectType type = ParseDeviceObjectType(child.Type);
        // Paths stay relative to /DEVICES: an empty deviceUrl gives "B", while deviceUrl "A" with
        // child "B" gives "A/B".
        string elementUrl = string.IsNullOrEmpty(deviceUrl) ? child.Name : deviceUrl + "/" + child.Name;
        string data = null;
        if (includeData && type != RobDeviceObjectType.Device)
          data = await _conn.RobData.GetValue("/DEVICES/" + elementUrl).ConfigureAwait(false);
        var deviceObject = new RobDeviceObject(child.Name, type, data, elementUrl);
        deviceObjects.Add(deviceObject);
      }
      return deviceObjects.ToArray();
    }

    /// <summary>
    /// An unrecognised type string throws ArgumentException, which aborts the whole
    /// GetDeviceChildren call.
    /// </summary>
    static RobDeviceObjectType ParseDeviceObjectType(string type)
    {
      switch (type)
      {
        case "DevId":
          return RobDeviceObjectType.Device;
        case "DevPropIdInt":
          return RobDeviceObjectType.IntProperty;
        case "DevPropIdStr":
          return RobDeviceObjectType.StringProperty;
        case "DevPropIdTId":
          return RobDeviceObjectType.TextIdProperty;
        case "DevPropIdFloat":
          return RobDeviceObjectType.FloatProperty;
        default:
          throw new ArgumentException("type");
      }
    }

    public Task<string> GetDeviceData(string deviceUrl)
    {
      return _conn.RobData.GetValue("/DEVICES/" + deviceUrl);
    }

    public Task<string> TryGetDeviceData(string deviceUrl)
    {
      return _conn.RobData.TryGetValue("/DEVICES/" + deviceUrl);
    }
  }
}
