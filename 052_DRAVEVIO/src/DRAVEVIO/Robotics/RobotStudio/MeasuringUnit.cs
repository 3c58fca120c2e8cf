using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using System.Globalization;
using System.Text;


namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// MeasuringUnit class represents a unit used when displaying values in RobotStudio.
	/// Each instance of this class contains details such as unit name and
	/// a conversion factor relative to the internal SI units.
	/// </summary>
	public sealed class MeasuringUnit
	{
		/// <summary>
		/// Conversion is linear: SI = value * factor + offset. For example, with factor 1 and
		/// offset 273.15, 20 becomes 293.15, and ConvertFromSI reverses it.
		/// </summary>
		double _factorSI;
		double _offsetSI;

		internal MeasuringUnit(string name, int identifier, double factorSI, double offsetSI, int displayDecimals, int editDecimals, bool builtin)
		{
			Name = name;
			Identifier = identifier;
			_factorSI = factorSI;
			_offsetSI = offsetSI;
			DisplayDecimals = displayDecimals;
			EditDecimals = editDecimals;
			BuiltIn = builtin;
		}

		/// <summary>
		/// MeasuringUnit class constructor.
		/// </summary>
		/// <param name="name">The name of the new measuring unit.</param>
		/// <param name="identifier">An integer that can be used to locate this unit within a list.</param>
		/// <param name="factorSI">The factor that is used to convert between this unit and SI.</param>
		/// <param name="offsetSI">The offset that is used to convert between this unit and SI (SI offset is 0).</param>
		/// <param name="displayDecimals">The number of decimals that is used when displaying values for this unit.</param>
		/// <param name="editDecimals">The number of decimals that is used when editing values for this unit.</param>
		public MeasuringUnit(string name, int identifier, double factorSI, double offsetSI, int displayDecimals, int editDecimals)
			: this(name, identifier, factorSI, offsetSI, displayDecimals, editDecimals, false)
		{

		}

		internal int Identifier { get; private set; }

		/// <summary>
		/// Read-only property containing the name of this unit.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Read-only property containing the display name for this unit.
		/// Display name can be used for GUI purpose.
		/// </summary>
		public string DisplayName
		{
			get
			{
				// Resource keys use '_' in place of '.'. A missing resource yields an empty
				// string, not the name.
				return Resources.ResourceManager.GetString(this.Name.Replace('.', '_')) ?? String.Empty;
			}
		}

		/// <summary>
		/// Gets or sets the number of decimals that is used when displaying values for this unit.
		/// </summary>
		public int DisplayDecimals { get; set; }

		/// <summary>
		/// Gets or sets the number of decimals that is used when editing values for this unit.
		/// </summary>
		public int EditDecimals { get; set; }

		/// <summary>
		/// Returns whether this unit is a built-in or custom unit. Built-in units can not be removed from a <see cref="UnitSystem"/>.
		/// </summary>
		public bool BuiltIn { get; private set; }

		/// <summary>
		/// Converts a value from this unit to its corresponding SI unit.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <returns>The converted value in SI representation.</returns>
		public double ConvertToSI(double value)
		{
			return (value * _factorSI) + _offsetSI;
		}

		/// <summary>
		/// Converts a value from SI into this unit.
		/// </summary>
		/// <param name="value">The value in SI representation to convert.</param>
		/// <returns>The converted value in this unit.</returns>
		public double ConvertFromSI(double value)
		{
			// A factor of 0 gives infinity or NaN.
			return (value - _offsetSI) / _factorSI;
		}

		/// <summary>
		/// Converts a value in SI to a string representation in this unit.
		/// </summary>
		/// <param name="value">A value in SI representation.</param>
		/// <param name="numDecimals">The number of decimals in the returned string.</param>
		/// <returns></returns>
		public string ConvertFromSIToDisplayString(double value, int numDecimals)
		{
			// Convert to this unit
			value = ConvertFromSI(value);

			// "F" formatting uses the current culture's decimal separator and rounds to
			// numDecimals.
			return value.ToString("F" + numDecimals.ToString());
		}

		/// <summary>
		/// Converts a value in SI to a string representation in this unit.
		/// </summary>
		/// <param name="value">A value in SI representation.</param>
		/// <returns>A string containing the converted value.</returns>
		public string ConvertFromSIToDisplayString(double value)
		{
			return ConvertFromSIToDisplayString(value, this.DisplayDecimals);
		}

		/// <summary>
		/// Converts a value from this unit to SI.
		/// </summary>
		/// <param name="displayString">The value in this units display representation.</param>
		/// <returns>The converted value in SI.</returns>
		public double ConvertToSIFromDisplayString(string displayString)
		{
			// Convert from this unit
			return ConvertToSI(System.Convert.ToDouble(displayString));
		}

		/// <summary>
		/// Determines whether or not a supplied character is a valid display character.
		/// </summary>
		/// <param name="displayCharacter">The character to inspect.</param>
		/// <returns>True if the supplied character is valid, false otherwise.</returns>
		public static bool IsValidDisplayCharacter(char displayCharacter)
		{
			// Checks single characters only. '+' and group separators are rejected here, while
			// IsValidDisplayString may accept them.
			string valid = "0123456789-eE" + NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

			return valid.IndexOf(displayCharacter) != -1;
		}

		/// <summary>
		/// Determines whether or not a supplied string is a valid display string.
		/// </summary>
		/// <param name="displayString">The string to inspect.</param>
		/// <returns>True if the supplied string is valid, false otherwise.</returns>
		public static bool IsValidDisplayString(string displayString)
		{
			double dummy;
			return Double.TryParse(displayString, out dummy);
		}

		/// <summary>
		/// Return the display name of this unit.
		/// </summary>
		/// <returns>The display name of this unit.</returns>
		public override string ToString()
		{
			return DisplayName;
		}
	}
}
