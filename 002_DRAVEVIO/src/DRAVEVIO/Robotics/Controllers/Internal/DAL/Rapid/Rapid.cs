/*
 * Lists the RAPID program structure of the controller. Rapid returns the task names found below
 * /RAPID, and RapidTask, bound to one task name at construction, returns the module names of that
 * task.
 */
using System.Collections.Generic;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
using DRAVEVIO.Robotics.Controllers.Messaging;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Common.InternalNaming;
using DRAVEVIO.Robotics.Controllers.Internal.Util;
using DRAVEVIO.Robotics.Controllers.RapidDomain.Alignment;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL.Rapid
{
    // RAPID //
    internal class Rapid : DataAccessObject
    {
        #region Constructors

        public Rapid(Controller controller)
            : base(controller, Url.Append(controller.Url, "/RAPID")) {
        }
        #endregion Constructors

        /// <summary>
        /// Each returned name can be passed to RapidTask to list that task's modules.
        /// </summary>
        public List<string> GetTasks() {
            return this.GetChildren();
        }
    }

    // RAPIDTASK //
    internal class RapidTask : DataAccessObject
    {
        #region Constructors

        /// <summary>
        /// The task name becomes part of this object's URL, so a separate instance is needed for
        /// each task.
        /// </summary>
        public RapidTask(Controller controller, string name)
            : base(controller, Url.Append(controller.Url, "RAPID", name, true)) {
        }
        #endregion Constructors

        public List<string> GetModules() {
            return this.GetChildren();
        }
    }
} // end namespace DRAVEVIO.Robotics.Controllers.Internal.DAL.Rapid
