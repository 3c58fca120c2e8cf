using System;
using DRAVEVIO.Robotics;

namespace Internal.DAL
{
    /// <summary>
    /// Base for devices under /DEVICES; builds the root path from the controller version before the
    /// given ids are appended.
    /// </summary>
    internal abstract class DevicesDataAccessObject : DataAccessObject
    {
        public static readonly string Domain = "/DEVICES";

        protected DevicesDataAccessObject(ControllerInternal controller, bool isMechUnit, params string[] ids) : base(controller, CreateUrl(controller,isMechUnit, ids))
        {
        }

        /// <summary>
        /// The version test matches 5.10 or later, and any major above 5; it must agree with the
        /// tests in the device classes.
        /// </summary>
        protected static DRAVEVIO.Robotics.Url CreateUrl(ControllerInternal controller, bool isMechUnit, string[] ids)
        {
            DRAVEVIO.Robotics.Url url;

            if ((controller.Info.Version.Major == 5 && controller.Info.Version.Minor > 9)  || controller.Info.Version.Major > 5)
            {
                if (isMechUnit)
                {
                    // For controller from version 5.10 or higher: same as for RC32000, DRAVEVIO robot uses file syste as a configuration database
                    // There is a path in this file system that all devices are located. In RC32000 all mechnical units exists under same 
                    // location (like IO unit). So it is possible to address a Mechanical unit using an ID in the URL.
                    url = DRAVEVIO.Robotics.Url.Append(controller.Url, Domain, "/HW_DEVICES/MECH_UNITS", false);
                }
                else
                {
                    url = DRAVEVIO.Robotics.Url.Append(controller.Url, Domain, false);
                }
            }
            else
            {
                if (isMechUnit)
                {
                    // For controller from version 5.09 or lower: same as for IRC5, DRAVEVIO robot uses file syste as a configuration database
                    // All device are located under the root of Type in the file sytem. 
                    // for instacne: /DEVICES/1/35 for DRAVEVIO IRC5 with only one machanical unit (ROB1).
                    url = DRAVEVIO.Robotics.Url.Append(controller.Url, Domain, "/1/35", false);
                }
                else
                {
                    // Older controllers keep non-mechanical devices under /DEVICES/1.
                    url = DRAVEVIO.Robotics.Url.Append(controller.Url, Domain, "/1", false);
                }
            }

            // Ids are appended in the order given; four or fewer are added in one call, more are
            // added one at a time, and none leaves the root path.
            switch (ids.Length)
            {
                case 1:
                    url = DRAVEVIO.Robotics.Url.Append(url, ids[0], false);
                    break;
                case 2:
                    url = DRAVEVIO.Robotics.Url.Append(url, ids[0], ids[1], false);
                    break;
                case 3:
                    url = DRAVEVIO.Robotics.Url.Append(url, ids[0], ids[1], ids[2], false);
                    break;
                case 4:
                    url = DRAVEVIO.Robotics.Url.Append(url, ids[0], ids[1], ids[2], ids[3], false);
                    break;
                case 0:
                    break;
                default:
                    foreach (string id in ids)
                    {
                        url = DRAVEVIO.Robotics.Url.Append(url, id, false);
                    }
                    break;
            }
            return url;
        }
    }
}
