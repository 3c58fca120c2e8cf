/*
 * Splits a bracketed RAPID array literal into its top-level elements and turns any failure into
 * FormatException.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using System;

    public abstract class RapidArraySplitter
	{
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

		private static string[] SplitInternal(string data, int length)
		{
			string[] parts = new string[length];
			if (parts.Length == 0)
			{
				return parts;
			}
			int index = 0;
			// Starts at 1 to skip the opening bracket; e.g. "[1,[2,3],4]" with length 3 yields
			// "1", "[2,3]" and "4", since only commas at depth 1 split.
			int start = 1;
			int deph = 0;
			int part = 0;
			while (index < data.Length)
			{
				switch (data[index++])
				{
				case ',':
					if (deph == 1)
					{
						GetPart(parts, data, part++, start, index - 1);
						start = index;
					}
					break;

				case '"':
					// Skips a quoted string so that brackets and commas inside it are ignored.
					while (data[index++] != '"')
					{
					}
					break;

				case '[':
					deph++;
					break;

				case ']':
					deph--;
					if (deph == 0)
					{
						GetPart(parts, data, part, start, index - 1);
					}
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
