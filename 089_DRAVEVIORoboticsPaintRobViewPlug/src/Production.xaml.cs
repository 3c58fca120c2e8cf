/*
 * Drives a WPF production-status panel for one paint machine, showing robot, IPS and material
 * indicators, the current and next job, execution and cycle times, and conveyor data. Callers push
 * data in through the internal Update*, Set* and MachineConnected methods. Each of these writes
 * bindable properties whose setters raise PropertyChanged for the XAML bindings. Process status is
 * tallied per group: each sub-indicator setter shows an image and text and adds one to the counter
 * of its state color, and a roll-up then turns the counters into the three main indicators and the
 * machine background brush. Enum values are turned into texts and colors by reading Description
 * and State attributes through reflection. The constructor must load the images, brushes,
 * storyboards and counters before any update, because every update indexes those dictionaries.
 */
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Local;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl
{
	public partial class Production : UserControl, INotifyPropertyChanged
	{
		private enum CubeColor
		{
			Green,
			Yellow,
			Blue,
			Gray
		}

		/// <summary>
		/// Cube images are loaded once in CreateStateImages and reused; the current, next and
		/// no-job cubes are swapped into the bound image properties together with an opacity.
		/// </summary>
		private BitmapSource _currentJobCubeImageSource;
		private BitmapImage _nextJobCubeImageSource;
		private BitmapImage _noJobCubeImageSource;
		/// <summary>
		/// The error icon is shown instead of a colored dot by the error sub-indicators of the
		/// robot, applicator and material groups.
		/// </summary>
		private BitmapSource _errorIndicator;

		private string _machineName;
		private Brush _machineBackground;
		private BitmapSource _robotStateImage;
		private BitmapSource _ipsStateImage;
		private BitmapSource _materialStateImage;
		private Storyboard _currentCubeAnimation;
		private Storyboard _textColorAnimation;
		private Storyboard _textOpacityAnimation;
		/// <summary>
		/// Holds the time of the last current-job flash, or of the last SetDefaultStatus;
		/// UpdateCurrentJob compares against it to throttle restarts of the timer and animation.
		/// </summary>
		private DateTime _lastCurrentJobUpdate;

		private BitmapSource _currentJobCubeImage;
		private double _currentJobCubeImageOpacity;
		private string _currentJobProgram;
		private string _currentJobMaterial;
		private BitmapSource _nextJobCubeImage;
		private double _nextJobCubeImageOpacity;
		private string _nextJobProgram;
		private string _nextJobMaterial;
		private string _jobsInQueue;
		/// <summary>
		/// Created lazily by RestartExecutionTimer, so it is null until the first current-job
		/// flash, and every method touching it checks for null first.
		/// </summary>
		private Timer _executionTimer;
		/// <summary>
		/// Seconds counted by the timer's Elapsed handler, one interval per tick; it is only set
		/// back to zero by RestartExecutionTimer and StopExecutionTimer(true).
		/// </summary>
		private double _executionTime;
		private string _currentExecutionTime;
		private string _lastCycleTime;

		/// <summary>
		/// The conveyor position line switches between two captions: one for a numeric position and
		/// one for a status word.
		/// </summary>
		private readonly string ConveyorPositionTextLabel = "Conveyor Position:";
		private readonly string ConveyorStatusTextLabel = "Conveyor Status:";
		private readonly string ConveyorSpeedTextLabel = "Conveyor Speed:";
		private string _conveyorPositionLabel;
		private string _conveyorPosition;
		private string _conveyorSpeedLabel;
		private string _conveyorSpeed;

		/// <summary>
		/// Last execution state seen by SetRobotExecutionState; RestartExecutionTimer reads it to
		/// decide whether the freshly reset timer starts running right away.
		/// </summary>
		private Status _robotExecutionState;
		private BitmapSource _robotExecutionStateImage;
		private string _robotExecutionStateText;
		private BitmapSource _controllerModeImage;
		private string _controllerModeText;
		private BitmapSource _motorStateImage;
		private string _motorStateText;
		private BitmapSource _runChainStateImage;
		private string _runChainStateText;
		private BitmapSource _robotErrorStateImage;
		private string _robotErrorStateText;
		private BitmapSource _applicatorConnectedImage;
		private string _applicatorConnectedText;
		private BitmapSource _applicatorEnabledImage;
		private string _applicatorEnabledText;
		private BitmapSource _applicatorErrorImage;
		private string _applicatorErrorText;
		private BitmapSource _brushTableImage;
		private string _brushTable;
		private BitmapSource _brushNumberImage;
		private string _brushNumber;
		private BitmapSource _materialSupplyStateImage;
		private string _materialSupplyStateText;
		private BitmapSource _materialChangeStateImage;
		private string _materialChangeStateText;
		private BitmapSource _materialErrorImage;
		private string _materialErrorText;

		/// <summary>
		/// Large dot images for the three main group indicators and small ones for the
		/// sub-indicators, keyed by state color; both hold Green, Yellow, Red, Gray and Unknown,
		/// and a lookup for any other key throws.
		/// </summary>
		private Dictionary<StateColor, BitmapSource> _mainStateIndicatorImages = new Dictionary<StateColor, BitmapSource>();
		private Dictionary<StateColor, BitmapSource> _subStateIndicatorImages = new Dictionary<StateColor, BitmapSource>();
		/// <summary>
		/// Background brushes for the machine header, chosen by UpdateMachineStatus and
		/// SetDefaultStatus.
		/// </summary>
		private Dictionary<StateColor, LinearGradientBrush> _stateIndicatorBrushes = new Dictionary<StateColor, LinearGradientBrush>();
		/// <summary>
		/// Per-group tallies of how many sub-indicators showed each color in the current status
		/// update; they are rebuilt from zero at the start of every UpdateProcessStatus and read by
		/// the Update*State roll-ups.
		/// </summary>
		private Dictionary<StateColor, int> _robotSubstates = new Dictionary<StateColor, int>();
		/// <summary>
		/// Result of the last roll-up for each group; UpdateMachineStatus combines the three.
		/// </summary>
		private StateColor _robotState = StateColor.Unknown;
		private Dictionary<StateColor, int> _ipsSubstates = new Dictionary<StateColor, int>();
		private StateColor _ipsState = StateColor.Unknown;
		private Dictionary<StateColor, int> _materialSubstates = new Dictionary<StateColor, int>();
		private StateColor _materialState = StateColor.Unknown;

		private Visibility _robotDisconnected = Visibility.Hidden;
		private Visibility _ipsDisconnected = Visibility.Hidden;
		/// <summary>
		/// Milliseconds that must pass since the last current-job flash before another flash,
		/// together with a timer restart, is allowed.
		/// </summary>
		private int _currentJobUpdateAnimationMinimumInterval = 750;
		/// <summary>
		/// Tick period of the execution timer in milliseconds; each tick adds this value divided by
		/// 1000, that is 0.1 seconds.
		/// </summary>
		private double _executionTimerInterval = 100;

		/// <summary>
		/// Serializes whole process-status updates so that counters cleared and tallied by one call
		/// are not mixed with those of another; only UpdateProcessStatus takes it.
		/// </summary>
		private Object _lockObject = new Object();

		/// <summary>
		/// Hooks GUI-thread exception handling first, then builds the control. InitializeComponent
		/// has to run before the helpers because they fetch brushes and storyboards with
		/// FindResource. SetDefaultStatus comes last because it indexes the image and brush
		/// dictionaries the helpers fill.
		/// </summary>
		public Production()
		{
			//handle exceptions thrown on gui thread
			Dispatcher.UnhandledException += new DispatcherUnhandledExceptionEventHandler(Dispatcher_UnhandledException);

			InitializeComponent();

			CreateStateImages();
			CreateStateBrushes();
			InitializeAnimations();
			// The counters must exist before the first UpdateProcessStatus, whose
			// ClearSubstateCounters and Set* calls index them.
			InitializeSubstateCounters();

			SetDefaultStatus();
		}

		/// <summary>
		/// Handles any exception that reaches this dispatcher unhandled. It logs the exception,
		/// builds a message with its text and a details block with the stack trace, and shows both
		/// in a popup.
		/// </summary>
		private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			//we must NOT interact with any GUI components because we don't know which state they are in.
			//a modal MessageBox ensures that we give feedback to users.

			try
			{
				Logger.Internal.LogException(e.Exception);

				string message = "RobView encountered an unhandled exception, which may result in unstable behaviour.\n\n" +
					"Exception:\n" + e.Exception.Message;
				string details = "StackTrace:\n" + e.Exception.StackTrace;

				// Only the first inner exception is added; deeper inner exceptions are not walked.
				if (e.Exception.InnerException != null)
				{
					details += "\n\nInnerException:\n" + e.Exception.InnerException.Message + "\nStackTrace:\n" + e.Exception.InnerException.StackTrace;
				}

				// The popup is queued with BeginInvoke rather than shown inline, so it opens in a
				// later dispatcher operation after this handler returns.
				Dispatcher.BeginInvoke(new Action(() =>
					MessageBoxPopup.Show("Error", message, details,
					GUILibrary.MessageBox.Button.OK, GUILibrary.MessageBox.Image.Warning, "")));

				// Marking the exception handled stops the dispatcher from passing it on to default
				// handling; if anything above throws, this line is skipped and the exception stays
				// unhandled once the failure is logged.
				e.Handled = true;
			}
			catch (Exception ex)
			{
				Logger.Internal.LogException(ex);
			}
		}

		/// <summary>
		/// Every bindable property below follows one pattern: the setter stores the value and
		/// raises PropertyChanged on the calling thread, even when the new value equals the old
		/// one.
		/// </summary>
		public string MachineName
		{
			get { return _machineName; }
			set { _machineName = value; FirePropertyChanged("MachineName"); }
		}

		public Brush MachineBackground
		{
			get { return _machineBackground; }
			set { _machineBackground = value; FirePropertyChanged("MachineBackground"); }
		}

		public BitmapSource RobotStateImage
		{
			get { return _robotStateImage; }
			set { _robotStateImage = value; FirePropertyChanged("RobotStateImage"); }
		}

		public BitmapSource IpsStateImage
		{
			get { return _ipsStateImage; }
			set { _ipsStateImage = value; FirePropertyChanged("IpsStateImage"); }
		}

		public BitmapSource MaterialStateImage
		{
			get { return _materialStateImage; }
			set { _materialStateImage = value; FirePropertyChanged("MaterialStateImage"); }
		}

		public Visibility RobotDisconnected
		{
			get { return _robotDisconnected; }
			set { _robotDisconnected = value; FirePropertyChanged("RobotDisconnected"); }
		}

		public Visibility IpsDisconnected
		{
			get { return _ipsDisconnected; }
			set { _ipsDisconnected = value; FirePropertyChanged("IpsDisconnected"); }
		}

		public BitmapSource CurrentJobCubeImage
		{
			get { return _currentJobCubeImage; }
			set { _currentJobCubeImage = value; FirePropertyChanged("CurrentJobCubeImage"); }
		}

		public double CurrentJobCubeImageOpacity
		{
			get { return _currentJobCubeImageOpacity; }
			set { _currentJobCubeImageOpacity = value; FirePropertyChanged("CurrentJobCubeImageOpacity"); }
		}

		public string CurrentJobProgram
		{
			get { return _currentJobProgram; }
			set { _currentJobProgram = value; FirePropertyChanged("CurrentJobProgram"); }
		}

		public string CurrentJobMaterial
		{
			get { return _currentJobMaterial; }
			set { _currentJobMaterial = value; FirePropertyChanged("CurrentJobMaterial"); }
		}

		public BitmapSource NextJobCubeImage
		{
			get { return _nextJobCubeImage; }
			set { _nextJobCubeImage = value; FirePropertyChanged("NextJobCubeImage"); }
		}

		public double NextJobCubeImageOpacity
		{
			get { return _nextJobCubeImageOpacity; }
			set { _nextJobCubeImageOpacity = value; FirePropertyChanged("NextJobCubeImageOpacity"); }
		}

		public string NextJobProgram
		{
			get { return _nextJobProgram; }
			set { _nextJobProgram = value; FirePropertyChanged("NextJobProgram"); }
		}

		public string NextJobMaterial
		{
			get { return _nextJobMaterial; }
			set { _nextJobMaterial = value; FirePropertyChanged("NextJobMaterial"); }
		}

		public string JobsInQueue
		{
			get { return _jobsInQueue; }
			set { _jobsInQueue = value; FirePropertyChanged("JobsInQueue"); }
		}

		public string CurrentExecutionTime
		{
			get { return _currentExecutionTime; }
			set { _currentExecutionTime = value; FirePropertyChanged("CurrentExecutionTime"); }
		}

		public string LastCycleTime
		{
			get { return _lastCycleTime; }
			set { _lastCycleTime = value; FirePropertyChanged("LastCycleTime"); }
		}

		public string ConveyorPositionLabel
		{
			get { return _conveyorPositionLabel; }
			set { _conveyorPositionLabel = value; FirePropertyChanged("ConveyorPositionLabel"); }
		}

		public string ConveyorPosition
		{
			get { return _conveyorPosition; }
			set { _conveyorPosition = value; FirePropertyChanged("ConveyorPosition"); }
		}

		public string ConveyorSpeedLabel
		{
			get { return _conveyorSpeedLabel; }
			set { _conveyorSpeedLabel = value; FirePropertyChanged("ConveyorSpeedLabel"); }
		}

		public string ConveyorSpeed
		{
			get { return _conveyorSpeed; }
			set { _conveyorSpeed = value; FirePropertyChanged("ConveyorSpeed"); }
		}

		public BitmapSource RobotExecutionStateImage
		{
			get { return _robotExecutionStateImage; }
			set { _robotExecutionStateImage = value; FirePropertyChanged("RobotExecutionStateImage"); }
		}

		public string RobotExecutionStateText
		{
			get { return _robotExecutionStateText; }
			set { _robotExecutionStateText = value; FirePropertyChanged("RobotExecutionStateText"); }
		}

		public BitmapSource ControllerModeImage
		{
			get { return _controllerModeImage; }
			set { _controllerModeImage = value; FirePropertyChanged("ControllerModeImage"); }
		}

		public string ControllerModeText
		{
			get { return _controllerModeText; }
			set { _controllerModeText = value; FirePropertyChanged("ControllerModeText"); }
		}

		public BitmapSource MotorStateImage
		{
			get { return _motorStateImage; }
			set { _motorStateImage = value; FirePropertyChanged("MotorStateImage"); }
		}

		public string MotorStateText
		{
			get { return _motorStateText; }
			set { _motorStateText = value; FirePropertyChanged("MotorStateText"); }
		}

		public BitmapSource RunChainStateImage
		{
			get { return _runChainStateImage; }
			set { _runChainStateImage = value; FirePropertyChanged("RunChainStateImage"); }
		}

		public string RunChainStateText
		{
			get { return _runChainStateText; }
			set { _runChainStateText = value; FirePropertyChanged("RunChainStateText"); }
		}

		public BitmapSource RobotErrorStateImage
		{
			get { return _robotErrorStateImage; }
			set { _robotErrorStateImage = value; FirePropertyChanged("RobotErrorStateImage"); }
		}

		public string RobotErrorStateText
		{
			get { return _robotErrorStateText; }
			set { _robotErrorStateText = value; FirePropertyChanged("RobotErrorStateText"); }
		}

		public BitmapSource ApplicatorConnectedImage
		{
			get { return _applicatorConnectedImage; }
			set { _applicatorConnectedImage = value; FirePropertyChanged("ApplicatorConnectedImage"); }
		}

		public string ApplicatorConnectedText
		{
			get { return _applicatorConnectedText; }
			set { _applicatorConnectedText = value; FirePropertyChanged("ApplicatorConnectedText"); }
		}

		public BitmapSource ApplicatorEnabledImage
		{
			get { return _applicatorEnabledImage; }
			set { _applicatorEnabledImage = value; FirePropertyChanged("ApplicatorEnabledImage"); }
		}

		public string ApplicatorEnabledText
		{
			get { return _applicatorEnabledText; }
			set { _applicatorEnabledText = value; FirePropertyChanged("ApplicatorEnabledText"); }
		}

		public BitmapSource ApplicatorErrorImage
		{
			get { return _applicatorErrorImage; }
			set { _applicatorErrorImage = value; FirePropertyChanged("ApplicatorErrorImage"); }
		}

		public string ApplicatorErrorText
		{
			get { return _applicatorErrorText; }
			set { _applicatorErrorText = value; FirePropertyChanged("ApplicatorErrorText"); }
		}

		public BitmapSource BrushTableImage
		{
			get { return _brushTableImage; }
			set { _brushTableImage = value; FirePropertyChanged("BrushTableImage"); }
		}

		public string BrushTable
		{
			get { return _brushTable; }
			set { _brushTable = value; FirePropertyChanged("BrushTable"); }
		}

		public BitmapSource BrushNumberImage
		{
			get { return _brushNumberImage; }
			set { _brushNumberImage = value; FirePropertyChanged("BrushNumberImage"); }
		}

		public string BrushNumber
		{
			get { return _brushNumber; }
			set { _brushNumber = value; FirePropertyChanged("BrushNumber"); }
		}

		public BitmapSource MaterialSupplyStateImage
		{
			get { return _materialSupplyStateImage; }
			set { _materialSupplyStateImage = value; FirePropertyChanged("MaterialSupplyStateImage"); }
		}

		public string MaterialSupplyStateText
		{
			get { return _materialSupplyStateText; }
			set { _materialSupplyStateText = value; FirePropertyChanged("MaterialSupplyStateText"); }
		}

		public BitmapSource MaterialChangeStateImage
		{
			get { return _materialChangeStateImage; }
			set { _materialChangeStateImage = value; FirePropertyChanged("MaterialChangeStateImage"); }
		}

		public string MaterialChangeStateText
		{
			get { return _materialChangeStateText; }
			set { _materialChangeStateText = value; FirePropertyChanged("MaterialChangeStateText"); }
		}

		public BitmapSource MaterialErrorImage
		{
			get { return _materialErrorImage; }
			set { _materialErrorImage = value; FirePropertyChanged("MaterialErrorImage"); }
		}

		public string MaterialErrorText
		{
			get { return _materialErrorText; }
			set { _materialErrorText = value; FirePropertyChanged("MaterialErrorText"); }
		}

		/// <summary>
		/// Covers the five colors that UpdateMachineStatus and SetDefaultStatus look up;
		/// FindResource throws for a key that is missing from the resources, and the cast throws if
		/// the resource is not a LinearGradientBrush.
		/// </summary>
		private void CreateStateBrushes()
		{
			_stateIndicatorBrushes.Add(StateColor.Green, (LinearGradientBrush)FindResource("LinearGreenBrush"));
			_stateIndicatorBrushes.Add(StateColor.Yellow, (LinearGradientBrush)FindResource("LinearYellowBrush"));
			_stateIndicatorBrushes.Add(StateColor.Red, (LinearGradientBrush)FindResource("LinearRedBrush"));
			_stateIndicatorBrushes.Add(StateColor.Unknown, (LinearGradientBrush)FindResource("LinearDefaultBrush"));
			_stateIndicatorBrushes.Add(StateColor.Gray, (LinearGradientBrush)FindResource("LinearGrayBrush"));
		}

		private void CreateStateImages()
		{
			// Unknown and Gray share one image. The Unknown key is still needed, because
			// GetEnumStateColor returns Unknown for unattributed values.
			_mainStateIndicatorImages.Add(StateColor.Green, new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl;component/Resources/nav_plain_green64.png", UriKind.Absolute)));
			_mainStateIndicatorImages.Add(StateColor.Yellow, new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl;component/Resources/nav_plain_yellow64.png", UriKind.Absolute)));
			_mainStateIndicatorImages.Add(StateColor.Red, new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl;component/Resources/nav_plain_red64.png", UriKind.Absolute)));
			_mainStateIndicatorImages.Add(StateColor.Gray, new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl;component/Resources/nav_plain_grayLight64.png", UriKind.Absolute)));
			_mainStateIndicatorImages.Add(StateColor.Unknown, new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl;component/Resources/nav_plain_grayLight64.png", UriKind.Absolute)));

			_subStateIndicatorImages.Add(StateColor.Green, new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl;component/Resources/nav_plain_green32.png", UriKind.Absolute)));
			_subStateIndicatorImages.Add(StateColor.Yellow, new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl;component/Resources/nav_plain_yellow32.png", UriKind.Absolute)));
			_subStateIndicatorImages.Add(StateColor.Red, new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl;component/Resources/nav_plain_red32.png", UriKind.Absolute)));
			_subStateIndicatorImages.Add(StateColor.Gray, new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl;component/Resources/nav_plain_grayLight32.png", UriKind.Absolute)));
			_subStateIndicatorImages.Add(StateColor.Unknown, new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl;component/Resources/nav_plain_grayLight32.png", UriKind.Absolute)));

			_errorIndicator = new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl;component/Resources/error32.png", UriKind.Absolute));

			_currentJobCubeImageSource = new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl;component/Resources/cube_lightGrey48.png", UriKind.Absolute));
			// The next-job and no-job cubes use the same picture; they are told apart only by the
			// opacity set alongside them, 1.0 versus 0.3.
			_nextJobCubeImageSource = new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl;component/Resources/cube_white48.png", UriKind.Absolute));
			_noJobCubeImageSource = new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl;component/Resources/cube_white48.png", UriKind.Absolute));
		}

		/// <summary>
		/// Storyboards are fetched from resources by key; because of the as cast, a resource that
		/// is not a Storyboard leaves its field null.
		/// </summary>
		private void InitializeAnimations()
		{
			_currentCubeAnimation = FindResource("currentCubeFadeOut") as Storyboard;
			_textColorAnimation = FindResource("textColorAnimation") as Storyboard;
			_textOpacityAnimation = FindResource("textOpacityAnimation") as Storyboard;
		}

		/// <summary>
		/// Seeds every color key with zero in each of the three groups; the Set* methods increment
		/// through an indexer read, which would throw for a key that was not seeded.
		/// </summary>
		private void InitializeSubstateCounters()
		{
			_robotSubstates.Add(StateColor.Green, 0);
			_robotSubstates.Add(StateColor.Yellow, 0);
			_robotSubstates.Add(StateColor.Red, 0);
			_robotSubstates.Add(StateColor.Gray, 0);
			_robotSubstates.Add(StateColor.Unknown, 0);

			_ipsSubstates.Add(StateColor.Green, 0);
			_ipsSubstates.Add(StateColor.Yellow, 0);
			_ipsSubstates.Add(StateColor.Red, 0);
			_ipsSubstates.Add(StateColor.Gray, 0);
			_ipsSubstates.Add(StateColor.Unknown, 0);

			_materialSubstates.Add(StateColor.Green, 0);
			_materialSubstates.Add(StateColor.Yellow, 0);
			_materialSubstates.Add(StateColor.Red, 0);
			_materialSubstates.Add(StateColor.Gray, 0);
			_materialSubstates.Add(StateColor.Unknown, 0);
		}

		/// <summary>
		/// Resets every tally by emptying and reseeding the dictionaries, so each status update
		/// counts from scratch.
		/// </summary>
		private void ClearSubstateCounters()
		{
			_robotSubstates.Clear();
			_ipsSubstates.Clear();
			_materialSubstates.Clear();

			InitializeSubstateCounters();
		}

		private void SetRobotState(StateColor color)
		{
			RobotStateImage = _subStateIndicatorImages[color];
		}

		private void SetIpsState(StateColor color)
		{
			IpsStateImage = _subStateIndicatorImages[color];
		}

		/// <summary>
		/// Shows the execution state with the color from its State attribute and the text from its
		/// Description, and counts that color in the robot group. It then remembers the state for
		/// RestartExecutionTimer and starts or pauses the execution timer to match.
		/// </summary>
		private void SetRobotExecutionState(Status robotState)
		{
			RobotExecutionStateImage = _subStateIndicatorImages[GetEnumStateColor(robotState)];
			RobotExecutionStateText = GetEnumDescription(robotState);
			_robotSubstates[GetEnumStateColor(robotState)] = _robotSubstates[GetEnumStateColor(robotState)] + 1;
			_robotExecutionState = robotState;

			SetExecutionTimerState(robotState);
		}

		/// <summary>
		/// Any state other than ExecutingJob pauses the timer without resetting it, so time keeps adding
		/// up across pauses within one job.
		/// </summary>
		private void SetExecutionTimerState(Status robotState)
		{
			switch (robotState)
			{
				case Status.ExecutingJob:
					CheckToStartExecutionTimer();
					break;
				default:
					StopExecutionTimer(false);
					break;
			}
		}

		/// <summary>
		/// Resumes a paused timer without touching the accumulated seconds; before the first
		/// RestartExecutionTimer the timer is null and nothing happens.
		/// </summary>
		private void CheckToStartExecutionTimer()
		{
			if (_executionTimer != null && !_executionTimer.Enabled)
			{
				_executionTimer.Start();
			}
		}

		/// <summary>
		/// Controller mode counts toward the robot group with its attribute color; for example, a
		/// mode whose State attribute is Yellow makes the robot main indicator at least Yellow.
		/// </summary>
		private void SetControllerMode(ControllerMode mode)
		{
			ControllerModeImage = _subStateIndicatorImages[GetEnumStateColor(mode)];
			ControllerModeText = GetEnumDescription(mode);
			_robotSubstates[GetEnumStateColor(mode)] = _robotSubstates[GetEnumStateColor(mode)] + 1;
		}

		/// <summary>
		/// The image and text come from the MotorsOn and MotorsOff attributes, but the tally is
		/// fixed: motors on counts Green and motors off counts Red, so the robot group rolls up Red
		/// whenever the motors are off.
		/// </summary>
		private void SetMotorState(bool motorsOn)
		{
			if (motorsOn)
			{
				MotorStateImage = _subStateIndicatorImages[GetEnumStateColor(ControllerState.MotorsOn)];
				MotorStateText = GetEnumDescription(ControllerState.MotorsOn);
				_robotSubstates[StateColor.Green] = _robotSubstates[StateColor.Green] + 1;
			}
			else
			{
				MotorStateImage = _subStateIndicatorImages[GetEnumStateColor(ControllerState.MotorsOff)];
				MotorStateText = GetEnumDescription(ControllerState.MotorsOff);
				_robotSubstates[StateColor.Red] = _robotSubstates[StateColor.Red] + 1;
			}
		}

		/// <summary>
		/// Maps the controller state to the run-chain indicator. PauseExternal is shown the same as
		/// ProgramRunning, and RunChainOk and Disabled show themselves. Every other state, Ready
		/// for example, is shown as a green "Run Chain Closed".
		/// </summary>
		private void SetRunChainState(ControllerState controllerState)
		{
			switch (controllerState)
			{
				case ControllerState.RunChainOk:
					RunChainState(ControllerState.RunChainOk);
					break;
				case ControllerState.ProgramRunning:
				case ControllerState.PauseExternal:
					RunChainState(ControllerState.ProgramRunning);
					break;
				case ControllerState.Disabled:
					RunChainState(ControllerState.Disabled);
					break;
				default:
					SetRunChainClosed();
					break;
			}
		}

		/// <summary>
		/// Used by the explicit cases of SetRunChainState; the image color, the text and the tally
		/// all come from the given state's attributes.
		/// </summary>
		private void RunChainState(ControllerState controllerState)
		{
			RunChainStateImage = _subStateIndicatorImages[GetEnumStateColor(controllerState)];
			RunChainStateText = GetEnumDescription(controllerState);
			_robotSubstates[GetEnumStateColor(controllerState)] = _robotSubstates[GetEnumStateColor(controllerState)] + 1;
		}

		private void SetRunChainClosed()
		{
			RunChainStateImage = _subStateIndicatorImages[StateColor.Green];
			RunChainStateText = "Run Chain Closed";
			_robotSubstates[StateColor.Green] = _robotSubstates[StateColor.Green] + 1;
		}

		/// <summary>
		/// Picks the robot error indicator by priority. Emergency stop wins over the error flag,
		/// and the flag wins over the plain states. Ready, ContinueRunning and Init show their own
		/// color, while any other state leaves the indicator gray and blank.
		/// </summary>
		private void SetRobotErrorState(ControllerState controllerState, bool error)
		{
			if (controllerState == ControllerState.EmergencyStop)
			{
				// Emergency stop shows the error icon, but its tally uses the State attribute
				// color of EmergencyStop rather than a fixed Red.
				RobotErrorState(ControllerState.EmergencyStop, true);
				return;
			}

			if (error)
			{
				RobotErrorState(true);
				return;
			}

			switch (controllerState)
			{
				case ControllerState.Ready:
				case ControllerState.ContinueRunning:
				case ControllerState.Init:
					RobotErrorState(controllerState, false);
					break;
				default:
					RobotErrorState();
					break;
			}
		}

		/// <summary>
		/// The image is the error icon when error is true and the state's color dot otherwise; the
		/// text and the tally always come from the state's attributes.
		/// </summary>
		private void RobotErrorState(ControllerState controllerState, bool error)
		{
			if (error)
			{
				RobotErrorStateImage = _errorIndicator;
			}
			else
			{
				RobotErrorStateImage = _subStateIndicatorImages[GetEnumStateColor(controllerState)];
			}

			RobotErrorStateText = GetEnumDescription(controllerState);
			_robotSubstates[GetEnumStateColor(controllerState)] = _robotSubstates[GetEnumStateColor(controllerState)] + 1;
		}

		/// <summary>
		/// In this class it is only called with true; with false it changes nothing and counts
		/// nothing.
		/// </summary>
		private void RobotErrorState(bool error)
		{
			if (error)
			{
				RobotErrorStateImage = _errorIndicator;
				RobotErrorStateText = "Robot Error";
				_robotSubstates[StateColor.Red] = _robotSubstates[StateColor.Red] + 1;
			}
		}

		/// <summary>
		/// A Gray tally keeps the robot group from reading Unknown, but otherwise it rolls up as
		/// Green.
		/// </summary>
		private void RobotErrorState()
		{
			RobotErrorStateImage = _subStateIndicatorImages[StateColor.Gray];
			RobotErrorStateText = "";
			_robotSubstates[StateColor.Gray] = _robotSubstates[StateColor.Gray] + 1;
		}

		/// <summary>
		/// The applicator indicators count toward the IPS group: connected counts Green and
		/// disconnected counts Red.
		/// </summary>
		private void SetApplicatorConnected(bool connected)
		{
			if (connected)
			{
				ApplicatorConnectedImage = _subStateIndicatorImages[StateColor.Green];
				ApplicatorConnectedText = "Connected";
				_ipsSubstates[StateColor.Green] = _ipsSubstates[StateColor.Green] + 1;
			}
			else
			{
				ApplicatorConnectedImage = _subStateIndicatorImages[StateColor.Red];
				ApplicatorConnectedText = "Disconnected";
				_ipsSubstates[StateColor.Red] = _ipsSubstates[StateColor.Red] + 1;
			}
		}

		/// <summary>
		/// A disabled applicator counts Yellow, which raises the IPS group to at least Yellow but
		/// not to Red.
		/// </summary>
		private void SetApplicatorEnabled(bool enabled)
		{
			if (enabled)
			{
				ApplicatorEnabledImage = _subStateIndicatorImages[StateColor.Green];
				ApplicatorEnabledText = "Enabled";
				_ipsSubstates[StateColor.Green] = _ipsSubstates[StateColor.Green] + 1;
			}
			else
			{
				ApplicatorEnabledImage = _subStateIndicatorImages[StateColor.Yellow];
				ApplicatorEnabledText = "Disabled";
				_ipsSubstates[StateColor.Yellow] = _ipsSubstates[StateColor.Yellow] + 1;
			}
		}

		/// <summary>
		/// An applicator error counts Red; no error counts Gray and blanks the text.
		/// </summary>
		private void SetApplicatorError(bool error)
		{
			if (error)
			{
				ApplicatorErrorImage = _errorIndicator;
				ApplicatorErrorText = "Applicator Error";
				_ipsSubstates[StateColor.Red] = _ipsSubstates[StateColor.Red] + 1;
			}
			else
			{
				ApplicatorErrorImage = _subStateIndicatorImages[StateColor.Gray];
				ApplicatorErrorText = "";
				_ipsSubstates[StateColor.Gray] = _ipsSubstates[StateColor.Gray] + 1;
			}
		}

		/// <summary>
		/// Table and number are shown as given, and each counts Yellow when zero or negative and
		/// Green otherwise. For example, table 0 and number 3 give one Yellow and one Green tally,
		/// so the IPS group rolls up Yellow.
		/// </summary>
		private void SetBrush(int brushTable, int brushNumber)
		{
			BrushTable = brushTable.ToString();
			if (brushTable <= 0)
			{
				BrushTableImage = _subStateIndicatorImages[StateColor.Yellow];
				_ipsSubstates[StateColor.Yellow] = _ipsSubstates[StateColor.Yellow] + 1;
			}
			else
			{
				BrushTableImage = _subStateIndicatorImages[StateColor.Green];
				_ipsSubstates[StateColor.Green] = _ipsSubstates[StateColor.Green] + 1;
			}

			BrushNumber = brushNumber.ToString();
			if (brushNumber <= 0)
			{
				BrushNumberImage = _subStateIndicatorImages[StateColor.Yellow];
				_ipsSubstates[StateColor.Yellow] = _ipsSubstates[StateColor.Yellow] + 1;
			}
			else
			{
				BrushNumberImage = _subStateIndicatorImages[StateColor.Green];
				_ipsSubstates[StateColor.Green] = _ipsSubstates[StateColor.Green] + 1;
			}
		}

		/// <summary>
		/// The material group is tallied from the supply state, the error flag and the change
		/// state; the two states use their attribute colors, while the error flag counts Red or
		/// Gray.
		/// </summary>
		private void SetMaterialSupplyState(RapidState materialSupplyState)
		{
			MaterialSupplyStateImage = _subStateIndicatorImages[GetEnumStateColor(materialSupplyState)];
			MaterialSupplyStateText = GetEnumDescription(materialSupplyState);
			_materialSubstates[GetEnumStateColor(materialSupplyState)] = _materialSubstates[GetEnumStateColor(materialSupplyState)] + 1;
		}

		private void SetMaterialChangeState(MaterialChangeState materialChangeState)
		{
			MaterialChangeStateImage = _subStateIndicatorImages[GetEnumStateColor(materialChangeState)];
			MaterialChangeStateText = GetEnumDescription(materialChangeState);
			_materialSubstates[GetEnumStateColor(materialChangeState)] = _materialSubstates[GetEnumStateColor(materialChangeState)] + 1;
		}

		private void SetMaterialError(bool error)
		{
			if (error)
			{
				MaterialErrorImage = _errorIndicator;
				MaterialErrorText = "Material Error";
				_materialSubstates[StateColor.Red] = _materialSubstates[StateColor.Red] + 1;
			}
			else
			{
				MaterialErrorImage = _subStateIndicatorImages[StateColor.Gray];
				MaterialErrorText = "";
				_materialSubstates[StateColor.Gray] = _materialSubstates[StateColor.Gray] + 1;
			}
		}

		/// <summary>
		/// Entry point for a process-status snapshot. Under the lock, it zeroes all tallies and
		/// refreshes the robot and material sub-indicators only when the controller is connected,
		/// and the applicator ones only when the IPS is connected, then rolls everything up. A
		/// group whose source is disconnected keeps its old sub-indicator texts but gets no
		/// tallies, so its main indicator reads Unknown.
		/// </summary>
		internal void UpdateProcessStatus(IProcessStatus paintProcessStatus, bool isControllerConnected, bool isIpsConnected)
		{
			try
			{
				lock (_lockObject)
				{
					ClearSubstateCounters();

					if (isControllerConnected)
					{
						SetRobotExecutionState(paintProcessStatus.RobotState);
						SetControllerMode(paintProcessStatus.OperationMode);
						SetMotorState(paintProcessStatus.MotorsOn);
						SetRunChainState(paintProcessStatus.ControllerState);
						SetRobotErrorState(paintProcessStatus.ControllerState, paintProcessStatus.RobotError);
						SetMaterialSupplyState(paintProcessStatus.ProcessState);
						SetMaterialError(paintProcessStatus.ProcessError);
						SetMaterialChangeState(paintProcessStatus.MaterialChangeState);
					}

					if (isIpsConnected)
					{
						SetApplicatorConnected(paintProcessStatus.ApplicatorConnected);
						SetApplicatorEnabled(paintProcessStatus.ApplicatorEnable);
						SetApplicatorError(paintProcessStatus.ApplicatorError);
						SetBrush(paintProcessStatus.BrushTable, paintProcessStatus.BrushNumber);
					}

					UpdateStatus();
				}
			}
			catch (Exception ex)
			{
				// Exceptions are only logged as a warning; one thrown partway skips the remaining
				// setters and UpdateStatus, so the main indicators keep the previous roll-up while
				// some sub-indicators already show new values.
				Logger.Internal.LogWarningMessage("Production Control", "Update exception: " + ex.Message);
			}
		}

		/// <summary>
		/// The three group roll-ups must run before UpdateMachineStatus, which reads the states
		/// they store.
		/// </summary>
		private void UpdateStatus()
		{
			UpdateRobotState();
			UpdateIpsState();
			UpdateMaterialState();
			UpdateMachineStatus();
		}

		/// <summary>
		/// Rolls the robot tallies into one main color. No tallies at all gives Unknown, any Red
		/// gives Red, any Yellow or Unknown gives Yellow, and anything else gives Green. For
		/// example, Green 3 and Gray 1 with everything else 0 gives Green; adding one Unknown tally
		/// gives Yellow.
		/// </summary>
		private void UpdateRobotState()
		{
			if (_robotSubstates.All(x => x.Value == 0))
			{
				RobotStateImage = _mainStateIndicatorImages[StateColor.Unknown];
				_robotState = StateColor.Unknown;
			}
			else if (_robotSubstates[StateColor.Red] > 0)
			{
				RobotStateImage = _mainStateIndicatorImages[StateColor.Red];
				_robotState = StateColor.Red;
			}
			else if (_robotSubstates[StateColor.Yellow] > 0 || _robotSubstates[StateColor.Unknown] > 0)
			{
				RobotStateImage = _mainStateIndicatorImages[StateColor.Yellow];
				_robotState = StateColor.Yellow;
			}
			else
			{
				RobotStateImage = _mainStateIndicatorImages[StateColor.Green];
				_robotState = StateColor.Green;
			}
		}

		/// <summary>
		/// Same rule as UpdateRobotState, applied to the IPS tallies; when the IPS was not
		/// connected during the update, every tally is zero and the result is Unknown.
		/// </summary>
		private void UpdateIpsState()
		{
			if (_ipsSubstates.All(x => x.Value == 0))
			{
				IpsStateImage = _mainStateIndicatorImages[StateColor.Unknown];
				_ipsState = StateColor.Unknown;
			}
			else if (_ipsSubstates[StateColor.Red] > 0)
			{
				IpsStateImage = _mainStateIndicatorImages[StateColor.Red];
				_ipsState = StateColor.Red;
			}
			else if (_ipsSubstates[StateColor.Yellow] > 0 || _ipsSubstates[StateColor.Unknown] > 0)
			{
				IpsStateImage = _mainStateIndicatorImages[StateColor.Yellow];
				_ipsState = StateColor.Yellow;
			}
			else
			{
				IpsStateImage = _mainStateIndicatorImages[StateColor.Green];
				_ipsState = StateColor.Green;
			}
		}

		/// <summary>
		/// Same rule as UpdateRobotState, applied to the material tallies, which are only filled
		/// while the controller is connected.
		/// </summary>
		private void UpdateMaterialState()
		{
			if (_materialSubstates.All(x => x.Value == 0))
			{
				MaterialStateImage = _mainStateIndicatorImages[StateColor.Unknown];
				_materialState = StateColor.Unknown;
			}
			else if (_materialSubstates[StateColor.Red] > 0)
			{
				MaterialStateImage = _mainStateIndicatorImages[StateColor.Red];
				_materialState = StateColor.Red;
			}
			else if (_materialSubstates[StateColor.Yellow] > 0 || _materialSubstates[StateColor.Unknown] > 0)
			{
				MaterialStateImage = _mainStateIndicatorImages[StateColor.Yellow];
				_materialState = StateColor.Yellow;
			}
			else
			{
				MaterialStateImage = _mainStateIndicatorImages[StateColor.Green];
				_materialState = StateColor.Green;
			}
		}

		/// <summary>
		/// The background shows the worst group. Any Red gives Red; otherwise any Yellow gives
		/// Yellow; otherwise any Unknown or Gray gives the gray brush. Only all three Green gives
		/// Green. For example, robot Green, IPS Unknown and material Green yields the gray brush.
		/// </summary>
		private void UpdateMachineStatus()
		{
			if (_robotState == StateColor.Red ||
				_ipsState == StateColor.Red ||
				_materialState == StateColor.Red)
			{
				MachineBackground = _stateIndicatorBrushes[StateColor.Red];
			}
			else if (_robotState == StateColor.Yellow ||
				_ipsState == StateColor.Yellow ||
				_materialState == StateColor.Yellow)
			{
				MachineBackground = _stateIndicatorBrushes[StateColor.Yellow];
			}
			else if (_robotState == StateColor.Unknown ||
				_robotState == StateColor.Gray ||
				_ipsState == StateColor.Unknown ||
				_ipsState == StateColor.Gray ||
				_materialState == StateColor.Unknown ||
				_materialState == StateColor.Gray)
			{
				MachineBackground = _stateIndicatorBrushes[StateColor.Gray];
			}
			else
			{
				MachineBackground = _stateIndicatorBrushes[StateColor.Green];
			}
		}

		/// <summary>
		/// Ignores a call where both arguments are null. When only one is null, only the other
		/// label changes and the null one keeps its old text. An alias equal to String.Empty falls
		/// back to ToString(); any other alias value is shown as it is.
		/// </summary>
		private void SetCurrentJob(IProgram program, IMaterial material)
		{
			if (program == null && material == null)
			{
				return;
			}

			// Any non-null input makes the cube fully opaque, replacing the faded no-job look set
			// by SetDefaultStatus.
			CurrentJobCubeImage = _currentJobCubeImageSource;
			CurrentJobCubeImageOpacity = 1.0;

			if (program != null)
			{
				if (program.Alias != String.Empty)
				{
					CurrentJobProgram = program.Alias;
				}
				else
				{
					CurrentJobProgram = program.ToString();
				}
			}

			if (material != null)
			{
				if (material.Alias != String.Empty)
				{
					CurrentJobMaterial = material.Alias;
				}
				else
				{
					CurrentJobMaterial = material.ToString();
				}
			}
		}

		/// <summary>
		/// Resets the execution time to zero and shows "0.00 sec". The timer is built on first use,
		/// and its Elapsed handler runs on a thread-pool thread. Each tick adds 0.1 s and formats
		/// the total with two decimals; for example, after 25 ticks 2.5 becomes "2.50 sec". The
		/// value is a count of ticks, not measured wall time.
		/// </summary>
		private void RestartExecutionTimer()
		{
			if (_executionTimer == null)
			{
				_executionTimer = new Timer();
				_executionTimer.Interval = _executionTimerInterval;
				_executionTimer.Elapsed += new ElapsedEventHandler((sender, e) =>
				{
					try
					{
						_executionTime += _executionTimerInterval / 1000.0;
						CurrentExecutionTime = String.Format("{0:0.00}", Math.Round(_executionTime, 2, MidpointRounding.AwayFromZero)) + " sec";
					}
					catch (FormatException ex)
					{
						Logger.Internal.LogException(ex);
					}
				});
			}

			// Stopped first, then restarted below only if the robot's last known state is
			// ExecutingJob; otherwise SetExecutionTimerState starts it later when that state
			// arrives.
			_executionTimer.Stop();
			_executionTime = 0.0;
			CurrentExecutionTime = String.Format("{0:0.00}", Math.Round(_executionTime, 2, MidpointRounding.AwayFromZero)) + " sec";

			if (_robotExecutionState == Status.ExecutingJob)
			{
				_executionTimer.Start();
			}
		}

		private delegate void InvokeMethodDelegate();

		/// <summary>
		/// Flashes the current-job labels and cube. When called from another thread, it re-posts
		/// itself onto the control's dispatcher and returns, so the work below runs on the GUI
		/// thread.
		/// </summary>
		private void AnimateCurrentJob()
		{
			// make sure the call is from gui thread
			// as this is a delegate, invoked from other threads
			if (!currentCubeOverlay.Dispatcher.CheckAccess())
			{
				currentCubeOverlay.Dispatcher.BeginInvoke(new InvokeMethodDelegate(AnimateCurrentJob));
				return;
			}

			//gui thread only after this point

			currentProgram.Foreground = new SolidColorBrush(Color.FromRgb(191, 69, 0));
			// Passing null removes any running opacity animation, so the local value set next
			// takes effect instead of an animated one.
			currentProgram.BeginAnimation(UIElement.OpacityProperty, null);
			currentProgram.Opacity = 0.5;

			currentMaterial.Foreground = new SolidColorBrush(Color.FromRgb(191, 69, 0));
			currentMaterial.BeginAnimation(UIElement.OpacityProperty, null);
			currentMaterial.Opacity = 0.5;

			_textOpacityAnimation.Begin();
			_textColorAnimation.Begin();
			_currentCubeAnimation.Begin();
		}

		/// <summary>
		/// With resetTime false it only pauses, keeping the seconds for a later resume; with true
		/// it also zeroes them, but the displayed text is not updated here.
		/// </summary>
		private void StopExecutionTimer(bool resetTime)
		{
			if (_executionTimer != null)
			{
				_executionTimer.Stop();
				if (resetTime)
				{
					_executionTime = 0.0;
				}
			}
		}

		/// <summary>
		/// Fills the next-job panel from the first queued job; unlike SetCurrentJob, it does not
		/// check program or material for null. The alias fallback works the same way as in
		/// SetCurrentJob.
		/// </summary>
		private void SetNextJob(IProgram program, IMaterial material)
		{
			NextJobCubeImage = _nextJobCubeImageSource;
			NextJobCubeImageOpacity = 1.0;

			if (program.Alias != String.Empty)
			{
				NextJobProgram = program.Alias;
			}
			else
			{
				NextJobProgram = program.ToString();
			}

			if (material.Alias != String.Empty)
			{
				NextJobMaterial = material.Alias;
			}
			else
			{
				NextJobMaterial = material.ToString();
			}
		}

		/// <summary>
		/// The count is shown as text, so an empty queue shows "0", whereas SetDefaultStatus leaves
		/// it blank.
		/// </summary>
		internal void UpdateJobQueue(IList<IJobData> queue)
		{
			UpdateNextJob(queue);
			JobsInQueue = queue.Count.ToString();
		}

		/// <summary>
		/// Only the head of the queue is shown; an empty queue falls back to the faded no-job cube
		/// with blank texts.
		/// </summary>
		private void UpdateNextJob(IList<IJobData> queue)
		{
			if (queue.Count >= 1)
			{
				SetNextJob(queue[0].GetProgram(), queue[0].GetMaterial());
			}
			else
			{
				SetNoNextJob();
			}
		}

		private void SetNoNextJob()
		{
			NextJobCubeImage = _noJobCubeImageSource;
			NextJobCubeImageOpacity = 0.3;
			NextJobProgram = "";
			NextJobMaterial = "";
		}

		/// <summary>
		/// Throttles the reset-and-flash: it runs only when more than 750 ms have passed since the
		/// last flash or the last SetDefaultStatus, while the labels are updated on every call. For
		/// example, with the last flash at t=0, a call at t=400 ms only updates the labels, and a
		/// call at t=900 ms restarts the timer and flashes again.
		/// </summary>
		internal void UpdateCurrentJob(IProgram program, IMaterial material)
		{
			if ((DateTime.Now.Subtract(_lastCurrentJobUpdate).TotalMilliseconds) > _currentJobUpdateAnimationMinimumInterval)
			{
				RestartExecutionTimer();
				AnimateCurrentJob();
				// The timestamp moves only when a flash happens, so the window is measured from
				// the last flash, not from the last call.
				_lastCurrentJobUpdate = DateTime.Now;
			}

			SetCurrentJob(program, material);
		}

		/// <summary>
		/// Returns the panel to its no-machine look: hidden disconnected overlays, faded empty job
		/// cubes, blank texts and Unknown images. It also stops the timer, zeroes its seconds and
		/// restarts the current-job throttle window from now.
		/// </summary>
		internal void SetDefaultStatus()
		{
			RobotDisconnected = Visibility.Hidden;
			IpsDisconnected = Visibility.Hidden;

			MachineName = "No machine";
			MachineBackground = _stateIndicatorBrushes[StateColor.Unknown];

			_lastCurrentJobUpdate = DateTime.Now;

			CurrentJobCubeImage = _noJobCubeImageSource;
			CurrentJobCubeImageOpacity = 0.3;
			CurrentJobProgram = "";
			CurrentJobMaterial = "";

			NextJobCubeImage = _noJobCubeImageSource;
			NextJobCubeImageOpacity = 0.3;
			NextJobProgram = "";
			NextJobMaterial = "";

			// The seconds are zeroed here and the text is blanked below; the timer object itself
			// is kept for reuse.
			StopExecutionTimer(true);
			JobsInQueue = "";
			CurrentExecutionTime = "";
			LastCycleTime = "";

			// The conveyor shows the status caption with an empty value until UpdateConveyor runs.
			ConveyorPositionLabel = ConveyorStatusTextLabel;
			ConveyorPosition = "";
			ConveyorSpeedLabel = "";
			ConveyorSpeed = "";

			// The substate tallies are not cleared here; the next UpdateProcessStatus clears them
			// itself.
			RobotStateImage = _mainStateIndicatorImages[StateColor.Unknown];
			IpsStateImage = _mainStateIndicatorImages[StateColor.Unknown];
			MaterialStateImage = _mainStateIndicatorImages[StateColor.Unknown];

			RobotExecutionStateImage = _subStateIndicatorImages[StateColor.Unknown];
			RobotExecutionStateText = "";
			ControllerModeImage = _subStateIndicatorImages[StateColor.Unknown];
			ControllerModeText = "";
			MotorStateImage = _subStateIndicatorImages[StateColor.Unknown];
			MotorStateText = "";
			RunChainStateImage = _subStateIndicatorImages[StateColor.Unknown];
			RunChainStateText = "";
			RobotErrorStateImage = _subStateIndicatorImages[StateColor.Unknown];
			RobotErrorStateText = "";

			ApplicatorConnectedImage = _subStateIndicatorImages[StateColor.Unknown];
			ApplicatorConnectedText = "";
			ApplicatorEnabledImage = _subStateIndicatorImages[StateColor.Unknown];
			ApplicatorEnabledText = "";
			ApplicatorErrorImage = _subStateIndicatorImages[StateColor.Unknown];
			ApplicatorErrorText = "";
			BrushTable = "";
			BrushTableImage = _subStateIndicatorImages[StateColor.Unknown];
			BrushNumber = "";
			BrushNumberImage = _subStateIndicatorImages[StateColor.Unknown];

			MaterialSupplyStateImage = _subStateIndicatorImages[StateColor.Unknown];
			MaterialSupplyStateText = "";
			MaterialErrorImage = _subStateIndicatorImages[StateColor.Unknown];
			MaterialErrorText = "";
			MaterialChangeStateImage = _subStateIndicatorImages[StateColor.Unknown];
			MaterialChangeStateText = "";
		}

		internal void SetLastCycleTime(IDataServerTag lastCycleTimeTag)
		{
			try
			{
				if (lastCycleTimeTag != null && lastCycleTimeTag.Value != null)
				{
					const string UNIT = " sec";
					double d = Convert.ToDouble ( lastCycleTimeTag.Value );
					LastCycleTime = String.Format("{0:0.00}", Math.Round(d, 2, MidpointRounding.AwayFromZero)) + UNIT;
				}
			}
			catch (FormatException ex)
			{
				Logger.Internal.LogWarningMessage("ProductionControl", "SetLastCycleTime failed with format exception: " + ex.Message);
			}
		}

		/// <summary>
		/// Works like SetLastCycleTime but appends the tag's own unit after a space; for example,
		/// 1234.5 with unit mm gives "1234.50 mm". With a null unit, the text ends in a bare space.
		/// </summary>
		internal void SetConveyorPosition(IDataServerTag conveyorPositionTag)
		{
			try
			{
				if (conveyorPositionTag != null && conveyorPositionTag.Value != null)
				{
					string unit = " ";
					if (conveyorPositionTag.Unit != null)
					{
						unit += conveyorPositionTag.Unit;
					}
					double d = Convert.ToDouble ( conveyorPositionTag.Value );
					ConveyorPosition = String.Format("{0:0.00}", Math.Round(d, 2, MidpointRounding.AwayFromZero)) + unit;
				}
			}
			catch (FormatException ex)
			{
				Logger.Internal.LogWarningMessage("ProductionControl", "SetConveyorPosition failed with format exception: " + ex.Message);
			}
		}

		/// <summary>
		/// Uses the same formatting and exception handling as SetConveyorPosition, applied to the
		/// speed tag.
		/// </summary>
		internal void SetConveyorSpeed(IDataServerTag conveyorSpeedTag)
		{
			try
			{
				if (conveyorSpeedTag != null && conveyorSpeedTag.Value != null)
				{
					string unit = " ";
					if (conveyorSpeedTag.Unit != null)
					{
						unit += conveyorSpeedTag.Unit;
					}
					double d = Convert.ToDouble ( conveyorSpeedTag.Value );
					ConveyorSpeed = String.Format("{0:0.00}", Math.Round(d, 2, MidpointRounding.AwayFromZero)) + unit;
				}
			}
			catch (FormatException ex)
			{
				Logger.Internal.LogWarningMessage("ProductionControl", "SetConveyorSpeed failed with format exception: " + ex.Message);
			}
		}

		/// <summary>
		/// Chooses the conveyor display. When connected or when objects are queued, it shows the
		/// numeric position and speed. Otherwise it shows a status word, Waiting if a work object
		/// is awaited and Idle if not, and blanks the speed line. For example, disconnected with 0
		/// queued and waiting true shows "Conveyor Status:" with "Waiting".
		/// </summary>
		internal void UpdateConveyor(bool connected, double position, double speed, int objectsInQueue, bool waitWorkObject)
		{
			if (connected || objectsInQueue > 0)
			{
				ConveyorPositionLabel = ConveyorPositionTextLabel;
				// The units here are fixed as mm and mm/sec, unlike SetConveyorPosition and
				// SetConveyorSpeed, which take the unit from the tag.
				ConveyorPosition = String.Format("{0:0.00}", Math.Round(position, 2, MidpointRounding.AwayFromZero)) + " mm";

				ConveyorSpeedLabel = ConveyorSpeedTextLabel;
				ConveyorSpeed = String.Format("{0:0.00}", Math.Round(speed, 2, MidpointRounding.AwayFromZero)) + " mm/sec";
			}
			else if (waitWorkObject)
			{
				ConveyorPositionLabel = ConveyorStatusTextLabel;
				ConveyorPosition = "Waiting";
				ConveyorSpeedLabel = "";
				ConveyorSpeed = "";
			}
			else
			{
				ConveyorPositionLabel = ConveyorStatusTextLabel;
				ConveyorPosition = "Idle";
				ConveyorSpeedLabel = "";
				ConveyorSpeed = "";
			}
		}

		/// <summary>
		/// Shows or hides the disconnected overlays. On controller reconnect, it resumes a paused
		/// execution timer regardless of the robot's last state; the next status update pauses it
		/// again through SetExecutionTimerState unless the robot is executing. On disconnect, it
		/// pauses the timer without resetting it.
		/// </summary>
		internal void MachineConnected(bool controllerConnected, bool ipsConnected)
		{
			if (controllerConnected)
			{
				RobotDisconnected = Visibility.Hidden;
				CheckToStartExecutionTimer();
			}
			else
			{
				RobotDisconnected = Visibility.Visible;
				StopExecutionTimer(false);
			}


			if (ipsConnected)
			{
				IpsDisconnected = Visibility.Hidden;
			}
			else
			{
				IpsDisconnected = Visibility.Visible;
			}
		}

		/// <summary>
		/// Looks up the enum member's field by name and returns its Description attribute text, or
		/// the member name when there is none. A value that is not a single named member, such as
		/// an undefined number or a flags combination, has no such field, so the result is an empty
		/// string.
		/// </summary>
		private string GetEnumDescription(Enum value)
		{
			string description = "";
			FieldInfo fi = value.GetType().GetField(value.ToString());
			if (fi != null)
			{
				DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
				if (attributes != null && attributes.Length > 0)
				{
					description = attributes[0].Description;
				}
				else
				{
					description = value.ToString();
				}
			}
			return description;
		}

		/// <summary>
		/// Uses the same field lookup to read the State attribute's color, returning Unknown when
		/// the field or attribute is missing; the group roll-ups then count that Unknown as Yellow.
		/// </summary>
		private StateColor GetEnumStateColor(Enum value)
		{
			StateColor color = StateColor.Unknown;
			FieldInfo fi = value.GetType().GetField(value.ToString());
			if (fi != null)
			{
				StateAttribute[] attributes = (StateAttribute[])fi.GetCustomAttributes(typeof(StateAttribute), false);
				if (attributes != null && attributes.Length > 0)
				{
					color = attributes[0].Color;
				}
			}
			return color;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raised synchronously on whichever thread the setter ran on, including the execution
		/// timer's thread-pool thread.
		/// </summary>
		private void FirePropertyChanged(string propName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propName));
			}
		}
	}
}
