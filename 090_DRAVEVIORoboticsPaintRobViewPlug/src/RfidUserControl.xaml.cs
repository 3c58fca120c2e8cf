/*
 * Code-behind for the RFID view. It makes the supplied RfidTableVm its DataContext and holds the
 * column header texts that Translate fills from the localization table, with English defaults. It
 * forwards its three load actions to the view model.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using Microsoft.Win32;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Windows.Media;
using System.Data.Common;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid
{
    /// <summary>
    /// Interaction logic for RfidUserControl.xaml
    /// </summary>
    public partial class RfidUserControl : UserControl
    {
        private RfidTableVm _tableVm;

        public RfidUserControl(RfidTableVm tableVm)
        {
            InitializeComponent();
            _tableVm = tableVm;
            // Setting DataContext after InitializeComponent lets the XAML bindings resolve against
            // the shared table view model.
            DataContext = _tableVm;
        }
        internal void Translate()
        {
            TimestampHeaderText = Translation.GetString("TimestampHeaderText", "Timestamp");
            ModuleArticleHeaderText = Translation.GetString("ModuleArticleHeaderText", "Module Article");
            DrawingNumberHeaderText = Translation.GetString("DrawingNumberHeaderText", "Drawing Number");
            ManufacturingNumberHeaderText = Translation.GetString("ManufacturingNumberHeaderText", "Manufacturing Number");
            RobotSerialNumberHeaderText = Translation.GetString("RobotSerialNumberHeaderText", "Robot Serial Number");
            SystemNameHeaderText = Translation.GetString("SystemNameHeaderText", "Robot System Name");
            RfidTagHeaderText = Translation.GetString("RfidTagHeaderText", "RFID Tag");
            FromHeaderText = Translation.GetString("FromHeaderText", "From");
            ToHeaderText = Translation.GetString("ToHeaderText", "To");
            UsageTimeHeaderText = Translation.GetString("UsageTimeHeaderText", "Hours in use");
        }
        /// <summary>
        /// These are plain auto-properties, and UserControl raises no property-change notification
        /// for them. Translate therefore has to run before the view reads the headers, and later
        /// calls leave headers that are already shown unchanged.
        /// </summary>
        public string TimestampHeaderText { get; set; }
        public string ModuleArticleHeaderText { get; set; }
        public string DrawingNumberHeaderText { get; set; }
        public string ManufacturingNumberHeaderText { get; set; }
        public string RobotSerialNumberHeaderText { get; set; }
        public string SystemNameHeaderText { get; set; }
        public string RfidTagHeaderText { get; set; }
        public string FromHeaderText { get; set; }
        public string ToHeaderText { get; set; }
        public string UsageTimeHeaderText { get; set; }
        /// <summary>
        /// async void lets a caller start the load without awaiting it; an exception from the view
        /// model is rethrown on the UI synchronization context instead of reaching the caller.
        /// </summary>
        internal async void TrackPart()
        {
            await _tableVm.TrackSelectedOnRobots();
        }

        /// <summary>
        /// Reloads the last-seen list; the view model switches its Data to that list and toggles
        /// IsLoading while the query runs.
        /// </summary>
        internal async void GetData()
        {
            await _tableVm.GetData();

        }

        internal async void TrackUsage()
        {
            await _tableVm.TrackPartUsage();
        }
    }
}
