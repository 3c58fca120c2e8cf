/*
 * Reads the unit type, bus and address of a named unit from the EIO_UNIT configuration type under
 * CONFIG/EIO.
 */
namespace Internal.DAL
{
    internal class IOUnit : DataAccessObject
    {
        public IOUnit(ControllerInternal controller) : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/CONFIG", "/EIO", "/EIO_UNIT", false))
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

        /// <summary>
        /// Tries the address attributes in a fixed order, DN, IB, PB and then EN, and stops at the
        /// first value that is not the empty string; when all four are empty the result is empty.
        /// </summary>
        public string GetAddress(string instance)
        {
			string address="";
			address=GetStringValue(instance, "DN_Address");
			if(address=="")
			{
                address = GetStringValue(instance, "IB_Address"); 
            }
			if(address=="")
			{
                address = GetStringValue(instance, "PB_Address"); 
            }
			if(address=="")
			{
                address = GetStringValue(instance, "EN_Address"); 
            }
			return address;
		}
    }
}
