using System;
using System.Text;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    internal class IOSignal : DataAccessObject
    {
        /// <summary>
        /// Separator codes returned by GetNumberAndStringSeparator and tested by GetNumberOfBits;
        /// the values only need to be distinct from each other.
        /// </summary>
        private const int NUM_COMMA = 2;
        private const int NUM_MINUS = 3;
        private const int NUM_EXIT = 4;
        private const int NUM_ERROR = 5;

        /// <summary>
        /// Bit range of a signal on its unit, with both bounds inclusive. A one-bit signal has
        /// Lower equal to Upper.
        /// </summary>
        public struct UnitMap
        {
            private int _lower;
            private int _upper;
            public static UnitMap Empty = new UnitMap(0, 0);
            public UnitMap(int lower, int upper)
            {
                _lower = lower;
                _upper = upper;
            }
            public int Lower { get { return _lower; }}
            public int Upper { get { return _upper; }}
        };

        public IOSignal(ControllerInternal controller)
            : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/CONFIG", "/EIO", "/EIO_SIGNAL", false))
        {
        }

        public float GetMaxValue(string instance)
        {
            return GetSingleValue(instance, "MaxLog");
        }

        public float GetMinValue(string instance)
        {
            return GetSingleValue(instance, "MinLog");
        }

        /// <summary>
        /// Gets the unit mapping number of the signal.
        /// </summary>
        /// <param name="instance">Name of signal.</param>
        /// <exception cref="System.FormatException">Occurs if response was incorrectly formatted.</exception>
        public UnitMap GetUnitMap(string instance)
        {
            // The property is named DeviceMap from RobotWare 6.0 and UnitMap before that.
            string propname = (_controllerInternal.RobotWare.Current.Version >= new Version(6, 0, 0, 0)) 
                ? "DeviceMap"
                : "UnitMap";
            string unitstring = GetStringValue(instance, propname);
            // The lower bound is the number before the first '-' or ','. For example, "4-7" gives
            // 4. A map with no separator, such as "5", gives that number.
            int separatorIndex = unitstring.IndexOfAny(new[] { '-' , ','});
            int lowerIndex = 0;
            if (separatorIndex > 0)
            {
                // int.Parse throws FormatException if the text before the separator is not a plain
                // integer.
                lowerIndex = int.Parse(unitstring.Substring(0, separatorIndex));
            }
            else if (separatorIndex < 0 && !string.IsNullOrEmpty(unitstring))
            {
                lowerIndex = int.Parse(unitstring);
            }
            // From RW 6.11 an empty device map falls back to the default size of the signal.
            int bits;           
            if(string.IsNullOrEmpty(unitstring) && 
                (_controllerInternal.RobotWare.Current.Version >= new Version("6.11")))
            {                
                // A Size value that cannot be read as an integer gives 0 bits, so Upper becomes
                // lowerIndex - 1.
                bits = GetDefaultNumberOfBits(instance) ?? 0;
            }
            else
            {
                bits = GetNumberOfBits(unitstring);
            }
            // Upper is inclusive. For example, "4-7" gives 4 bits, so the result is 4..7. With
            // zero bits, Upper is one below Lower.
            return new UnitMap(lowerIndex, lowerIndex + bits - 1);
        }

        public string GetUnit(string instance)
        {
            string propname = (_controllerInternal.RobotWare.Current.Version >= new Version(6, 0, 0, 0))
                ? "Device"
                : "Unit";
            return GetStringValue(instance, propname);
        }

        /// <summary>
        /// Returns the default size of a signal.
        /// </summary>
        /// <param name="instance">Signal</param>
        /// <returns>
        /// Default number of bits if defined. Null if default is not defined.
        /// </returns>
        private int? GetDefaultNumberOfBits(string instance)
        {
            try
            {
                // A FormatException means Size could not be read as an integer, and that case is
                // reported as null.
                return GetInt32Value(instance, "Size");
            }
            catch (FormatException) { }
            return null;
        }

        /// <summary>
        /// Counts the bits covered by a map string. A range "a-b" adds b-a+1 and a single number
        /// adds 1. For example, "0-1,0-2,4" gives 2+3+1 = 6. Empty input returns 0.
        /// </summary>
        private int GetNumberOfBits(string indata)
        {
            /* Valid input is parsed to a string containing:
             * Bit or bit interval specified with optional character ',' between intervals or bits.
             * Valid: "0", "0-1", "0-1,0", "0-1,0-2,4"
             * Invalid: "0-0", "0,0", "0-1,0-2,4-4", "0-1,0-2,4,4-6"  (the reason these are 
             * invalid is that they should be shortened out, which they aren't.
             */
            int idx = 0;
            int res = 0;
            int sep = 0;
            int num = GetNumberAndStringSeparator(indata, ref idx, out sep);
            // A leading single number, whether alone or followed by a comma, counts as one bit
            // before the loop starts.
            if( (sep == NUM_COMMA) || (sep == NUM_EXIT) ) res++;
            while(sep != NUM_ERROR)
            {
                switch(sep)
                {
                    case NUM_MINUS:
                        int origVal = num;
                        num = GetNumberAndStringSeparator(indata, ref idx, out sep);
                        if ((sep == NUM_COMMA) || (sep == NUM_EXIT))
                        {
                            // Adds the inclusive width of the range. For example, "3-6" gives
                            // 6-3+1 = 4.
                            res = res + num - origVal + 1;
                        }
                        break;
                    case NUM_COMMA:
                        num = GetNumberAndStringSeparator(indata, ref idx, out sep);
                        if ((sep == NUM_COMMA) || (sep == NUM_EXIT)) res++;
                        break;
                    case NUM_EXIT:
                        return res;
                }
            }
            // This is reached only when a separator error ends the loop, so any count built up so
            // far is dropped.
            return 0;
        }

        /// <summary>
        /// Reads digits from idx up to the next ',' or '-', or to the end of the string, and leaves
        /// idx just past the separator. Characters that are neither digits nor separators are
        /// skipped.
        /// </summary>
        private int GetNumberAndStringSeparator(string indata, ref int idx, out int separator)
        {
            /* Returns the next number found in string and position of separtor.
             * Separator may be used to
             * determine meaning of number:
             * separator == 2 => ','
             * separator == 3 => '-'
             * separator == 4 => END
             * separator == 5 => ERROR
             */
            StringBuilder sb = new StringBuilder();
            while (idx < indata.Length)
            {
                char c = indata[idx];
                if (c == ',')
                {
                    idx++;
                    separator = NUM_COMMA;
                    // If a separator comes straight after another one or at the start, sb is empty
                    // and Convert.ToInt32("") throws FormatException.
                    return Convert.ToInt32(sb.ToString());
                }
                else if (c == '-')
                {
                    idx++;
                    separator = NUM_MINUS;
                    return Convert.ToInt32(sb.ToString());
                }
                else if (Char.IsDigit(c))
                {
                    sb.Append(c);
                }
                idx++;
            }
            // End of input with no digits is reported as ERROR. This covers empty input and a
            // trailing separator.
            if (idx >= indata.Length && sb.Length > 0)
            {
                separator = NUM_EXIT;
                return Convert.ToInt32(sb.ToString());
            }
            else
            {
                separator = NUM_ERROR;
                return 0;
            }
        }
    }//end class
}//end namespace
