/*
 * Builds an in-memory snapshot of the controller's EIO configuration (signals, buses or networks,
 * and units or devices) that is read once through Load and then queried by name or type. Load
 * first fills the signal list and name map, then the buses, then the units. It chooses attribute
 * and type names through CheckVersion(6, 0, 0) and adds write-access flags to each unit from that
 * unit's XML. ParseUnitMap turns each signal's map string into bit indexes, and those indexes also
 * set the Max of group signals. Most optional lookups swallow their failures, so a partial
 * configuration still loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Xml.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace RobotStudio.Services.RobApi.Retained {
	public class RobRetainedIOConfiguration {
		static Regex _paintUnitMapRegex;
		static Regex _ctmUnitMapRegex;

		static RobRetainedIOConfiguration() {
			// Matches maps written as an optional "word/" prefix, at least one letter, then
			// digits, commas and dashes with optional parentheses and an optional ":word" suffix.
			// For example, "DO(1-8)" captures "1-8" in the map group. A plain "0-7" does not
			// match, because a letter is required.
			_paintUnitMapRegex = new Regex("^(\\w+/)?(\\p{L}+)\\(?(?<map>\\d[\\d-,]*)\\)?(:\\w+)?$",
				RegexOptions.Compiled | RegexOptions.CultureInvariant);
			// When a group signal's map is one of these names (case-insensitive, e.g.
			// "enc1:position"), its bit count comes from the runtime signal configuration instead
			// of from parsing.
			_ctmUnitMapRegex = new Regex("^(enc\\d:position|cam\\d:interval|cam\\denc:deviceno|sync\\denc\\d:value|e\\d_speedbandwidth:setpoint)$",
				RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
		}

		internal static async Task<RobRetainedIOConfiguration> Load(RobControllerConnection conn) {
			RobRetainedIOConfiguration cfg = new RobRetainedIOConfiguration();
			// rw6 switches between the attribute names Device, DeviceMap and Label and the names
			// Unit, UnitMap and SignalLabel, and it also switches how the bus and unit types are
			// found further down.
			bool rw6 = conn.CheckVersion(6, 0, 0);
			var cfgSignals = await conn.GetRetained().GetCfgType("EIO", "EIO_SIGNAL").ConfigureAwait(false);
			foreach(var cfgSignal in cfgSignals.Instances) {
				RobRetainedIOSignal ioSignal = new RobRetainedIOSignal();
				ioSignal.Name = cfgSignal["Name"];
				RobIOSignalType sigType;
				// A signal whose SignalType does not parse into RobIOSignalType is skipped, so it
				// appears in neither the list nor the name map.
				if(!Enum.TryParse(cfgSignal["SignalType"], out sigType))
					continue;
				ioSignal.Type = sigType;
				ioSignal.Unit = cfgSignal[rw6 ? "Device" : "Unit"];
				ioSignal.UnitMapString = cfgSignal[rw6 ? "DeviceMap" : "UnitMap"];
				ioSignal.Access = cfgSignal["Access"];
				// Only the exact uppercase string "TRUE" sets Inverted.
				ioSignal.Inverted = (cfgSignal["Invert"] == "TRUE");
				ioSignal.Label = cfgSignal[rw6 ? "Label" : "SignalLabel"];
				ioSignal.Category = cfgSignal["Category"];
				// This local copy lets a computed range drive the parsing without overwriting a
				// CTM name map that is stored on the signal.
				string unitMapString = ioSignal.UnitMapString;
				if(ioSignal.Type == RobIOSignalType.GI || ioSignal.Type == RobIOSignalType.GO) {
					if(String.IsNullOrEmpty(ioSignal.UnitMapString) || _ctmUnitMapRegex.IsMatch(unitMapString)) {
						// Map (DeviceMap/UnitMap) is missing so we need to calculate it from the Length attribute. This will happen
						// for digital signals connected to CTM devices.
						try {
							// As of RWS 1.0 there is a problem in the EIO configuration file where the length attribute set to 32768 (2^15) instead
							// of 16 has been observed when the signal is connected to the ctm dev_input unit.
							var sigCfg = await conn.IO.GetIOSignalConfiguration(ioSignal.Name, RobIOConfigurationType.RobIOConfigurationRunTime).ConfigureAwait(false);
							if (sigCfg != null) {
								// For example, SignalBits 16 gives "0-15". That string has no
								// letters, so ParseUnitMap expands it to the bits 0 through 15
								// without the 1-based shift.
								unitMapString = "0-" + (sigCfg.SignalBits - 1).ToString();
								// Only an empty stored map is replaced. A CTM name such as
								// "enc1:position" stays in UnitMapString, while UnitMap uses the
								// computed range.
								if (String.IsNullOrEmpty(ioSignal.UnitMapString)) {
									// If really a value was missing, update it ...
									ioSignal.UnitMapString = unitMapString;
								}
							}
						}
						catch { }
					}
				}
				ioSignal.UnitMap = ParseUnitMap(unitMapString);
				if(ioSignal.Type == RobIOSignalType.AI || ioSignal.Type == RobIOSignalType.AO) {
					// Analog limits are parsed with the invariant culture. A value that
					// float.Parse rejects throws out of Load, because nothing here catches it.
					ioSignal.Min = float.Parse(cfgSignal["MinLog"], CultureInfo.InvariantCulture);
					ioSignal.Max = float.Parse(cfgSignal["MaxLog"], CultureInfo.InvariantCulture);
				}
				else if(ioSignal.Type == RobIOSignalType.GI || ioSignal.Type == RobIOSignalType.GO) {
					ioSignal.Min = (uint)0;
					// Max is 2^n - 1 for n mapped bits: 8 bits give 255 and an empty map gives 0.
					// The shift is done on long, so 32 bits give 4294967295 before the uint cast.
					ioSignal.Max = (uint)((1L << ioSignal.UnitMap.Count) - 1);
				}
				else {
					ioSignal.Min = (uint)0;
					// Every other signal type, i.e. digital signals, gets the range 0 to 1.
					ioSignal.Max = (uint)1;
				}
				cfg._signals.Add(ioSignal);
				// The map uses the default case-sensitive comparer, and Add throws if two signals
				// share a name.
				cfg._signalMap.Add(ioSignal.Name, ioSignal);
			}
			string[] ctgTypesNames = await conn.GetRetained().GetCfgTypeNames("EIO");
			// On version 6, every EIO type whose name ends in "_NETWORK" counts as a bus type.
			// Otherwise only EIO_BUS is used.
			string[] busTypesNames = rw6 ? ctgTypesNames.Where(t => t.EndsWith("_NETWORK")).Select(t => t).ToArray() : new string[] { "EIO_BUS" };
			string busTypeAttr = rw6 ? "Connection" : "BusType";
			// The case-insensitive Intersect keeps only names the controller actually listed, so
			// EIO_BUS is read only if it appears there. The matching types are fetched
			// concurrently and their instances are flattened into one sequence.
			foreach (var cfgBus in (await Task.WhenAll(ctgTypesNames.Intersect(busTypesNames, StringComparer.OrdinalIgnoreCase).Select(t => conn.GetRetained().GetCfgType("EIO", t))).ConfigureAwait(false)).SelectMany(t => t.Instances)) {
				RobRetainedIOBus ioBus = new RobRetainedIOBus {
					Name = cfgBus["Name"],
					BusType = cfgBus[busTypeAttr],
					Simulated = string.Equals("TRUE", cfgBus["Simulated"], StringComparison.OrdinalIgnoreCase)
				};
				cfg._buses.Add(ioBus);
			}
			// Device types are selected the same way: names ending in "_DEVICE", or EIO_UNIT on
			// older controllers.
			string[] unitTypesNames = rw6 ? ctgTypesNames.Where(t => t.EndsWith("_DEVICE")).Select(t => t).ToArray() : new string[] { "EIO_UNIT" };
			string busAttribName = rw6 ? "Network" : "Bus";
			var cfgUnits = (await Task.WhenAll(ctgTypesNames.Intersect(unitTypesNames, StringComparer.OrdinalIgnoreCase).Select(t => conn.GetRetained().GetCfgType("EIO", t))).ConfigureAwait(false)).SelectMany(t => t.Instances);
			foreach (var cfgUnit in cfgUnits) {
				RobRetainedIOUnit ioUnit = new RobRetainedIOUnit {
					Name = cfgUnit["Name"],
					Bus = cfgUnit[busAttribName],
					AccessLevel = RobIOAccessLevel.None
				};
				// TrustLevel names an instance of EIO_DEVICE_TRUSTLEVEL. The EIO_DEVICE_TRUSTLEVEL
				// type is fetched again for each unit that has one.
				string denyDeact = cfgUnit["TrustLevel"];
				if (!String.IsNullOrEmpty(denyDeact)) {
					string denyDeactVal = (await conn.GetRetained().GetCfgType("EIO", "EIO_DEVICE_TRUSTLEVEL"))?.Instances[denyDeact]?["DenyDeactivate"];
					// DenyDeactivate counts as set for "1" or for "TRUE" in any case.
					ioUnit.DenyDeactivate = (denyDeactVal == "1" || string.Equals(denyDeactVal, "TRUE", StringComparison.OrdinalIgnoreCase));
				}
				ioUnit.Simulated = string.Equals("TRUE", cfgUnit["Simulated"], StringComparison.OrdinalIgnoreCase);
				try {
					string ioUnitXml;
					if (conn.CheckVersion(6, 3, 0)) {
						ioUnitXml = await conn.IO.TryGetIOUnitConfigurationXml(ioUnit.Bus, ioUnit.Name, RobIOConfigurationType.RobIOConfigurationRunTime);
					}
					else {
						ioUnitXml = await ((RobApi1.RobIO)conn.IO).TryGetIOUnitConfiguration(ioUnit.Bus, ioUnit.Name, RobIOConfigurationType.RobIOConfigurationRunTime);
					}
					if (!string.IsNullOrEmpty(ioUnitXml)) {
						// Text without an XML declaration is wrapped in one root element, so a
						// fragment made of several sibling elements can still parse.
						if (!ioUnitXml.StartsWith("<?xml"))
							ioUnitXml = "<DummyRoot>" + ioUnitXml + "</DummyRoot>";
						XDocument ioXml = XDocument.Parse(ioUnitXml);
						// AccessLevel starts at None, and each WriteAccess element whose value is
						// TRUE (in any case) adds its own flag.
						if (ioXml.Root.Element("WriteAccessRapid")?.Value.ToUpperInvariant() == "TRUE")
							ioUnit.AccessLevel |= RobIOAccessLevel.Rapid;
						if (ioXml.Root.Element("WriteAccessLocalManual")?.Value.ToUpperInvariant() == "TRUE")
							ioUnit.AccessLevel |= RobIOAccessLevel.LocalManual;
						if (ioXml.Root.Element("WriteAccessLocalAuto")?.Value.ToUpperInvariant() == "TRUE")
							ioUnit.AccessLevel |= RobIOAccessLevel.LocalAuto;
						if (ioXml.Root.Element("WriteAccessRemoteManual")?.Value.ToUpperInvariant() == "TRUE")
							ioUnit.AccessLevel |= RobIOAccessLevel.RemoteManual;
						if (ioXml.Root.Element("WriteAccessRemoteAuto")?.Value.ToUpperInvariant() == "TRUE")
							ioUnit.AccessLevel |= RobIOAccessLevel.RemoteAuto;
						// If the unit XML has no DenyDeactivate element, the value taken from the
						// trust level stays.
						var denyDeactElem = ioXml.Root.Element("DenyDeactivate");
						if (denyDeactElem != null) {
							ioUnit.DenyDeactivate = denyDeactElem.Value.ToUpperInvariant() == "TRUE";
						}
						// DenyDeactivate defined in the IO unit is overriding the one in the TrustLevel
					}
				}
				catch {
					// It should not be necessary to have these attributes, ignore
				}
				// A unit is added even when its XML could not be read. In that case it keeps
				// AccessLevel None.
				cfg._units.Add(ioUnit);
			}
			return cfg;
		}

		List<RobRetainedIOSignal> _signals = new List<RobRetainedIOSignal>();
		/// <summary>
		/// This is the name index behind GetSignal, and it holds the same objects as _signals.
		/// </summary>
		Dictionary<string, RobRetainedIOSignal> _signalMap = new Dictionary<string, RobRetainedIOSignal>();
		List<RobRetainedIOUnit> _units = new List<RobRetainedIOUnit>();
		List<RobRetainedIOBus> _buses = new List<RobRetainedIOBus>();

		public IEnumerable<RobRetainedIOSignal> Signals {
			get { return _signals; }
		}

		public IEnumerable<RobRetainedIOUnit> Units {
			get { return _units; }
		}

		public IEnumerable<RobRetainedIOBus> Buses {
			get { return _buses; }
		}

		public RobRetainedIOSignal GetSignal(string name) {
			RobRetainedIOSignal sig = null;
			// A name that is not present yields null.
			_signalMap.TryGetValue(name, out sig);
			return sig;
		}

		public RobRetainedIOUnit GetUnit(string bus, string unit) {
			// Both the bus name and the unit name must match exactly (case-sensitive), and the
			// first match is returned.
			return _units.FirstOrDefault(u => u.Bus == bus && u.Name == unit);
		}

		public RobRetainedIOBus GetBus(string bus) {
			return _buses.FirstOrDefault(b => b.Name == bus);
		}

		public IEnumerable<RobRetainedIOSignal> GetGroupSignals() {
			return _signals.Where(s => s.Type == RobIOSignalType.GI || s.Type == RobIOSignalType.GO);
		}

		/// <summary>
		/// This is the complement of GetGroupSignals, covering analog and digital signals.
		/// </summary>
		public IEnumerable<RobRetainedIOSignal> GetAnalogDigitalSignals() {
			return _signals.Where(s => s.Type != RobIOSignalType.GI && s.Type != RobIOSignalType.GO);
		}

		/// <summary>
		/// Splits the map on commas, and each entry is a single bit or an inclusive range in either
		/// direction. For example, "0-3,8" gives [0,1,2,3,8] and "7-4" gives [7,6,5,4]. When the
		/// map matches _paintUnitMapRegex the values are 1-based, so "DO(1-3)" gives [0,1,2].
		/// Entries that do not parse are skipped silently.
		/// </summary>
		public static List<int> ParseUnitMap(string unitMap) {
			List<int> map = new List<int>();
			if(String.IsNullOrEmpty(unitMap))
				return map;
			try {
				bool indexed = false;
				Match m = _paintUnitMapRegex.Match(unitMap);
				if(m.Success) {
					indexed = true;
					unitMap = m.Groups["map"].Value;
				}
				foreach(string uml in unitMap.Split(',')) {
					int dashIdx = uml.IndexOf('-');
					if(dashIdx < 0) {
						int val;
						if(Int32.TryParse(uml, out val)) {
							map.Add(indexed ? val - 1 : val);
						}
					}
					else {
						int from, to;
						if(Int32.TryParse(uml.Substring(0, dashIdx), out from) && Int32.TryParse(uml.Substring(dashIdx + 1), out to)) {
							if(from < to) {
								for(int u = from; u <= to; u++) {
									map.Add(indexed ? u - 1 : u);
								}
							}
							else {
								// This branch also covers from == to, so "5-5" yields the single
								// bit 5.
								for(int u = from; u >= to; u--) {
									map.Add(indexed ? u - 1 : u);
								}
							}
						}
					}
				}
			}
			catch(Exception ex) {
				// Any exception is reported and the result becomes empty rather than partial.
				RobHostServices.OnInternalException(ex, true);
				map.Clear();
			}
			return map;
		}
	}
}
