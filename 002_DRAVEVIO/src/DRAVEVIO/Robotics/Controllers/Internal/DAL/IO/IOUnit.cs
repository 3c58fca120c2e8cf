/*
 * Reads unit configuration attributes from /CONFIG/EIO/EIO_UNIT for a named unit instance.
 */
using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL.IO
{
    class IOUnit : DataAccessObject
    {
        public IOUnit(Controller controller)
            : base(controller, Url.Append(controller.Url, "/CONFIG", "/EIO", "/EIO_UNIT"))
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
            // Tries DN_Address, IB_Address, PB_Address and EN_Address in that order, and only an
            // empty string moves on to the next. The first non-empty value is returned, a null
            // result stops the chain and is returned, and "" means none was set.
            string address="";
            address = GetStringValue(instance, "DN_Address");
            if (address == "")
                address = GetStringValue(instance, "IB_Address");
            if (address == "")
                address = GetStringValue(instance, "PB_Address");
            if (address == "")
                address = GetStringValue(instance, "EN_Address");
            return address;
        }
    }
}
