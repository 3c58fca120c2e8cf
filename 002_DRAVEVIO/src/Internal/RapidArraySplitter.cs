using System;

namespace Internal
{
	/// <summary>
	/// Utility class for splitting a Rapid string array or a matrix 
	/// into an array of its elements.
	/// </summary>
	public abstract class RapidArraySplitter
	{
		/// <summary>
		/// Returns the parts of a rapid array in a string.
		/// </summary>
		/// <exception cref="FormatException">The given data is not a valid
		/// one dimensional Rapid array.</exception>
		public static string[] Split(string data, int length)
		{
			try
			{
				return SplitInternal(data, length);
			}
			catch
			{
				throw new FormatException();
			}
		}

		/// <summary>
		/// Expects a bracketed list. A comma splits only at depth 1, and quoted text is skipped, so
		/// commas inside strings or nested brackets stay within a part. For example, "[1,[2,3]]"
		/// with length 2 gives "1" and "[2,3]". start = 1 skips the opening bracket.
		/// </summary>
		private static string[] SplitInternal(string data, int length)
		{
			string[] parts = new string[length];
			if (parts.Length == 0)
				return parts;

			int start = 1;
			int depth = 0;
			int n = 0;
			int i = 0;
			while (n < data.Length)
			{
				switch (data[n++])
				{
					case ',':
						if (depth == 1)
						{
							// Each part ends before its comma; the next part starts just after it.
							GetPart(parts, data, i++, start, n - 1);
							start = n;
						}
						break;

					case '\"':
						do
						{
							continue;
						} 
						while (data[n++] != '\"');
						break;

					case '[':
						depth++;
						break;

					case ']':
						depth--;
						if (depth == 0)
							GetPart(parts, data, i, start, n - 1);
						break;
				}
			}
			return parts;
		}

		private static void GetPart(string[] parts, string data, int part, int start, int end)
		{
			parts[part] = data.Substring(start, end - start);
		}
	}
}
