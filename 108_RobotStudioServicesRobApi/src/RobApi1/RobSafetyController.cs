/*
 * Sends safety-controller commands over a RobApi1 connection: it loads a configuration file
 * already on the controller, uploads configuration text in packets, reads the default, load and
 * configuration status and the change count, unlocks, and resets to factory default. Each public
 * method builds a command name and a dash-prefixed argument string and passes it to the shared
 * connection's SendCommand. Get replies are tab-separated properties, which the private
 * UnpackProperties turns into a dictionary before the matching Unpack method maps one key to an
 * enum or a number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.RobApi1
{
	public class RobSafetyController : IRobSafetyController
	{
		/// <summary>
		/// Set only by the internal constructor, and every command in this class is sent through
		/// it.
		/// </summary>
		private RobControllerConnectionRobApi1 _conn;
		public RobControllerConnection Connection { get { return _conn; } }

		internal RobSafetyController(RobControllerConnectionRobApi1 conn)
		{
			_conn = conn;
		}

		/// <summary>
		/// Splits the reply on tabs and skips empty pieces. In each piece, the text before the
		/// first space is the key and the trimmed rest is the value; an empty rest is stored as
		/// null, and a piece with no space becomes a key with a null value. For example,
		/// "-IsDefault TRUE\t-Flag" gives {"-IsDefault": "TRUE", "-Flag": null}. A repeated key
		/// makes Dictionary.Add throw ArgumentException.
		/// </summary>
		private Dictionary<string, string> UnpackProperties(string data)
		{
			Dictionary<string, string> d = new Dictionary<string, string>();
			foreach (string s in data.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int i = s.IndexOf(' ');
				if (i >= 0)
				{
					string key = s.Substring(0, i).Trim();
					string val = s.Substring(i).Trim();
					d.Add(key, string.IsNullOrEmpty(val) ? null : val);
				}
				else if (!string.IsNullOrEmpty(s))
				{
					d.Add(s, null);
				}
			}
			return d;
		}

		/// <summary>
		/// Strips a leading "ctrl:" before FixVirtualRootPath, then wraps the path in double quotes
		/// as the -File argument. A null path throws NullReferenceException at StartsWith.
		/// </summary>
		public Task LoadSafetyConfigurationFileFromController(string ctrlPath)
		{
			if (ctrlPath.StartsWith("ctrl:"))
			{
				ctrlPath = ctrlPath.Substring(5);
			}
			ctrlPath = FileUtils.FixVirtualRootPath(_conn, ctrlPath);
			string par = @"-File """ + ctrlPath + @"""";
			int timeout = 60000;
			return _conn.SendCommand("SET", "", "ScorchLoadSupervConfig", par, timeout);
		}

		/// <summary>
		/// Only the last ScorchConfLayerData packet carries -FileOperation and -Domain (as
		/// integers), and only its reply is parsed for the returned change count. Because the
		/// method is async, the ArgumentException for empty text reaches the caller through the
		/// task.
		/// </summary>
		public async Task<uint> WriteSafetyConfigurationFileToController(
			string configFile,
			ConfigFileOperation operation,
			ConfigDomain domain)
		{
			if (string.IsNullOrEmpty(configFile))
			{
				throw new ArgumentException("ConfigFile is null or empty");
			}
			// Parses ChangeCount with the invariant culture; a non-numeric value makes uint.Parse
			// throw.
			Func<string, uint> unpack = s => uint.Parse(Unpack.UnpackProperties(s)["ChangeCount"], CultureInfo.InvariantCulture);
			const int MAX_PACK_SIZE = 10000;
			int totalpackSize = configFile.Length;
			// Text of exactly 10000 characters or fewer goes as one packet with DataIndex 0 and
			// DataSize equal to the total.
			if (totalpackSize > MAX_PACK_SIZE)
			{
				int remaingData = totalpackSize;
				int currIdx = 0;
				// Full packets are sent while more than 10000 characters remain, so the final
				// packet holds 1 to 10000. For example, 25000 characters go out as indexes 0 and
				// 10000, then a final packet at index 20000 with size 5000. For 20000 characters,
				// one full packet is followed by a final one at index 10000 with size 10000.
				while (remaingData > MAX_PACK_SIZE)
				{
					await _conn.SendCommand(
						"Set",
						"",
						"ScorchConfLayerData",
						string.Format(
							"-DataSizeTotal {0} -DataIndex {1} -DataSize {2} -Data {3}",
							totalpackSize,
							currIdx,
							MAX_PACK_SIZE,
							configFile.Substring(currIdx, MAX_PACK_SIZE)
						)
					).ConfigureAwait(false);

					currIdx += 10000;
					remaingData -= MAX_PACK_SIZE;
				}
				uint changeCount = await _conn.SendCommand<uint>(
					"Set",
					"",
					"ScorchConfLayerData",
					string.Format(
							"-DataSizeTotal {0} -DataIndex {1} -DataSize {2} -FileOperation {3} -Domain {4} -Data {5}",
							totalpackSize,
							currIdx,
							remaingData,
							(int)operation,
							(int)domain,
							configFile.Substring(currIdx)
					),
					unpack
				).ConfigureAwait(false);

				return changeCount;
			}
			else
			{
				uint changeCount = await _conn.SendCommand<uint>(
					"Set",
					"",
					"ScorchConfLayerData",
					string.Format(
							"-DataSizeTotal {0} -DataIndex 0 -DataSize {1} -FileOperation {2} -Domain {3} -Data {4}",
							totalpackSize,
							totalpackSize,
							(int)operation,
							(int)domain,
							configFile
					),
					unpack
				).ConfigureAwait(false);

				return changeCount;
			}
		}

		/// <summary>
		/// Requires RobotWare 7.2 or later according to CheckVersion; otherwise the
		/// NotSupportedException is delivered through the returned task.
		/// </summary>
		public async Task<RobScorchConfigDefault> GetConfigDefaultStatus()
		{
			if (!_conn.CheckVersion(7, 2, 0))
			{
				throw new NotSupportedException("Only supported on RobotWare 7.2 and higher");
			}

			return await _conn.SendCommand<RobScorchConfigDefault>("Get", "", "ScorchConfDefault", "", UnpackDefaultConfigStatus).ConfigureAwait(false);
		}

		/// <summary>
		/// Matching is case-sensitive: TRUE and FALSE map directly, and any other value, including
		/// a null one, gives ScorchConfigError. A reply without -IsDefault throws
		/// ArgumentException.
		/// </summary>
		private RobScorchConfigDefault UnpackDefaultConfigStatus(string data)
		{
			var config = this.UnpackProperties(data);
			if (!config.ContainsKey("-IsDefault"))
			{
				throw new ArgumentException("IsDefault");
			}

			switch (config["-IsDefault"])
			{
				case "TRUE":
					return RobScorchConfigDefault.ScorchConfigTrue;
				case "FALSE":
					return RobScorchConfigDefault.ScorchConfigFalse;
				default:
					return RobScorchConfigDefault.ScorchConfigError;
			}
		}

		public async Task<RobScorchConfigLoadStatus> GetConfigLoadStatus()
		{
			if (!_conn.CheckVersion(7, 6, 0))
			{
				throw new NotSupportedException("Only supported on RobotWare 7.6 and higher");
			}

			return await _conn.SendCommand<RobScorchConfigLoadStatus>("Get", "", "ScorchStartupLoadOperationResult", "", UnpackLoadConfigStatus).ConfigureAwait(false);
		}

		/// <summary>
		/// Same shape as the default-status unpack, reading -loadconfig with SUCCEEDED and FAILED.
		/// </summary>
		private RobScorchConfigLoadStatus UnpackLoadConfigStatus(string data)
		{
			var config = this.UnpackProperties(data);
			if (!config.ContainsKey("-loadconfig"))
			{
				throw new ArgumentException("loadconfig");
			}

			switch (config["-loadconfig"])
			{
				case "SUCCEEDED":
					return RobScorchConfigLoadStatus.ScorchConfigSucceeded;
				case "FAILED":
					return RobScorchConfigLoadStatus.ScorchConfigFailed;
				default:
					return RobScorchConfigLoadStatus.ScorchConfigError;
			}
		}

		public async Task<RobScorchConfigStatus> GetConfigStatus()
		{
			return await _conn.SendCommand<RobScorchConfigStatus>("Get", "", "ScorchConfigStatus", "", UnpackConfigStatus).ConfigureAwait(false);
		}

		public async Task<int> GetConfigChangeCount()
		{
			return await _conn.SendCommand<int>("Get", "", "ScorchConfChangeCount", "", UnpackConfigGetChangeCount).ConfigureAwait(false);
		}

		/// <summary>
		/// Only the lower-case values loaded, validated, locked and mismatch are recognised;
		/// anything else gives ScorchConfigError.
		/// </summary>
		private RobScorchConfigStatus UnpackConfigStatus(string data)
		{
			var config = this.UnpackProperties(data);
			if (!config.ContainsKey("-confstatus"))
			{
				throw new ArgumentException("confstatus");
			}

			switch (config["-confstatus"])
			{
				case "loaded":
					return RobScorchConfigStatus.ScorchConfigLoaded;
				case "validated":
					return RobScorchConfigStatus.ScorchConfigValidate;
				case "locked":
					return RobScorchConfigStatus.ScorchConfigLocked;
				case "mismatch":
					return RobScorchConfigStatus.ScorchConfigMismatch;
				default:
					return RobScorchConfigStatus.ScorchConfigError;
			}
		}

		/// <summary>
		/// A missing key throws, but a value that is null or not an int returns -1, so -1 marks an
		/// unreadable count.
		/// </summary>
		private int UnpackConfigGetChangeCount(string data)
		{
			var config = this.UnpackProperties(data);
			if (!config.ContainsKey("-ChangeCount"))
			{
				throw new ArgumentException("ChangeCount");
			}
			int changeCount = -1;
			if (int.TryParse(config["-ChangeCount"], out changeCount))
			{
				return changeCount;
			}
			return -1;
		}

		public Task SetSafetyConfigurationUnLocked()
		{
			return _conn.SendCommand("Set", "", "ScorchUnlockSuperv", "");
		}

		public Task ResetSafetyControllerToFactoryDefault()
		{
			return _conn.SendCommand("Set", "", "ResetSafetyController", "");
		}
	}
}
