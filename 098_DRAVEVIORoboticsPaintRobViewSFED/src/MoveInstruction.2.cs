using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public partial class MoveInstruction
    {
        /// <summary>Selected when one of its targets is.</summary>
        public bool Selected
        {
            get { return GetRobtargets().Any(t => t.Selected); }
        }

        /// <summary>Its targets: the circle point first (circular moves), then the target it moves to.</summary>
        public RobTarget[] GetRobtargets()
        {
            return new[] { CirPoint, ToPoint }.Where(t => t != null).ToArray();
        }
    }
}
