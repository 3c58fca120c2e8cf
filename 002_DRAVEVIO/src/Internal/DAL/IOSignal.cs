using System;
using System.Text;

namespace Internal.DAL
{
    /// <summary>
    /// Reads signal configuration from EIO_SIGNAL, including min and max values and unit bit
    /// mappings.
    /// </summary>
    internal class IOSignal : DataAccessObject
    {
        /// <summary>
        /// Separator codes returned by GetNumberAndStringSeparator; the values only need to be
        /// distinct.
        /// </summary>
        private const int NUM_COMMA = 2;
        private const int NUM_MINUS = 3;
        private const int NUM_EXIT = 4;
        private const int NUM_ERROR = 5;

        public struct UnitMap
        {
            /// <summary>
            /// Zero for both bounds; GetUnitMap never returns it, since it computes the bounds
            /// itself.
            /// </summary>
            public static UnitMap Empty = new UnitMap(0,0);

            private int _lower;
            private int _upper;

            public UnitMap(int lower, int upper)
            {
                _lower = lower;
                _upper = upper;
            }

            public int Lower
            {
                get
                {
                    return _lower;
                }
            }

            public int Upper
            {
                get
                {
                    return _upper;
                }
            }
        }

        public IOSignal(ControllerInternal controller) : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/CONFIG", "/EIO", "/EIO_SIGNAL", false))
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
        /// Lower is the number before the first dash or comma, and Upper is Lower plus the bit
        /// count minus one; for 10-17 this gives 10 and 17.
        /// </summary>
        public UnitMap GetUnitMap(string instance, string mapName)
        {
            string ret = GetStringValue(instance, mapName);

            int idx = ret.IndexOfAny(new[] { '-', ',' });
            if (idx < 0) idx = ret.Length;

            int lower = 0, upper = 0;
            
            // With a separator at index 0, or an empty string, lower stays 0; a single bit such as
            // 5 gives the map 5 to 5.
            if (idx > 0)
            {
                string lowerDec = ret.Substring(0, idx);
                // Int32.Parse uses the current culture and throws on a non-numeric prefix.
                lower = Int32.Parse(lowerDec);
            }
            
            upper = GetNumberOfBits(ret);

            return new UnitMap(lower, lower + upper - 1);
        }

        public string GetUnit(string instance)
        {
            return GetStringValue(instance, "Unit");
        }

        /// <summary>
        /// Parse the supplied string containing a mapping description and return the number of mapped bits described.
        /// Supplied mask string is of effective format:
        /// 
        /// [[startnum ("-"|"," endnum) ...] ,]*      ex    10-17,5-8,2
        /// 
        /// </summary>
        private int GetNumberOfBits(string indata)
        {
            // Walks the mapping text one number at a time, adding the width of each range and one
            // bit for each single number.
            int i = 0;
            int separator;
            int nbr_of_cont_bits = 0;
            int tmp = GetNumberAndStringSeparator(indata, ref i, out separator);

         
            // A single number followed by a comma or the end counts as one bit.
            if (separator == NUM_COMMA || separator == NUM_EXIT)
            {
                nbr_of_cont_bits++;
            }
            
            while (separator != NUM_ERROR)
            {
                switch(separator)
                {
                    case NUM_MINUS:
                    {
                        int tmpTmp = tmp;
                        tmp = GetNumberAndStringSeparator(indata, ref i, out separator);
                            
                        if (separator == NUM_COMMA || separator == NUM_EXIT)
                        {
                            // A range adds end minus start plus one; 10-17 adds 8 bits, and
                            // reversed ranges reduce the total.
                            nbr_of_cont_bits = nbr_of_cont_bits + (tmp - tmpTmp) + 1; 
                        }
                        break;
                    }
                    case NUM_COMMA:
                    {
                        tmp = GetNumberAndStringSeparator(indata, ref i, out separator);
                        
                        if (separator == NUM_COMMA || separator == NUM_EXIT)
                        {
                            nbr_of_cont_bits += 1;
                        }
                        
                    }
                    break;
                   
                    case NUM_EXIT:
                    {
                        return nbr_of_cont_bits;
                    }
                }
            }
            // Reached only when the loop ends on an error separator.
            return 0;           // error found, stop updating counter
        }


        //
        // Private methods
        //

        // get the number from indata starting at position idx combined with next char, also a separator
        // returns an integer made up of the digits in the number and return the separator in 'separator'
        // idx is increased.  separator is either COMMA, MINUS, EXIT (end of string) or ERROR (if separator name not found).
        private int GetNumberAndStringSeparator(string indata, ref int idx, out int separator)
        {
            // retrieve digits to put in 'retnum' and separator found in 'separator'
            StringBuilder retnum = new StringBuilder();
                
            // Digits are gathered until a dash, a comma or the end of the text; other characters
            // are skipped.
            while (idx < indata.Length)
            {
                char tmp = indata[idx];
                
                if (tmp == ',')
                {
                    // found comma separator
                    idx = idx + 1;           // step to after the found character
                    separator = NUM_COMMA;          // return the found separator
                    // An empty run of digits before a separator, as in a leading comma, makes
                    // Convert.ToInt32 throw.
                    return Convert.ToInt32(retnum.ToString());
                }

                if (tmp == '-')
                {
                    // found minus separator
                    idx = idx + 1;           // step to after the found character
                    separator =NUM_MINUS;         // return the found separator
                    return Convert.ToInt32(retnum.ToString());
                }
                
                if (Char.IsDigit(tmp))
                {
                    // char is a digit, put in int
                    retnum.Append(tmp);
                }
                
                idx = idx + 1;			// increase position with 1 if neither digit nor separator is found
            }

            // At the end of the text; the error result below is returned when no digits were found.
            if (idx >= indata.Length && retnum.Length > 0)
            {
                // last digit detected
                separator = NUM_EXIT;
                return Convert.ToInt32(retnum.ToString());
            }

            // no separator found and no digits found, really a error signal
            separator = NUM_ERROR;
            return 0;
        }	
    }
}
