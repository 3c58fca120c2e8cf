using System;
using System.Collections.Generic;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem
{
	/// <summary>
	/// Static path helpers. Paths are normalized to upper-case with '/' separators and compared
	/// segment by segment.
	/// </summary>
	public class FileSystemPath
	{
		#region Hidden Constructor

		private FileSystemPath()
		{
		}

		#endregion

		/// <summary>
		/// 	Compare if a path is the item path
		/// </summary>
		/// <param name="path">Unixpath</param>
		/// <param name="itemPath">Unixpath</param>
		/// <returns></returns>
		public static bool ComparePath(string path, string itemPath)
		{
			// Case-insensitive and separator-agnostic, with empty segments dropped. For example,
			// "a\\b//" equals "/A/B".
			path = ConvertToLowerUnixPath(path);
			itemPath = ConvertToLowerUnixPath(itemPath);

			string[] itemPathLength = SplitPath(itemPath);
			string[] pathLength = SplitPath(path);

			if (itemPathLength.Length != pathLength.Length)
				return false;

			for (int i = 0; i < pathLength.Length; i++)
			{
				if (itemPathLength[i].ToUpperInvariant() != pathLength[i].ToUpperInvariant())
					return false;
			}

			return true;
		}

		/// <summary>
		/// 	Testing if item is in the specified path
		/// </summary>
		/// <param name="path">Unixpath</param>
		/// <param name="item">Unixpath</param>
		/// <returns>true if item is in path</returns>
		public static bool InPath(string path, string item)
		{
			return InPath(path, item, SearchOption.TopDirectoryOnly);
		}

		/// <summary>
		/// 	Testing if item is in the specified path
		/// </summary>
		/// <param name="path">Unixpath</param>
		/// <param name="itemPath">Unixpath</param>
		/// <param name="searchOption">Directory only, or with subdirectories</param>
		/// <returns>true if item is in path</returns>
		public static bool InPath(string path, string itemPath, SearchOption searchOption)
		{
			path = ConvertToLowerUnixPath(path);
			itemPath = ConvertToLowerUnixPath(itemPath);

			string[] itemPathLength = SplitPath(itemPath);
			string[] pathLength = SplitPath(path);

			// The item must have at least as many segments as the path. With AllDirectories an
			// equal path also returns true.
			if (itemPathLength.Length < pathLength.Length)
				return false;

			// Top level means exactly one extra segment. For path "/a", "/a/b.txt" is true, but
			// "/a/b/c" is true only with AllDirectories.
			if (searchOption == SearchOption.TopDirectoryOnly &&
				pathLength.Length + 1 != itemPathLength.Length)
				return false;

			for (int i = 0; i < pathLength.Length; i++)
			{
				if (pathLength[i] != itemPathLength[i])
					return false;
			}

			return true;
		}

		/// <summary>
		/// 	Convert to an upper-case unix path
		/// </summary>
		/// <param name="path">PathString</param>
		/// <returns>Converted PathString</returns>
		public static string ConvertToLowerUnixPath(string path)
		{
			// Null or empty input maps to the root "/". Despite the name, the result is
			// upper-case.
			if (String.IsNullOrEmpty(path))
				return "/";

			// Both '/' and '\\' count as separators here, whatever the input style.
			string[] pathLength = path.Split(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
			pathLength = RemoveEmptyStrings(pathLength);

			string convertedPath = "/";

			foreach (string str in pathLength)
			{
				convertedPath += (str.ToUpperInvariant() + "/");
			}

			// Drops the trailing '/' except for the root. For example, "a\\b\\" becomes "/A/B" and
			// "\\\\" becomes "/".
			if (convertedPath.Length > 1 && convertedPath.EndsWith("/"))
				convertedPath = convertedPath.Substring(0, convertedPath.Length - 1);

			return convertedPath;
		}

		/// <summary>
		/// 	Splitting a path and removes empty strings.
		/// </summary>
		/// <param name="path">Splits path</param>
		/// <returns>Return splitted path, and removes empty strings</returns>
		public static string[] SplitPath(string path)
		{
			// Null input throws. "/" yields an empty array.
			string[] splittedPath = path.Split(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
			splittedPath = RemoveEmptyStrings(splittedPath);
			return splittedPath;
		}

		/// <summary>
		/// 	Remove empty strings
		/// </summary>
		/// <param name="pathSplit">String[]</param>
		/// <returns>String[]</returns>
		private static string[] RemoveEmptyStrings(string[] pathSplit)
		{
			List<string> strings = new List<string>();
			foreach (string str in pathSplit)
			{
				if (str.Length > 0)
					strings.Add(str);
			}
			return strings.ToArray();
		}
	}
}
