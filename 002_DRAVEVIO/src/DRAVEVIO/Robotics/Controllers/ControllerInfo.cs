using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using RobotStudio.Services.RobApi;

namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// What netscan knows about one controller: its system, address, RobotWare version and
    /// run level.
    /// </summary>
    public class ControllerInfo
    {
        internal ControllerInfo(RobControllerInfo info)
        {
            if (info == null)
                throw new ArgumentNullException("info");
            Guid systemId;
            Guid.TryParse(info.SystemId, out systemId);
            SystemId = systemId;
            NetscanId = (int)info.NetscanId;
            Name = info.ControllerName;
            SystemName = info.SystemName;
            ControllerName = info.ControllerName;
            HostName = info.HostName;
            Id = info.CtrlId;
            MacAddress = info.MacAddress;
            IPAddress address;
            IPAddress = IPAddress.TryParse(info.IPAddress, out address) ? address : IPAddress.None;
            Version = info.RobotWareVersion ?? new Version();
            VersionName = info.VersionName;
            IsVirtual = info.Type == RobCtrlType.VC || info.Type == RobCtrlType.rctDockerVirtual;
            IsLocal = info.LocationType == RobCtrlLocation.Local;
            BaseDirectory = IsVirtual ? info.VCSystemPath : null;
            Availability = (Availability)(int)info.Availability;
            RunLevel = info.Level == RobCtrlLevel.BootLevel ? Level.Boot : info.Level == RobCtrlLevel.SystemLevel || info.Level == RobCtrlLevel.MotorsOn ? Level.System : Level.Unknown;
        }

        public Guid SystemId { get; private set; }

        public int NetscanId { get; private set; }

        public string Name { get; private set; }

        public string SystemName { get; private set; }

        public string ControllerName { get; private set; }

        public string HostName { get; private set; }

        /// <summary>
        /// The controller's own id.
        /// </summary>
        public string Id { get; private set; }

        public string MacAddress { get; private set; }

        public IPAddress IPAddress { get; private set; }

        /// <summary>
        /// The RobotWare version.
        /// </summary>
        public Version Version { get; private set; }

        public string VersionName { get; private set; }

        public bool IsVirtual { get; private set; }

        public bool IsLocal { get; private set; }

        /// <summary>
        /// The system folder of a virtual controller; null for a real one.
        /// </summary>
        public string BaseDirectory { get; private set; }

        public Availability Availability { get; private set; }

        public Level RunLevel { get; private set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} ({1})", SystemName, IPAddress);
        }
    }

    /// <summary>
    /// A list of ControllerInfo.
    /// </summary>
    public class ControllerInfoCollection : IEnumerable<ControllerInfo>
    {
        private readonly List<ControllerInfo> _list = new List<ControllerInfo>();

        public int Count
        {
            get { return _list.Count; }
        }

        public ControllerInfo this[int index]
        {
            get { return _list[index]; }
        }

        public void Add(ControllerInfo info)
        {
            _list.Add(info);
        }

        public void AddRange(IEnumerable<ControllerInfo> infos)
        {
            _list.AddRange(infos);
        }

        public void Clear()
        {
            _list.Clear();
        }

        public ControllerInfo[] ToArray()
        {
            return _list.ToArray();
        }

        public IEnumerator<ControllerInfo> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
