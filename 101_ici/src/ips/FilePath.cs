/*
 * Looks up file paths that a node reports through command 263 and caches them per node in one
 * shared list. Subcommand 1 gives typed home paths and subcommand 0 gives per-device paths. Both
 * lookups fill the cache on first use under one lock. A failed request leaves the array null, so
 * the next call asks again. RemovePaths drops a node's cached entry.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ici.ips
{
	/// <summary>
	/// Provides functionality for retrieving FilePaths on the system by name
	/// </summary>
	public class FilePath
    {
		#region structs and enums

		[StructLayout(LayoutKind.Sequential, Pack=1)]
		private struct home_path {
			public int path_type;
			public string file_path;
		}

		/// <summary>
		/// These are compared with home_path.path_type as integers: CalibPath is 0 and IndexPath is
		/// 1.
		/// </summary>
		public enum PathType {
			CalibPath,
			IndexPath
		};
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		struct dev_path {
			public string dev_name;
			public string file_path;
		}
		#endregion
		#region static functions
		/// <summary>
		/// This is the cache entry for one node; a null array means not fetched yet or the last
		/// fetch failed.
		/// </summary>
		private class node_paths {
			internal readonly IciNode node;
			internal home_path[] home_paths = null;
			internal dev_path[] dev_paths = null;
			
			internal node_paths(IciNode node) {
				this.node = node;
			}
		}
		
		private static List<node_paths> m_path_list = new List<node_paths>();
		/// <summary>
		/// Returns the file path for node and specific type given. API exist to support updates from device logs where client folder may differ in path
		/// </summary>
		/// <param name="node"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static string GetFrom(IciNode node, PathType type) {
			lock (m_path_list) {
				node_paths paths = find_or_create(node);
				if (paths.home_paths == null) {
					object response = typeof(home_path[]);
					if (cmd.execute(node, 263, (byte)1, ref response) == null) {
						paths.home_paths = response as home_path[];
					}
				}
				if (paths.home_paths != null) {
					foreach (home_path hp in paths.home_paths) {
						if (hp.path_type == (int)type)
							return hp.file_path;
					}
				}
			}
			return null;
		}

		public static string GetFrom(Device device) {
			try {
				lock (m_path_list) {
					// This waits up to 30 s for the device configuration while holding the lock,
					// so other path lookups block meanwhile; a timeout gives null.
					if (BootWatch.WaitForConfigComplete(device)) {
						IciNode node = device.ipsHostNode;
						node_paths paths = find_or_create(node);
						if (paths.dev_paths == null) {
							object response = typeof(dev_path[]);
							if (cmd.execute(node, 263, (byte)0, ref response) == null) {
								paths.dev_paths = response as dev_path[];
							}
						}
						if (paths.dev_paths != null) {
							foreach (dev_path dp in paths.dev_paths) {
								// The match uses ipsHostName, not Name, and is case-sensitive.
								if (dp.dev_name == device.ipsHostName)
									return dp.file_path;
							}
						}
					}
				}
			} catch (Exception e) {
				DRAVEVIO.Robotics.Paint.Logging.Log.Exception(e);
			}
			return null;
		}

		internal static void RemovePaths(IciNode node) {
			lock (m_path_list) {
				node_paths np = find_existing(node);
				if (np != null) {
					m_path_list.Remove(np);
				}
			}
		}

		private static node_paths find_existing(IciNode node) {
			foreach (node_paths np in m_path_list)
				if (np.node == node)
					return np;
			return null;
		}

		/// <summary>
		/// The search compares by reference; callers must already hold the m_path_list lock.
		/// </summary>
		private static node_paths find_or_create(IciNode node) {
			node_paths np = find_existing(node);
			if (np == null) {
				np = new node_paths(node);
				m_path_list.Add(np);
			}
			return np;
		}

		#endregion
	}
}
