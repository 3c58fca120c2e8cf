/*
 * Reads single configuration values of a named instance under CONFIG/EIO/EIO_UNIT. Each getter
 * asks the base class for one property by name, and GetAddress tries several address properties in
 * turn.
 */
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    internal class IOUnit: DataAccessObject
    {
        public IOUnit(ControllerInternal controller)
            : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/CONFIG", "/EIO", "/EIO_UNIT", false))
        {
        }

        public string GetType(string instance)
        {
            return GetStringValue(instance, "UnitType");
        }

        public string GetBus(string instance)
        {
            return GetStringValue(instance, "Bus");
        }

        public string GetAddress(string instance)
        {
            string address = "";

            // Try to get address parameter for each known bus type
            address = GetStringValue(instance, "DN_Address");
            // The first non-empty value wins, checked in the order DN_Address, IB_Address,
            // PB_Address, EN_Address. If all four are null or empty, the EN_Address result is
            // returned as it is.
            if (string.IsNullOrEmpty(address))  // no DeviceNet?
                address = GetStringValue(instance, "IB_Address");
            if (string.IsNullOrEmpty(address))  // no INTERBUS?
                address = GetStringValue(instance, "PB_Address");
            if (string.IsNullOrEmpty(address))  // no PROFIBUS?
                address = GetStringValue(instance, "EN_Address");
            return address;
        }

    }//end class
}//end namespace
