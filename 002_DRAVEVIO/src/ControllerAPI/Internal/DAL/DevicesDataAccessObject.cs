/*
 * Builds the url for a device data access object from the controller version, a mech unit flag and
 * any number of id segments, then hands it to the base class.
 */
using DRAVEVIO.Robotics;
using Adapters;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    internal abstract class DevicesDataAccessObject : DataAccessObject
    {
        public const string Domain = "/DEVICES";

        protected DevicesDataAccessObject(ControllerInternal controller, bool isMechUnit, params string[] ids)
            : base(controller, CreateUrl(controller, isMechUnit, ids))
        {
        }

        protected static Url CreateUrl(ControllerInternal controller, bool isMechUnit, string[] ids)
        {
            Url url;
            // Version 5.10 and later use named paths; for example 5.9 takes the other branch,
            // while 5.10 and 6.0 take this one.
            if ((controller.Info.Version.Major == 5 && controller.Info.Version.Minor > 9) || controller.Info.Version.Major > 5)  //Use 5.10 or later
            {
                url = isMechUnit
                          ? Url.Append(controller.Url, Domain, "/HW_DEVICES/MECH_UNITS", false)
                          : Url.Append(controller.Url, Domain, false);
            }
            else
            {
                // Earlier versions reach the same places through fixed numeric path segments.
                url = isMechUnit
                          ? Url.Append(controller.Url, Domain, "/1/35", false)
                          : Url.Append(controller.Url, Domain, "/1", false);
            }

            // extUrl starts as the base url, so zero ids return the base unchanged.
            var extUrl = url;

            int length = ids.Length;

            switch (length)
            {
                case 1:
                    extUrl = Url.Append(url, ids[0], false);
                    break;

                case 2:
                    extUrl = Url.Append(url, ids[0], ids[1], false);
                    break;

                case 3:
                    extUrl = Url.Append(url, ids[0], ids[1], ids[2], false);
                    break;

                case 4:
                    extUrl = Url.Append(url, ids[0], ids[1], ids[2], ids[3], false);
                    break;

                // Handles zero ids and more than four by appending one segment at a time, so five
                // ids give five Append calls in array order.
                default:
                    foreach (var id in ids)
                    {
                        extUrl = Url.Append(extUrl, id, false);
                    }
                    break;
            }

            return extUrl;
        }
    }
}
