/*
 * Converts signal values between IPS text and .NET values using a unit table fetched from the
 * server, which maps each unit code to a data type and optional unit text. UpdateCache fills the
 * static table once, and lookups fall back to defaults when the table or the unit is missing.
 * Plain strings parse as floats with a '.' separator, while coded strings are fixed-point integers
 * scaled by 4096, so 1.5 travels as 6144.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.IPS.CommandClient;

namespace DRAVEVIO.Robotics.Paint.IPS.Base
{
    /// <summary>
    /// Unit/Units used by the signal values.
    /// </summary>
    internal class UnitTranslater
    {

        private class UnitDescriptor
        {
            public DataType Type;
            public string UnitText;
        }
        
        internal enum DataType
        {
            Float = 0,
	        Long = 1,
	        Bool = 2,
        };

        /// <summary>
        /// Null until the first successful unit-table fetch; it is static, so every connection
        /// shares it.
        /// </summary>
        private static Dictionary<int, UnitDescriptor> mUnit;
        private static object lockObject = new object();


        private static void CreateUnitTextAndTypeList(UserCommandClient ucc)
        {
            string response1 = ucc.ExecuteCommand("ips ic 15");
            if (response1 != null)
            {
                string[] un_ut_lines = response1.Split('\n');
                lock (lockObject)
                {
                    mUnit = new Dictionary<int, UnitDescriptor>();
                    foreach (String unit_type_line in un_ut_lines)
                    {
                        String[] arTemp = unit_type_line.Trim().Split(' ');
                        // Lines with fewer than two tokens, such as blank lines, are skipped; a
                        // line "5 1 mm" maps unit 5 to Long with the text mm.
                        if (arTemp.Length >= 2)
                        {
                            UnitDescriptor desc = new UnitDescriptor();
                            desc.Type = (DataType)int.Parse(arTemp[1]);
                            if (arTemp.Length > 2)
                            {
                                desc.UnitText = arTemp[2];
                            }
                            // A repeated unit code makes Dictionary.Add throw, and a non-numeric
                            // token makes int.Parse throw.
                            mUnit.Add(int.Parse(arTemp[0]), desc);
                        }
                    }
                }
            }
        }

        internal static DataType GetDataType(int unit)
        {
            if ((mUnit != null) && mUnit.ContainsKey(unit))
            {
                return mUnit[unit].Type;
            }
            // Units missing from the table, and any unit before the table loads, are treated as
            // Float.
            return DataType.Float;
        }

        private static NumberFormatInfo m_NumberFormatInfo;
	
        private static NumberFormatInfo format_info()
        {
            if (m_NumberFormatInfo == null)
            {
                m_NumberFormatInfo = new NumberFormatInfo();
                // The fixed '.' separator keeps parsing independent of the thread culture.
                m_NumberFormatInfo.NumberDecimalSeparator = ".";
            }
	        return m_NumberFormatInfo;
        }

        public static void UpdateCache(UserCommandClient ucc)
        {
            // Builds the table at most once per process; if the command returns null, the table
            // stays null and the next call retries.
            if (mUnit == null) 
            {
                CreateUnitTextAndTypeList(ucc);
            }
        }
        
        public static String UnitText(int unit)
        {
            if ((mUnit != null) && mUnit.ContainsKey(unit))
            {
                // Can return null for a unit whose line had no text.
                return mUnit[unit].UnitText;
            }
            return "?";
        }
        public static float FromString(String str)
        {
            return float.Parse(str, NumberStyles.Float, format_info());
        }

        public static Object FromString(int unit, String str)
        {
            DataType m_Type = GetDataType(unit);
            float val = FromString(str);
            switch (m_Type)
            {
                case DataType.Bool:
                    return val != 0;

                case DataType.Long:
                    // The cast truncates toward zero, so "1.7" becomes 1 for a Long unit; Bool is
                    // true for any nonzero value.
                    return (int) val;

                default:
                    return (float) val;
            }
        }

        public static float FromCodedString(String str)
        {
            // Parses with the current culture, unlike FromString; "8192" gives 2.0.
            return float.Parse(str) / ((float) 4096);
        }

        public static Object FromCodedString(int unit, string str)
        {
            DataType m_Type = GetDataType(unit);
            // Null or empty input counts as 0.
            long val = String.IsNullOrEmpty(str) ? 0 : long.Parse(str);
            switch (m_Type)
            {
                case DataType.Bool:
                    // Integer division happens first, so 2048 gives false for Bool and 6144 gives
                    // 1 for Long, while Float keeps 1.5.
                    return (val / 4096) != 0;

                case DataType.Long:
                    return (int)(val / 4096);

                default:
                    return val / ((float) 4096);
            }
        }

        /// <summary>
        /// Strings are tried as long, then float, then bool. A string matching none of these
        /// reaches the float conversion and throws; other numbers (double) are converted to float.
        /// </summary>
        public static String ToCodedString(Object value)
        {
            long ret;
            String s = value as String;
            if (!String.IsNullOrEmpty(s))
            {
                // For example, "12" becomes 12L and encodes as "49152"; "1.5" falls through to
                // float and encodes as "6144"; "true" encodes as "4096".
                if (long.TryParse(s, out ret))
                {
                    value = ret;
                }
                else
                {
                    float f;
                    if (float.TryParse(s, NumberStyles.Float, format_info(), out f))
                    {
                        value = f;
                    }
                    else
                    {
                        bool b;
                        if (bool.TryParse(s, out b))
                        {
                            value = b;
                        }
                    }
                }
            }
            if (value is Boolean)
            {
                ret = ((Boolean)value) ? 4096 : 0;
            }
            else if (value is long)
            {
                ret = (long)value * 4096;
            }
            else if (value is int)
            {
                ret = (int)value * 4096L;
            }
            else
            {
                // The float product is truncated toward zero, so 0.3 yields 1228.
                ret = (long)(Convert.ToSingle(value) * 4096);
            }
            return ret.ToString();
        }
    }
}
