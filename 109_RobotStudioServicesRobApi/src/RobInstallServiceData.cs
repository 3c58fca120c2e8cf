using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace RobotStudio.Services.RobApi
{
	/// <summary>
	/// Minimal system information.
	/// </summary>
	public class RobInstallSystemInfo
	{
		/// <summary>
		/// User defined name of this system.
		/// </summary>
		public string SystemName { get; internal set; }
		/// <summary>
		/// File path up to the folder of this system.
		/// </summary>
		public string Path { get; internal set; }
		/// <summary>
		/// A list of potentional RobotWare medias that can be installed in this system.
		/// </summary>
		public ReadOnlyCollection<RobInstallMediaReference> Medias { get; internal set; }

		/// <summary>
		/// First RobotWare media.
		/// </summary>
		public RobInstallMedia RobotWareMedia => Medias.Where(m => m.Media != null && m.Media.Type == "RobotWare").Select(m => m.Media).FirstOrDefault();
	}

	/// <summary>
	/// A media contains a potential software component that can be installed in a system.
	/// </summary>
	public class RobInstallMedia
    {
		/// <summary>
		/// The version of this media
		/// </summary>
		public RobMediaVersion Version { get; internal set; }
		/// <summary>
		/// A descriptive title
		/// </summary>
		public string Title { get; internal set; }
		/// <summary>
		/// Type of the media.
		/// </summary>
		public string Type { get; internal set; }
		/// <summary>
		/// Location of the media.
		/// </summary>
		public string Path { get; internal set; }
		/// <summary>
		/// Signatures for this media.
		/// </summary>
		public IEnumerable<int> Signatures { get; internal set; }

		/// <summary>
		/// ToString method for this media.
		/// </summary>
		/// <returns>Title and version of this media.</returns>
		public override string ToString()
		{
			// Version is formatted by its own ToString, so a null Version leaves only the title
			// followed by a trailing space.
			return $"{Title} {Version}";
		}

		/// <summary>
		/// Equals must be overridden to do the right thing with unique medias.
		/// </summary>
		public override bool Equals(object obj)
		{
			// Two medias are equal when their paths match ignoring case, so a media found twice
			// under differently cased paths counts once in sets and lookups.
			return obj is RobInstallMedia media && string.Equals(Path, media.Path, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The hash comes from the Path ignoring case, matching Equals, so two equal medias
		/// always hash alike; a null Path throws here.
		/// </summary>
		public override int GetHashCode()
		{
			return StringComparer.OrdinalIgnoreCase.GetHashCode(Path);
		}
	}

	/// <summary>
	/// Links a named media entry to the media found for it; a null Media means the lookup found
	/// nothing, and the RobotWare media query skips such entries.
	/// </summary>
	public class RobInstallMediaReference
	{
		/// <summary>
		/// Name of media refererence.
		/// </summary>
		public string Name { get; internal set; }
		/// <summary>
		/// Path of media refererence.
		/// </summary>
		public string Path { get; internal set; }
		/// <summary>
		/// Version of media.
		/// </summary>
		public string Version { get; internal set; }
		/// <summary>
		/// If not null, media was found.
		/// </summary>
		public RobInstallMedia Media { get; internal set; }
	}
}
