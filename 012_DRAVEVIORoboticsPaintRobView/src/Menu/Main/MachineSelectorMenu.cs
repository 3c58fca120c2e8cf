/*
 * Drives a small menu-bar control that shows the current machine's image and name, opens the
 * machine selector on a left click, and fades in and out or flashes to ask for a machine. The
 * internal entry points Activate, ShowMenu, StopAnimatingFadeOut, SetImage and
 * SetEmptyMachineImage each check the dispatcher and re-post themselves with BeginInvoke before
 * touching elements when called off the UI thread. The flags _animatingFadeOut and
 * _animationStopped are shared by AnimateFadeOut, StopAnimatingFadeOut and the FadeOut completion
 * handler. HighlightMachineSelector starts a timer whose ticks toggle the border background until
 * StopHighlighMachineSelector stops it.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Menu.Main
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Interaction logic for MachineSelectorMenu.xaml
    /// </summary>
    public partial class MachineSelectorMenu : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// GetHbitmap returns a GDI handle that the caller must release; ConvertToBitmapSource does
        /// so through this import once WPF has copied the pixels.
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Built once in the constructor and reused on every mouse enter, so hovering does not
        /// allocate a new effect.
        /// </summary>
        private DropShadowEffect _machineSelectorDropShadowEffect;
        private bool _animatingFadeOut = false;
        /// <summary>
        /// Set by StopAnimatingFadeOut so that FadeOut_Completed, if it runs after a stop, leaves
        /// the control visible; AnimateFadeOut clears it at each new fade.
        /// </summary>
        private bool _animationStopped = false;
        /// <summary>
        /// Created anew on each HighlightMachineSelector and disposed in
        /// StopHighlighMachineSelector; its Elapsed event runs on a thread-pool thread, hence the
        /// dispatcher hop in SwitchMachineSelectorBackground.
        /// </summary>
        private System.Timers.Timer _noMachineSelectedTimer;
        /// <summary>
        /// Flash period in milliseconds: each 300 ms tick swaps the background, so one
        /// dark-then-colored cycle takes 600 ms.
        /// </summary>
        private int _flashInterval = 300;
        private bool _highlighted = false;
        private string _machineName;
        /// <summary>
        /// Restored by SetImage when it is given null.
        /// </summary>
        private ImageSource _defaultImageSource;
        private bool _active = false;
        /// <summary>
        /// Converted on the first SetEmptyMachineImage call only; later calls reuse it.
        /// </summary>
        private ImageSource _emptyImage;
        /// <summary>
        /// Last image passed to SetImage, used to skip repeat conversions; null after
        /// SetEmptyMachineImage or a null SetImage.
        /// </summary>
        private System.Drawing.Image _currentImage;
        
        public MachineSelectorMenu()
        {
            InitializeComponent();
            // Read after InitializeComponent, since the image element and its XAML source exist
            // only then.
            _defaultImageSource = this.machineSelectorImage.Source;

            _machineSelectorDropShadowEffect = MainForm.CreateMouseOverItemEffect();
        }

        public double DesiredWidth
        {
            // Outer width of the border: for example Width 120 with 2-pixel left and right borders
            // gives 124.
            get { return this.border.Width + border.BorderThickness.Left + border.BorderThickness.Right; }
        }

        public bool Highlighted { get { return _highlighted; } set { _highlighted = value; } }

        public bool Active { get { return _active; } }
        public bool AnimatingFadeOut { get { return _animatingFadeOut; } set { _animatingFadeOut = value; } }
        /// <summary>
        /// Raises PropertyChanged so bindings on MachineName can refresh the shown name.
        /// </summary>
        public string MachineName { get { return _machineName; } set { _machineName = value; FirePropertyChanged("MachineName"); } }

        internal void Activate(bool activate)
        {
            // From another thread the call is queued to the UI thread with the same argument and
            // returns at once, so the change lands after Activate has returned.
            if (!this.machineSelectorGrid.Dispatcher.CheckAccess())
            {
                this.machineSelectorGrid.Dispatcher.BeginInvoke(new ShowMenuDelegate(this.Activate), new object[] { activate } );
                return;
            }

            // Grid visibility, border IsEnabled and _active change together, so Active matches
            // whether the grid is shown and the border enabled.
            if (activate)
            {
                this.machineSelectorGrid.Visibility = Visibility.Visible;
                this.border.IsEnabled = true;
                this._active = true;
            }
            else
            {
                this.machineSelectorGrid.Visibility = Visibility.Collapsed;
                this.border.IsEnabled = false;
                this._active = false;
            }
        }

        private void machineSelector_MouseEnter(object sender, MouseEventArgs e)
        {
            this.machineSelectorImage.Effect = _machineSelectorDropShadowEffect;
        }

        private void machineSelector_MouseLeave(object sender, MouseEventArgs e)
        {
            this.machineSelectorImage.Effect = null;
        }

        private void machineSelector_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.OpenMachineSelector();
        }

        // The storyboards are keyed resources of the XAML; x:Name there makes no field.
        private System.Windows.Media.Animation.Storyboard FadeIn { get { return (System.Windows.Media.Animation.Storyboard)FindResource("FadeIn"); } }
        private System.Windows.Media.Animation.Storyboard FadeOut { get { return (System.Windows.Media.Animation.Storyboard)FindResource("FadeOut"); } }

        private void AnimateFadeIn()
        {
            // Made visible before the storyboard starts so the fade can be seen; hiding happens
            // only when FadeOut completes.
            Visibility = Visibility.Visible;
            FadeIn.Begin();
        }

        private void AnimateFadeOut()
        {
            // Only a visible control fades; resetting _animationStopped keeps an earlier stop from
            // blocking the hide at the end of this fade.
            if (this.Visibility == Visibility.Visible)
            {
                _animationStopped = false;
                _animatingFadeOut = true;
                this.FadeOut.Begin();
            }
        }

        private void FadeOut_Completed(object sender, EventArgs e)
        {
            // not if cancelled
            if (!_animationStopped)
            {
                // Hidden rather than Collapsed keeps the control's layout space while it is not
                // shown.
                Visibility = Visibility.Hidden;
                _animatingFadeOut = false;
            }
        }

        private void FadeIn_Completed(object sender, EventArgs e)
        {
        }

        internal void ShowMenu(bool show)
        {
            if (!this.machineSelectorGrid.Dispatcher.CheckAccess())
            {
                this.machineSelectorGrid.Dispatcher.BeginInvoke(new ShowMenuDelegate(this.ShowMenu), new object[] {show});
                return;
            }

            // Each branch acts only on a visibility change. A control still fading out is Visible,
            // so ShowMenu(true) during a fade-out does not start FadeIn; StopAnimatingFadeOut is
            // what cancels a fade.
            if (show && this.Visibility != Visibility.Visible)
            {
                AnimateFadeIn();
            }
            else if (!show && this.Visibility == Visibility.Visible)
            {
                AnimateFadeOut();
            }
        }

        internal void StopAnimatingFadeOut()
        {
            if (!this.machineSelectorGrid.Dispatcher.CheckAccess())
            {
                this.machineSelectorGrid.Dispatcher.BeginInvoke(new InvokeMethodDelegate(StopAnimatingFadeOut));
                return;
            }

            // After the storyboard stops, grid opacity is set back to 1 and _animationStopped
            // tells FadeOut_Completed not to hide the control.
            FadeOut.Stop();
            this.machineSelectorGrid.Opacity = 1;
            Visibility = Visibility.Visible;
            _animatingFadeOut = false;
            _animationStopped = true;
        }

        private void OpenMachineSelector()
        {
            MainForm.theApp.ShowMachineSelector();
        }

        internal void HighlightMachineSelector()
        {
            // Guarded by _highlighted so repeated calls do not create extra timers.
            if (!this._highlighted)
            {
                // Cancels any fade-out so the flashing control stays visible.
                StopAnimatingFadeOut();
                // set back ground
                SetControlInNoMachineState();
                this._highlighted = true;
                this._noMachineSelectedTimer = new System.Timers.Timer();
                this._noMachineSelectedTimer.Interval = this._flashInterval;
                this._noMachineSelectedTimer.Elapsed += new System.Timers.ElapsedEventHandler(_noMachineSelectedTimer_Elapsed);
                this._noMachineSelectedTimer.Start();
            }
        }

        private void SetControlInNoMachineState()
        {
            // use invoke since we can't guarantee that we are in UI thread
            if (!this.tbMachine.Dispatcher.CheckAccess())
            {
                this.tbMachine.Dispatcher.BeginInvoke(new InvokeMethodDelegate(SetControlInNoMachineState));
                return;
            }

            // Bold text marks the no-machine state; the timer then alternates the background.
            this.border.Background = this.FindResource("DefaultBackground") as LinearGradientBrush; ;
            this.tbMachine.FontWeight = System.Windows.FontWeights.Bold;
        }

        internal void StopHighlighMachineSelector()
        {
            // Does nothing unless highlighting is on, so the timer is stopped and disposed once
            // per highlight.
            if (this._highlighted)
            {
                this._highlighted = false;
                this._noMachineSelectedTimer.Stop();
                this._noMachineSelectedTimer.Dispose();
                SetControlInNormalState();
            }
        }

        private void SetControlInNormalState()
        {
            // use invoke since we can't guarantee that we are in UI thread
            if (!this.tbMachine.Dispatcher.CheckAccess())
            {
                this.tbMachine.Dispatcher.BeginInvoke(new InvokeMethodDelegate(SetControlInNormalState));
                return;
            }

            this.border.Background = this.FindResource("DefaultBackground") as LinearGradientBrush;
            this.tbMachine.FontWeight = System.Windows.FontWeights.Normal;
        }

        private void _noMachineSelectedTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.SwitchMachineSelectorBackground();
        }

        private void SwitchMachineSelectorBackground()
        {
            // use invoke since we can't guarantee that we are in UI thread
            if (!this.border.Dispatcher.CheckAccess())
            {
                this.border.Dispatcher.BeginInvoke(new InvokeMethodDelegate(SwitchMachineSelectorBackground));
                return;
            }

            // Reference comparison with the shared DarkGray brush. After DarkGray the
            // NoMachineSelected brush is set; from any other brush, DefaultBackground included,
            // the next tick sets DarkGray. Starting from DefaultBackground the ticks give
            // DarkGray, NoMachineSelected, DarkGray, and so on.
            if (this.border.Background == System.Windows.Media.Brushes.DarkGray)
            {
                this.border.Background = this.FindResource("NoMachineSelected") as LinearGradientBrush;
            }
            else
            {
                this.border.Background = System.Windows.Media.Brushes.DarkGray;
            }
        }

        internal void SetEmptyMachineImage(System.Drawing.Image bitmap)
        {
            if (!this.machineSelectorImage.Dispatcher.CheckAccess())
            {
                this.machineSelectorImage.Dispatcher.BeginInvoke(new SetImageDelegate(SetEmptyMachineImage), new object[] { bitmap });
                return;
            }

            // Only the first call converts its argument; later calls show the cached image
            // whatever bitmap they pass.
            if (this._emptyImage == null)
            {
                this._emptyImage = this.ConvertToBitmapSource(bitmap);
            }
            this.machineSelectorImage.Source = _emptyImage;
            // Cleared so a following SetImage with the previous image is not skipped.
            _currentImage = null;
        }

        internal void SetImage(System.Drawing.Image image)
        {
            // The same-reference check runs on the calling thread before the dispatcher hop; null
            // never matches here, so SetImage(null) always restores the default image.
            if (_currentImage != null && _currentImage == image)
            {
                return;
            }
            if (!this.machineSelectorImage.Dispatcher.CheckAccess())
            {
                this.machineSelectorImage.Dispatcher.BeginInvoke(new SetImageDelegate(SetImage), new object[] { image });
                return;
            }

            if (image != null)
            {
                this.machineSelectorImage.Source = ConvertToBitmapSource(image);
            }
            else
            {
                this.machineSelectorImage.Source = this._defaultImageSource;
            }
            _currentImage = image;
        }

        private ImageSource ConvertToBitmapSource(System.Drawing.Image image)
        {
            // Expects a System.Drawing.Bitmap, whose GDI handle is copied into a WPF source and
            // then freed.
            System.Drawing.Bitmap bitmap = image as System.Drawing.Bitmap;
            IntPtr hBitmap = bitmap.GetHbitmap();
            // IntPtr.Zero means no palette and Int32Rect.Empty takes the whole bitmap.
            ImageSource img = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            DeleteObject(hBitmap);

            return img;
        }

        private BitmapImage ConvertToBitmapImage(System.Drawing.Image inputImage)
        {
            BitmapImage bitmapimage = new BitmapImage();
            bitmapimage.BeginInit();
            MemoryStream ms = new MemoryStream();
            inputImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            // Rewound because Save leaves the position at the end, where BitmapImage would find no
            // data.
            ms.Seek(0, SeekOrigin.Begin);
            bitmapimage.StreamSource = ms;
            bitmapimage.EndInit();

            return bitmapimage;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void FirePropertyChanged(string propName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Signatures matching the methods that re-post themselves through Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void ShowMenuDelegate(bool show);
        private delegate void SetImageDelegate(System.Drawing.Image image);
        private delegate void InvokeMethodDelegate();
    }
}
