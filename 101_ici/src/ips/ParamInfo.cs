/*
 * Holds a parameter's default, minimum and maximum, each converted from double into its unit's
 * type, null where conversion fails.
 */
using System;
using ici.abbr;
using System.Text;

namespace ici.ips
{
  public class ParamInfo
  {
    public readonly object Default;
    public readonly object MinValue;
    public readonly object MaxValue;

    internal ParamInfo(IpsUnit unit, double dflt, double min, double max)
    {
      Default = unit.Convert(dflt);
      MinValue = unit.Convert(min);
      MaxValue = unit.Convert(max);
    }
  }
}
