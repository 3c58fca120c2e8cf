/*
 * Exposes the offset (index 0) or factor (index 1) of a LinearCurve as a signal. Reads return the
 * cached value, writes go to the owning curve and InternalUpdate refreshes the cache.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ici.ips
{
    /// <summary>
    /// A parameter (offset or factor) of a linear curve.
    /// </summary>
	public class LinearCurveParam : SignalBase {
	internal static string[] PAR_NAMES = { "Offset", "Factor" };
	private readonly int _index;
	private double _value;
	public readonly LinearCurve Owner;

	internal LinearCurveParam(LinearCurve owner, int index, double value)
		: base(PAR_NAMES[index], IpsUnit.Unit.Double) {
		_index = index;
		_value = value;
		Owner = owner;
	}

	protected override void InternalUpdate(object value) {
		_value = (double)value;
	}

	public override object Value {
		get { return _value; } 
		// Setting does not change _value; the new value shows only after InternalUpdate is called.
		set { Owner.SetLinearCurve(_index, value); }
	}

	public override string ToString() {
		object val = Value;
		return val == null ? null : Name + ": " + Convert.ToString(val);
	}
	}
}
