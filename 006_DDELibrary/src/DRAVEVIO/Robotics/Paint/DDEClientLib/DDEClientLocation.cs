namespace DRAVEVIO.Robotics.Paint.DDEClientLib
{
    /// <summary>
    /// Where a DDE server is found: its service name and the second part of its location (the
    /// topic a scan found it under).
    /// </summary>
    public class DDEClientLocation
    {
        public DDEClientLocation(string serviceName, string serverPath)
        {
            ServiceName = serviceName;
            ServerPath = serverPath;
        }

        public string ServiceName { get; private set; }

        public string ServerPath { get; private set; }
    }
}
