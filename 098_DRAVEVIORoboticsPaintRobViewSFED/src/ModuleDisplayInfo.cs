using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// How a program's routines are shown in the module tree (expanded, hidden), kept by routine
    /// name while the tree is built again.
    /// </summary>
    public class ModuleDisplayInfo
    {
        private readonly List<RoutineDisplayInfo> _routines = new List<RoutineDisplayInfo>();

        /// <summary>The routine's display state, made on first use.</summary>
        public RoutineDisplayInfo FindRoutine(string name)
        {
            RoutineDisplayInfo routine = _routines.FirstOrDefault(r => r.Name == name);
            if (routine == null)
            {
                routine = new RoutineDisplayInfo(name);
                _routines.Add(routine);
            }
            return routine;
        }

        internal bool IsHidden(string routineName)
        {
            return _routines.Any(r => r.Name == routineName && r.IsHidden);
        }
    }
}
