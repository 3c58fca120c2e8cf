using System.Runtime.InteropServices;

namespace ici.ips {
	/// <summary>
	/// Provides functionality to get information about any file systems mounted in the IRC5.
	/// </summary>
	public class FileMount {
        #region structs and enums
		/// <summary>
		/// The byte values 0, 1 and 2 follow the declaration order.
		/// </summary>
		public enum MountType : byte {
			no_mount,
			nfs_mount,
			fobj_mount
		};

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct MountInfo
		{
			/// <summary>
			/// The field order sets how the node's reply is decoded.
			/// </summary>
			public string MountType, ShareHost, ShareName, MountPath;
		}

		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct StandardMounts {
			public MountType IpsData, InstallRepo;
		}

		#endregion

		#region static functions

		/// <summary>
		/// Responsible for fetching MountInfo for the ips nodes on the network
		/// </summary>
		/// <param name="node">A ips node to ask for mounted filesystems</param>
		/// <returns>MountInfo array directly from node</returns>
		public static MountInfo[] GetMountsFrom(IciNode node)
		{
			object output = typeof(MountInfo[]);
			string err = cmd.execute(node, 263, (byte)2, ref output);
			// Any command error gives null, not an empty array.
			if (err != null)
				return null;
			return output as MountInfo[];
		}

		/// <summary>
		/// Similar to Get Mounts but this time it returns the standard mounts
		/// </summary>
		/// <param name="node">The node to ask</param>
		/// <returns>StandardMounts struct</returns>
		public static StandardMounts? GetStandardMountsFrom(IciNode node)
		{
			object si = typeof(StandardMounts);
			// Gives null on error, which is why the result is nullable.
			string err = cmd.execute(node, 263, (byte)3, ref si);
			if (err != null)
				return null;
			return (StandardMounts)si;
		}
		#endregion

	}
}
