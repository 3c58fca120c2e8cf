/*
 * Reads localized text files from a program directory on the PC. The rwLocator delegate supplies
 * the program root; it runs once, on first use, and its task is cached. Load joins that root with
 * the program sub-path taken from prePath, an optional language folder and the cleaned postPath.
 * It returns the file text, or null when the root is empty or the file does not exist.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Retained {
	public class RobRetainedLocateLocalizedTextPC : IRobRetainedLocalizedTextSource {
		System.Lazy<Task<string>> _programPathOnPC;

		public RobRetainedLocateLocalizedTextPC(RobControllerConnection conn, System.Func<RobControllerConnection, Task<string>> rwLocator) {
			_programPathOnPC = new System.Lazy<Task<string>>(() => rwLocator(conn));
		}

		public async Task<string> Load(string prePath, string postPath, string language) {
			string progPathOnPC = await _programPathOnPC.Value.ConfigureAwait(false);
			string progSubPath = ExtractProgramSubPath(prePath);
			string textPostPath = CleanupPath(postPath);
			if (string.IsNullOrEmpty(progPathOnPC))
				return null;
			string fileName;
			if (language != null) {
				fileName = Path.Combine(progPathOnPC, progSubPath, language, textPostPath);
			}
			else {
				fileName = Path.Combine(progPathOnPC, progSubPath, textPostPath);
			}
			return File.Exists(fileName) ? File.ReadAllText(fileName) : null;
		}

		private string CleanupPath(string path) {
			if (string.IsNullOrEmpty(path))
				return path; // Default program case for Rw6
			// Converts forward slashes to backslashes, drops empty segments and joins the rest
			// again, so "/a//b" becomes "a\b" on Windows.
			return Path.Combine(path.Replace('/', '\\').Split(new[] { '\\' }, System.StringSplitOptions.RemoveEmptyEntries));
		}

		private string ExtractProgramSubPath(string prePath) {
			string fullRwPath = CleanupPath(prePath);
			if (String.IsNullOrEmpty(fullRwPath))
				return prePath; // Fully relative path returned by Rw6 in case the language is specified
			// For example, "home/RobotWare/prog/text" is cleaned to "home\RobotWare\prog\text".
			// The marker is found at 5 and the next backslash at 14. Removing 15 characters from
			// prePath leaves "prog/text", which becomes "prog\text".
			int iProgPos = fullRwPath.IndexOf("RobotWare", StringComparison.OrdinalIgnoreCase); // The rest is the relative program dir
			if (iProgPos == -1)
				iProgPos = fullRwPath.IndexOf("RobotControl", StringComparison.OrdinalIgnoreCase); // The rest is the relative program dir
			if (iProgPos != -1)
				iProgPos = fullRwPath.IndexOf('\\', iProgPos);
			// If neither marker is found, or no separator follows it, the sub-path is empty and
			// the program root is used directly.
			if (iProgPos == -1)
				return string.Empty;
			fullRwPath = CleanupPath(prePath.Remove(0, iProgPos + 1));
			return Path.Combine(fullRwPath.Split(new[] { '\\' }, System.StringSplitOptions.RemoveEmptyEntries));
		}
	}
}
