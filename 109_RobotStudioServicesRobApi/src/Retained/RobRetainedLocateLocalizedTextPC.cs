/*
 * Reads a localized text file from the RobotWare install on the PC that matches the connected
 * controller's version. The install path is looked up once, on the first Load, and reused. Load
 * then builds a relative path from the request's parts and returns the file's text, or null if the
 * install or file is missing.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Retained
{
	internal class RobRetainedLocateLocalizedTextPC : IRobRetainedLocalizedTextSource
	{
		private Lazy<Task<string>> _programPathOnPC;

		public RobRetainedLocateLocalizedTextPC(RobControllerConnection conn)
		{
			// Holding the Task in a Lazy runs the version query and install search once, shared by
			// all later Load calls.
			_programPathOnPC = new Lazy<Task<string>>(async () =>
			{
				return await RobInstall.FindRobotWarePathAsync(await conn.Controller.GetVersionInfo(), !conn.LowBandwidthConnection);
			});
		}

		public async Task<string> Load(string prePath, string postPath, string language)
		{
			string pathOnPC = await _programPathOnPC.Value;
			string prePathCleaned = ExtractProgramSubPath(prePath);
			string postPathCleaned = CleanupPath(postPath);
			if (string.IsNullOrEmpty(pathOnPC))
				return null;
			// A non-null language becomes a folder between the two parts.
			string src = (language != null) ? Path.Combine(pathOnPC, prePathCleaned, language, postPathCleaned) : Path.Combine(pathOnPC, prePathCleaned, postPathCleaned);
			return File.Exists(src) ? File.ReadAllText(src) : null;
		}

		private string CleanupPath(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return path;
			}
			// Empty entries are dropped, so "/a//b/" becomes "a\b".
			return Path.Combine(path.Replace('/', '\\').Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries));
		}

		private string ExtractProgramSubPath(string prePath)
		{
			string preCleaned = CleanupPath(prePath);

			if (string.IsNullOrEmpty(preCleaned))
			{
				return prePath;
			}

			string idWord = "RobotWare";
			// Example: "C:/RobotWare/x/y" finds the word at 3 and the next separator at 12, so 13
			// characters are removed, leaving "x\y"; no match gives an empty sub-path.
			int startIdx = preCleaned.IndexOf(idWord, StringComparison.OrdinalIgnoreCase);
			if (startIdx != -1)
			{
				startIdx = preCleaned.IndexOf('\\', startIdx);
			}
			if (startIdx == -1)
			{
				return string.Empty;
			}
			preCleaned = CleanupPath(prePath.Remove(0, startIdx + 1));

			return Path.Combine(preCleaned.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries));
		}
	}
}
