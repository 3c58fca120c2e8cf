/*
 * Process-wide link between this library and a hosting application: a hosted flag, a host window
 * handle, events for internal errors, exceptions, logons and logoffs, and a list of controller
 * connections shared with the host. The list is guarded by one lock. Connections are added
 * publicly, removed internally, and looked up by system id without regard to case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RobotStudio.Services.RobApi
{
    public static class RobHostServices
    {
        public static bool IsRobotStudioHosted { get; set; } = false;
        public static event Action<Exception, bool> InternalException;
        public static event Action<string> InternalError;
        public static event Action<RobControllerConnection, RobCredentials, uint> Logon;
        public static event Action<RobControllerConnection> Logoff;
        public static IntPtr HostWindow { get; set; } = IntPtr.Zero;

        internal static void OnInternalError(string msg)
        {
            // Handler exceptions are swallowed so that reporting an error cannot throw into the
            // caller; OnLogon and OnLogoff do not catch, so their handler exceptions reach the
            // caller.
            try { InternalError?.Invoke(msg); } catch { }
        }

        internal static void OnInternalException(Exception ex, bool logToOutput=true)
        {
            try { InternalException?.Invoke(ex, logToOutput); } catch { }
        }

        internal static void OnLogon(RobControllerConnection conn, RobCredentials creds, uint uid)
        {
            Logon?.Invoke(conn, creds, uid);
        }

        internal static void OnLogoff(RobControllerConnection conn)
        {
            Logoff?.Invoke(conn);
        }

        /// <summary>
        /// Every access to _connections takes this lock because List&lt;T&gt; is not thread-safe.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// These connections are shared with RobotStudio. 
        /// </summary>
        private static List<RobControllerConnection> _connections = new List<RobControllerConnection>();

        public static void AddSharedConnection(RobControllerConnection conn)
        {
            lock (_lock)
            {
                // Duplicates are not checked, so adding a connection twice stores it twice, and
                // Remove drops only the first occurrence.
                _connections.Add(conn);
            }
        }

        internal static void RemoveSharedConnection(RobControllerConnection conn)
        {
            lock (_lock)
            {
                _connections.Remove(conn);
            }
        }

        public static bool TryGetSharedConnection(string systemId, out RobControllerConnection connection)
        {
            lock (_lock)
            {
                // The first match in insertion order wins; a null systemId matches only a
                // connection whose SystemId is also null.
                connection = _connections.FirstOrDefault(c => string.Equals(c.ControllerInfo.SystemId, systemId, StringComparison.OrdinalIgnoreCase));
                return connection != null;
            }
        }
    }
}
