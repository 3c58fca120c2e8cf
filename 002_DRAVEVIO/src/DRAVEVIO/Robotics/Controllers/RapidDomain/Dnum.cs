/*
 * Holds one RAPID dnum value as a double and moves it between text, the DataNode tree built by
 * DataParser, and the controller's type description. Parse creates a zero value and fills it
 * through Fill(string). Fill(string) runs DataParser and then reads the root node's Value with
 * invariant culture. ToString and ToStructure write the value back with the same culture. The
 * IConvertible members let framework conversion code treat the value as a double.
 */
using System;
using System.Globalization;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    [Serializable]
    public struct Dnum : IRapidData, System.IConvertible
    {
        /// <summary>
        /// The only state; every parse, conversion and text form reads or writes this double.
        /// </summary>
        private double _value;
        public Dnum(double value)
        {
            _value = value;
        }
        
        /// <summary>
        /// Builds a new zero value on each get, so no shared instance can be altered; TryParse
        /// returns it on failure.
        /// </summary>
        public static Dnum Empty
        {
            get
            {
                return new Dnum(0);
            }
        }

        public double Value
        {
            get { return this._value; }
            set { this._value = value; }
        }

        /// <summary>
        /// Lets a Dnum be passed wherever a double is expected; there is no implicit conversion
        /// back, so going the other way needs the constructor.
        /// </summary>
        public static implicit operator double(Dnum f)
        {
            return f._value;
        }

        [Obsolete("No longer supported")]
        public void FillFromDnum(double newValue)
        {
            this._value = newValue;
        }

        public static RapidDataType GetDataType(Controller controller)
        {
            return controller.Rapid.GetRapidDataType(BlockUrl.Create("RAPID/Dnum"));
        }

        /// <summary>
        /// Goes through Fill rather than a wrapping overload, so malformed text surfaces as
        /// whatever DataParser or double.Parse throws.
        /// </summary>
        public static Dnum Parse(string value)
        {
            Dnum n = new Dnum();
            n.Fill(value);
            return n;
        }

        /// <summary>
        /// Every exception is caught, not only format errors, and result becomes zero, so callers
        /// must check the return value to tell a failure from a real 0.
        /// </summary>
        public static bool TryParse(string value, out Dnum result)
        {
            try
            {
                result = Dnum.Parse(value);
                return true;
            }
            catch
            {
                result = Dnum.Empty;
                return false;
            }

        }

        public override string ToString()
        {
            return _value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Skips DataParser and parses the raw text with invariant culture, so "1.5" is accepted
        /// but "1,5" throws FormatException.
        /// </summary>
        public void FillFromString(string newValue)
        {
            _value = double.Parse(newValue, CultureInfo.InvariantCulture);
        }

        public void Fill(DataNode root)
        {
            // Reads only the node's own leaf Value; any children of the node are not consulted.
            _value = Double.Parse(root.Value, CultureInfo.InvariantCulture);
        }

        public void Fill(string value)
        {
            DataParser dataParser = new DataParser(value);

            this.Fill(dataParser.Parse());
        }

        public DataNode ToStructure()
        {
            return new DataNode(_value.ToString(CultureInfo.InvariantCulture));
        }

        #region Implementation of IConvertible
        /// <summary>
        /// Integer targets take the value by cast, which drops the fraction toward zero: 3.9 gives
        /// 3, and -3.9 gives -3 for signed types. Range is not checked here.
        /// </summary>
        ulong System.IConvertible.ToUInt64(IFormatProvider provider)
        {
            return (ulong)_value;
        }

        sbyte System.IConvertible.ToSByte(IFormatProvider provider)
        {
            return (sbyte)_value;
        }

        double IConvertible.ToDouble(IFormatProvider provider)
        {
            return _value;
        }

        /// <summary>
        /// A number has no date meaning here, so the conversion is refused with
        /// InvalidCastException; ToChar does the same.
        /// </summary>
        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        float IConvertible.ToSingle(IFormatProvider provider)
        {
            return (float)_value;
        }

        /// <summary>
        /// Any value other than 0.0 gives true, including NaN, because NaN != 0.0 is true.
        /// </summary>
        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            return (_value != 0.0);
        }

        int IConvertible.ToInt32(IFormatProvider provider)
        {
            return (int)_value;
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            return (ushort)_value;
        }


        System.Int16 IConvertible.ToInt16(IFormatProvider provider)
        {
            return (System.Int16)_value;
        }

        /// <summary>
        /// Ignores the provider and always formats with invariant culture through ToString.
        /// </summary>
        System.String IConvertible.ToString(IFormatProvider provider)
        {
            return ToString();
        }

        System.Byte IConvertible.ToByte(IFormatProvider provider)
        {
            return (System.Byte)_value;
        }

        System.Char IConvertible.ToChar(IFormatProvider provider)
        {
            throw new System.InvalidCastException();
        }

        System.Int64 IConvertible.ToInt64(IFormatProvider provider)
        {
            return (System.Int64)_value;
        }

        System.TypeCode IConvertible.GetTypeCode()
        {
            return System.TypeCode.Double;
        }

        /// <summary>
        /// Unlike the integer casts, the decimal cast throws OverflowException for NaN, infinities
        /// or magnitudes beyond decimal's range.
        /// </summary>
        System.Decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            return (System.Decimal)_value;
        }

        /// <summary>
        /// Any target type not covered by a dedicated method is refused with NotSupportedException.
        /// </summary>
        System.Object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            throw new System.NotSupportedException();
        }

        System.UInt32 IConvertible.ToUInt32(IFormatProvider provider)
        {
            return (System.UInt32)_value;
        }
        #endregion
    }
}
