using System;
using System.Text;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{

	/// <summary>
	/// Implements common features for micro swap data types
	/// </summary>
	internal abstract class TextHelper
	{
		protected TextHelper()
		{
		}
 		
		#region common functions
		public static string CreateValues(params string[] items)
		{
			StringBuilder result = new StringBuilder();
			result.Append('[');
			for (int i=0; i<items.Length; i++)
			{
				result.Append(items[i]);
				result.Append(',');
			}
			// With no items, this removes the opening '[' and the result is "]".
			result.Remove(result.Length-1, 1);	//remove last comma
			result.Append(']');
			return result.ToString();
		}

		/// <summary>
		/// Get data between and <b>not</b> including brackets
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		/// <exception cref="RapidDataFormatException"></exception>
		public static void GetSubValues(string data, out string[] values)
		{
			data = GetInternalData(data);
			values = data.Split(',');
		}

		/// <summary>
		/// Copies the next simple data into a new string and removes that data from the given string.
		/// </summary>
		/// <param name="data">the string to get the next simple data from. The next simple data will be removed from this string</param>
		/// <param name="delimiter">the string that will end the data to copy</param>
		/// <param name="instances">determines how many delimiters the string should go past before returning</param>
		/// <param name="checkComma">true whether to check for a comma at the beginning of the string</param>
		/// <returns></returns>
		/// <exception cref="RapidDataFormatException"></exception>
		public static string GetNextData(ref string data, char delimiter, int instances, bool checkComma)
		{
			int searchFrom;
			int start = 0;
			int end = 0;

			//Check if the next character is a comma and trim trailing whitespace
			if (checkComma)
			{
				// Leading whitespace is dropped before the comma check. If data is empty or all
				// whitespace, data[0] throws IndexOutOfRangeException rather than a format
				// exception.
				data = data.TrimStart();
				if (data[0] != ',')
				{
					RapidDataFormatException ex = new RapidDataFormatException(string.Format("The string '{0}' is missing comma at the beginning. ", data));
					throw ex;
				}
				start = end = 1;
			}
			searchFrom = end;
			// Moves past the given number of delimiters. If one is missing, IndexOf returns -1 and
			// the search restarts from 0.
			while (instances-- > 0)
			{
				end = data.IndexOf(delimiter, searchFrom);
				searchFrom = end + 1;
			}

			//Make sure the closing ] is copied to the next data.
			if (delimiter != ',')
				end++;

			string retStr;

			// When the data is used up, what remains is returned and the reference is emptied.
			if (end == data.Length)
			{
				retStr = data.Substring(start);
				data = string.Empty;
			}
			else
			{
				retStr = data.Substring(start, end - start);
				data = data.Remove(0, end);
			}
			return retStr;
		}

		/// <summary>
		/// Get data between and <b>not</b> including brackets
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		/// <exception cref="RapidDataFormatException"></exception>
		public static string GetInternalData(string data)
		{
			data = data.Trim();
			// The minimum length of 3 rejects "[]", so an empty list is treated as a format error.
			if (data.Length < 3 || data[0] != '[' || data[data.Length - 1] != ']')
			{
				RapidDataFormatException ex = new RapidDataFormatException(string.Format("The string '{0}' is missing initial or final bracket", data));
				throw ex;
			}
			return data.Substring(1, data.Length - 2);
		}

		/// <summary>
		/// Create a rapid data format exception
		/// </summary>
		/// <param name="data">The problematic data</param>
		/// <param name="rapidData">The expected rapid data</param>
		/// <param name="inner">The thrown exception</param>
		/// <returns>A rapid format data exception</returns>
		public static RapidDataFormatException CreateException(string data, string rapidData, Exception inner)
		{
			return new RapidDataFormatException(string.Format("The string '{0}' does not represent represent a '{1}' data.", data, rapidData), inner);
		}
		#endregion common functions

	}//TextHelper
}
