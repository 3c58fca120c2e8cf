/*
 * A compact WPF view holding one channel per canvas named canvas1, canvas2 and so on in its grid,
 * plus an optional label above, over or below them. The host calls CreateChannel once per channel.
 * The call moves onto the grid's dispatcher and binds each new CompactChannel to the next unused
 * canvas by counting the channels that already exist. The label's row and row height follow
 * LabelLocation and the Label text, and label_SizeChanged keeps the row height in step once layout
 * gives the label its real height. Disposing through IPAPControl disposes every channel and
 * empties the list, so numbering starts again at 1.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.ACU {
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

    /// <summary>
    /// Interaction logic for ACUcontrolCompact.xaml
    /// </summary>
    public partial class ACUcontrolCompact : UserControl, IPAPControl {
        private PAPControlBase.LabelLocation _labelLocation;

        /// <summary>
        /// Order matters: a channel's index in this list plus one is both its channel number and
        /// its canvas suffix.
        /// </summary>
        private List<CompactChannel> _channels = new List<CompactChannel>();

        private delegate void CreateCompactChannelDelegate(
            IMachine machine, string signalGroupName, string stateSignalValue);

        private delegate void SetTextVisibilityDelegate();

        public ACUcontrolCompact() {
            this.InitializeComponent();

            // Hooked because label.ActualHeight is 0 until the label has been laid out. Without
            // this, a row height set before layout would stay too small.
            this.label.SizeChanged += this.label_SizeChanged;
        }

        public void CreateChannel(
            IMachine machine, string signalGroupName, string stateSignalName) {
            // Check if invoke is required
            if (!this.grid.Dispatcher.CheckAccess()) {
                // BeginInvoke queues the call and returns at once. After a call from another
                // thread, the channel is not yet in _channels when CreateChannel returns.
                this.grid.Dispatcher.BeginInvoke(
                    new CreateCompactChannelDelegate(this.CreateChannel),
                    new object[] { machine, signalGroupName, stateSignalName });
            }

            else {
                // Numbering is 1-based: with no channels yet the first call looks up canvas1, and
                // the third call looks up canvas3.
                int channelNumber = this._channels.Count + 1;

                // Look for the Canvas containing the indicator for designated channel
                Canvas channelCanvas = this.grid.FindName("canvas" + channelNumber) as Canvas;

                // If no canvas with that name exists, the call does nothing and the count does not
                // grow, so later calls keep looking for the same number.
                if (channelCanvas != null) {
                    // Create new Compact channel and add to channel list
                    CompactChannel channel = new CompactChannel(
                        "Channel " + channelNumber, channelCanvas, channelNumber);

                    // Set object signals
                    channel.SetSignalGroup(machine, signalGroupName);

                    // Set speed signal
                    channel.SetStateSignalName(stateSignalName);

                    // Add channel to channel list
                    this._channels.Add(channel);
                }
            }
        }

        private void label_SizeChanged(object sender, SizeChangedEventArgs e) {
            switch (this._labelLocation) {
                case PAPControlBase.LabelLocation.Top:
                    // Only Top and Bottom have a row sized to the label. Middle and None keep
                    // their rows as SetLabelLocationAndVisibility left them.
                    this.topRow.Height = new GridLength(this.label.ActualHeight);
                    break;
                case PAPControlBase.LabelLocation.Bottom:
                    this.bottomRow.Height = new GridLength(this.label.ActualHeight);
                    break;
                default:
                    break;
            }
        }

        private void SetLabelLocationAndVisibility() {
            // Check if invoke is required
            if (!this.label.Dispatcher.CheckAccess()) {
                this.label.Dispatcher.BeginInvoke(
                    new SetTextVisibilityDelegate(this.SetLabelLocationAndVisibility), new object[] { });
            }

            else {
                // Reset height of logo and label-rows
                this.topRow.Height = new GridLength(0);
                // Both label rows are zeroed first, so moving the label from top to bottom, or
                // hiding it, does not leave the old row taking space.
                this.bottomRow.Height = new GridLength(0);

                // Hide label if the text is empty
                if (string.IsNullOrEmpty(this.label.Text)) {
                    // Empty or null text hides the label whatever the location, and both rows stay
                    // at zero.
                    this.label.Visibility = Visibility.Collapsed;
                }
                    // Make label visible and change placement and height
                else {
                    switch (this._labelLocation) {
                        case PAPControlBase.LabelLocation.Top:
                            this.label.Visibility = Visibility.Visible;
                            this.label.SetValue(Grid.RowProperty, 0);
                            // ActualHeight may still be 0 here if the label has not been measured
                            // yet. label_SizeChanged then corrects the row.
                            this.topRow.Height = new GridLength(this.label.ActualHeight);
                            break;
                        // Middle gives the label no row height of its own: it is shown over the
                        // middle row.
                        case PAPControlBase.LabelLocation.middle:
                            // no label row
                            this.label.Visibility = Visibility.Visible;
                            this.label.SetValue(Grid.RowProperty, 1);
                            break;
                        case PAPControlBase.LabelLocation.Bottom:
                            this.label.Visibility = Visibility.Visible;
                            this.label.SetValue(Grid.RowProperty, 2);
                            this.bottomRow.Height = new GridLength(this.label.ActualHeight);
                            break;
                        case PAPControlBase.LabelLocation.None:
                            // None collapses the label even when it has text, and both rows remain
                            // at zero.
                            this.label.Visibility = Visibility.Collapsed;
                            break;
                        default:
                            break;
                    }
                }
            }
        }


        #region IPAPControl Members

        UserControl IPAPControl.UserControl {
            get { return this; }
        }

        System.Drawing.Size IPAPControl.GetDesiredSize(PAPControlBase.Display displayMode) {
            // The display mode is ignored. The size is the grid's set Width and Height truncated
            // to whole pixels, so a width of 120.7 gives 120.
            return new System.Drawing.Size((int)this.grid.Width, (int)this.grid.Height);
        }

        Viewbox IPAPControl.ViewBox {
            get { return this.viewBox; }
        }

        void IPAPControl.Dispose() {
            // Remove signals from channel
            foreach (CompactChannel channel in this._channels) {
                // Each channel is disposed before the list is cleared. The cleared list makes the
                // next CreateChannel start again at canvas1.
                channel.Dispose();
            }
            this._channels.Clear();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The text string holding the label for the control.
        /// </summary>
        public string Label {
            get { 
                return this.label.Text; 
            }
            set {
                this.label.Text = value;
                // Changing the text runs placement again, because empty text collapses the label
                // and non-empty text shows it again at the current location.
                this.SetLabelLocationAndVisibility();
            }
        }

        /// <summary>
        /// Set which side the label should be placed on.
        /// </summary>
        PAPControlBase.LabelLocation IPAPControl.LabelLocation {
            get { 
                return this._labelLocation; 
            }
            set {
                this._labelLocation = value;
                this.SetLabelLocationAndVisibility();
            }
        }

        #endregion
    }
}
