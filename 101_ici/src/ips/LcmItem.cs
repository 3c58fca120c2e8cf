/*
 * Represents one entry of a node's LCM list and reads or resets it through its host node and its
 * position in that list. DiscoverFrom passes a result list to the native enumerator through a
 * cookie pointer, and lcm_list_cb adds one item per entry. Afterwards each item gets its host node
 * and index. SignalName resolves the device name, which may have a port/address or Node prefix, to
 * a device and one of its signals, and caches the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Logging;
using System.Diagnostics.CodeAnalysis;

namespace ici.ips
{
    public class LcmItem
    {
        #region members
        internal IciNode m_hostnode;
        internal uint m_hostindex;
        #endregion
        #region public readonly fields

        public readonly string DeviceName;
        public readonly uint SignalNumber;
        public readonly string Mode;
        public readonly string Variant;
        public readonly double Limit;
		private readonly IpsUnit _unit;	
        #endregion

        #region constructor

		internal LcmItem(util.cstr dev_name, uint signo, util.cstr mode, util.cstr variant, double limit, uint unit) {
			m_hostnode = null;
			// uint.MaxValue marks an item that DiscoverFrom has not yet bound.
			m_hostindex = uint.MaxValue;
			DeviceName = dev_name;
			SignalNumber = signo;
			Mode = mode;
			Variant = variant;
			Limit = limit;
			_unit = (IpsUnit)unit;
		}
		#endregion

		private string _signalName;
		#region accessors
		
		public string Unit { 
			get { return _unit == null ? null : _unit.Text; } 
		}

		public string SignalName
		{
			get
			{
				if (string.IsNullOrEmpty(_signalName))
				{
					IciNode node = null;
					string devName = DeviceName;
					// A name without a slash uses the host node. "a/b/dev" picks a child whose
					// address number matches "a" on Ethernet, or whose port is "a" and address is
					// "b". "NodeN/dev" picks the Ethernet child N; for example, "Node3/pump"
					// matches the child with address "Node3" and the device "pump".
					if (DeviceName.IndexOf('/') >= 0)
					{
						string[] portAdrDevName = DeviceName.Split('/');
						if (portAdrDevName.Length > 2)
						{
							devName = portAdrDevName[portAdrDevName.Length - 1];
							
							foreach (IciNode n in IciClientNode.Instance.Nodes)
							{
								if (n.ParentNode == m_hostnode)
								{
									if (n.HostPort.NetworkType == "Ethernet" && portAdrDevName[0].Contains("Node"))
									{
										// int.Parse throws unless the text left after removing
										// "Node" is an integer.
										int aHostNum = int.Parse(n.Address.Replace("Node", ""));
										int bHostNum = int.Parse(portAdrDevName[0].Replace("Node", ""));

										if (aHostNum != bHostNum)
											continue;

										node = n;
										break;
									}
									else if (n.HostPort.PortName == portAdrDevName[0] && n.Address == portAdrDevName[1])
									{
										node = n;
										break;
									}
								}
							}
						}
						else if (portAdrDevName[0].Contains("Node"))
						{
							devName = portAdrDevName[portAdrDevName.Length - 1];

							foreach (IciNode n in IciClientNode.Instance.Nodes)
							{
								if (n.ParentNode == m_hostnode && n.HostPort.NetworkType == "Ethernet" && portAdrDevName[0].Contains("Node"))
								{
									int aHostNum = int.Parse(n.Address.Replace("Node", ""));
									int bHostNum = int.Parse(portAdrDevName[0].Replace("Node", ""));

									if (aHostNum == bHostNum)
									{
										node = n;
										break;
									}
								}
							}
						}
						else
						{
							node = m_hostnode;
						}
					}
					else
					{
						node = m_hostnode;
					}

					// The name is cached only when the device is found; otherwise the lookup runs
					// again on every read.
					Device d = IciClientNode.Instance.GetDevicesFromNode(node).FirstOrDefault(x => x.Name == devName);
					if(d != null)
					{
						Signal sig = d.SignalByIndex((int)SignalNumber);
						_signalName = sig.Name;
					}
					else
					{
						Console.WriteLine(devName);
					}
				}
				return _signalName;
			}
		}
		#endregion

        #region functions
		public bool ReadValue(out double value) {
			return native.ici_lcm_read(m_hostnode, m_hostindex, out value);
		}

		public void Reset() {
			util.LogIciRes(native.ici_lcm_reset(m_hostnode, m_hostindex));
		}

		public bool BelongToDevice(Device device) {
			return DeviceName == device.Name && m_hostnode.BelongsTo(device.HostNode);
		}
        #endregion
        #region implemented events

		private static void lcm_list_cb(IntPtr dev_name, uint signo, IntPtr mode, IntPtr variant, double limit, uint unit, IntPtr cookie) {
			List<LcmItem> list = util.cookie_marshal.GetObject(cookie) as List<LcmItem>;
			list.Add(new LcmItem(dev_name, signo, mode, variant, limit, unit));
		}
		#endregion

		public static LcmItem[] DiscoverFrom(IciNode node) {
			List<LcmItem> list = new List<LcmItem>();
			
			// The cookie lets the native callback reach the list. KeepAlive holds the delegate
			// until the native call returns, and only then is the cookie freed.
			IntPtr cookie = util.cookie_marshal.MakePtr(list);
			native.lcm_list_cbd cb = lcm_list_cb;
			IntPtr rc = native.ici_lcm_list(node, cb, cookie);

			GC.KeepAlive(cb);
			util.cookie_marshal.FreePtr(cookie);
			util.LogIciRes(rc);
			foreach (LcmItem lcm in list) {
				lcm.m_hostnode = node;
				// The index is the item's position in the returned list; ReadValue and Reset pass
				// it to the native calls.
				lcm.m_hostindex = (uint)list.IndexOf(lcm);
			}
			return list.ToArray();
		}

	}
}
