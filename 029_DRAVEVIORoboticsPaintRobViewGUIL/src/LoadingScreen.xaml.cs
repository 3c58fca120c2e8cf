using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
    /// <summary>
    /// Interaction logic for LoadingScreen.xaml
    /// </summary>
    public partial class LoadingScreen : UserControl
    {
        /// <summary>
        /// Holds the single rotate transform; Rotate assigns this group to the circle on first use
        /// and afterwards only changes the angle.
        /// </summary>
        private TransformGroup _transformGroup;
        private RotateTransform _rotateTransform;
        private DispatcherTimer _timer;
        private bool _active;

        /// <summary>
        /// These delegates let the public and private members re-queue themselves onto the
        /// control's dispatcher when called from another thread.
        /// </summary>
        private delegate void HideDelegate();

        private delegate void RotateDelegate(double angle);

        private delegate void SetVisibleDelegate(bool visible);

        private delegate void ShowDelegate(string message, int percent);
        
        public LoadingScreen()
        {
            InitializeComponent();
            SetupTransform();
            InitializeTimer();
            // 80 is the size used while no progress indicator is shown, matching
            // HideProgressIndicator.
            SetRotatingCircleSize(80);
        }

        /// <summary>
        /// Represents current state of the loading screen.
        /// </summary>
        public bool Active { get { return _active; } }

        /// <summary>
        /// Setup the transform for rotating the rotating circle.
        /// </summary>
        private void SetupTransform()
        {
            _transformGroup = new TransformGroup();
            _rotateTransform = new RotateTransform();
            _rotateTransform.Angle = 0;
            _transformGroup.Children.Add(_rotateTransform);
        }

        /// <summary>
        /// Initializes the timer and links it to the _timer_Tick method.
        /// The rotation of the rotating circle depends on the timer.
        /// </summary>
        private void InitializeTimer()
        {
            _timer = new DispatcherTimer();
            // With 12 degrees per tick every 20 ms, the circle turns 600 degrees per second, so
            // one full turn takes 30 ticks (600 ms).
            _timer.Interval = TimeSpan.FromMilliseconds(20);
            _timer.Tick += _timer_Tick;
        }

        /// <summary>
        /// Rotates the rotating circle each time the timer ticks.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _timer_Tick(object sender, EventArgs e)
        {
            // The angle keeps growing across turns and is only set back to 0 by Activate.
            Rotate(_rotateTransform.Angle + 12);
        }

        /// <summary>
        /// Activate the screen by starting the timer, setting the 
        /// rotating circle back to its original position and making
        /// the control visible.
        /// </summary>
        public void Activate()
        {
            // Resetting to 0 makes every activation start the spin from the same position.
            Rotate(0);
            StartTimer();
            SetVisible(true);
            _active = true;
        }
        
        /// <summary>
        /// Sets the control visible or not.
        /// </summary>
        /// <param name="visible"></param>
        private void SetVisible(bool visible)
        {
            if (!Dispatcher.CheckAccess())
            {
                // BeginInvoke returns at once, so off the UI thread the visibility changes later,
                // not before this call returns.
                Dispatcher.BeginInvoke(new SetVisibleDelegate(SetVisible), visible);
            }
            else
            {
                // Hidden, not Collapsed, so the control keeps its layout space while invisible.
                if (visible) Visibility = System.Windows.Visibility.Visible;
                else Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Rotates the rotating circle with a certein angle.
        /// </summary>
        /// <param name="angle"></param>
        private void Rotate(double angle)
        {
            if (!rotatingCircle.Dispatcher.CheckAccess())
            {
                rotatingCircle.Dispatcher.BeginInvoke(new RotateDelegate(Rotate), angle);
            }
            else
            {
                // The circle starts with the default identity transform; the first call swaps in
                // the group, after which the check is false.
                if (rotatingCircle.RenderTransform == Transform.Identity)
                {
                    rotatingCircle.RenderTransform = _transformGroup;
                }

                _rotateTransform.Angle = angle;
            }
        }

        /// <summary>
        /// Shows the message inside the label, also sets the progress bar to
        /// the correct percentage. In case of no percentage the progess bar gets hidden.
        /// </summary>
        /// <param name="message">The message to be shown inside the label</param>
        /// <param name="percent">The percentage the progress bar is complete, -1 by default</param>
        public void Show(string message, int percent = -1)
        {
            // From other threads the call is queued and returns before the message appears.
            if (!label.Dispatcher.CheckAccess())
            {
                label.Dispatcher.BeginInvoke(new ShowDelegate(Show), message, percent);
            }
            else
            {
                // Show activates the screen itself, so callers need not call Activate first.
                if (!_active)
                {
                    Activate();
                }

                label.Content = message;

                // Only -1 means no percentage; any other value, including other negatives, is
                // passed to UpdateProgress.
                if (percent == -1)
                {
                    // Reset and resize happen only when the indicator is showing, so repeated
                    // messages without a percentage leave it alone.
                    if (progress.Visibility == System.Windows.Visibility.Visible)
                    {
                        progress.ResetProgress();
                        HideProgressIndicator();
                    }
                }
                else
                {
                    progress.UpdateProgress(percent);
                    ShowProgressIndicator();
                }
            }
        }

        /// <summary>
        /// Hides the loading screen UserControl. Stops the timer,
        /// resets the progress bar, sets the visibility to hidden
        /// and sets the loading screen to be inactive.
        /// </summary>
        public void Hide()
        {
            // Queued like Show, so a Hide from another thread takes effect after earlier queued
            // calls.
            if (!label.Dispatcher.CheckAccess())
            {
                label.Dispatcher.BeginInvoke(new HideDelegate(Hide));
            }
            else
            {
                label.Content = "";
                StopTimer();
                progress.ResetProgress();
                HideProgressIndicator();
                SetVisible(false);
                _active = false;
            }
        }

        /// <summary>
        /// Makes the progress indicator visible.
        /// </summary>
        private void ShowProgressIndicator()
        {
            progress.Visibility = System.Windows.Visibility.Visible;
            // The circle shrinks from 80 to 60 while the progress indicator is shown.
            SetRotatingCircleSize(60);
        }

        /// <summary>
        /// Hides the progress indicator.
        /// </summary>
        private void HideProgressIndicator()
        {
            progress.Visibility = System.Windows.Visibility.Hidden;
            SetRotatingCircleSize(80);
        }

        private void SetRotatingCircleSize(int size)
        {
            rotatingCircle.Height = size;
            rotatingCircle.Width = size;
        }

        /// <summary>
        /// Starts the timer in case a timer was previously setup. Otherwise a new one gets initialized first.
        /// </summary>
        private void StartTimer()
        {
            if (_timer == null)
            {
                InitializeTimer();
            }

            _timer.Start();
        }

        /// <summary>
        /// Stops the timer in case a timer was previously setup.
        /// </summary>
        private void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
        }
    }
}
