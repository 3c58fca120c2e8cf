/*
 * Holds a task's read-only properties and builds them from one of two inputs: a packed property
 * string via Parse, or an RWS response item via ParseRws. Both fill the same six values but use
 * different keys and different spellings of the task type, while trust level names are the same.
 * An unrecognised type or trust level throws instead of returning an object.
 */
using System;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi
{
  public class RobTaskProperties
  {
    public bool BindRef { get; private set; }

    public string MainEntry { get; private set; }

    public bool Motion { get; private set; }

    public string TaskInForgrnd { get; private set; }

    public RobTaskTrustLevel TrustLevel { get; private set; }

    public RobTaskType Type { get; private set; }

    /// <summary>
    /// Throws unless exactly six entries unpack. BindRef and Motion must be integer text: 0 is
    /// false and any other number true, so "1" gives true, and a non-number makes int.Parse throw.
    /// Type codes N, S and SS map to Normal, Static and SemiStatic.
    /// </summary>
    internal static RobTaskProperties Parse(string s)
    {
      var dict = Unpack.UnpackProperties(s);
      if (dict.Count != 6) throw new Exception("Could not parse string: " + s);

      var ret = new RobTaskProperties();
      ret.BindRef = Convert.ToBoolean(int.Parse(dict["BindRef"]));
      ret.TaskInForgrnd = dict["ForGrnd"];
      ret.MainEntry = dict["CfgEntry"];
      ret.Motion = Convert.ToBoolean(int.Parse(dict["Motion"]));
      switch (dict["Type"])
      {
        case "N": ret.Type = RobTaskType.Normal; break;
        case "S": ret.Type = RobTaskType.Static; break;
        case "SS": ret.Type = RobTaskType.SemiStatic; break;
        default: throw new Exception("Unknown task type: " + dict["Type"]);
      }
      switch (dict["Trust"])
      {
        case "SysFail": ret.TrustLevel = RobTaskTrustLevel.SysFail; break;
        case "SysHalt": ret.TrustLevel = RobTaskTrustLevel.SysHalt; break;
        case "SysStop": ret.TrustLevel = RobTaskTrustLevel.SysStop; break;
        case "None": ret.TrustLevel = RobTaskTrustLevel.None; break;
        default: throw new Exception("Unknown trust level: " + dict["Trust"]);
      }
      return ret;
    }

    /// <summary>
    /// Unlike Parse, this does not check an entry count. The flags go through RwsHelper.IsTrue, and
    /// the type must be one of the lowercase words normal, static or semistatic.
    /// </summary>
    internal static RobTaskProperties ParseRws(IRwsResponseItem item)
    {
      var ret = new RobTaskProperties();
      ret.BindRef = RwsHelper.IsTrue(item["bind_ref"]);
      ret.TaskInForgrnd = item["task_in_forgnd"];
      ret.MainEntry = item["prodentrypt"];
      ret.Motion = RwsHelper.IsTrue(item["motiontask"]);
      switch (item["type"])
      {
        case "normal": ret.Type = RobTaskType.Normal; break;
        case "static": ret.Type = RobTaskType.Static; break;
        case "semistatic": ret.Type = RobTaskType.SemiStatic; break;
        default: throw new Exception("Unknown task type: " + item["type"]);
      }
      switch (item["trust"])
      {
        case "SysFail": ret.TrustLevel = RobTaskTrustLevel.SysFail; break;
        case "SysHalt": ret.TrustLevel = RobTaskTrustLevel.SysHalt; break;
        case "SysStop": ret.TrustLevel = RobTaskTrustLevel.SysStop; break;
        case "None": ret.TrustLevel = RobTaskTrustLevel.None; break;
        default: throw new Exception("Unknown trust level: " + item["trust"]);
      }
      return ret;
    }
  }
}
