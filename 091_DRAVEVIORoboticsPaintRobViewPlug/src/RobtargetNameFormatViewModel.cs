/*
 * Wraps a robtarget name format for WPF binding: each property reads and writes a private copy of
 * the format and raises a change notice, and RoutineVisibility is derived from RoutineFlag.
 */
using System.Windows;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    public class RobtargetNameFormatViewModel : BindableBase
    {
        internal RobtargetNameFormat RobtargetNameFormat { get; private set; }

        public RobtargetNameFormatViewModel(RobtargetNameFormat robtargetNameFormat)
        {
            // Copies the four fields into a new object, so edits through this view model change
            // only the copy and not the format passed in; a null argument throws at the first
            // read.
            RobtargetNameFormat = new RobtargetNameFormat();
            RobtargetNameFormat.Prefix1 = robtargetNameFormat.Prefix1;
            RobtargetNameFormat.RoutineFlag = robtargetNameFormat.RoutineFlag;
            RobtargetNameFormat.Prefix2 = robtargetNameFormat.Prefix2;
            RobtargetNameFormat.Postfix = robtargetNameFormat.Postfix;
        }

        public string Prefix1
        {
            get { return RobtargetNameFormat.Prefix1; }
            set
            {
                RobtargetNameFormat.Prefix1 = value;
                OnPropertyChanged("Prefix1");
            }
        }

        public bool RoutineFlag
        {
            get { return RobtargetNameFormat.RoutineFlag; }
            set
            {
                RobtargetNameFormat.RoutineFlag = value;
                OnPropertyChanged("RoutineFlag");
                // RoutineVisibility has no setter and is computed from this flag, so it must be
                // announced here for bound elements to show or collapse the routine part.
                OnPropertyChanged("RoutineVisibility");
            }
        }

        public string Prefix2
        {
            get { return RobtargetNameFormat.Prefix2; }
            set
            {
                RobtargetNameFormat.Prefix2 = value;
                OnPropertyChanged("Prefix2");
            }
        }

        public string Postfix
        {
            get { return RobtargetNameFormat.Postfix; }
            set
            {
                RobtargetNameFormat.Postfix = value;
                OnPropertyChanged("Postfix");
            }
        }

        public Visibility RoutineVisibility
        {
            get { return RoutineFlag == true ? Visibility.Visible : Visibility.Collapsed; }
        }
    }
}
