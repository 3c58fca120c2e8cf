using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using RobotStudio.API.Internal;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// A screen recorder
	/// </summary>
	public sealed class ScreenRecorder
	{
		/// <summary>
		/// Not allowed to be invoked.
		/// </summary>
		public ScreenRecorder()
		{
			throw new InvalidOperationException();
		}

		#region common use

		/// <summary>
		/// Gets a boolean indicating if screen recording is supported on current platform
		/// </summary>
		public static bool Enabled
		{
			get { return true; }
		}

        /// <summary>
        /// Get the current state of the Recorder.
        /// </summary>
        public static RecorderState State { get; private set; } = RecorderState.Stopped;

		/// <summary>
		/// Set or get the output file format
		/// </summary>
		public static ScreenRecorderFileFormat FileFormat { get; set; } = ScreenRecorderFileFormat.Wmv;

		/// <summary>
		/// Set or get the output file quality. Intended for non lossless codecs.
		/// Specify 0/100 for lossless. Specify a percentage from 1 to 99 for lossy codecs.
		/// </summary>
		[Obsolete("No longer used")]
		public static int Quality { get; set; }

		/// <summary>
		/// Set or get the output file compression codec
		/// </summary>
		public static string Compression { get; set; } = string.Empty;

		/// <summary>
		/// Start of automatic recording in seconds. If this parameter is zero, the recording will not be delayed.
		/// </summary>
		public static double StartTime { get; set; }

		/// <summary>
		/// Stop of automatic recording in seconds. If this parameter is zero, the recording is specified elsewhere.
		/// </summary>
		public static double StopTime { get; set; }

		/// <summary>
		/// ISynchronizeInvoke that is internally used to ensure that events are posted on the main thread
		/// </summary>
        [Obsolete("Use RobotStudioAPI.SynchronizeInvoke instead")]
        public static ISynchronizeInvoke SynchronizeInvoke { get; set; }
        #endregion

        #region manual use

        /// <summary>
        /// Gets the total number of recorded frames
        /// </summary>
        public static long TotalFrames => _recorder?.TotalFrames ?? 0;

        /// <summary>
        /// Gets the number of dropped frames
        /// </summary>
        public static long DroppedFrames => _recorder?.DroppedFrames ?? 0;

        /// <summary>
        /// Gets the current time
        /// </summary>
        public static double CurrentTime => TotalFrames / (double)FrameRate;

		/// <summary>
		/// Set the output frame rate
		/// </summary>
		public static int FrameRate { get; set; } = 10;

		private static int _maxWidth;

		public static int MaxWidth {
			get { return _maxWidth; }
			// Rounds down to a multiple of 4, so a value of 1925 is stored as 1924.
			set { _maxWidth = value - value % 4; }
		}

		private static int _maxHeight;

		public static int MaxHeight {
			get { return _maxHeight; }
			set { _maxHeight = value - value % 4; }
		}

		public static bool IncludeMouseCursor { get; set; }

		/// <summary>
		/// Start screen recording
		/// </summary>
		/// <param name="filename">The file name to use when saving the video</param>
		/// <param name="hWnd">The window handle</param>
		/// <param name="automatic">true to add frames automatically at the frame rate</param>
		/// <returns>true if successful</returns>
		public static bool Start(string filename, nint hWnd, bool automatic)
		{
			if (!Enabled)
				throw new InvalidOperationException("ScreenRecorder not enabled");

			if (string.IsNullOrEmpty(Compression))
				throw new InvalidOperationException("No compression selected");

			if (hWnd == IntPtr.Zero)
				throw new ArgumentException("hWnd");

            // The state is set before the window lookup and setup, so an exception thrown below
            // leaves the state at Recording.
            State = RecorderState.Recording;

			var control = Control.FromHandle(hWnd)!;

			// The capture area is the window's client area in screen coordinates, clipped to the
			// monitor that holds the window.
			var provisionalSourceSize = control.RectangleToScreen(Rectangle.FromLTRB(0, 0, control.Width, control.Height));
			var screenSize = Screen.FromControl(control).Bounds;
			provisionalSourceSize.Intersect(screenSize);

            // Determine scale factor to use
            var scaleFactor = 1.0;
            // Scaling is only ever downward, because the factor starts at 1.0 and only smaller
            // values replace it. A 1920-wide source with MaxWidth 960 gives 0.5.
            if (_maxWidth != 0)
            {
                var s = (double)_maxWidth / provisionalSourceSize.Width;
                if (s < scaleFactor)
                    scaleFactor = s;
            }
            if (_maxHeight != 0)
            {
                var s = (double)_maxHeight / provisionalSourceSize.Height;
                if (s < scaleFactor)
                    scaleFactor = s;
            }

			// Apply scale factor
			var scaledSize = new Size((int)(scaleFactor * provisionalSourceSize.Width), (int) (scaleFactor * provisionalSourceSize.Height));

            // Adjust size to comply with encoder requirements
			scaledSize.Width -= scaledSize.Width % 16;
			// Width is rounded down to a multiple of 16 and height to a multiple of 4, so 1000x602
			// becomes 992x600.
			scaledSize.Height -= scaledSize.Height % 4;

			if (scaledSize.Width <= 0 || scaledSize.Height <= 0)
                throw new Exception();

            // Adapt provisional source size to final size in case no down scaling occurred
			if (scaleFactor == 1.0) {
				provisionalSourceSize.Width = scaledSize.Width;
				provisionalSourceSize.Height = scaledSize.Height;
			}

            // The bound of 2 makes the grabber block when the encoder falls more than two frames
            // behind.
            _queue = new BlockingCollection< Bitmap >(2);

			var screenGrabber = new ScreenGrabber(
				_queue, 
				scaledSize, 
				MaxWidth, 
				MaxHeight, 
				provisionalSourceSize,
				IncludeMouseCursor);

			_recorder = screenGrabber;
			_recordTask = Task.Run(() => { screenGrabber.Record(); });

			_encodeTask = Task.Run(() => { using(
				var encoder = new ScreenRecorderEncoder(_queue, filename, scaledSize, Compression, FrameRate)) { encoder.Encode(); } } );

			// Not awaited. As soon as either task ends, this path may call Stop.
			StopRecordingOnError(new[] { _encodeTask, _recordTask });

			if (automatic) {
				_timer = new HiResTimer(null);
				_timer.Tick += (_, _) => { AddFrame(); };

				// Integer milliseconds are used here. At 10 fps the interval is 100, and at 30 fps
				// it is 33.
				var timerInterval = 1000 / FrameRate;

				_timer.Interval = timerInterval;
				_timer.Start(0);

				_ticks = 0;
			}

            return true;
		}

		/// <summary>
		/// Async void, so exceptions never reach the caller of Start.
		/// </summary>
		static async void StopRecordingOnError(IEnumerable<Task> tasks) {
            try {
                var first = await Task.WhenAny(tasks);
                if (first.IsFaulted)
                    Stop();
            }
            catch {
                Stop();
            }
        }

		static HiResTimer _timer;
		static Task _recordTask;
		static Task _encodeTask;
		static ScreenGrabber _recorder;

		/// <summary>
		/// Start screen recording. 
		/// Make sure that no scaling if active, in case model window is to be recorded.
		/// </summary>
		/// <param name="filename">The file name to use when saving the video</param>
		/// <param name="hWnd">The window handle of the window to record</param>
		/// <returns>true if successful</returns>
		public static bool Start(string filename, nint hWnd) {
			return Start(filename, hWnd, true);
		}

		/// <summary>
		/// Pause recording.
		/// </summary>
        public static void Pause()
        {
            if(State != RecorderState.Recording)
                throw new Exception("Recorder not Recording");
            State = RecorderState.Paused;
        }

		/// <summary>
		/// Resume recording.
		/// </summary>
        public static void Resume()
        {
            if (State != RecorderState.Paused)
                throw new Exception("Recorder not Paused");
            State = RecorderState.Recording;
        }

		/// <summary>
		/// Stop recording.
		/// </summary>
        public static async void Stop() {
            // Fire-and-forget wrapper. Exceptions, such as stopping an already stopped recorder,
            // are logged instead of thrown.
            try {
                await StopAsync();
            }
            catch(Exception err)
			{
				Diagnostics.ApplicationLogger.LogException(err);
            }
        }

        public static async Task StopAsync() {
            if(State == RecorderState.Stopped)
                throw new Exception("Recorder Stopped");
            // The state is set first, so a second StopAsync throws instead of tearing down twice.
            State = RecorderState.Stopped;

            // note that we need to get a copy of these objects, since the event handlers below will update later
            var queue = _queue;
            var recorder = _recorder;

            // Marks the queue complete only after the grabber finishes, so the encoder drains the
            // remaining frames and then ends.
            var completeAddingTask = _recordTask.ContinueWith((t) => { queue.CompleteAdding(); });
            if(_timer?.Enabled ?? false) {
                _timer.Stop();
            }
            _timer = null;

            recorder.Exit();

			// The grabber is disposed only after grabbing, encoding and queue completion are all
			// done.
			var completeTask = Task.WhenAll(_recordTask, _encodeTask, completeAddingTask).ContinueWith((t) => { recorder.Dispose(); });

			_recordTask = null;
			_encodeTask = null;
			_ticks = 0;

			await completeTask;
		}


		/// <summary>
		/// This method is intended for manual screen recording 
		/// and should not be called if automatic recording has been started 
		/// using the Start method
		/// </summary>
		public static void AddFrame()
		{
			AddFrame(false);
		}

		/// <summary>
		/// This method is intended for manual screen recording 
		/// and should not be called if automatic recording has been started 
		/// using the Start method
		/// </summary>
		public static void AddFrame(bool synchronous)
		{
			_ticks++;
			// The time is derived from the tick count. At 10 fps, tick 21 is 2.1 s.
			var t = _ticks / (double)FrameRate;

			// Once the time passes StopTime, the recording stops instead of adding the frame. A
			// StopTime of zero disables this check.
			if (StopTime != 0 && t > StopTime) {
				Stop();
				return;
			}

			// Ticks before StartTime advance time without capturing. With StartTime 2, capture
			// starts at tick 21 at 10 fps.
			if (StartTime == 0 || t > StartTime) {
				_recorder.RequestAddFrame(synchronous);
			}
		}

		public static void AddFrame(Bitmap bitmap) {
			// The check against IsAddingCompleted rejects frames after StopAsync has completed the
			// queue.
			if (_recorder == null || _queue.IsAddingCompleted)
				throw new InvalidOperationException("Recording not started");
			_recorder.AddBitmap(bitmap);
		}

		/// <summary>
		/// Get an array of supported compressors
		/// </summary>
		/// <param name="fileFormat">The output file format</param>
		public static CompressorInfo[] GetCompressors(ScreenRecorderFileFormat fileFormat) {
			// Compressor lists are built once per format and cached. Unknown formats cache an
			// empty array.
			if(!_compressors.ContainsKey(fileFormat)) {
				var list = new List<CompressorInfo>();

				if(fileFormat == ScreenRecorderFileFormat.Wmv) {
					list.Add(new CompressorInfo("WMV2", "Windows Media Video 8"));
					list.Add(new CompressorInfo("WMV3", "Windows Media Video 9"));
				}
				else if(fileFormat == ScreenRecorderFileFormat.Mp4) {
					list.Add(new CompressorInfo("H264", "H.264"));
				}

				_compressors[fileFormat] = list.ToArray();
			}

			return _compressors[fileFormat];
		}

		#region misc

		private static void Initialize() {
		}

        internal static async void Shutdown()
        {
            try {
                // Shutdown is a no-op when already stopped, so it does not trigger StopAsync's
                // exception.
                if(State != RecorderState.Stopped) {
                    await StopAsync();
                }
            }
            catch(Exception err)
            {
                Diagnostics.ApplicationLogger.LogException(err);
            }
        }
		#endregion

		#endregion

		#region Data

		private static Dictionary<ScreenRecorderFileFormat, CompressorInfo[]> _compressors
			= new Dictionary<ScreenRecorderFileFormat, CompressorInfo[]>();

		#region Manual mode

		private static BlockingCollection<Bitmap> _queue;
		private static int _ticks;

		#endregion

		#endregion
	}
}
