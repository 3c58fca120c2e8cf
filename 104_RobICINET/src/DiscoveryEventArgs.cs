/*
 * Event argument type for discovery that carries no data.
 */
namespace RobICI.NET
{
    public class DiscoveryEventArgs
    {
        public DiscoveryEventArgs()
        {
        }
    }
}
