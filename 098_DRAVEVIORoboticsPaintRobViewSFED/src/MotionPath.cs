using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// How brush paths are coloured and sized in the editor: the brush table in use (thickness
    /// from its descriptions), the colour of an off brush, the palette brushes cycle through and
    /// the single-colour mode. Shared by every program in the editor.
    /// </summary>
    public static class MotionPath
    {
        public static IBrushTable BrushTable { get; set; }

        public static Color OffBrushColor = Color.Gray;

        public static bool AdvancedSingleColorMode { get; set; }

        public static Color SingleColorModeColor = Color.Red;

        public static Color[] DefaultColors = { Color.Red, Color.Blue, Color.Green, Color.Orange, Color.Purple, Color.Teal, Color.Gold, Color.Maroon };
    }
}
