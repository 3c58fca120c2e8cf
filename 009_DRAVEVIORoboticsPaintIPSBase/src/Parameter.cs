/*
 * SignalBase holds a name and a numeric unit code, which UnitTranslater maps to display text and
 * to a long, bool or float value type. Parameter adds fixed boxed minimum, maximum and default
 * values, plus an abstract change event and a silent update hook. CalibrationParameter keeps its
 * value starting at the default. Assigning Value raises ValueChanged, while UpdateValue stores
 * without notifying.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.IPS.Base
{
  public abstract class SignalBase
  {
    private readonly string _name;
    readonly internal int _unit;
    public Type GetUnitType()
    {
      // Every data type other than Long or Bool is reported as float.
      switch (UnitTranslater.GetDataType(_unit))
      {
        case UnitTranslater.DataType.Long:
          return typeof(long);
        case UnitTranslater.DataType.Bool:
          return typeof(bool);
        default:
          return typeof(float);
      }
    }

    internal SignalBase(string name, int unit)
    {
      _name = name;
      _unit = unit;
    }

    public string Name
    {
      get { return _name; }
    }

    public string Unit
    {
      get { return UnitTranslater.UnitText(_unit); }
    }

    public override string ToString()
    {
      return Name;
    }

    public abstract object Value
    {
      get;
      set;
    }

  }

  public abstract class Parameter : SignalBase
  {
    private readonly object m_Minimum;
    private readonly object m_Maximum;
    private readonly object m_Default;

#pragma warning disable 67
    public abstract event ChangedEventHandler<Parameter> ValueChanged;
#pragma warning restore 67
    
    internal abstract void UpdateValue(object value);

    internal Parameter(string name, int unit, object dflt, object minimum, object maximum)
      : base(name, unit )
    {
      m_Default = dflt;
      m_Minimum = minimum;
      m_Maximum = maximum;
    }

    public bool Settable
    {
      // Compares the boxed values, so a parameter whose minimum equals its maximum
      // reads as not settable.
      get { return !Equals(m_Minimum, m_Maximum); }
    }

    public override string ToString()
    {
      return Name;
    }

    
    public object Minimum
    {
      get { return m_Minimum; }
    }

    public object Maximum
    {
      get { return m_Maximum; }
    }

    public object Default
    {
      get { return m_Default; }
    }
  }

  internal class CalibrationParameter : Parameter
  {
    private event ChangedEventHandler<Parameter> m_ValueChanged;
    public override event ChangedEventHandler<Parameter> ValueChanged
    {
      add
      {
        m_ValueChanged += value;
      }

      remove
      {
        m_ValueChanged -= value;
      }
    }

    public CalibrationParameter(string name, int unit, object dflt, object minimum, object maximum)
      : base(name, unit, dflt, minimum, maximum )
    {
      // A new parameter holds its default until it is assigned.
      m_Value = dflt;
    }

    private object m_Value;

    public override object Value
    {
      get { return m_Value; }
      set
      {
        // The event fires on every assignment, even of an equal value. Minimum and Maximum are not
        // consulted here.
        m_Value = value;
        if (m_ValueChanged != null)
          m_ValueChanged(this);
      }

    }

    internal override void UpdateValue(object value)
    {
      // Unlike the Value setter, this raises no ValueChanged.
      m_Value = value;
    }
  }
}
