namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using System;
    using System.Globalization;

    /// <summary>
    /// A RAPID bool value, convertible to numeric types as 1 or 0.
    /// </summary>
    [Serializable]
    public struct Bool : IRapidData, IConvertible
    {
        private bool _value;

        public Bool(bool value)
        {
            _value = value;
        }

        /// <summary>
        /// Empty is false, which is also what TryParse returns on failure.
        /// </summary>
        public static Bool Empty
        {
            get
            {
                Bool bool2;
                bool2._value = false;
                return bool2;
            }
        }

        public bool Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public static implicit operator bool(Bool f)
        {
            return f._value;
        }

        public bool ToBoolean()
        {
            // Goes through the explicit IConvertible member, with the invariant culture passed in.
            return ((IConvertible) this).ToBoolean(CultureInfo.InvariantCulture);
        }

        [Obsolete("No longer supported")]
        public void FillFromBool(bool newValue)
        {
            _value = newValue;
        }

        public static RapidDataType GetDataType(Controller controller)
        {
            // Asks the controller for the type definition each call; nothing is cached here.
            return controller.Rapid.GetRapidDataType(BlockUrl.Create("RAPID/bool"));
        }
        /// <summary>
        /// Converts the string representation of a Bool variable to its instance representation.
        /// </summary>
        /// <param name="value">The string representation of a Bool.</param>
        /// <returns>An instance of the Bool.</returns>
        /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RapidDataFormatException">
        /// <paramref name="value"/> is invalid.</exception>
        public static Bool Parse(string value)
        {
            // Fills a default instance, so the parse runs through the parser and the format check
            // of Fill2.
            var temp = default(Bool);
            temp.Fill2(value);
            return temp;
        }
        /// <summary>
        /// Converts the string representation of a Bool to its instance representation.
        /// A return value indicates whether the conversion succeeded or failed.
        /// </summary>
        /// <param name="value">
        /// The string representation of a Bool variable to be converted.
        /// </param>
        /// <param name="result">
        /// Specifies the instance of the Bool that corresponds to the 
        /// value contained in string if the string can be converted. 
        /// If null or invalid string, the empty value will be assigned.
        /// </param>
        /// <returns>
        /// True if conversion success. False if conversion failed.        
        /// </returns>
        /// <remarks>
        /// This method attempts to convert the string representation of
        /// a Bool to its instance representation and returns success or failure.
        /// </remarks>
        public static bool TryParse(string value, out Bool result)
        {
            // Every failure, including a null value, yields false and Empty instead of an
            // exception.
            try
            {
                result = Bool.Parse(value);
                return true;
            }
            catch
            {
                result = Empty;
                return false;
            }
        }

        public override string ToString()
        {
            // Gives "True" or "False", which bool.Parse accepts again regardless of case.
            return _value.ToString(CultureInfo.InvariantCulture);
        }

        [Obsolete("Use FillFromString2 instead.")]
        public void FillFromString(string newValue)
        {
            // Unlike FillFromString2, a bad value here throws the plain FormatException.
            _value = bool.Parse(newValue);
        }

        [Obsolete("Use Fill2(DataNode) instead.")]
        public void Fill(DataNode root)
        {
            _value = bool.Parse(root.Value);
        }

        [Obsolete("Use Fill2(string) instead.")]
        public void Fill(string value)
        {
            DataParser parser = new DataParser(value);
            this.Fill(parser.Parse());
        }
        /// <summary>
        /// Updates the current state of the instance
        /// of a Bool usng the string representation
        /// of another Bool.
        /// </summary>
        /// <param name="newValue">The string representation of 
        /// a RAPID bool.</param>
        /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RapidDataFormatException">
        /// <paramref name="newValue"/> has incorrect format.</exception>
        public void FillFromString2(string newValue)
        {
            try
            {
                // bool.Parse trims whitespace and ignores case; null throws ArgumentNullException,
                // which is rethrown unchanged.
                _value = bool.Parse(newValue);
            }
            catch (FormatException exc)
            {
                throw new RapidDataFormatException("String was not recognized as a valid Bool", exc.InnerException);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Fill2(DataNode root)
        {
            try
            {
                // An aggregate node has a null Value, so a bracketed input fails here with
                // ArgumentNullException rather than a format error.
                _value = bool.Parse(root.Value);
            }
            catch (FormatException exc)
            {
                throw new RapidDataFormatException("String was not recognized as a valid Bool", exc.InnerException);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Fill2(string value)
        {
            DataParser parser = new DataParser(value);
            // Parser errors are not wrapped here, so bad brackets surface as FormatException.
            this.Fill2(parser.Parse());
        }

        public DataNode ToStructure()
        {
            return new DataNode(_value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// All numeric conversions map true to 1 and false to 0.
        /// </summary>
        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            return (ulong) (_value ? 1 : 0);
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            return (sbyte) (_value ? 1 : 0);
        }

        double IConvertible.ToDouble(IFormatProvider provider)
        {
            return (_value ? 1 : 0);
        }

        /// <summary>
        /// There is no date or character meaning for a bool, so these casts are refused.
        /// </summary>
        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        float IConvertible.ToSingle(IFormatProvider provider)
        {
            return (_value ? 1 : 0);
        }

        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            return _value;
        }

        int IConvertible.ToInt32(IFormatProvider provider)
        {
            return (_value ? 1 : 0);
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            return (ushort) (_value ? 1 : 0);
        }

        short IConvertible.ToInt16(IFormatProvider provider)
        {
            return (short) (_value ? 1 : 0);
        }

        string IConvertible.ToString(IFormatProvider provider)
        {
            return this.ToString();
        }

        byte IConvertible.ToByte(IFormatProvider provider)
        {
            return (byte) (_value ? 1 : 0);
        }

        char IConvertible.ToChar(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        long IConvertible.ToInt64(IFormatProvider provider)
        {
            return (_value ? 1 : 0);
        }

        TypeCode IConvertible.GetTypeCode()
        {
            return TypeCode.Boolean;
        }

        decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            return _value ? 1 : 0;
        }

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            // ToType is not supported, so conversions to any other type fail.
            throw new NotSupportedException();
        }

        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            return (uint) (_value ? 1 : 0);
        }
    }
}
