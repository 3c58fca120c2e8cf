/*
 * Symbol source for one routine at a given URL; it shares its module's task and keeps the module
 * for moving back up.
 */
using System.ComponentModel;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class RapidRoutine : RapidSymbolSource
    {
        private RapidModule _module;

        public RapidRoutine(RapidModule module, Url url)
            : base(module.Task, url)
        {
            _module = module;
        }

        public RapidModule Module
        {
            get
            {
                return _module;
            }
        }
    }
}
