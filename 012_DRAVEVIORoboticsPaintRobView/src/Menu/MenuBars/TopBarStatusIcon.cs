/*
 * Drives a small WPF status icon in the top bar: an 18x18 canvas holds a 16x16 image that is shown
 * faded and grayscale when inactive, and in color or as a per-type image with a shadow when
 * active. Public Activate/Deactivate calls wrap the work in tasks. One task runs at a time, and at
 * most one more waits; a newer request replaces the waiting one. Each task takes a lock, posts its
 * GUI changes to the dispatcher and waits up to five seconds for the UI side to signal an
 * AutoResetEvent. A left click runs an action or starts a plugin by name; a right click shows a
 * popup in a WinForms host kept inside the main form.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;

namespace DRAVEVIO.Robotics.Paint.RobView.Menu.MenuBars
{
	internal class TopBarStatusIcon : ITopBarStatusIcon
	{
		private string _name;
		private Canvas _canvas;
		private IconState _state;
		private IconType _currentType;

		private Image _defaultImage;
		private BitmapSource _colorSource;
		private BitmapSource _grayscaleSource;
		private string _defaultToolTip;
		private DropShadowEffect _effect;

		private FrameworkElement _popupElement;
		private System.Windows.Forms.Integration.ElementHost _popupHost;
		private string _pluginToStart;
		private Action _onClickAction;
		private bool _resetToolTipOnDeactivate;

		/// <summary>
		/// Per-type images; the constructor adds the Default entry, so the fallback lookup in
		/// GetOptionalImageSource always finds one, and AddOptionalImage ignores a type that is
		/// already present.
		/// </summary>
		private Dictionary<IconType, BitmapSource> _optionalImages = new Dictionary<IconType, BitmapSource>();
		private StatusIconAnimator _animator;
		private IconImageList _imageList;

		private object _lockObject = new object();
		private object _queueLockObject = new object();
		/// <summary>
		/// Milliseconds a task waits for the dispatcher to confirm a GUI change; after that the
		/// task goes on without confirmation.
		/// </summary>
		private int _guiWaitTime = 5000;
		/// <summary>
		/// Set on the UI thread by EnableImage and DisableImage and waited on by the task bodies,
		/// so the lock is held until the posted change has actually been applied.
		/// </summary>
		private AutoResetEvent _guiChangeComplete = new AutoResetEvent(false);

		/// <summary>
		/// The task that is running or about to start; _queuedTask holds the single pending one,
		/// which ExecuteNextTask promotes when this one finishes.
		/// </summary>
		private Task _nextTask;
		private Task _queuedTask;

		#region Constructor
		/// <summary>
		/// The canvas and image are built before InitializeCanvas, which adds the image to the
		/// canvas; the icon then ends up disabled (grayscale, opacity 0.25) through DisableImage.
		/// </summary>
		public TopBarStatusIcon(string name, string toolTip, BitmapImage defaultImage)
		{
			_name = name;

			CreateEmptyCanvas();
			CreateDefaultImage(defaultImage);
			CreateGrayScaleImage(defaultImage);

			_defaultToolTip = toolTip;
			_colorSource = defaultImage;

			InitializeCanvas();

			// The unmodified default image, used as the fallback source for types that have no
			// image of their own.
			_optionalImages.Add(IconType.Default, (BitmapSource)_defaultImage.Source);
			_effect = CreateEffect();
			_resetToolTipOnDeactivate = true;
			_animator = new StatusIconAnimator(this);
			_imageList = new IconImageList();

			_currentType = IconType.Default;
			_state = IconState.Activate;

			DisableImage();
		}
		#endregion

		public string Name
		{
			get { return _name; }
		}

		public Canvas Canvas
		{
			get { return _canvas; }
		}

		/// <summary>
		/// Restores the color image only when the icon is currently deactivated; it starts no
		/// animation and leaves _currentType unchanged.
		/// </summary>
		public void Activate()
		{
			// The queue lock serializes the check and assignment that ExecuteOrQueueTask does for
			// concurrent callers.
			lock (_queueLockObject)
			{
				Task task = new Task(delegate
				{ ActivateIcon(); });
				ExecuteOrQueueTask(task);
			}
		}

		public void Activate(IconType type, TimeActive timeActive = TimeActive.Default, Flashing flashing = Flashing.Default, bool forceActivation = false)
		{
			lock (_queueLockObject)
			{
				Task task = new Task(delegate
				{ ActivateIcon(type, timeActive, flashing, forceActivation); });
				ExecuteOrQueueTask(task);
			}
		}

		public void Deactivate()
		{
			lock (_queueLockObject)
			{
				Task task = new Task(delegate
				{ DeactivateIcon(); });
				ExecuteOrQueueTask(task);
			}
		}

		#region Animation
		private void StartAnimation(Flashing flashing, TimeActive duration)
		{
            if (_animator != null)
				_animator.StartAnimation(flashing, duration);
		}

		private void StopAnimation()
		{
            if (_animator != null)
				_animator.StopAnimation();
		}
		#endregion
		#region Update GUI Methods
		private delegate void UpdateImageToolTipDelegate(String toolTip);
		/// <summary>
		/// From a non-UI thread the change is posted with BeginInvoke, so the call returns before
		/// the tooltip changes.
		/// </summary>
		public void SetToolTip(String toolTip)
		{
			if (!_defaultImage.Dispatcher.CheckAccess())
				_defaultImage.Dispatcher.BeginInvoke(new UpdateImageToolTipDelegate(SetToolTip), toolTip);
			else
				Canvas.ToolTip = (toolTip);
		}

		public void ForceResetToolTip()
		{
			SetToolTip(_defaultToolTip);
		}

		private delegate void InvokeMethodDelegate();
		public void HidePopup()
		{
			if (!_defaultImage.Dispatcher.CheckAccess())
				_defaultImage.Dispatcher.BeginInvoke(new InvokeMethodDelegate(HidePopup));
			else
			{
                if (_popupHost != null)
                    _popupHost.Hide();
            }
		}
		#endregion

		public void AddOptionalImage(BitmapImage image, IconType type)
		{
			if (!_optionalImages.ContainsKey(type))
				_optionalImages.Add(type, image);
		}

		public void SetOnClickAction(Action action)
		{
			_onClickAction = action;
			_pluginToStart = "";
		}

		public void SetOnClickAction(string pluginToStart)
		{
			_pluginToStart = pluginToStart;
			_onClickAction = null;
		}

		public void ResetToolTipOnDeactivate(bool value)
		{
			_resetToolTipOnDeactivate = value;
		}

		/// <summary>
		/// Starts _nextTask only if it has never been started; its continuation then moves the
		/// queued task forward. Example: while an Error activation runs, Deactivate and then
		/// Activate(Warning) arrive; Warning overwrites the queued Deactivate, starts after Error
		/// completes, and Deactivate never runs.
		/// </summary>
		private void ExecuteNextTask()
		{
			if (_nextTask != null && _nextTask.Status == TaskStatus.Created)
			{
				_nextTask.Start();
				// Continuing task can't be active when the nexttask is started
				_nextTask.ContinueWith(delegate
				{
					if(_queuedTask != null)
							{
						_nextTask = _queuedTask;
						_queuedTask = null;
						ExecuteNextTask();
					}
				});
			}
			else
			{
				Logger.Internal.LogInformationMessage("TopBarStatusIcon", _nextTask == null ? "Task not executed, NullReferenceException" : string.Format("Task not executed, task status = {0}", _nextTask.Status));
			}
		}

		/// <summary>
		/// A task runs at once when nothing is pending or the last one has completed; otherwise it
		/// replaces any task still waiting in _queuedTask.
		/// </summary>
		private void ExecuteOrQueueTask(Task task)
		{
			try
			{
				// Can't execute task directly because the new task might be dependant on a preceding task
				if (_nextTask == null || _nextTask.IsCompleted)
				{
					_nextTask = task;
					ExecuteNextTask();
				}
				else
				{
					_queuedTask = task;
				}

			}
			catch(Exception ex)
			{
				Logger.Internal.LogException(ex);
			}
		}

		private void ActivateIcon()
		{
			lock (_lockObject)
			{
				try
				{
					if (_state != IconState.Activate)
					{

						EnableImage(_colorSource);
						_guiChangeComplete.WaitOne(_guiWaitTime);
					}
				}
				catch (Exception ex)
				{
					Logger.Internal.LogWarningMessage("TopBarStatusIcon/" + Name, "Activate() failed with exception '" + ex.Message + "'");
				}
			}
		}

		/// <summary>
		/// forceActivation skips the priority check in ContinueActivation. When no image is
		/// registered for the type, the default image is shown with an overlay from _imageList.
		/// </summary>
		private void ActivateIcon(IconType type, TimeActive timeActive, Flashing flashing, bool forceActivation)
		{
			lock (_lockObject)
			{
				try
				{
					if (forceActivation || ContinueActivation(type))
					{
						_currentType = type;

						BitmapSource optionalImageSource = null;

						// Image
						// if returns true, custom image exists & will be displayed else default "red x" is displayed
						if (!GetOptionalImageSource(type, out optionalImageSource))
							AddOverlayImage(type);

						// Flash settings 
						if (flashing == Flashing.Default)
							flashing = GetDefaultFlashSettings(type);

						// Duration settings
						if (timeActive == TimeActive.Default)
							timeActive = GetDefaultTimeActiveSettings(type);

						// optionalImageSource holds either the registered image or the default
						// fallback, never null, because the Default entry always exists.
						EnableImage(optionalImageSource);
						_guiChangeComplete.WaitOne(_guiWaitTime);

						// Animation starts only after the wait, once the enabled image is in place
						// or the wait has timed out.
						StartAnimation(flashing, timeActive);
					}
				}
				catch (Exception ex)
				{
					Logger.Internal.LogWarningMessage("TopBarStatusIcon/" + Name, string.Format("Activate({0}, {1}, {2}, {3}) failed with exception '{4}'", type, timeActive, flashing, forceActivation, ex.Message));
				}
			}
		}

		/// <summary>
		/// Runs only when the icon is not already deactivated, so a repeated Deactivate does
		/// nothing.
		/// </summary>
		private void DeactivateIcon()
		{
			lock (_lockObject)
			{
				try
				{
					if (_state != IconState.Deactivate)
					{
						StopAnimation();
						ClearCanvas();
						SetImageEffect(null);

						if (_resetToolTipOnDeactivate)
							SetToolTip(_defaultToolTip);

						// Resetting the type lifts the blocking in ContinueActivation, so the next
						// error or warning can take the icon.
						_currentType = IconType.Default;
						DisableImage();
						_guiChangeComplete.WaitOne(_guiWaitTime);
					}
				}
				catch (Exception ex)
				{
					Logger.Internal.LogWarningMessage("TopBarStatusIcon/" + Name, "Deactivate() failed with exception '" + ex.Message + "'");
				}
			}
		}

		/// <summary>
		/// Lower-priority types cannot replace higher ones. Example: current Warning and new Error
		/// gives false; current FiveStopsAlarm and new Warning gives false; current Error and new
		/// Warning gives true. A type may always replace itself.
		/// </summary>
		private bool ContinueActivation(IconType type)
		{
			// Protect existing warning sign from new errors
			return (!(type == IconType.Error && _currentType == IconType.Warning)) &&
				// Protect existing critical sign from errors or warning
				 (!(type == IconType.Error && _currentType == IconType.FiveStopsAlarm)) &&
				  (!(type == IconType.Warning && _currentType == IconType.FiveStopsAlarm));
		}

		private bool GetOptionalImageSource(IconType type, out BitmapSource source)
		{
			if (_optionalImages.ContainsKey(type))
			{
				source = _optionalImages[type];
				return true;
			}
			else
			{
				source = _optionalImages[IconType.Default];
				return false;
			}
		}

		/// <summary>
		/// ClearCanvas removes earlier overlays but puts the base image back, so the overlay is
		/// drawn on top of it.
		/// </summary>
		private void AddOverlayImage(IconType type)
		{
			ClearCanvas();
			AddImageToCanvas(_imageList[type]);
		}


		/// <summary>
		/// Any type not listed, Default included, keeps CurrentPage.
		/// </summary>
		private TimeActive GetDefaultTimeActiveSettings(IconType type)
		{
			TimeActive timeActive = TimeActive.CurrentPage;

			switch (type)
			{
				case IconType.Error:
					timeActive = TimeActive.Continuous;
					break;
				case IconType.Warning:
					timeActive = TimeActive.CurrentPage;
					break;
				case IconType.FiveStopsAlarm:
					timeActive = TimeActive.AfterChange;
					break;
			}

			return timeActive;
		}

		/// <summary>
		/// Any type not listed, Default included, does not flash.
		/// </summary>
		private Flashing GetDefaultFlashSettings(IconType type)
		{
			Flashing flashing = Flashing.None;

			switch (type)
			{
				case IconType.Error:
					flashing = Flashing.Long;
					break;
				case IconType.Warning:
					flashing = Flashing.Medium;
					break;
				case IconType.FiveStopsAlarm:
					flashing = Flashing.Continuous;
					break;
			}

			return flashing;
		}

		#region User Triggered Events
		#region Right click/Left click popup methods
		/// <summary>
		/// The popup host is fetched from the main form once and then reused for later popups.
		/// </summary>
		private void InitializePopup(FrameworkElement popupElement)
		{
			// in case IconType sends announcements this method may be called from another thread
			// if so, run this section in UI-Thread. Otherwise operation is not valid 
			// "This type of CollectionView does not support changes to its SourceCollection from a thread different from the Dispatcher thread."
			if (!popupElement.Dispatcher.CheckAccess())
			{
				popupElement.Dispatcher.BeginInvoke(new UpdatePopupDelegate(InitializePopup), popupElement);
				return;
			}

            // Popup creation
            if (_popupHost == null)
                _popupHost = MainForm.theApp.GetPopupHost();

            if (popupElement != null)
            {
                _popupElement = popupElement;
                // Measuring with unbounded space gives DesiredSize a value before the element is
                // ever laid out, which the right-click handler relies on.
                _popupElement.Measure(new Size(double.MaxValue, double.MaxValue));

                _popupHost.Child = _popupElement;

                // Kept hidden until a right click shows it; any left click on the popup hides the
                // host again.
                _popupElement.Visibility = Visibility.Hidden;
                _popupElement.MouseLeftButtonDown += new MouseButtonEventHandler(_popupElement_MouseLeftButtonDown);
            }
		}

		private void _popupElement_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			HidePopup();
		}

		private delegate void UpdatePopupDelegate(FrameworkElement element);
		public void SetRightClickPopup(FrameworkElement element)
		{
			_popupElement = element;
			InitializePopup(_popupElement);
		}

		/// <summary>
		/// The two SetOnClickAction overloads clear each other's target, so at most one of the two
		/// branches can apply.
		/// </summary>
		private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (_onClickAction != null)
			{
				_onClickAction();
			}
			else if (!string.IsNullOrEmpty(_pluginToStart))
			{
				API.Plugins.ActivatePlugin(_pluginToStart, null);
			}
		}

		/// <summary>
		/// Without a popup element, a right click only hides the host. The size comes from
		/// ActualWidth/ActualHeight, or from DesiredSize when both are zero.
		/// </summary>
		private void Canvas_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (_popupElement != null)
			{
				Point relativeToTopbar = Canvas.TranslatePoint(e.GetPosition(Canvas), MainForm.theApp.TopBar);

				System.Drawing.Size size = new System.Drawing.Size();

				if (_popupElement.ActualHeight == 0 && _popupElement.ActualWidth == 0)
				{
					_popupElement.Measure(new Size(double.MaxValue, double.MaxValue));
					Size desSize = _popupElement.DesiredSize;
					size = new System.Drawing.Size((int)desSize.Width, (int)_popupElement.DesiredSize.Height);
				}
				else
				{
					size = new System.Drawing.Size((int)_popupElement.ActualWidth, (int)_popupElement.ActualHeight);
				}

                _popupElement.Visibility = Visibility.Visible;
                _popupHost.Size = size;

                // check that the host/popup doesn't extend out of the main form when shown
                int dx = 0;

                // Example: X=900, host width 150, client width 1000; 1050 > 1001, so dx = 1050 -
                // 1000 + 1 = 51 and the host is placed at X=849. Y is left unchanged.
                if ((int)relativeToTopbar.X + _popupHost.Width > _popupHost.Parent.ClientRectangle.Width + 1)
                    dx = ((int)relativeToTopbar.X + _popupHost.Width) - _popupHost.Parent.ClientRectangle.Width + 1;

                _popupHost.Location = new System.Drawing.Point((int)relativeToTopbar.X - dx, _popupHost.Location.Y);
                _popupHost.Show();
            }
            else
                HidePopup();
		}
		#endregion


		/// <summary>
		/// A black shadow with no offset and a blur radius of 1 gives a thin halo around the image
		/// instead of a cast shadow.
		/// </summary>
		private DropShadowEffect CreateEffect()
		{
			return new DropShadowEffect
			{
				Color = Color.FromRgb(0, 0, 0),
				ShadowDepth = 0,
				BlurRadius = 1
			};
		}
		#endregion

		#region GUI initialization
		private void InitializeCanvas()
		{
			SetToolTip(_defaultToolTip);
			_canvas.Children.Add(_defaultImage);
			Canvas.MouseLeftButtonDown += new MouseButtonEventHandler(Canvas_MouseLeftButtonDown);
			Canvas.MouseRightButtonDown += new MouseButtonEventHandler(Canvas_MouseRightButtonDown);
			Canvas.MouseEnter += new MouseEventHandler(Canvas_MouseEnter);
			Canvas.MouseLeave += new MouseEventHandler(Canvas_MouseLeave);
		}

		/// <summary>
		/// When the icon is inactive but clickable, hovering raises it to full opacity as a cue,
		/// and MouseLeave drops it back to 0.25.
		/// </summary>
		private void Canvas_MouseEnter(object sender, MouseEventArgs e)
		{
			if (_state == IconState.Deactivate)
			{
				if (!string.IsNullOrEmpty(_pluginToStart) || _onClickAction != null)
				    Canvas.Opacity = 1;
			}
		}

		private void Canvas_MouseLeave(object sender, MouseEventArgs e)
		{
			if (_state == IconState.Deactivate)
			    Canvas.Opacity = 0.25;
			else
			Canvas.Opacity = 1;
		}

		private void CreateGrayScaleImage(BitmapImage defaultImage)
		{
			BitmapSource source = defaultImage;
			_grayscaleSource = GetGrayscaleBitmapSource(source);
		}

		/// <summary>
		/// The canvas is two units larger than the image and clips anything drawn outside it.
		/// </summary>
		private void CreateEmptyCanvas()
		{
			_canvas = new Canvas();
			_canvas.ClipToBounds = true;
			_canvas.Width = 18;
			_canvas.Height = 18;
		}

		private void CreateDefaultImage(BitmapImage defaultImage)
		{
			_defaultImage = new Image();
			_defaultImage.Width = 16;
			_defaultImage.Height = 16;
			_defaultImage.Source = defaultImage;
		}

		/// <summary>
		/// Gray16 has no alpha channel, so DisableImage adds an OpacityMask built from the color
		/// source to keep its transparent areas transparent.
		/// </summary>
		private FormatConvertedBitmap GetGrayscaleBitmapSource(BitmapSource source)
		{
			FormatConvertedBitmap grayScaleBitmap = new FormatConvertedBitmap();
			grayScaleBitmap.BeginInit();
			grayScaleBitmap.Source = source;
			grayScaleBitmap.DestinationFormat = PixelFormats.Gray16;
			grayScaleBitmap.EndInit();
			return grayScaleBitmap;
		}
		#endregion

		#region GUI handling methods
		private void ClearCanvas()
		{
			if (!_defaultImage.Dispatcher.CheckAccess())
				_defaultImage.Dispatcher.BeginInvoke(new InvokeMethodDelegate(ClearCanvas));
			else
			{
				_canvas.Children.Clear();
				_canvas.Children.Add(_defaultImage);
			}
		}

		private delegate void EnableImageDelegate(BitmapSource source);
		/// <summary>
		/// Sets the state and signals _guiChangeComplete only on the UI thread, so a task waiting
		/// on the event sees the change already applied.
		/// </summary>
		private void EnableImage(BitmapSource source)
		{
			if (!_defaultImage.Dispatcher.CheckAccess())
				_defaultImage.Dispatcher.BeginInvoke(new EnableImageDelegate(EnableImage), source);
			else
			{
				_defaultImage.Source = source;
				_defaultImage.OpacityMask = null;
				Canvas.Opacity = 1;

				SetImageEffect(_effect);
				_state = IconState.Activate;

				_guiChangeComplete.Set();
			}
		}

		private void DisableImage()
		{
			if (!_defaultImage.Dispatcher.CheckAccess())
				_defaultImage.Dispatcher.BeginInvoke(new InvokeMethodDelegate(DisableImage));
			else
			{
				_defaultImage.Source = _grayscaleSource;
				_defaultImage.OpacityMask = new ImageBrush(_colorSource);
                Canvas.Opacity = 0.25;

				_state = IconState.Deactivate;
				_guiChangeComplete.Set();
			}
		}

		private delegate void SetImageEffectDelegate(Effect effect);
		private void SetImageEffect(Effect effect)
		{
			if (!Canvas.Dispatcher.CheckAccess())
				Canvas.Dispatcher.BeginInvoke(new SetImageEffectDelegate(SetImageEffect), effect);
			else
				_defaultImage.Effect = effect;
		}

		private delegate void AddImageToCanvasDelegate(Image image);
		/// <summary>
		/// The Contains check stops the same overlay Image from being added twice when one type is
		/// activated repeatedly.
		/// </summary>
		private void AddImageToCanvas(Image image)
		{
			if (!Canvas.Dispatcher.CheckAccess())
				Canvas.Dispatcher.BeginInvoke(new AddImageToCanvasDelegate(AddImageToCanvas), image);
			else
			{
				if (!Canvas.Children.Contains(image))
					Canvas.Children.Add(image);
			}
		}
		#endregion
	}
}
