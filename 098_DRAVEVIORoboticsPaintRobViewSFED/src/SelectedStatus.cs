using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>What is selected in a program: targets, their move instructions, brush events and dispense instructions.</summary>
    public class SelectedStatus
    {
        private readonly RapidProgram _program;

        internal SelectedStatus(RapidProgram program)
        {
            _program = program;
        }

        public List<RobTarget> SelectedRobTargets
        {
            get { return _program.SelectedRobTargets; }
        }

        public List<MoveInstruction> SelectedMoveInstructions
        {
            get { return _program.GetMoveInstructions().Where(m => m.Selected).ToList(); }
        }

        public List<BrushEventComponent> SelectedBrushEvents
        {
            get { return _program.GetDrawableBrushComponents().Where(b => b.Selected).ToList(); }
        }

        public List<DispenseInstruction> SelectedDispenseInstructions
        {
            get { return _program.GetDispenseInstructions().Where(d => d.Selected).ToList(); }
        }
    }
}
