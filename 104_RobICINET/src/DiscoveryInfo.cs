/*
 * Pairs a discovered server address with the application ModuleInfo it reported. Name, Version and
 * BuildName are read from that ModuleInfo on each access. ToString writes them as one
 * tab-separated line in the order name, IP, version, build name.
 */
using System.Net;
using System.Text;

namespace RobICI.NET
{
    public class DiscoveryInfo
    {
        private IPAddress ip;
        private ModuleInfo applicationInfo;

        internal DiscoveryInfo(IPAddress ip, ModuleInfo applicationInfo)
        {
            this.ip = ip;
            this.applicationInfo = applicationInfo;
        }

        public IPAddress Ip { get { return ip; } }
        /// <summary>
        /// Goes through ModuleInfo.Name, which throws when the module JSON has no Name.
        /// </summary>
        public string Name { get { return applicationInfo.Name; } }
        public string Version { get { return applicationInfo.Version; } }
        public string BuildName { get { return applicationInfo.BuildName; } }

        public override string ToString()
        {
            var s = new StringBuilder();
            s.Append(Name);
            s.Append("\t");
            s.Append(Ip);
            s.Append("\t");
            s.Append(Version);
            s.Append("\t");
            s.Append(BuildName);
            return s.ToString();
        }
    }
}
