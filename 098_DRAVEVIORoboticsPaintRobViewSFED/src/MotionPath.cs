using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// One routine's motion path: its move instructions in order and the targets they move to.
    /// The statics say how brush paths are coloured and sized in the editor: the brush table in use (thickness
    /// from its descriptions), the colour of an off brush, the palette brushes cycle through and
    /// the single-colour mode. Shared by every program in the editor.
    /// </summary>
    public class MotionPath
    {
        public MotionPath(string name, List<MoveInstruction> moveInstructions)
        {
            Name = name;
            MoveInstructions = moveInstructions;
        }

        public string Name { get; private set; }

        public List<MoveInstruction> MoveInstructions { get; private set; }

        public List<RobTarget> RobTargets
        {
            get { return MoveInstructions.Select(m => m.ToPoint).Where(t => t != null).ToList(); }
        }

        public static IBrushTable BrushTable { get; set; }

        public static Color OffBrushColor = Color.Gray;

        public static bool AdvancedSingleColorMode { get; set; }

        public static Color SingleColorModeColor = Color.Red;

        public static Color[] DefaultColors = { Color.Red, Color.Blue, Color.Green, Color.Orange, Color.Purple, Color.Teal, Color.Gold, Color.Maroon };
    }
}
