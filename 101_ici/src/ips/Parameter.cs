using System;
using ici.abbr;
using System.Linq;

namespace ici.ips
{
  public class Parameter : DeviceValue
  {
    public readonly ParamInfo Info;

    /// <summary>
    /// Bit 128 of the index marks a parameter, as opposed to a signal; Signal tests this bit to
    /// keep parameters out of its handle map.
    /// </summary>
    public Parameter(Device owner, string name, IpsUnit unit, uint index, ParamInfo info)
      : base(owner, name, unit, index | 128u)
    {
      Info = info;
    }

    /// <summary>
    /// Only parameters that carry limits can be written.
    /// </summary>
    public override bool Settable
    {
      get { return Info != null; }
    }

    #region Utility
    /// <summary>
    /// ForceReadValue does not call EnsureAlive() first because this function
    /// is only used in Device.CreateDevice() and it is non-sense to test signal
    /// liveness durring Device Creation. Also this allows call EnsureAlive()
    /// from within Update() without infinite recursion.
    /// </summary>
    internal void ForceReadValue()
    {
      // use double implicitly given from the script
      double val = Owner.ReadSignal(Index);
      // Passes the raw double, which is not converted through the unit as in
      // Signal.UpdateCurrentValue.
      InternalUpdate(val, DateTime.Now);
    }
    #endregion

  }
}
