using System;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi
{
	/// <summary>
	/// Represents a RobotWare version that is not controller specific.
	/// Use RobotController::Version if controller specific info is required.
	/// </summary>
	public class RobMediaVersion : IComparable<RobMediaVersion>, IComparable
	{
		private static Regex _regexRW6a;
		private static Regex _regexRW6b;
		private static Regex _regexSemVer;

		internal RobMediaVersion() { }

		/// <summary>
		/// RobMediaVersion constructor.
		/// </summary>
		/// <param name="major"> Major version number. </param>
		/// <param name="minor"> Minor version number. </param>
		public RobMediaVersion(uint major, uint minor)
		{
			Major = major;
			Minor = minor;
		}

		/// <summary>
		/// RobMediaVersion constructor.
		/// </summary>
		/// <param name="version"> media version. </param>
		public RobMediaVersion(Version version)
		{
			Major = (uint) version.Major;
			Minor = (uint) version.Minor;
			// System.Version reports -1 for absent build and revision components. Those fields are
			// then left at 0.
			if (-1 < version.Build)
			{
				Build = (uint) version.Build;
			}
			if (-1 < version.Revision)
			{
				Revision = (uint) version.Revision;
			}
		}

		/// <summary>
		/// Major version number.
		/// </summary>
		public uint Major { get; internal set; }

		/// <summary>
		/// Minor version number.
		/// </summary>
		public uint Minor { get; internal set; }

		/// <summary>
		/// Revision number.
		/// </summary>
		public uint Revision { get; set; }

		/// <summary>
		/// Build number.
		/// </summary>
		public uint Build { get; set; }

		/// <summary>
		/// Sub Revision number.
		/// Always 00 unless that is another sub revision to the RW! That is only the case from RW6.00.02 and up.
		/// </summary>
		public uint SubRevision { get; internal set; }

		/// <summary>
		/// A string that may extend the Build tag
		/// </summary>
		public string BuildTag { get; set; }

		/// <summary>
		/// Tells if a given version is lower than the given version
		/// </summary>
		/// <param name="v1">Version used to start comparison </param>
		/// <param name="v2">version that tells if version v1 is lower</param>
		/// <returns> true or false</returns>
		public static bool operator <(RobMediaVersion v1, RobMediaVersion v2)
		{
			if (v1.Major < v2.Major)
			{
				return true;
			}

			if (v1.Major > v2.Major)
			{
				return false;
			}

			if (v1.Minor < v2.Minor)
			{
				return true;
			}

			if (v1.Minor > v2.Minor)
			{
				return false;
			}

			if (v1.Revision < v2.Revision)
			{
				return true;
			}

			if (v1.Revision > v2.Revision)
			{
				return false;
			}

			if (v1.SubRevision < v2.SubRevision)
			{
				return true;
			}

			if (v1.SubRevision > v2.SubRevision)
			{
				return false;
			}

			return v1.Build < v2.Build;
		}

		/// <summary>
		/// Function that tells if Version v1 is bigger than v2.
		/// </summary>
		/// <param name="v1">Version used to start comparison </param>
		/// <param name="v2">version that used to tell if version v1 is bigger</param>
		/// <returns> true or false</returns>
		public static bool operator >(RobMediaVersion v1, RobMediaVersion v2)
		{
			if (v1.Major > v2.Major)
			{
				return true;
			}

			if (v1.Major < v2.Major)
			{
				return false;
			}

			if (v1.Minor > v2.Minor)
			{
				return true;
			}

			if (v1.Minor < v2.Minor)
			{
				return false;
			}

			if (v1.Revision > v2.Revision)
			{
				return true;
			}

			if (v1.Revision < v2.Revision)
			{
				return false;
			}

			if (v1.SubRevision > v2.SubRevision)
			{
				return true;
			}

			if (v1.SubRevision < v2.SubRevision)
			{
				return false;
			}

			return v1.Build > v2.Build;
		}

		/// <summary>
		/// Function that returns true if Version v1 is bigger or equal to Version v2
		/// </summary>
		/// <param name="v1">Version used to start comparison </param>
		/// <param name="v2">version that used to tell if version v1 is bigger or equal</param>
		/// <returns> true or false</returns>
		public static bool operator >=(RobMediaVersion v1, RobMediaVersion v2)
		{
			return (v1 > v2 || v1 == v2);
		}

		/// <summary>
		/// Function that returns true if Version v1 is lower or equal to Version v2
		/// </summary>
		/// <param name="v1">Version used to start comparison </param>
		/// <param name="v2">version that used to tell if version v1 is lower or equal</param>
		/// <returns> true or false</returns>
		public static bool operator <=(RobMediaVersion v1, RobMediaVersion v2)
		{
			return (v1 < v2 || v1 == v2);
		}

		/// <summary>
		/// Function that returns true if Version v1 is Equal to Version v2
		/// </summary>
		/// <param name="v1">Version used to start comparison </param>
		/// <param name="v2">version that used to tell if version v1 is equal</param>
		/// <returns> true or false</returns>
		public static bool operator ==(RobMediaVersion v1, RobMediaVersion v2)
		{
			// Two nulls are equal and one null is unequal. Only non-null operands reach Equals.
			return (ReferenceEquals(v1, null) || ReferenceEquals(v2, null)) ? ReferenceEquals(v1, v2) : v1.Equals(v2);
		}

		/// <summary>
		/// Function that returns true if Version v1 is not Equal to Version v2
		/// </summary>
		/// <param name="v1">Version used to start comparison </param>
		/// <param name="v2">version that used to tell if version v1 is equal</param>
		/// <returns> true or false</returns>
		public static bool operator !=(RobMediaVersion v1, RobMediaVersion v2)
		{
			return !(v1 == v2);
		}

		/// <summary>
		/// Base class function overriden to tell if object v is equal to this
		/// </summary>
		/// <param name="v"> Object that is to be checked </param>
		/// <returns> true or false</returns>
		public override bool Equals(Object v)
		{
			RobMediaVersion ov = v as RobMediaVersion;
			if (ReferenceEquals(ov, null))
			{
				return false;
			}
			return (Major == ov.Major) && (Minor == ov.Minor) && (Revision == ov.Revision) &&
					(Build == ov.Build) && (SubRevision == ov.SubRevision);
		}

		/// <summary>
		/// This will get a hashcode to this object.
		/// </summary>
		/// <returns> The <see cref="int"/>. </returns>
		public override int GetHashCode()
		{
			// Uses the same five fields as Equals, so equal versions hash alike.
			return Major.GetHashCode() ^ this.Minor.GetHashCode() ^ this.Revision.GetHashCode() ^
					this.SubRevision.GetHashCode() ^ this.Build.GetHashCode();
		}

		private string _versionName = null;

        /// <summary>
        /// Versions name fetched from VersionInfo.xml file
        /// </summary>
        public string VersionName
        {
            get
            {
                // The name is stored only by TryParse or FromVersionXml. Otherwise it is rebuilt
                // from the fields on every read.
                if (string.IsNullOrEmpty(_versionName))
                {
                    string ret;

                    if (0 < Build)
                    {
                        // Internal build
                        ret = $"{Major}.{Minor:00}.{Revision:00}.{SubRevision:00}-{Build:0}";
                    }
                    else
                    {
                        ret = $"{Major}.{Minor:00}.{Revision:00}.{SubRevision:00}";
                    }

                    // From major 7 on, padding is dropped and sub-revision 0 is omitted. 7.2.0
                    // with Build 45 gives "7.2.0-45".
                    if (7 <= Major)
                    {
                        if (0 < SubRevision)
                        {
                            ret = $"{Major}.{Minor:0}.{Revision:0}.{SubRevision:0}-{Build:0}";
                        }
                        else if (0 < Build)
                        {
                            ret = $"{Major}.{Minor:0}.{Revision:0}-{Build:0}";
                        }
                        else
                        {
                            ret = $"{Major}.{Minor:0}.{Revision:0}";
                        }
                    }

                    if (!string.IsNullOrEmpty(BuildTag))
                    {
                        if (BuildTag == "Internal Build")
                        {
                            ret += " Build " + Build.ToString();
                        }

                        if (BuildTag == "Build")
                        {
                            // Replaces the whole name with three fields, e.g. Build 1234, Revision
                            // 1 gives "6.08.01 Build 1234".
                            ret = $"{Major}.{Minor:00}.{Revision:00}" + " Build " + Build.ToString();
                        }
                        else
                        {
                            ret += " " + BuildTag;
                        }
                    }

                    return ret;
                }
                else
                {
                    return _versionName;
                }
            }
        }

        /// <summary>
        /// String representation of the RobMedia version (fetched from version name)
        /// </summary>
        /// <returns> String with RobMedia version </returns>
        public override string ToString()
		{
			return VersionName;
		}

		static RobMediaVersion()
		{
			// The patterns are shared by every TryParse call, so they are compiled once here.
			RegexOptions options = RegexOptions.Compiled;
			// The third field tries exactly four digits as build2 before falling back to rev, so
			// "6.08.1234" is a build but "6.08.01" and "6.08.12345" are revisions. An "_N" suffix
			// sets Build.
			_regexRW6a = new Regex(@"^(?<major>\d+)\.(?<minor>\d+)(\.((?<build2>\d{4})|(?<rev>\d+)))?(\.(?<subrev>\d+))?(_(?<build1>\d+))?$", options);
			// Not anchored. It needs three numeric fields, then whitespace and non-digit text as
			// the pre-release tag, optionally followed by a build number.
			_regexRW6b = new Regex(@"(?<major>\d+)\.(?<minor>\d+)\.(?<rev>\d+)(\.(?<subrev>\d+))?\s+(?<prerel>[^\d]+)\s*(?<build1>\d+)?", options);
			_regexSemVer = new Regex(@"^(?<major>0|[1-9]\d*)\.(?<minor>0|[1-9]\d*)\.(?<rev>0|[1-9]\d*)(?:-(?<prerel>(?:0|[1-9]\d*|\d*[a-zA-Z-][0-9a-zA-Z-]*)(?:\.(?:0|[1-9]\d*|\d*[a-zA-Z-][0-9a-zA-Z-]*))*))?(?:\+(?<meta>[0-9a-zA-Z-]+(?:\.[0-9a-zA-Z-]+)*))?", options);
		}

        /// <summary>
        /// Tries to parse a string to get a valid version
        /// </summary>
        /// <param name="str"> string to put as input </param>
        /// <param name="version"> output version </param>
        /// <returns> true or false </returns>
        public static bool TryParse(string str, out RobMediaVersion version)
		{
			// Null, empty or whitespace input yields a null version and false without logging.
			if (string.IsNullOrWhiteSpace(str))
			{
				version = null;
				return false;
			}
			version = new RobMediaVersion();
			try
			{
				// Order matters. The anchored RW6 form goes first, then the tagged RW6 form, then
				// SemVer, so a string matching several patterns takes the earliest reading.
				Match m = _regexRW6a.Match(str);
				if (!m.Success)
				{
					m = _regexRW6b.Match(str);
				}
                if(!m.Success)
                {
                    m = _regexSemVer.Match(str);
                    // Only strings reaching the SemVer attempt keep their own text, minus any "+"
                    // metadata, as the display name. VersionName then returns it instead of
                    // building one.
                    version._versionName = str.Split('+')[0];
                }
				if (m.Success == false)
				{
					version = null;
					return false;
				}
				version.Major = uint.Parse(m.Groups["major"].Value);
				version.Minor = uint.Parse(m.Groups["minor"].Value);
				if (m.Groups["rev"]?.Success == true)
				{
					version.Revision = uint.Parse(m.Groups["rev"].Value);
				}
				else if (m.Groups["build2"]?.Success == true)
				{
					version.Build = uint.Parse(m.Groups["build2"].Value);
					version.BuildTag = "Build";
					// A four-digit third field is read as a build number whose thousands digit is
					// the revision, e.g. "6.08.1234" gives Build 1234, Revision 1 and BuildTag
					// "Build".
					version.Revision = version.Build / 1000;
				}

				if (m.Groups["subrev"]?.Success == true)
				{
					version.SubRevision = uint.Parse(m.Groups["subrev"].Value);
				}
				if (m.Groups["build1"]?.Success == true)
				{
					version.Build = uint.Parse(m.Groups["build1"].Value);
				}
				// Metadata sets Build only when it is a plain number. "+1234" gives 1234, while
				// "+abc" leaves Build unchanged.
				if ((m.Groups["meta"]?.Success == true) && uint.TryParse(m.Groups["meta"].Value, out uint buildMeta))
				{
					version.Build = buildMeta;
				}
				if (m.Groups["prerel"]?.Success == true)
				{
					string prerel = m.Groups["prerel"].Value;
					// This is for version 7
					if ((version.Build == 0) && prerel.Contains(".") && uint.TryParse(prerel.Split('.')[0], out uint buildprerel))
					{
						version.Build = buildprerel;
					}
					// Leading digits and dots are stripped, so "45.rc" leaves BuildTag "rc".
					version.BuildTag = prerel.TrimStart(".0123456789".ToCharArray());
				}

				return true;
			}
			catch 
			{
				// Reached when a numeric group is too large for uint.Parse, and the method returns
				// false.
				InternalLoggerHelper.AddToRobApiLog("Failed to parse RW version string: " + str);
				return false;
			}
		}

        /// <summary>
        /// RobMediaVersion from a version string
        /// </summary>
        /// <param name="str"> string to make RobMediaVersion from </param>
        /// <returns> RobMediaVerison. null if meta string version </returns>
        public static RobMediaVersion FromVersionString(string str)
		{
			// Needs two to four numeric components. Anything else, including tags or metadata,
			// gives null.
			if (!Version.TryParse(str, out var v))
			{
				return null;
			}
			return new RobMediaVersion(v);
		}

        /// <summary>
        /// RobMediaVersion from a given Xml file (VersionInfo.xml)
        /// </summary>
        /// <param name="path">path to xml containg media version</param>
        /// <returns>RobMediaVersion, null if fail</returns>
		public static RobMediaVersion FromVersionXml(string path)
		{
			try
			{
				return FromVersionXml(XDocument.Load(path));
			}
			catch
			{
				return null;
			}
		}

        /// <summary>
        /// RobMediaVersion from a given Xml file (VersionInfo.xml)
        /// </summary>
        /// <param name="doc">doc to xml containg media version</param>
        /// <returns>RobMediaVersion, null if fail</returns>
        public static RobMediaVersion FromVersionXml(XDocument doc)
		{
			try
			{
				var ret = new RobMediaVersion()
				{
					Major = uint.Parse(doc.Root.Element("Major").Value),
					Minor = uint.Parse(doc.Root.Element("Minor").Value),
					Revision = uint.Parse(doc.Root.Element("Revision").Value),
					Build = uint.Parse(doc.Root.Element("Build").Value),
				};
				var sr = doc.Root.Element("SubRevision");
				if (sr != null)
				{
					ret.SubRevision = uint.Parse(sr.Value);
				}
                ret.BuildTag = doc.Root.Element("BuildTag")?.Value;
                // A non-empty VersionName element overrides the name built from the fields.
                ret._versionName = doc.Root.Element("VersionName")?.Value;

                return ret;
			}
			catch
			{
				return null;
			}
		}

        /// <summary>
        /// Version from RobMediaVersion
        /// </summary>
        /// <returns>Version</returns>
		public Version AsVersion()
		{
			return new Version((int)Major, (int)Minor, (int)Build, (int)Revision);
		}

        /// <summary>
        /// Compare to another RobMediaVersion
        /// </summary>
        /// <param name="other">object to compare to</param>
        /// <returns> -1, 0 or 1 </returns>
		public int CompareTo(RobMediaVersion other)
		{
			if (this == other)
			{
				return 0;
			}
			else if (this < other)
			{
				return -1;
			}
			else
			{
				return 1;
			}
		}

        /// <summary>
        /// Version from RobMediaVersion
        /// </summary>
        /// <returns>Version</returns>
		public Version ToVersion()
		{
			return new Version((int)Major, (int)Minor, (int)Build, (int)Revision);
		}

        /// <summary>
        /// Compare to an object (must be a valid RobMediaVersion)
        /// </summary>
        /// <param name="obj">object to compare to</param>
        /// <returns> -1, 0 or 1 </returns>
		public int CompareTo(object obj)
		{
			return CompareTo(obj as RobMediaVersion);
		}
	}
}
