using System.Collections.ObjectModel;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// The settings dialog's editable copy of the user motion data: the names the user offers in
    /// the instruction views per data type, and the robot's own data to add them from.
    /// </summary>
    public class UserMotionDataViewModel : BindableBase
    {
        private bool _isAnySpeedData, _isAnyZoneData, _isAnyToolData, _isAnyWobjData, _isAnyBeadData;

        public UserMotionDataViewModel(UserMotionData userMotionData, RobotMotionData robotMotionData)
        {
            userMotionData = userMotionData ?? new UserMotionData();
            RobotMotionData = robotMotionData;
            SpeedData = new ObservableCollection<string>(userMotionData.SpeedData.Select(x => x.Name));
            ZoneData = new ObservableCollection<string>(userMotionData.ZoneData.Select(x => x.Name));
            ToolData = new ObservableCollection<string>(userMotionData.ToolData.Select(x => x.Name));
            WobjData = new ObservableCollection<string>(userMotionData.WobjData.Select(x => x.Name));
            BeadData = new ObservableCollection<string>(userMotionData.BeadData.Select(x => x.Name));
            IsAnySpeedData = SpeedData.Any();
            IsAnyZoneData = ZoneData.Any();
            IsAnyToolData = ToolData.Any();
            IsAnyWobjData = WobjData.Any();
            IsAnyBeadData = BeadData.Any();
        }

        public RobotMotionData RobotMotionData { get; private set; }

        public ObservableCollection<string> SpeedData { get; private set; }
        public ObservableCollection<string> ZoneData { get; private set; }
        public ObservableCollection<string> ToolData { get; private set; }
        public ObservableCollection<string> WobjData { get; private set; }
        public ObservableCollection<string> BeadData { get; private set; }

        public bool IsAnySpeedData { get { return _isAnySpeedData; } set { SetProperty(ref _isAnySpeedData, value); } }
        public bool IsAnyZoneData { get { return _isAnyZoneData; } set { SetProperty(ref _isAnyZoneData, value); } }
        public bool IsAnyToolData { get { return _isAnyToolData; } set { SetProperty(ref _isAnyToolData, value); } }
        public bool IsAnyWobjData { get { return _isAnyWobjData; } set { SetProperty(ref _isAnyWobjData, value); } }
        public bool IsAnyBeadData { get { return _isAnyBeadData; } set { SetProperty(ref _isAnyBeadData, value); } }

        /// <summary>The lists as they stand now, to be saved in the settings.</summary>
        public UserMotionData GetMotionData()
        {
            return new UserMotionData
            {
                SpeedData = SpeedData.Select(x => new Speed(x)).ToList(),
                ZoneData = ZoneData.Select(x => new Zone(x)).ToList(),
                ToolData = ToolData.Select(x => new Tool(x)).ToList(),
                WobjData = WobjData.Select(x => new Wobj(x)).ToList(),
                BeadData = BeadData.Select(x => new Bead(x)).ToList()
            };
        }
    }
}
