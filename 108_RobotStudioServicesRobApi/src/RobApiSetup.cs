using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Cached;
using RobotStudio.Services.RobApi.Retained;
using RobotStudio.Services.RobApi.Transport;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// Set-up of the library: the context that reaches the controllers (LocalContext), the
    /// extensions connections create on demand, the client identity and the hooks the host
    /// supplies.
    /// </summary>
    public static class RobApiSetup
    {
        private static readonly ConcurrentDictionary<Type, Func<RobControllerConnection, object>> _extensions = new ConcurrentDictionary<Type, Func<RobControllerConnection, object>>();
        private static readonly object _lock = new object();
        private static IRobApiContext _localContext;

        /// <summary>
        /// Registers the extensions of this library (retained and cached state, info stream
        /// helper).
        /// </summary>
        public static void Initialize()
        {
            RegisterExtension(conn => new RobRetained(conn));
            RegisterExtension(conn => new RobCached(conn));
            RegisterExtension(conn => new RobInfoStreamHelper(conn));
        }

        public static void RegisterExtension<T>(Func<RobControllerConnection, T> factory) where T : class
        {
            _extensions[typeof(T)] = conn => factory(conn);
        }

        internal static Func<RobControllerConnection, T> GetExtensionFactory<T>() where T : class
        {
            if (_extensions.TryGetValue(typeof(T), out var factory))
                return conn => (T)factory(conn);
            return null;
        }

        /// <summary>
        /// The context through which Connect finds and reaches controllers. When none was set,
        /// the first read creates a DefaultLocalRobApiContext (netscan and RobApi1 over the
        /// network).
        /// </summary>
        public static IRobApiContext LocalContext
        {
            get
            {
                lock (_lock)
                    return _localContext ?? (_localContext = new DefaultLocalRobApiContext(true));
            }
            set
            {
                lock (_lock)
                    _localContext = value;
            }
        }

        public static RobApiClientProperties ClientProperties { get; set; } = new RobApiClientProperties(Environment.MachineName, Environment.UserName);

        /// <summary>
        /// Asked before an RWS connection is made when the caller wants the server certificate
        /// validated; false refuses the connection.
        /// </summary>
        public static Func<IRobNetscanController, Task<bool>> ValidateServerCertificate { get; set; }

        public static Func<string, IEnumerable<IRobInfoStreamData>> InfoStreamStringDecoder { get; set; }

        public static Func<byte[], IEnumerable<IRobInfoStreamData>> InfoStreamProtobufDecoder { get; set; } = ProtoBufDecoder.GetBinaryUnpacker();
    }

    /// <summary>
    /// How this client presents itself to the controller at login.
    /// </summary>
    public class RobApiClientProperties
    {
        public RobApiClientProperties(string clientLocation, string clientName)
        {
            ClientLocation = clientLocation;
            ClientName = clientName;
        }

        public string ClientLocation { get; }

        public string ClientName { get; }
    }
}
