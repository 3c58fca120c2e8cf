/*
 * Value types describing where an OPC server is registered (class id, host, ProgID, name) and a
 * server's reported status; ServerDetector fills ServerLocationData and compares its names when
 * pairing.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.OPC.Client
{
    public struct ServerLocationData
    {
        public Guid ClassId;
        public string ServerName;
        public string HostMachine;
        public string ServerProgId;
    }

    public struct ServerStatus
    {
        public ServerLocationData Location;
        public string Vendor;
        public Version Version;

        public enum States { Disconnected, Connected, Failed, NoConfig, Suspended, TestMode }
        public States State;

        public DateTime StartTime;
        public DateTime CurrentTime;
        public DateTime UpdateTime;
    }
}
