/*
 * Immutable value holding one interface's network settings as reported by System.IPAddress.Show.
 * It can only be built inside the library.
 */
namespace RobICI.NET
{
    public struct IPAddressInfo
    {
        /// <summary>
        /// Calling this() initialises every backing field first, which lets a struct constructor
        /// assign through the auto-property setters.
        /// </summary>
        internal IPAddressInfo(string inter, string ip, string mask, string gateway, string macAddress , bool staticIP) : this()
        {
            Interface = inter;
            Address = ip;
            Mask = mask;
            Gateway = gateway;
            MacAddress = macAddress;
            StaticIp = staticIP;
        }

        public string Interface { get; private set; }
        public string Address { get; private set; }
        public string Mask { get; private set; }
        public string Gateway { get; private set; }
        public string MacAddress { get; private set; }
        public bool StaticIp  {get; private set; }

    }
}
