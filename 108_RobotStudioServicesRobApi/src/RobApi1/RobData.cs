/*
 * Reads and writes controller values addressed by URL through the shared connection. Reads come in
 * two forms: one that throws, and a lenient one that maps expected lookup failures listed in
 * _nonThrowingHrs to a null result. Writes first get their command, property and argument text
 * from GetPropArg, then go out either as a throwing send or as one that returns the raw result.
 */
using RobotStudio.Services.RobApi.Internal;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RobApi1
{
  public class RobData : IRobData
  {
    RobControllerConnectionRobApi1 _conn;

    internal RobData(RobControllerConnectionRobApi1 conn)
    {
      _conn = conn;
    }

    public Task<string> GetValue(string url)
    {
      // The identity converter hands back the response text unchanged as the value.
      return _conn.SendCommand<string>("Get", url, "Value", "", s => { return s; });
    }

    public Task<string> TryGetValue(string url)
    {
      return TaskUtils.Run<string>((tcs, actions) =>
      {
        // Running the command synchronously inside the task body lets the raw status be inspected
        // here instead of arriving as an exception.
        var result = _conn.TrySendCommandOnCurrentThread("Get", url, "Value", "");
        // A non-negative status is success. A negative status found in _nonThrowingHrs gives null,
        // so an unknown symbol reads as "no value". Any other status faults the task, with the URL
        // in the message.
        if (result.Status >= 0)
          tcs.SetResult(result.Data);
        else if (_nonThrowingHrs.Contains((RobHResult)result.Status))
          tcs.SetResult(null);
        else
          tcs.SetException(new RobApiException(result, "RobData.TryGetValue(" + url + ")"));
      });
    }

    public Task SetValue(string url, string value, bool log)
    {
      string cmd, prop, args;
      GetPropArg(url, value, log, out cmd, out prop, out args);
      return _conn.SendCommand(cmd, url, prop, args);
    }

    public Task<RobApiResult> TrySetValue(string url, string value, bool log)
    {
      string cmd, prop, args;
      GetPropArg(url, value, log, out cmd, out prop, out args);
      return _conn.TrySendCommand(cmd, url, prop, args);
    }

    private void GetPropArg(string url, string value, bool log, out string cmd, out string prop, out string args)
    {
      // Empty entries are dropped, so "/RAPID/T_ROB1/x" gives split[0] = "RAPID". Outside the
      // first branch, a URL with no non-empty segment fails when split[0] is indexed.
      string[] split = url.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
      if (url.Contains("/RAPID/MAIN/%$"))
      {
        cmd = "Set";
        prop = "ValueTPx";
        args = value;
      }
      else
      {
        // For example, a RAPID URL on a connection with Unicode support is sent as "SETU";
        // everything else uses "Set".
        cmd = (split[0] == "RAPID" && _conn.HasUnicodeSupport) ? "SETU" : "Set";
        // With log set, RobotWare 6.6.32 or later, and an IOSYSTEM URL, a value "1" is sent as
        // property "Value2" with args "-log 1 -data  1". Otherwise the plain "Value" property is
        // used.
        if ( log
          && _conn.ControllerInfo.RobotWareVersion >= new Version(6, 6, 32)
          && (split[0] == "IOSYSTEM" || split[0] == "RAPID"))
        {
          prop = "Value2";
          args = "-log 1 -data  " + value; // Extra space required for CSharpSDK compatibility
        }
        else
        {
          prop = "Value";
          args = value;
        }
      }
    }

    /// <summary>
    /// These status codes make TryGetValue complete with null instead of faulting.
    /// </summary>
    static readonly RobHResult[] _nonThrowingHrs = new RobHResult[]
    {
      RobHResult.SYS_CTRL_E_UNRESOLVED_URL,
      RobHResult.SYS_CTRL_E_CFG_INSTANCE_INVALID,
      RobHResult.SYS_CTRL_E_CFG_DOMAIN_INVALID,
      RobHResult.SYS_CTRL_E_NO_DATA,
      RobHResult.SYS_CTRL_E_NO_SUCH_SYMBOL,
      RobHResult.SYS_CTRL_E_INVALIDARG,
      RobHResult.SYS_CTRL_E_CFG_TYPE_INVALID,
      RobHResult.SYS_CTRL_E_BUFFER_OVERFLOW,
      RobHResult.SYS_CTRL_E_CFG_ATTRIBUTE_INVALID,
    };
  }
}
