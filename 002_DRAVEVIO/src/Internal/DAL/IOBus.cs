/*
 * Reads the bus type and physical value of a named bus instance from the EIO_BUS configuration
 * type under CONFIG/EIO.
 */
namespace Internal.DAL
{
    internal class IOBus : DataAccessObject
    {
        public IOBus(ControllerInternal controller) : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/CONFIG", "/EIO", "/EIO_BUS", false))
        {
        }

        public string GetType(string instance)
        {
            return GetStringValue(instance, "BusType");
        }

        /// <summary>
        /// Returns the PhysicalValue text as stored, without converting it.
        /// </summary>
        public string GetState(string instance)
        {
            return GetStringValue(instance, "PhysicalValue");
        }
    }
}
