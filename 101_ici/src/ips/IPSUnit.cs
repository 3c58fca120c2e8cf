/*
 * Maps numeric unit codes to a unit's value type and text, and converts doubles into that type.
 * The code table is filled once from util_ips.UnitList on the first code lookup; unknown codes
 * share one Double unit with null text.
 */
using System;
using System.Collections.Generic;
using ici.abbr;

namespace ici.ips
{
  public class IpsUnit
  {
    #region non-public members
    private static Dictionary<uint, IpsUnit> m_units = new Dictionary<uint, IpsUnit>();
    private static IpsUnit m_dummy = TypeCode.Double;
    private readonly TypeCode m_type;
    #endregion

    public static implicit operator IpsUnit(TypeCode type)
    {
      return new IpsUnit(type, null);
    }

    /// <summary>
    /// The table is filled under a lock so only one caller loads it; a code missing from the table
    /// yields the shared fallback unit.
    /// </summary>
    public static implicit operator IpsUnit(uint code)
    {
      lock (m_units) {
        if (m_units.Count == 0) {
          foreach (util_ips.unit_info e in util_ips.UnitList()) {
            m_units.Add(e.code, new IpsUnit(e.type, e.text));
          }
        }
      }
      return m_units.ContainsKey(code) ? m_units[code] : m_dummy;
    }

    public static double Convert(object value)
    {
      return (double)System.Convert.ChangeType(value, TypeCode.Double, null);
    }

    public object Convert(double v)
    {
      object val = null;
      try {
        if (m_type == TypeCode.Int32) {
          // Int32 values are clamped first, so 3e9 gives int.MaxValue instead of an overflow.
          if (v < int.MinValue) return int.MinValue;
          if (v > int.MaxValue) return int.MaxValue;
        }
        // NaN and infinity become null, as does any conversion that throws, which is logged.
        val = (double.IsNaN(v) || double.IsInfinity(v)) ? null : System.Convert.ChangeType(v, m_type, null);
      } catch (Exception ex) {
        DRAVEVIO.Robotics.Paint.Logging.Log.Exception(ex);
      }
      return val;
    }

    private IpsUnit(TypeCode type, string text)
    {
      m_type = type;
      Text = text;
    }

    public readonly string Text;

    /// <summary>
    /// Units without a unit code, named by their value type.
    /// </summary>
    public static class Unit
    {
      public static readonly IpsUnit Double = TypeCode.Double;
    }

    public TypeCode UnitTypeCode
    {
      get { return m_type; }
    }
  }
}
