using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProtoTypes
{
    /// <summary>
    /// Button that sends a paint command to every machine of a cell group that is not on bypass.
    /// </summary>
    [System.Drawing.ToolboxBitmap(typeof(RobotCommandsToCell), @"Resources.Bitmaps.arrayView.png")]
	[ControlInfo("Cell Button", "Cell controls", default(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes.Vendors))]
	public partial class RobotCommandsToCell : ControlBase
    {
        public RobotCommandsToCell()
        {
            InitializeComponent();
            // -1 makes GetArgs take that argument from the cell group's signal; only Arg2 to Arg9
            // are sent.
            Arg2 = -1;
            Arg3 = -1;
            Arg4 = -1;
            Arg5 = -1;
            Arg6 = -1;
            Arg7 = -1;
            Arg8 = -1;
            Arg9 = -1;
            this.ErrorCode = 1;
        }

        /// <summary>
        /// Each click's task holds this, so a later press waits until the earlier sends finish.
        /// </summary>
        private object _lockObject = new object();

    }
}
