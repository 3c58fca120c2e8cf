using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Represents a physical quantity, such as Length or Angle. Also groups a collection of <see cref="MeasuringUnit"/>.
	/// </summary>
	public sealed class Quantity
	{
		#region builtin units

		#region static data

		private static Dictionary<string, Quantity> _builtinQuantities;
		
		#endregion

		/// <summary>
		/// Builds every built-in quantity on first use and keeps them for the process lifetime.
		/// Each quantity property calls this before its lookup, so the dictionary is filled before
		/// any read.
		/// </summary>
		private static void EnsureBuiltinQuantities()
		{
			// A filled dictionary means the table is already built. Returning here keeps repeated
			// calls from adding duplicate keys, which would throw.
			if (_builtinQuantities != null)
				return;
			_builtinQuantities = new Dictionary<string, Quantity>();

			Quantity none = new Quantity("Quantity.None");
			_builtinQuantities.Add(none.Name, none);
			// Each unit's third argument is its factor against the unit given 1.0 in the same
			// quantity. For Length, millimeter is 0.001 and inch is 25.4e-3 against meter's 1.0.
			MeasuringUnit optionValueOnlyUnit = new MeasuringUnit("Unit.none", (int)NoneUnit.None, 1.0, 0.0, 2, 3);
			// This passes active as true, so every quantity here ends up with exactly one active
			// unit, even a quantity with a single unit.
			AddMeasuringUnit(none, optionValueOnlyUnit, true);

			Quantity time = new Quantity("Quantity.Time");
			_builtinQuantities.Add(time.Name, time);
			// Within one quantity, units are added in their enum order, so the enum value matches
			// the position in MeasuringUnits.
			AddMeasuringUnit(time, new MeasuringUnit("Unit.second", (int)TimeUnit.Second, 1.0, 0.0, 2, 3, true), true);

			Quantity length = new Quantity("Quantity.Length");
			_builtinQuantities.Add(length.Name, length);
			AddMeasuringUnit(length, new MeasuringUnit("Unit.meter", (int)LengthUnit.Meter, 1.0, 0.0, 3, 4, true), false);
			// Millimeter, not meter, is the active unit for Length. Its true flag comes after
			// meter's false, and AddMeasuringUnit only overwrites the active unit when the flag is
			// true.
			AddMeasuringUnit(length, new MeasuringUnit("Unit.millimeter", (int)LengthUnit.Millimeter, 0.001, 0.0, 2, 3, true), true);
			AddMeasuringUnit(length, new MeasuringUnit("Unit.inch", (int)LengthUnit.Inch, 25.4e-3, 0.0, 2, 3, true), false);
			AddMeasuringUnit(length, new MeasuringUnit("Unit.feet", (int)LengthUnit.Feet, 0.3048, 0.0, 2, 3, true), false);

			Quantity angle = new Quantity("Quantity.Angle");
			_builtinQuantities.Add(angle.Name, angle);
			// The degree factor is PI/180, about 0.017453, against radians' 1.0. A value of 90
			// degrees therefore corresponds to about 1.5708 rad.
			AddMeasuringUnit(angle, new MeasuringUnit("Unit.degrees", (int)AngleUnit.Degree, 1.0 * System.Math.PI / 180.0, 0.0, 1, 3, true), true);
			AddMeasuringUnit(angle, new MeasuringUnit("Unit.radians", (int)AngleUnit.Radian, 1.0, 0.0, 3, 4, true), false);

			Quantity velocity = new Quantity("Quantity.Velocity");
			_builtinQuantities.Add(velocity.Name, velocity);
			AddMeasuringUnit(velocity, new MeasuringUnit("Unit.meterPerSecond", (int)VelocityUnit.MeterPerSecond, 1.0, 0.0, 3, 4, true), false);
			AddMeasuringUnit(velocity, new MeasuringUnit("Unit.millimeterPerSecond", (int)VelocityUnit.MillimeterPerSecond, 0.001, 0.0, 1, 2, true), true);
			AddMeasuringUnit(velocity, new MeasuringUnit("Unit.inchPerSecond", (int)VelocityUnit.InchPerSecond, 0.0254, 0.0, 1, 2, true), false);
			AddMeasuringUnit(velocity, new MeasuringUnit("Unit.feetPerSecond", (int)VelocityUnit.FeetPerSecond, 0.3048, 0.0, 2, 3, true), false);

			Quantity acceleration = new Quantity("Quantity.Acceleration");
			_builtinQuantities.Add(acceleration.Name, acceleration);
			AddMeasuringUnit(acceleration, new MeasuringUnit("Unit.meterPerSecond2", (int)AccelerationUnit.MeterPerSecond2, 1.0, 0.0, 3, 4, true), false);
			AddMeasuringUnit(acceleration, new MeasuringUnit("Unit.millimeterPerSecond2", (int)AccelerationUnit.MillimeterPerSecond2, 0.001, 0.0, 1, 2, true), true);
			AddMeasuringUnit(acceleration, new MeasuringUnit("Unit.inchPerSecond2", (int)AccelerationUnit.InchPerSecond2, 0.0254, 0.0, 1, 2, true), false);
			AddMeasuringUnit(acceleration, new MeasuringUnit("Unit.feetPerSecond2", (int)AccelerationUnit.FeetPerSecond2, 0.3048, 0.0, 2, 2, true), false);
			// The gravities factor 9.81 is expressed against meterPerSecond2 at 1.0, so 2 g
			// corresponds to 19.62.
			AddMeasuringUnit(acceleration, new MeasuringUnit("Unit.gravities", (int)AccelerationUnit.Gravities, 9.81, 0.0, 3, 4, true), false);

			Quantity angularVelocity = new Quantity("Quantity.AngularVelocity");
			_builtinQuantities.Add(angularVelocity.Name, angularVelocity);
			// Degree-based units are active for angular quantities, matching the Angle quantity.
			AddMeasuringUnit(angularVelocity, new MeasuringUnit("Unit.degreePerSecond", (int)AngularVelocityUnit.DegreePerSecond, 1.0 * System.Math.PI / 180.0, 0.0, 1, 2, true), true);
			AddMeasuringUnit(angularVelocity, new MeasuringUnit("Unit.radianPerSecond", (int)AngularVelocityUnit.RadianPerSecond, 1.0, 0.0, 2, 3, true), false);

			Quantity angularAcceleration = new Quantity("Quantity.AngularAcceleration");
			_builtinQuantities.Add(angularAcceleration.Name, angularAcceleration);
			AddMeasuringUnit(angularAcceleration, new MeasuringUnit("Unit.degreePerSecond2", (int)AngularAccelerationUnit.DegreePerSecond2, 1.0 * System.Math.PI / 180.0, 0.0, 1, 2, true), true);
			AddMeasuringUnit(angularAcceleration, new MeasuringUnit("Unit.radianPerSecond2", (int)AngularAccelerationUnit.RadianPerSecond2, 1.0, 0.0, 2, 3, true), false);
			
			Quantity area = new Quantity("Quantity.Area");
			_builtinQuantities.Add(area.Name, area);
			// Area and volume default to the base unit. Millimeter2 at 1.0e-6 is 0.001 squared,
			// and millimeter3 at 1.0e-9 is 0.001 cubed.
			AddMeasuringUnit(area, new MeasuringUnit("Unit.meter2", (int)AreaUnit.Meter2, 1.0, 0.0, 3, 4, true), true);
			AddMeasuringUnit(area, new MeasuringUnit("Unit.millimeter2", (int)AreaUnit.Millimeter2, 1.0e-6, 0.0, 1, 2, true), false);
			AddMeasuringUnit(area, new MeasuringUnit("Unit.inch2", (int)AreaUnit.Inch2, 0.0006452, 0.0, 1, 2, true), false);
			AddMeasuringUnit(area, new MeasuringUnit("Unit.feet2", (int)AreaUnit.Feet2, 0.092903, 0.0, 2, 3, true), false);

			Quantity volume = new Quantity("Quantity.Volume");
			_builtinQuantities.Add(volume.Name, volume);
			AddMeasuringUnit(volume, new MeasuringUnit("Unit.meter3", (int)VolumeUnit.Meter3, 1.0, 0.0, 3, 4, true), true);
			AddMeasuringUnit(volume, new MeasuringUnit("Unit.millimeter3", (int)VolumeUnit.Millimeter3, 1.0e-9, 0.0, 1, 2, true), false);
			AddMeasuringUnit(volume, new MeasuringUnit("Unit.inch3", (int)VolumeUnit.Inch3, 1.638710e-5, 0.0, 1, 2, true), false);
			AddMeasuringUnit(volume, new MeasuringUnit("Unit.feet3", (int)VolumeUnit.Feet3, 2.8316847e-2, 0.0, 2, 3, true), false);

			Quantity inertia = new Quantity("Quantity.Inertia");
			_builtinQuantities.Add(inertia.Name, inertia);
			AddMeasuringUnit(inertia, new MeasuringUnit("Unit.kgmeter2", (int)InertiaUnit.Kgmeter2, 1.0, 0.0, 1, 2, true), true);

			Quantity power = new Quantity("Quantity.Power");
			_builtinQuantities.Add(power.Name, power);
			AddMeasuringUnit(power, new MeasuringUnit("Unit.watt", (int)PowerUnit.Watt, 1.0, 0.0, 1, 2, true), true);

			Quantity energy = new Quantity("Quantity.Energy");
			_builtinQuantities.Add(energy.Name, energy);
			AddMeasuringUnit(energy, new MeasuringUnit("Unit.joule", (int)EnergyUnit.Joule, 1.0, 0.0, 1, 2, true), true);

			Quantity mass = new Quantity("Quantity.Mass");
			_builtinQuantities.Add(mass.Name, mass);
			AddMeasuringUnit(mass, new MeasuringUnit("Unit.kg", (int)MassUnit.Kg, 1.0, 0.0, 3, 4, true), true);

			Quantity quaternion = new Quantity("Quantity.Quaternion");
			_builtinQuantities.Add(quaternion.Name, quaternion);
			// This unit omits the trailing true argument that every physical unit above passes.
			AddMeasuringUnit(quaternion, new MeasuringUnit("Unit.QuarternionRotation", (int)QuaternionUnit.Rotation, 1.0, 0.0, 5, 5), true);
		}

		/// <summary>
		/// Gets a Quantity instance describing the built-in <see cref="Quantity.None"/> quantity.
		/// </summary>
		public static Quantity None
		{
			get
			{
				// This runs on every access so the property works without any prior setup call.
				EnsureBuiltinQuantities();
				// The key string must match the name given to the constructor in
				// EnsureBuiltinQuantities. A mismatch throws KeyNotFoundException.
				return _builtinQuantities["Quantity.None"];
			}
		}

		/// <summary>
		/// Gets a Quantity instance describing the built-in <see cref="Quantity.Time"/> quantity.
		/// </summary>
		public static Quantity Time
		{
			get
			{
				EnsureBuiltinQuantities();
				return _builtinQuantities["Quantity.Time"];
			}
		}

		/// <summary>
		/// Gets a Quantity instance describing the built-in <see cref="Quantity.Length"/> quantity.
		/// </summary>
		public static Quantity Length
		{
			get
			{
				EnsureBuiltinQuantities();
				return _builtinQuantities["Quantity.Length"];
			}
		}

		/// <summary>
		/// Gets a Quantity instance describing the built-in <see cref="Quantity.Angle"/> quantity.
		/// </summary>
		public static Quantity Angle
		{
			get
			{
				EnsureBuiltinQuantities();
				return _builtinQuantities["Quantity.Angle"];
			}
		}

		/// <summary>
		/// Gets a Quantity instance describing the built-in <see cref="Quantity.Velocity"/> quantity.
		/// </summary>
		public static Quantity Velocity
		{
			get
			{
				EnsureBuiltinQuantities();
				return _builtinQuantities["Quantity.Velocity"];
			}
		}

		/// <summary>
		/// Gets a Quantity instance describing the built-in <see cref="Quantity.Acceleration"/> quantity.
		/// </summary>
		public static Quantity Acceleration
		{
			get
			{
				EnsureBuiltinQuantities();
				return _builtinQuantities["Quantity.Acceleration"];
			}
		}

		/// <summary>
		/// Gets a Quantity instance describing the built-in <see cref="Quantity.AngularVelocity"/> quantity.
		/// </summary>
		public static Quantity AngularVelocity
		{
			get
			{
				EnsureBuiltinQuantities();
				return _builtinQuantities["Quantity.AngularVelocity"];
			}
		}

		/// <summary>
		/// Gets a Quantity instance describing the built-in <see cref="Quantity.AngularAcceleration"/> quantity.
		/// </summary>
		public static Quantity AngularAcceleration
		{
			get
			{
				EnsureBuiltinQuantities();
				return _builtinQuantities["Quantity.AngularAcceleration"];
			}
		}

		/// <summary>
		/// Gets a Quantity instance describing the built-in <see cref="Quantity.Area"/> quantity.
		/// </summary>
		public static Quantity Area
		{
			get
			{
				EnsureBuiltinQuantities();
				return _builtinQuantities["Quantity.Area"];
			}
		}

		/// <summary>
		/// Gets a Quantity instance describing the built-in <see cref="Quantity.Volume"/> quantity.
		/// </summary>
		public static Quantity Volume
		{
			get
			{
				EnsureBuiltinQuantities();
				return _builtinQuantities["Quantity.Volume"];
			}
		}

		/// <summary>
		/// Gets a Quantity instance describing the built-in <see cref="Quantity.Inertia"/> quantity.
		/// </summary>
		public static Quantity Inertia
		{
			get
			{
				EnsureBuiltinQuantities();
				return _builtinQuantities["Quantity.Inertia"];
			}
		}

		/// <summary>
		/// Gets a Quantity instance describing the built-in <see cref="Quantity.Power"/> quantity.
		/// </summary>
		public static Quantity Power
		{
			get
			{
				EnsureBuiltinQuantities();
				return _builtinQuantities["Quantity.Power"];
			}
		}

		/// <summary>
		/// Gets a Quantity instance describing the built-in <see cref="Quantity.Energy"/> quantity.
		/// </summary>
		public static Quantity Energy
		{
			get
			{
				EnsureBuiltinQuantities();
				return _builtinQuantities["Quantity.Energy"];
			}
		}

		/// <summary>
		/// Gets a Quantity instance describing the built-in <see cref="Quantity.Mass"/> quantity.
		/// </summary>
		public static Quantity Mass
		{
			get
			{
				EnsureBuiltinQuantities();
				return _builtinQuantities["Quantity.Mass"];
			}
		}

		/// <summary>
		/// Gets a Quantity instance describing the built-in <see cref="Quantity.Quaternion"/> quantity.
		/// </summary>
		public static Quantity Quaternion
		{
			get
			{
				EnsureBuiltinQuantities();
				return _builtinQuantities["Quantity.Quaternion"];
			}
		}

		/// <summary>
		/// Gets a Quantity instance for the builtin quantity supplied by the parameter.
		/// </summary>
		/// <param name="builtinQuantity">The enum value representing the quantity that is wanted</param>
		/// <returns>The quantity object for the builtin quantity</returns>
		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		public static Quantity GetBuiltinQuantity(BuiltinQuantity builtinQuantity)
		{
			// Maps the enum to the shared instances, so every caller gets the same object and the
			// same active unit. Values with no case throw ArgumentException.
			switch (builtinQuantity)
			{
				case BuiltinQuantity.Scalar:
					return Quantity.None;

				case BuiltinQuantity.Time:
					return Quantity.Time;

				case BuiltinQuantity.Length:
					return Quantity.Length;

				case BuiltinQuantity.Angle:
					return Quantity.Angle;

				case BuiltinQuantity.Velocity:
					return Quantity.Velocity;

				case BuiltinQuantity.Acceleration:
					return Quantity.Acceleration;

				case BuiltinQuantity.AngularVelocity:
					return Quantity.AngularVelocity;

				case BuiltinQuantity.Area:
					return Quantity.Area;

				case BuiltinQuantity.Volume:
					return Quantity.Volume;

				case BuiltinQuantity.Inertia:
					return Quantity.Inertia;

				case BuiltinQuantity.Power:
					return Quantity.Power;

				case BuiltinQuantity.Energy:
					return Quantity.Energy;

				case BuiltinQuantity.Mass:
					return Quantity.Mass;
				case BuiltinQuantity.Quaternion:
					return Quantity.Quaternion;
				default:
					throw new ArgumentException();
			}
		}
		#endregion

		/// <summary>
		/// Gets the name of this <see cref="Quantity"/>.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// This property is obsolete. Don't use it!
		/// </summary>
		[Obsolete("Do not use")] // backwards compatible
		public string DisplayName
		{
			get { return Name; }
		}

		/// <summary>
		/// Gets a collection of <see cref="MeasuringUnit"/> valid for this <see cref="Quantity"/>.
		/// </summary>
		public MeasuringUnitCollection MeasuringUnits
		{
			get { return _units; }
		}

		#region session data

		private MeasuringUnitCollection _units = new MeasuringUnitCollection();

		private MeasuringUnit _activeUnit;

		/// <summary>
		/// Gets or sets the active <see cref="MeasuringUnit"/> for this quantity. The active unit is the unit that is preferred when
		/// the <see cref="Quantity"/> is attached to other <see cref="IRsValueHolder"/> objects.
		/// </summary>
		public MeasuringUnit ActiveMeasuringUnit
		{
			// Setting the same instance again is a no-op and raises no event. Only a different
			// reference counts as a change.
			get { return _activeUnit; }
			set
			{
				if (ReferenceEquals(value, _activeUnit))
					return;
				
				_activeUnit = value;

				// Subscribers run synchronously on the setting thread, after the new unit is
				// already stored.
				InvokeActiveMeasuringUnitChanged();
			}
		}

		/// <summary>
		/// Notify that the MeasuringUnit has been changed.
		/// </summary>
		public event EventHandler ActiveMeasuringUnitChanged;

		#endregion session data

		/// <summary> 
		/// Constructor is internal so that external code can't mess with this
		/// </summary>
		internal Quantity(string name)
		{
			// Only this assembly can create quantities, so the set of built-ins is fixed by
			// EnsureBuiltinQuantities.
			Name = name;
		}

		/// <summary>
		/// Returns the Name property.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}

		#region common unit enums

		public enum NoneUnit { None = 0 }

		public enum TimeUnit { Second = 0 }

		public enum LengthUnit { Meter = 0, Millimeter, Inch, Feet }

		public enum AngleUnit { Degree = 0, Radian }

		public enum VelocityUnit { MeterPerSecond = 0, MillimeterPerSecond, InchPerSecond, FeetPerSecond }

		public enum AccelerationUnit { MeterPerSecond2 = 0, MillimeterPerSecond2, InchPerSecond2, FeetPerSecond2, Gravities }

		public enum AngularVelocityUnit { DegreePerSecond = 0, RadianPerSecond }

		public enum AngularAccelerationUnit { DegreePerSecond2 = 0, RadianPerSecond2}

		public enum AreaUnit { Meter2 = 0, Millimeter2, Inch2, Feet2 }

		public enum VolumeUnit { Meter3 = 0, Millimeter3, Inch3, Feet3 }

		public enum InertiaUnit { Kgmeter2 = 0 }

		public enum PowerUnit { Watt = 0 }

		public enum EnergyUnit { Joule = 0 }

		public enum MassUnit { Kg = 0 }

		public enum QuaternionUnit { Rotation = 0 }

		#endregion

		/// <summary>
		/// The handler is invoked only when at least one subscriber exists. During built-in setup
		/// there are none, so no event fires.
		/// </summary>
		private void InvokeActiveMeasuringUnitChanged()
		{
			if (ActiveMeasuringUnitChanged != null)
				ActiveMeasuringUnitChanged(this, EventArgs.Empty);
		}
		
		/// <summary>
		/// The unit is always added to the collection. It becomes active only when the active flag
		/// is true, and a later true call replaces an earlier one.
		/// </summary>
		private static void AddMeasuringUnit(Quantity quantity, MeasuringUnit unit, bool active)
		{
			quantity.MeasuringUnits.Add(unit);

			if (!active)
				return;

			quantity.ActiveMeasuringUnit = unit;
		}
	}
}
