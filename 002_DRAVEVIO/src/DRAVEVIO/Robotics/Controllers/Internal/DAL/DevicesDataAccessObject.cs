/*
 * Base for device-domain data access objects: it builds the url handed to DataAccessObject from
 * the controller version, a mechanical-unit flag and a list of id segments.
 */
using System;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    abstract class DevicesDataAccessObject : DataAccessObject
    {
        public static readonly string Domain = "/DEVICES";
        protected DevicesDataAccessObject(Controller controller, bool isMechUnit, params string[] ids)
            : base(controller, CreateUrl(controller, isMechUnit,ids)) 
        {
        }

        protected static Url CreateUrl(Controller controller, bool isMechUnit, string[] ids)
        {
            Url url;
            // From 5.10 on, mechanical units sit under /HW_DEVICES/MECH_UNITS and other devices
            // directly under /DEVICES; older controllers use the /1/35 and /1 paths instead.
            if (controller.Info.Version.Major == 5 && controller.Info.Version.Minor > 9 || controller.Info.Version.Major > 5)
            {
                if (isMechUnit)
                {
                    url = Url.Append(controller.Url, Domain, "/HW_DEVICES/MECH_UNITS");
                }
                else
                {
                    url = Url.Append(controller.Url, Domain, "");
                }
            }
            else
            {
                if (isMechUnit)
                {
                    url = Url.Append(controller.Url, Domain, "/1/35");
                }
                else
                {
                    url = Url.Append(controller.Url, Domain, "/1");
                }
            }
            // One to four ids go into a single Append call; zero ids leave the base url as it is,
            // and more than four are appended one at a time.
            switch (ids.Length)
            {
                case 1:
                    url = Url.Append(url, ids[0]);
                    break;
                case 2:
                    url = Url.Append(url, ids[0], ids[1]);
                    break;
                case 3:
                    url = Url.Append(url, ids[0], ids[1], ids[2]);
                    break;
                case 4:
                    url = Url.Append(url, ids[0], ids[1], ids[2], ids[3]);
                    break;
                default:
                    foreach (string id in ids)
                    {
                        url = Url.Append(url, id);
                    }
                    break;
            };
            return url;
        }
    }
}
