/*
 * Hosts the command-control service over HTTP inside this process. StartService builds or reuses
 * one static ServiceHost for CmdControlService, adds an IControlService endpoint with a binding
 * built in code plus an HTTP GET metadata behavior, then opens the host. StopService closes it,
 * and a later StartService replaces the closed host with a new one. A separate static flag, set by
 * the service on each request, is exposed through WasRobViewStartedFromRemote.
 */
using System;
using System.Text;
using System.ServiceModel;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using DRAVEVIO.Robotics.Paint.RobView.WebServices.CmdControl;

namespace DRAVEVIO.Robotics.Paint.RobView.WebServices.CmdControl
{
    public static class CmdControlServiceProcess
    {
        private static ServiceHost _service;
        
        public static void StartService()
        {
            try 
	        {
                // A WCF host cannot be reopened once Closed or Faulted, so a new one is built;
                // null means this is the first start.
                if (_service == null || _service.State == CommunicationState.Closed || _service.State == CommunicationState.Faulted)
                {
                    _service = new ServiceHost(typeof(CmdControlService));
                }
                // A host that is already open or opening is left alone, so no second endpoint or
                // behavior is added to it.
                if (_service.State == CommunicationState.Opened || _service.State == CommunicationState.Opening)
                {
                    return;
                }

                WSHttpBinding binding = ConfigBinding();
                _service.AddServiceEndpoint(typeof(IControlService), binding, ConfigURI());

                

                // The endpoint and behaviors must be added before Open. The metadata address
                // matches the one ConfigURI returns.
                ServiceMetadataBehavior smb = new ServiceMetadataBehavior();
                smb.HttpGetEnabled = true;
                smb.HttpGetUrl = new Uri("http://localhost:47100/RobView/ControlService");
                _service.Description.Behaviors.Add(smb);

                _service.Open();        
	        }
	        catch (AddressAlreadyInUseException ex)
	        {

                // A port already in use is only logged at debug level, so StartService returns
                // with no listener. Any other exception reaches the caller.
                Logger.Internal.LogExceptionAsDebug(ex);
	        }
            catch (Exception)
            {
                throw;
            }         
        }

        /// <summary>
        /// Nothing in this class clears the flag, so it stays true once any request has arrived.
        /// </summary>
        private static bool _robViewStartedRemote = false;
        public static bool WasRobViewStartedFromRemote()
        {
            return _robViewStartedRemote;
        }
        internal static void SetRobViewStartedFromRemote()
        {
            _robViewStartedRemote = true;
        }
        
        public static void StopService()
        {
            if (_service != null)
            {
                _service.Close();
            }
        }

        public static Uri ConfigURI()
        {
            return new Uri("http://localhost:47100/RobView/ControlService");
        }

        /// <summary>
        /// Sets one-minute open, close and send timeouts and a ten-minute receive timeout. Messages
        /// are limited to 65536 bytes of UTF-8 text, reliable sessions are off, and the security
        /// mode is None with no credentials, so clients need matching settings.
        /// </summary>
        private static WSHttpBinding ConfigBinding()
        {
            WSHttpBinding res = new WSHttpBinding() 
            {
                Name = "WsHttpBinding_ICmdControlService",
                CloseTimeout = new TimeSpan(0, 1, 0),
                OpenTimeout = new TimeSpan(0, 1, 0),
                ReceiveTimeout = new TimeSpan(0, 10, 0),
                SendTimeout = new TimeSpan(0, 1, 0),
                BypassProxyOnLocal = false,
                TransactionFlow = false,
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,                
                MaxBufferPoolSize = 524288,
                MaxReceivedMessageSize = 65536,
                MessageEncoding = WSMessageEncoding.Text,
                TextEncoding = Encoding.UTF8,
                UseDefaultWebProxy = true,
                AllowCookies = false,

                ReaderQuotas =
	            {
	                MaxDepth = 32,
	                MaxArrayLength = 16384,
	                MaxStringContentLength = 8192,
	                MaxBytesPerRead = 4096,
	                MaxNameTableCharCount = 16384,
	            },

                ReliableSession =
	            {
	                Ordered = true,
	                InactivityTimeout = new TimeSpan(0, 10, 0),
	                Enabled = false
	            },

	            Security =
	            {
                    Mode = SecurityMode.None,
	                Transport =
	                {
	                    ClientCredentialType = HttpClientCredentialType.None,
	                    ProxyCredentialType = HttpProxyCredentialType.None,
	                    Realm = "",
	                },

	                Message =
	                {
	                    ClientCredentialType = MessageCredentialType.None,
	                },   
	            },
            };
            return res;
        }

    }
}
