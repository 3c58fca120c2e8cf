/*
 * Sends system-level JSON-RPC calls over a shared RobIciConnection: restart, listing and setting
 * IP addresses, reading module info, and reading or setting the hostname. Each method builds a
 * Request with a method name and an optional JObject of parameters. It sends the request through
 * the connection's Execute with a timeout of 1 second, or 15 seconds for setting an address. A
 * null response becomes null or false. A JSON-RPC error is turned into a RobIciException by the
 * listing, module and hostname calls. SetIPAddress first calls GetIPAddressInfo to learn which
 * interface this connection uses, so that a reply with no result on that interface still counts as
 * success.
 */
using Newtonsoft.Json.Linq;
using RobICI.NET.JsonRpc;
using System;
using System.Linq;
using System.Net;

namespace RobICI.NET
{
    public class ConfigDomain
    {
        /// <summary>
        /// Every request goes through this connection's Execute, which throws if the connection is
        /// disposed or not connected.
        /// </summary>
        RobIciConnection _robIciConnection;
        public ConfigDomain (RobIciConnection robIciConnection)
        {
            _robIciConnection = robIciConnection;
        }

        /// <summary>
        /// Returns true only when the reply's Result holds a boolean "Result" that is true. A
        /// missing response, an error reply or a non-boolean value all give false, and no exception
        /// is raised for error replies.
        /// </summary>
        public Boolean Restart (Boolean reboot = false)
        {
            var request = new Request ("System.Restart");
            // Reboot is sent only when requested, so a plain restart carries no parameters.
            if (reboot) {
                var param = new JObject (new JProperty ("Reboot", true));
                request.Parameters = param;
            }
            var response = _robIciConnection.Execute (request, new TimeSpan(0,0,1));
            var result = response?.Result == null ? null : response.Result ["Result"];
            return result != null && result.Type == JTokenType.Boolean ? (bool)result : false;
        }

        /// <summary>
        /// Returns null when there is no response or no Result, and throws RobIciException on an
        /// error reply. An item that fails conversion is logged and skipped, so the array can be
        /// shorter than the reply.
        /// </summary>
        public IPAddressInfo [] GetIPAddressInfo ()
        {
            var ret = new System.Collections.Generic.List<IPAddressInfo> ();
            var request = new Request ("System.IPAddress.Show");
            var response = _robIciConnection.Execute (request, new TimeSpan (0, 0, 1));
            if (response != null) {
                if (response.Error != null)
                    throw new RobIciException (response.Error.ToString ());
                if(response != null  && response.Result != null)
                {
                    foreach (var item in response.Result)
                    {                        
                        try {

                            var itfTmp = Utility.Convert (item ["Interface"], JTokenType.Integer);
                            // `as string` gives null when the converted value is not a string, so
                            // such a field becomes null instead of throwing.
                            var itf = itfTmp as string;

                            var addrTemp  = Utility.Convert(item ["Address"], JTokenType.Integer);
                            var addr = addrTemp as string;

                            var maskTemp = Utility.Convert(item ["Mask"], JTokenType.Integer);
                            var mask = maskTemp as string;
                            
                            var gatewayTemp = Utility.Convert(item ["Gateway"], JTokenType.Integer);
                            var gateway = gatewayTemp as string;

                            var macAddrTemp = Utility.Convert(item ["MAC-Address"], JTokenType.Integer);
                            var macAddr = macAddrTemp as string;

                            // Unboxing throws if the converted value is null or not a bool; the
                            // catch below then logs the item and drops it.
                            var staticIP = (bool)Utility.Convert (item ["StaticIP"], JTokenType.Integer);

                            ret.Add (new IPAddressInfo (itf, addr, mask, gateway, macAddr, staticIP));
                        }
                        catch (Exception ex)
                        {
                            Log.LogException (ex);
                        }          
                    }

                    return ret.ToArray ();
                }
            }
            return null;                               
        }

        public ModuleInfo[] GetModules ()
        {
            var request = new Request ("Application.ModuleInfo");
            var response = _robIciConnection.Execute (request, new TimeSpan (0, 0, 1));
            if (response == null)
                return null;
            if (response.Error != null)
                throw new RobIciException (response.Error.ToString ());
            if (response.Result == null)
                return null;
            // Each Result element is wrapped in a ModuleInfo that reads its JSON lazily.
            return response.Result.Select (m => new ModuleInfo (m)).ToArray ();
          
        }

        public string GetHostname ()
        {
            var request = new Request ("System.Hostname");
            var response = _robIciConnection.Execute (request, new TimeSpan (0, 0, 1));
            if (response != null)
            {
                if (response.Error != null)
                    throw new RobIciException (response.Error.ToString ());
                if(response != null && response.Result != null)
                {
                    // The whole Result token is converted, not a named field inside it.
                    return (string)Utility.Convert (response.Result, JTokenType.String);
                }   
            }
            return null;
        }

        /// <summary>
        /// Uses the same method name as GetHostname; the NewName parameter makes it a set, and the
        /// reply is returned as a string.
        /// </summary>
        public string SetHostname (string hostname)
        {
            var request = new Request ("System.Hostname");
            var param = new JObject (new JProperty ("NewName", hostname));
            request.Parameters = param;
            var response = _robIciConnection.Execute (request, new TimeSpan (0, 0, 1));
            if (response != null)
            {
                if (response.Error != null)
                    throw new RobIciException (response.Error.ToString ());
                if(response != null && response.Result != null)
                {
                    return (string)Utility.Convert (response.Result, JTokenType.String);
                }   
            }
            return null;
        }

        /// <summary>
        /// With useStaticIp, both address and mask must parse as IP addresses. The default null
        /// mask fails TryParse, so a static address needs an explicit mask, while the gateway is
        /// not checked.
        /// </summary>
        public bool SetIPAddress(string nic,string address , bool useStaticIp = true,string mask = null, string gateway = null, bool restart = false)
        {
            if(useStaticIp)
            {
                IPAddress adr  = null;
                if (!IPAddress.TryParse (address, out adr))
                    throw new ArgumentException ("argument address is not a valid IP");
                if (!IPAddress.TryParse (mask , out adr))
                    throw new ArgumentException ("mask  is not a valid mask");
            }

            var request = new Request ("System.IPAddress.Set");
            var param = new JObject (new JProperty ("Interface", nic));
            param.Add (new JProperty ("StaticIP", useStaticIp));
            // Optional fields are sent only when non-blank, so a DHCP request can leave out
            // address, mask and gateway.
            if(!String.IsNullOrWhiteSpace(address))
                param.Add (new JProperty ("Address", address));
            if(!String.IsNullOrWhiteSpace(mask))
                param.Add (new JProperty ("Mask", mask));
            if(!String.IsNullOrWhiteSpace(gateway))
                param.Add (new JProperty ("Gateway", gateway));
            if(restart)
                param.Add (new JProperty ("Restart",true));
            

            request.Parameters = param;
            // Finds the interface whose reported address equals this connection's address. "wan"
            // is used only when the listing is null. If nothing matches, the default struct's
            // Interface is null.
            var ipInfo = GetIPAddressInfo ();
            string nicToUse = "wan";
            if (ipInfo != null) {
                nicToUse = ipInfo.FirstOrDefault (x => x.Address == _robIciConnection.IPAddress.ToString ()).Interface;
            }
            
            // The longer 15-second timeout applies only to this call.
            var response = _robIciConnection.Execute (request, new TimeSpan (0, 0, 15));
            var result = response?.Result == null ? null : response.Result ;
            // With restart requested, a missing response counts as success because the device
            // drops the link while restarting.
            if(restart && response == null) //when restarting it takes some time to restart and it will fail
            {
                return true;
            }
            else if(nicToUse == nic && result == null) //if we use this connection  to set the ip on the same nick as this connection uses it will fail
            {
                return true;
            }

            // Otherwise only a boolean true result succeeds. A failure that still has a response
            // is logged with the full reply.
            var resultToken = result != null && result.Type == JTokenType.Boolean ? (bool)result : false;
            if(!resultToken && response != null)
                Log.LogMessage("SetIPAddress", response.ToString());
            return resultToken;
        }
    }
}
