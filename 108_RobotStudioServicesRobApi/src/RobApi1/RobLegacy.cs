/*
 * Lists the names of the child objects under a controller URL. It awaits the connection's child
 * query and projects each object's Name into an array.
 */
using Microsoft.Win32.SafeHandles;
using RobotStudio.Services.RobApi.Internal;
using System;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using WebSocketSharp;

namespace RobotStudio.Services.RobApi.RobApi1
{
    internal class RobLegacy : IRobLegacy
    {
        private RobControllerConnectionRobApi1 _conn;

        internal RobLegacy(RobControllerConnectionRobApi1 conn)
        {
            _conn = conn;
        }

        public async Task<string[]> GetChildNames(string url)
        {
            // ConfigureAwait(false) lets the projection resume without capturing the caller's
            // synchronization context.
            return (from obj in await _conn.ControllerRobApi1.GetChildren(url).ConfigureAwait(false) select obj.Name).ToArray();
        }
    }
}
