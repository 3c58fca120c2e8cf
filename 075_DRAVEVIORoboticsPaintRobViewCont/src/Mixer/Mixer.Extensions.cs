/*
 * Hosts a MixerSymbol and feeds it the control's state. Colour and font changes go to the symbol,
 * and at initialisation the data source and status signal name are handed over.
 */
using System;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Mixer
{
    [ControlInfo("Mixer", "Process", "DRAVEVIO AS, Robotics")]
    [ToolboxBitmap(typeof(Mixer), "mixer16.png")]
    public partial class Mixer : PAPControlBase
    {
        public Mixer()
        {
            // This creates mixerSymbol1, so it must come before the handler hookups and the
            // Compact display registration.
            InitializeComponent();
            this.ForeColorChanged += Motor_ForeColorChanged;
            this.FontChanged += Motor_FontChanged;
            _displayOptions.Add(Display.Compact, this.mixerSymbol1);
        }

        /// <summary>
        /// The symbol's subscription is set up only here, from whatever the fields hold at this
        /// moment.
        /// </summary>
        protected override void OnInitControl()
        {
            //override OnInitControl to receive notification
            //that the control has successfully initialized
            //subscribe to signals etc.

            this.mixerSymbol1.SetupSignal(
            this._dataSource,
            this._statusSignalName);
        }

        void Motor_ForeColorChanged(object sender, EventArgs e)
        {
            // Converts the control's colour into a brush, because the label takes brushes rather
            // than colours.
            mixerSymbol1.label.Foreground = CreateBrushFromColor(ForeColor);
        }

        void Motor_FontChanged(object sender, EventArgs e)
        {
            mixerSymbol1.SetFont(this.Font);
        }
    }
}
