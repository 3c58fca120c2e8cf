/*
 * Drives the flash-and-timeout behaviour of one TopBarStatusIcon with two System.Timers timers.
 * StartAnimation records the requested Flashing and TimeActive values. It then starts a 250 ms
 * flash timer, whose ticks toggle the icon canvas opacity between 1 and 0.25 until a flash budget
 * is used up, and a countdown whose expiry stops everything and deactivates the icon. Timer
 * callbacks arrive off the UI thread, so every opacity change is re-queued onto the canvas
 * Dispatcher. Calling StartAnimation again restarts the timers it needs with the new settings, and
 * StopAnimation halts both and restores full opacity.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using System.Timers;

namespace DRAVEVIO.Robotics.Paint.RobView.Menu.MenuBars
{
    internal class StatusIconAnimator
    {
        #region Private variables

        /// <summary>
        /// Icon whose Canvas opacity is toggled, and whose Deactivate is called when the countdown
        /// ends.
        /// </summary>
        private TopBarStatusIcon _statusIcon;

        private System.Timers.Timer _durationTimer;
        /// <summary>
        /// Countdown lengths in milliseconds for TimeActive Short, Medium and Long.
        /// </summary>
        private int _shortDuration = 5000;
        private int _mediumDuration = 10000;
        private int _longDuration = 20000;
        private TimeActive _duration;

        private System.Timers.Timer _flashTimer;
        /// <summary>
        /// Flash tick period in milliseconds; each tick is one show or hide step.
        /// </summary>
        private int _flashInterval = 250;
        private DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI.Flashing _flashing;
        private int _flashCount = 0;
        /// <summary>
        /// Number of full flashes per Flashing level, where each flash is two ticks: Short gives 4
        /// ticks (about 1 s at 250 ms), Medium 16 and Long 40.
        /// </summary>
        private int _shortFlashing = 2;
        private int _mediumFlashing = 8;
        private int _longFlashing = 20;

        /// <summary>
        /// Serialises flash ticks, since System.Timers.Timer can raise Elapsed on several pool
        /// threads at once.
        /// </summary>
        private object _lockObject = new object();

        /// <summary>
        /// Set by StopFlashTimer and cleared by StartFlashTimer; FlashImage and ShowHideIcon read
        /// it.
        /// </summary>
        private bool _flashingStopped = false;

        #endregion Members

        #region Construction and destructions

        public StatusIconAnimator(TopBarStatusIcon parentIcon)
        {
            _statusIcon = parentIcon;
        }

        #endregion Construction and destructions

        #region Public methods
                
        /// <summary>
        /// Start flashing or/and start countdown for deactivate the status icon
        /// </summary>
        /// <param name="flashing"></param>
        /// <param name="duration"></param>
        internal void StartAnimation(Flashing flashing, TimeActive duration)
        {
            _flashing = flashing;
            _duration = duration;

            // Flashing.None skips the flash timer and TimeActive.Continuous skips the countdown,
            // so the icon can flash with no time limit, time out without flashing, or do both.
            if (_flashing != Flashing.None)
            {
                StartFlashTimer();
            }

            if (_duration != TimeActive.Continuous)
            {
                StartDurationTimer();
            }
        }

        /// <summary>
        /// Stop any animation what is on going. Both the flashing and the countdown is stopped
        /// </summary>
        internal void StopAnimation()
        {
            this.StopDurationTimer();
            this.StopFlashTimer();
        }     

        #endregion

        #region Private methods for flashing

        /// <summary>
        /// Init the flash timer to become ready for use
        /// </summary>
        private void StartFlashTimer()
        {
            // The timer and its Elapsed handler are created once and then reused, so repeated
            // starts do not attach the handler twice.
            if (_flashTimer == null)
            {
                _flashTimer = new System.Timers.Timer();
                _flashTimer.Interval = _flashInterval;
                _flashTimer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
            }

            // Stop followed by Start restarts the tick schedule from now if a flash is already
            // running.
            _flashTimer.Stop();
            _flashTimer.Start();

            _flashingStopped = false;
            // Resetting the count gives a restarted animation its full flash budget.
            _flashCount = 0;
        }

        /// <summary>
        /// Flash timer tick event, flashes the status icon at a specific interval
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_lockObject)
            {
                FlashImage();
            }
        }

        /// <summary>
        /// Flash all icon and turn it off when the flash count is reached
        /// </summary>
        private void FlashImage()
        {
            // A tick toggles the icon while the count is within the level's limit of 2 × flashes −
            // 1. For Short, counts 0 to 3 toggle and the fifth tick (count 4) stops the timer.
            // Continuous never reaches the stop branch by itself.
            if (!_flashingStopped && _flashing == Flashing.Short && _flashCount <= (_shortFlashing * 2 - 1) ||
                _flashing == Flashing.Medium && _flashCount <= (_mediumFlashing * 2 - 1) ||
                _flashing == Flashing.Long && _flashCount <= (_longFlashing * 2 - 1) ||
                _flashing == Flashing.Continuous)
            {
                ShowHideIcon();
                _flashCount++;
            }
            else
            {
                StopFlashTimer();
            }
        }

        private delegate void InvokeMethodDelegate();

        /// <summary>
        /// Hides or shows the icon
        /// </summary>
        private void ShowHideIcon()
        {
            // Elapsed runs on a thread-pool thread, so the method re-queues itself on the canvas
            // Dispatcher and does the toggle there.
            if (!_statusIcon.Canvas.Dispatcher.CheckAccess())
            {
                _statusIcon.Canvas.Dispatcher.BeginInvoke(new InvokeMethodDelegate(ShowHideIcon));
            }
            else
            {
                // Opacity 0.25 is the dimmed state; it goes back to 1 only while flashing is still
                // active.
                if (_statusIcon.Canvas.Opacity == 0.25 && !_flashingStopped)
                {
                    _statusIcon.Canvas.Opacity = 1;
                }
                else
                {
                    _statusIcon.Canvas.Opacity = 0.25;
                }
            }
        }

        /// <summary>
        /// Stop the flash timer and turns on its visibility
        /// </summary>
        private void StopFlashTimer()
        {
            // The flag is set before the timer stops, so a tick already in flight sees flashing as
            // ended.
            _flashingStopped = true;

            if (_flashTimer != null)
            {
                _flashTimer.Stop();
            }

            // Full opacity is restored whichever path ended flashing: the count limit, the
            // countdown or StopAnimation.
            SetNormalMode();
        }

        private void SetNormalMode()
        {
            if (!_statusIcon.Canvas.Dispatcher.CheckAccess())
            {
                _statusIcon.Canvas.Dispatcher.BeginInvoke(new InvokeMethodDelegate(SetNormalMode));
            }
            else
            {
                _statusIcon.Canvas.Opacity = 1;
            }
        }

        #endregion Private methods for flashing

        #region Private methods for countdown
        /// <summary>
        /// Init the duration timer to become ready for use
        /// </summary>
        private void StartDurationTimer()
        {
            if (_durationTimer == null)
            {
                _durationTimer = new System.Timers.Timer();
                _durationTimer.Elapsed += new ElapsedEventHandler(_durationTimer_Elapsed);
            }

            // Medium is the default for any TimeActive value not listed; Continuous never reaches
            // here because StartAnimation skips it.
            int duration = _mediumDuration;
            switch (_duration)
            {
                case TimeActive.Short:
                    duration = _shortDuration;
                    break;
                case TimeActive.Medium:
                    duration = _mediumDuration;
                    break;
                case TimeActive.Long:
                    duration = _longDuration;
                    break;
            }

            // The interval is set on every call so a restart picks up the new length, and Stop
            // then Start restarts the countdown from zero.
            _durationTimer.Interval = duration;
            _durationTimer.Stop();
            _durationTimer.Start();
        }

        /// <summary>
        /// Timer ended, deactivates status icon, flashings are stoped as well.
        /// </summary>
        private void _durationTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer has AutoReset on by default, so the countdown is stopped first
            // to keep it from firing again. Flashing is then stopped, which restores opacity,
            // before the icon is deactivated.
            this.StopDurationTimer();
            this.StopFlashTimer();
            _statusIcon.Deactivate();
        }

        /// <summary>
        /// Stops the duration timer
        /// </summary>
        private void StopDurationTimer()
        {
            if (_durationTimer != null)
            {
                _durationTimer.Stop();
            }
        }
        #endregion Private methods for countdown

        
    }
}
