/*
 * Code-behind for the WPF live alarm overview; its translation method fills the column headers,
 * the no-alarms label and the acknowledge text.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin
{
    /// <summary>
    /// Interaction logic for AlarmOverviewControl.xaml
    /// </summary>    
    public partial class AlarmOverviewControl : UserControl
    {
        [SuppressMessage("Microsoft.Usage", "CA2214", Justification = "Should not call virtual methods from constructor. It's fine here")]
        public AlarmOverviewControl()
        {
            InitializeComponent();                    
        }

        /// <summary>
        /// Starts as "Acknowledge" and is replaced only by OnTranslation with the translated text,
        /// since the setter is private.
        /// </summary>
        public string AckText { get; private set; } = "Acknowledge";
        
        internal void OnTranslation(string language)
        {
            // As in the other controls, the updates run through BindableBase.BeginInvoke, which
            // receives its dispatcher in the plug-in form's constructor.
            BindableBase.BeginInvoke(() =>
            {
                // Columns in Alarm list                        
                colName.Header = Translation.GetString("textId12");
                colSource.Header = Translation.GetString("textId13");
                colTimeCle.Header = Translation.GetString("textId14");
                colTimeRec.Header = Translation.GetString("textId15");
                colTitle.Header = Translation.GetString("textId16");
                colValue.Header = Translation.GetString("textId17");
                                
                AckText = Translation.GetString("textId18");
                
                lblNoAlarms.Content = Translation.GetString("lblNoAlarms", "No alarms");
            });
        }
    }
}
