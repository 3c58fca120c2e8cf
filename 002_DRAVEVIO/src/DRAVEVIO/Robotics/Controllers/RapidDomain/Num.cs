/*
 * Holds one RAPID num value as a double and moves it between text, DataParser's node tree and the
 * controller's type description. Parse calls Fill2(string), which runs DataParser and passes the
 * root to Fill2(DataNode). In Fill2(DataNode), a malformed number becomes a
 * RapidDataFormatException naming the type. ToString and ToStructure write the value with
 * invariant culture, and the IConvertible members let framework conversion code treat it as a
 * double. The obsolete Fill overloads read the same way but do not wrap errors.
 */
using System;
using System.Globalization;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    [Serializable]
    public struct Num : IRapidData, System.IConvertible
    {
        /// <summary>
        /// The only state; every parse, conversion and text form reads or writes this double.
        /// </summary>
        private double _value;
        public Num(double value)
        {
            _value = value;
        }

        /// <summary>
        /// Builds a new zero value on each get; TryParse returns it on failure.
        /// </summary>
        public static Num Empty
        {
            get
            {
                return new Num(0);
            }
        }

        public double Value
        {
            get { return this._value; }
            set { this._value = value; }
        }

        /// <summary>
        /// Lets a Num be used where a double is expected; there is no implicit conversion back.
        /// </summary>
        public static implicit operator double(Num f)
        {
            return f._value;
        }

        /// <summary>
        /// Has the same effect as setting Value.
        /// </summary>
        [Obsolete("No longer supported")]
        public void FillFromNum(double newValue)
        {
            this._value = newValue;
        }

        public static RapidDataType GetDataType(Controller controller)
        {
            return controller.Rapid.GetRapidDataType(BlockUrl.Create("RAPID/num"));
        }

        /// <summary>
        /// Fill2(string) does not wrap errors raised by DataParser itself, so Parse can throw other
        /// exception types as well as RapidDataFormatException.
        /// </summary>
        public static Num Parse(string value)
        {
            Num n = new Num();
            n.Fill2(value);
            return n;
        }

        /// <summary>
        /// Any exception gives false with a zero result, so callers must check the return value to
        /// tell a failure from a real 0.
        /// </summary>
        public static bool TryParse(string value, out Num result)
        {
            try
            {
                result = Num.Parse(value);
                return true;
            }
            catch
            {
                result = Num.Empty;
                return false;
            }

        }

        public override string ToString()
        {
            return _value.ToString(CultureInfo.InvariantCulture);
        }

        [Obsolete("Use FillFromString2 instead.")]
        public void FillFromString(string newValue)
        {
            _value = double.Parse(newValue, CultureInfo.InvariantCulture);
        }

        [Obsolete("Use Fill2(DataNode) instead.")]
        public void Fill(DataNode root)
        {
            _value = Double.Parse(root.Value, CultureInfo.InvariantCulture);
        }

        [Obsolete("Use Fill2(string) instead.")]
        public void Fill(string value)
        {
            DataParser dataParser = new DataParser(value);

            this.Fill(dataParser.Parse());
        }

        /// <summary>
        /// Parses the raw text without DataParser, and only FormatException is wrapped. Null text,
        /// for example, surfaces as ArgumentNullException from double.Parse.
        /// </summary>
        public void FillFromString2(string newValue)
        {
            try
            {
                _value = double.Parse(newValue, CultureInfo.InvariantCulture);
            }
            catch (FormatException e)
            {
                throw new RapidDataFormatException("String was not recognized as a valid " + GetType().Name, e.InnerException);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the node's leaf Value. GetType().Name puts "Num" into the message, so the error
        /// reads "...not a valid Num".
        /// </summary>
        public void Fill2(DataNode root)
        {
            try
            {
                _value = Double.Parse(root.Value, CultureInfo.InvariantCulture);
            }
            catch (FormatException e)
            {
                throw new RapidDataFormatException("String was not recognized as a valid " + GetType().Name, e.InnerException);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the Fill2(string) of the composite types, this method has no try block, so
        /// exceptions from DataParser escape unwrapped.
        /// </summary>
        public void Fill2(string value)
        {
            DataParser dataParser = new DataParser(value);

            this.Fill2(dataParser.Parse());
        }


        /// <summary>
        /// Builds a single leaf node, which is the shape Fill2(DataNode) reads back.
        /// </summary>
        public DataNode ToStructure()
        {
            return new DataNode(_value.ToString(CultureInfo.InvariantCulture));
        }

        #region Implementation of IConvertible
        /// <summary>
        /// Integer targets take the value by cast, which drops the fraction toward zero: 2.7 gives
        /// 2. Range is not checked here.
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
        /// Any value other than 0.0 gives true, including NaN.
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
        /// Ignores the provider and always formats with invariant culture.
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

        /// <summary>
        /// Reports Double, so conversion helpers treat the value as a double.
        /// </summary>
        System.TypeCode IConvertible.GetTypeCode()
        {
            return System.TypeCode.Double;
        }

        /// <summary>
        /// Unlike the integer casts, the decimal cast throws OverflowException for NaN, infinities
        /// or values beyond decimal's range.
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
