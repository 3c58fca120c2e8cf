/*
 * Shows a small info, warning or error badge over the lower-right corner of a quick launch item
 * and makes it blink. SetSeverity picks the bitmap and starts a 300 ms System.Timers.Timer. Each
 * tick is passed to the image's dispatcher, where even counts show the badge at 32 pixels and odd
 * counts hide it. Once the counter passes the limit, the animation type decides whether blinking
 * goes on, settles at 24 pixels, or hides. ClearSeverity stops the timer and hides the badge.
 */
using System;
using System.Timers;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;

namespace DRAVEVIO.Robotics.Paint.RobView.Menu.Main
{
	internal class QuickLaunchItemSeverityAnimation
	{

		private double _switchTime = 300;
		/// <summary>
		/// Ticks run until _counter exceeds this, which takes twelve ticks: six show/hide pairs,
		/// about 3.6 seconds at 300 ms.
		/// </summary>
		private int _maxCount = 11;
		private QuickLaunchItem _parent;
		private Image _image;
		private PluginAPI.Severity _severity;
		private Timer _timer;
		private int _counter;
		private PluginAPI.GUI.AnimationType _animationType;

		public QuickLaunchItemSeverityAnimation( QuickLaunchItem parent )
		{
			_parent = parent;
			CreateImage();
			_parent.Canvas.Children.Add( _image );
		}

		public Image Image
		{
			get
			{
				return _image;
			}
			set
			{
				_image = value;
			}
		}

		private Image CreateImage()
		{
			_image = new System.Windows.Controls.Image();
			SetImageSize( 16, 16 );
			SetImageLocation();
			return _image;
		}

		internal void SetSeverity( PluginAPI.Severity severity, AnimationType animationType )
		{
			//Make sure the animation are proceeded in the main thread.
			_severity = severity;
			_animationType = animationType;
			StartAnimation();
		}

		private void StartAnimation()
		{
			//Control if code is invoked or not
			if( !_image.Dispatcher.CheckAccess() )
			{
				// Timer ticks and callers can arrive on other threads, and WPF elements may only
				// be touched on their dispatcher thread, so the call is queued there and returns
				// at once.
				_image.Dispatcher.BeginInvoke( new InvokeMethodDelegate( StartAnimation ) );
			}
			else
			{
				BitmapImage bitmapImage = null;
				// For any other severity, Source stays null and the badge blinks with nothing
				// drawn.
				switch( _severity )
				{
					case PluginAPI.Severity.Info:
						bitmapImage = MainForm.theApp.InfoImage;
						break;
					case PluginAPI.Severity.Warning:
						bitmapImage = MainForm.theApp.WarningImage;
						break;
					case PluginAPI.Severity.Error:
						bitmapImage = MainForm.theApp.ErrorImage;
						break;
					default:
						break;
				}
				_image.Source = bitmapImage;
				StartTimer();
			}
		}

		private void UpdateAnimation()
		{
			//Control if code is invoked or not
			if( !_image.Dispatcher.CheckAccess() )
			{
				_image.Dispatcher.BeginInvoke( new InvokeMethodDelegate( UpdateAnimation ) );
			}
			else
			{
				// Tick with counter 0 shows the badge, counter 1 hides it, and so on; the twelfth
				// tick (counter 11) hides it just before the end case applies.
				if( _counter % 2 == 1 )
				{
					HideImage();
				}
				else
				{
					EnlargeImage();
				}
				_counter++;
				if( _counter > _maxCount )
				{
					switch( _animationType )
					{
						// The timer keeps running, and the counter keeps rising past _maxCount
						// while its parity still alternates.
						case AnimationType.BlinkForever:
							break;
						case Paint.RobView.PluginAPI.GUI.AnimationType.BlinkAndPersist:
							StopTimer();
							NormalizeImage();
							_counter = 0;
							break;
						case Paint.RobView.PluginAPI.GUI.AnimationType.BlinkAndHide:
							StopTimer();
							HideImage();
							_counter = 0;
							break;
						default:
							break;
					}
				}
			}

		}

		internal void ClearSeverity()
		{
			//Control if code is invoked or not
			if( !_image.Dispatcher.CheckAccess() )
			{
				_image.Dispatcher.BeginInvoke( new InvokeMethodDelegate( ClearSeverity ) );
			}
			else
			{
				// The badge is first reset to normal size and position so a later run starts from
				// 24 pixels, then hidden.
				StopTimer();
				NormalizeImage();
				HideImage();
			}
		}

		private void HideImage()
		{
			_image.Visibility = System.Windows.Visibility.Hidden;
		}

		private void SetImageSource( string path )
		{
			_image.Source = new BitmapImage( new System.Uri( path , UriKind.Relative ) );
		}

		private void EnlargeImage()
		{
			_image.Visibility = System.Windows.Visibility.Visible;
			SetImageSize( 32, 32 );
			SetImageLocation();
		}
		
		private void NormalizeImage()
		{
			_image.Visibility = System.Windows.Visibility.Visible;
			SetImageSize( 24, 24 );
			SetImageLocation();
		}

		private void SetImageSize( double height, double width )
		{
			_image.Height = height;
			_image.Width = width;
		}

		private void SetImageLocation()
		{
			// Reads _image.Height, so it must follow SetImageSize. Example: parent 48 high, badge
			// 32 gives top 48 - 32 + 5 = 21.
			_image.SetValue( System.Windows.Controls.Canvas.TopProperty, _parent.Image.Height - _image.Height + 5 );
			_image.SetValue( System.Windows.Controls.Canvas.LeftProperty , _parent.Image.Width - _image.Width + 5);
		}

		private void SetupTimer()
		{
			_timer = new Timer();
			_timer.Interval = _switchTime;
			_timer.Elapsed += new ElapsedEventHandler( _timer_Elapsed );
			// Created idle; StartTimer enables it.
			_timer.Enabled = false;
		}

		private void _timer_Elapsed( object sender, ElapsedEventArgs e )
		{
			UpdateAnimation();
		}

		private void StartTimer()
		{
			if( _timer == null )
			{
				SetupTimer();
			}
			if( _timer != null )
			{
				// Stopping first restarts the interval, so a new severity waits a full 300 ms
				// before its first tick.
				_timer.Stop();
				_timer.Enabled = true;
				_timer.Start();
			}
		}

		private void StopTimer()
		{
			if( null != _timer )
			{
				_timer.Stop();
				_timer.Enabled = false;
			}
		}

		protected delegate void InvokeMethodDelegate();

	}
}
