namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using System;
    using System.Globalization;

    /// <summary>
    /// A RAPID byte value with range 0 to 255, convertible to the other numeric types.
    /// </summary>
    [Serializable]
    public struct Byte : IRapidData, IConvertible
    {
        /// <summary>
        /// Byte value.
        /// </summary>
        private byte _value;

        /// <summary>
        /// Initiates a new Byte instance.
        /// </summary>
        /// <param name="value">Byte value. </param>
        public Byte(byte value)
        {
            _value = value;
        }

        public byte Value
        {
            get
            {
                return _value;
            }
            set
            {
                this._value = value;
            }
        }

        /// <summary>
        /// Empty is 0, which is also what TryParse returns on failure.
        /// </summary>
        public static Byte Empty
        {
            get
            {
                return new Byte(0);
            }
        }
        /// <summary>
        /// Implicit conversion from Byte to byte.
        /// </summary>
        /// <param name="b">Byte instance.</param>
        /// <returns>byte value.</returns>
        public static implicit operator byte(Byte b)
        {
            return b._value;
        }

        public static RapidDataType GetDataType(Controller controller)
        {
            return controller.Rapid.GetRapidDataType(BlockUrl.Create("RAPID/byte"));
        }
        /// <summary>
        /// Converts the string representation of a Byte to its instance representation.
        /// </summary>
        /// <param name="value">The string representation of a Byte.</param>
        /// <returns>An instance of the Byte.</returns>
        /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RapidDataFormatException">
        /// <paramref name="value"/> is invalid.</exception>
        public static Byte Parse(string value)
        {
            var temp = default(Byte);
            temp.Fill2(value);
            return temp;
        }

        /// <summary>
        /// Converts the string representation of a Byte to its instance representation.
        /// A return value indicates whether the conversion succeeded or failed.
        /// </summary>
        /// <param name="value">
        /// The string representation of a Byte to be converted.
        /// </param>
        /// <param name="result">
        /// Specifies the instance of the Byte that corresponds to the 
        /// value contained in string if the string can be converted. 
        /// If null or invalid string, Empty value will be assigned.
        /// </param>
        /// <returns>
        /// True if conversion success. False if conversion failed.        
        /// </returns>
        /// <remarks>
        /// This method attempts to convert the string representation of
        /// a Byte to its instance representation and returns success or failure.
        /// </remarks>
        public static bool TryParse(string value, out Byte result)
        {
            // Every failure, null and out-of-range text included, yields false and Empty.
            try
            {
                result = Byte.Parse(value);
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
            return _value.ToString(CultureInfo.InvariantCulture);
        }
        
        [Obsolete("Use FillFromString2 instead.")]
        public void FillFromString(string newValue)
        {
            // Out-of-range text such as "256" throws OverflowException here and in the newer
            // methods alike, since only FormatException is wrapped.
            this._value = byte.Parse(newValue, CultureInfo.InvariantCulture);
        }

        [Obsolete("Use Fill2(DataNode) instead.")]
        public void Fill(DataNode root)
        {
            this._value = byte.Parse(root.Value, CultureInfo.InvariantCulture);
        }

        [Obsolete("Use Fill2(string) instead.")]
        public void Fill(string value)
        {
            DataParser parser = new DataParser(value);
            this.Fill(parser.Parse());
        }

        /// <summary>
        /// Updates the current state of the instance
        /// of a Byte using the string representation 
        /// of another Byte.
        /// </summary>
        /// <param name="newValue">The string representation of 
        /// a RAPID byte.</param>
        /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RapidDataFormatException">
        /// <paramref name="newValue"/> has incorrect format.</exception>
        public void FillFromString2(string newValue)
        {
            try
            {
                // Invariant culture keeps the parse independent of the thread culture.
                this._value = byte.Parse(newValue, CultureInfo.InvariantCulture);
            }
            catch (FormatException exc)
            {
                throw new RapidDataFormatException("String was not recognized as a valid Byte", exc.InnerException);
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
                // Only FormatException is wrapped; overflow and null values escape as their
                // original exceptions.
                this._value = byte.Parse(root.Value, CultureInfo.InvariantCulture);
            }
            catch (FormatException exc)
            {
                throw new RapidDataFormatException("String was not recognized as a valid Byte", exc.InnerException);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Fill2(string value)
        {
            DataParser parser = new DataParser(value);
            this.Fill2(parser.Parse());
        }

        public DataNode ToStructure()
        {
            return new DataNode(this.ToString());
        }

        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            return _value;
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            // Values above 127 wrap to negatives, for example 200 becomes -56.
            return (sbyte) _value;
        }

        double IConvertible.ToDouble(IFormatProvider provider)
        {
            return _value;
        }

        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        float IConvertible.ToSingle(IFormatProvider provider)
        {
            return _value;
        }

        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            // Any value other than zero converts to true.
            return _value != 0;
        }

        int IConvertible.ToInt32(IFormatProvider provider)
        {
            return _value;
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            return _value;
        }

        short IConvertible.ToInt16(IFormatProvider provider)
        {
            return _value;
        }

        string IConvertible.ToString(IFormatProvider provider)
        {
            return ToString();
        }

        byte IConvertible.ToByte(IFormatProvider provider)
        {
            return _value;
        }

        char IConvertible.ToChar(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        long IConvertible.ToInt64(IFormatProvider provider)
        {
            return _value;
        }

        TypeCode IConvertible.GetTypeCode()
        {
            return TypeCode.Byte;
        }

        decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            return _value;
        }

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            return _value;
        }
    }
}
