/*
 * A WPF menu bar control that opens the main menu and the machine selector menu on hover, shows a
 * bindable machine name, colours the machine selector by machine state, and shows one operator log
 * message at a time. Methods that touch controls and can be called from other threads re-post
 * themselves to the control's dispatcher with BeginInvoke and return at once. An accepted log
 * entry sets the icon and text, then restarts two System.Timers timers. The flash timer blinks the
 * icon for a few ticks, and the duration timer clears the field after 30 or 60 seconds. Clearing
 * resets the remembered severity to Info, which lets lower-severity messages through again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Timers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.Menu.MenuBars
{
   ///<summary>
   /// Interaction logic for MenuBar.xaml
   /// 
   /// The implementation of the MenuBar is a parent/child object model with the MenuBar being the parent that hosts all the child controls.
   /// External entities calls methods for the MenuBars.  A call will be handled by the MenuBar.
   /// Eg. The Main Menu support for the framework
   /// </summary>
   public partial class MenuBar : UserControl, INotifyPropertyChanged
   {
      #region Members

      /// <summary>
      /// Used to re-post parameterless methods to the dispatcher thread.
      /// </summary>
      private delegate void InvokeMethodDelegate();
      private delegate void AddOperatorLogEntryDelegate(string message, Severity severity, bool forceShow);

      /// <summary>
      /// Severity of the message now shown, used by DisplayMessage to decide whether a new entry
      /// may replace it.
      /// </summary>
      private Severity _currentDisplayedSeverity = Severity.Info;
      /// <summary>
      /// Created on first use in StartDurationTimer and then reused for every entry.
      /// </summary>
      private Timer _operatorLogEntryDurationTimer = null;

      /// <summary>
      /// Durations are in milliseconds; _duration is overwritten per entry before
      /// StartDurationTimer reads it.
      /// </summary>
      private int _shortDuration = 30000;
      private int _longDuration = 60000;
      private int _duration = 30000;
      /// <summary>
      /// The icon toggles every 300 ms, and the sequence stops after the tick that takes the
      /// counter past _flashTarget.
      /// </summary>
      private int _flashInterval = 300;
      private int _flashTarget = 7;
      
      private string _machineName = null;

      private Timer _flashTimer = null;
      private int _flashCounter = 0;

      #endregion

      #region Constructor

      /// <summary>
      /// Constructor for the main menu.
      /// </summary>
      public MenuBar()
      {
         InitializeComponent();
      }

      #endregion

      #region Properties

      public string MachineName
      {
         get
         {
            return _machineName;
         }
         set
         {
            _machineName = value;
            FirePropertyChanged("MachineName");
         }
      }      
      #endregion

      #region Methods

      /// <summary>
      /// Returns mainBorder's unconstrained desired height in device pixels, rounded up. For
      /// example, a desired height of 40.3 units at a 1.5 device scale gives 60.45, which returns
      /// 61.
      /// </summary>
      public int GetElementPixelHeight()
      {
         PresentationSource presentationSource = PresentationSource.FromVisual(mainBorder);
         Matrix m;

         if (presentationSource != null)
         {
            m = presentationSource.CompositionTarget.TransformToDevice;
         }
         else
         {
            // Without a presentation source (the control is not yet shown in a window), a
            // temporary HwndSource supplies the display transform and is disposed straight after.
            using (HwndSource hwndSource = new HwndSource(new HwndSourceParameters()))
            {
               m = hwndSource.CompositionTarget.TransformToDevice;
            }
         }

         // Measuring with infinite space makes DesiredSize the content's natural size rather than
         // a size limited by the layout.
         mainBorder.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));

         // Transforming a Vector applies only the scale of the matrix, not its translation.
         System.Windows.Size desiredPixelSize = (Size)m.Transform((Vector)mainBorder.DesiredSize);
         System.Double desiredPixelHeight = Math.Ceiling(desiredPixelSize.Height);

         return (int)desiredPixelHeight;
      }  

      #endregion

      #region Eventhandlers

      /// <summary>
      /// When the control is disabled, its content is hidden and the border turns gray; enabling it
      /// restores both.
      /// </summary>
      private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
         if ((bool)e.NewValue)
         {
            mainGrid.Visibility = Visibility.Visible;
            mainBorder.BorderBrush = Brushes.Black;
         }
         else
         {
            mainGrid.Visibility = Visibility.Hidden;
            mainBorder.BorderBrush = Brushes.Gray;
         }
      }

      /// <summary>
      /// The menus open on mouse enter, so no click is needed.
      /// </summary>
      private void StartMenuButtonBorder_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
      {
         MainForm.theApp.ShowMainMenu();
      }

      private void quickMenuBorder_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
      {
         MainForm.theApp.ShowMainMenu();
      }

      private void machineSelectorBorder_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
      {
         MainForm.theApp.ShowMachineSelectorMenu();
      }

      #endregion

      #region Machine selector methods

      internal void HideMachine()
      {
         if (!tbMachineSelector.Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
         {
            tbMachineSelector.Dispatcher.BeginInvoke(new InvokeMethodDelegate(HideMachine), new object[] { });
            return;
         }

         tbMachineSelector.Visibility = Visibility.Hidden;
      }

      internal void ShowMachine()
      {
         if (!tbMachineSelector.Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
         {
            tbMachineSelector.Dispatcher.BeginInvoke(new InvokeMethodDelegate(ShowMachine), new object[] { });
            return;
         }

         tbMachineSelector.Visibility = Visibility.Visible;
      }
      #endregion

      #region Operator log methods

      /// <summary>
      /// Callable from any thread. Shows a message only if forceShow is set or DisplayMessage
      /// accepts its severity; otherwise the entry is dropped and nothing changes.
      /// </summary>
      internal void AddOperatorLogEntry(string message, Severity severity, bool forceShow)
      {
         if (!quickMenuBorder.Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
         {
            quickMenuBorder.Dispatcher.BeginInvoke(new AddOperatorLogEntryDelegate(AddOperatorLogEntry), new object[] { message, severity, forceShow });
            return;
         }

         // Example: while an Error is shown, a Warning without forceShow is dropped. With
         // forceShow it replaces the Error, and the current severity becomes Warning.
         if (forceShow || DisplayMessage(severity))
         {
            _currentDisplayedSeverity = severity;
         }
         else
         {
            return;
         }
                 
         
         BitmapImage image = null;
         // A severity outside these cases leaves the image null and keeps the previous _duration.
         switch (severity)
         {
            case Severity.Info:
               image = MainForm.theApp.InfoImage;
               _duration = _shortDuration;
               break;
            case Severity.Warning:
               image = MainForm.theApp.WarningImage;               
               _duration = _shortDuration;
               break;
            case Severity.Error:
               image = MainForm.theApp.ErrorImage;               
               _duration = _longDuration;
               break;
         }

         operatorLogImage.Source = image;
         operatorLogMessage.Text = message;
                 
         // Both timers are restarted, so each accepted message gets its full display time and a
         // fresh blink sequence.
         StartDurationTimer();
         StartFlashTimer();         
      }

      /// <summary>
      /// Checks if a certain severity from the logs is supposed to be displayed.
      /// Errors are always displayed, warnings only if no error is currently displayed,
      /// and information only if information is currently displayed.
      /// </summary>
      /// <param name="severity"></param>
      /// <returns></returns>
      private bool DisplayMessage(Severity severity)
      {
         if (severity == Severity.Error)
            return true;

         if (severity == Severity.Warning && _currentDisplayedSeverity != Severity.Error)
            return true;

         if (severity == Severity.Info && _currentDisplayedSeverity == Severity.Info)
            return true;

         return false;
      }

      /// <summary>
      /// Stop followed by Start restarts the interval on a running timer; resetting the counter
      /// restarts the blink count.
      /// </summary>
      private void StartFlashTimer()
      {
         if (_flashTimer == null)
         {
            _flashTimer = new Timer();
            _flashTimer.Interval = _flashInterval;
            _flashTimer.Elapsed += new ElapsedEventHandler(_flashTimer_Elapsed);
         }

         _flashTimer.Stop();
         _flashTimer.Start();
         _flashCounter = 0;
      }

      private void _flashTimer_Elapsed(object sender, ElapsedEventArgs e)
      {
         UpdateAnimation();
      }

      /// <summary>
      /// Runs on the dispatcher thread. Starting from a visible icon, ticks 1 to 7 alternate hidden
      /// and visible, ending hidden. Tick 8 makes it visible, takes the counter to 8 and stops the
      /// timer, for about 2.4 seconds in total.
      /// </summary>
      private void UpdateAnimation()
      {
         if (!operatorLogImage.Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
         {
            operatorLogImage.Dispatcher.BeginInvoke(new InvokeMethodDelegate(UpdateAnimation), new object[] { });
            return;
         }

         // IsVisible is also false when an ancestor is hidden, for example while the control is
         // disabled; in that case this branch sets Visible.
         if (operatorLogImage.IsVisible && _flashCounter < _flashTarget)
         {
            operatorLogImage.Visibility = Visibility.Hidden;
         }
         else
         {
            operatorLogImage.Visibility = Visibility.Visible;
         }
         _flashCounter++;
         if (_flashCounter > _flashTarget)
         {
            // Stops the flash timer and forces the icon visible, so every sequence ends with the
            // icon shown.
            StopVisibilityTimer();
            operatorLogImage.Visibility = Visibility.Visible;
         }
      }

      private void StopVisibilityTimer()
      {
         if (_flashTimer != null)
         {
            _flashTimer.Stop();
         }
      }

      private void StartDurationTimer()
      {
         if (_operatorLogEntryDurationTimer == null)
         {
            _operatorLogEntryDurationTimer = new Timer();
            _operatorLogEntryDurationTimer.Elapsed += new ElapsedEventHandler(_operatorLogEntryDurationTimer_Elapsed);
         }

         // The interval is set on every call because _duration depends on the last accepted
         // severity.
         _operatorLogEntryDurationTimer.Interval = _duration;
         _operatorLogEntryDurationTimer.Stop();
         _operatorLogEntryDurationTimer.Start();
      }

      private void StopDurationTimer()
      {
         // Only called from the duration timer's own Elapsed handler, so the timer exists by then.
         _operatorLogEntryDurationTimer.Stop();
      }

      /// <summary>
      /// Timerevent that triggers the removing of the messages after a period of time.      
      /// Has two durations Short and Long
      /// Long is used for error messages and short for the rest.
      /// </summary>      
      private void _operatorLogEntryDurationTimer_Elapsed(object sender, ElapsedEventArgs e)
      {
         // The timer repeats by default, so it is stopped here to clear the field only once per
         // message.
         StopDurationTimer();
         ClearOperatorLogField();         
      }

      /// <summary>
      /// Callable from any thread. Resetting the severity to Info lets the next Info message
      /// display again.
      /// </summary>
      internal void ClearOperatorLogField()
      {
         if (!quickMenuBorder.Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
         {
            quickMenuBorder.Dispatcher.BeginInvoke(new InvokeMethodDelegate(ClearOperatorLogField), new object[] { });
            return;
         }

         operatorLogImage.Source = null;
         operatorLogMessage.Text = "";
         _currentDisplayedSeverity = Severity.Info;
      }
      #endregion

      #region Machine selector methods

      private delegate void SetMachineStateDelegate(MachineState color);

      /// <summary>
      /// Colours the machine selector from gradient brushes found by resource key; FindResource
      /// throws if a key is not found in the resource lookup.
      /// </summary>
      internal void SetMachineSelectorState(MachineState state)
      {
         if (!tbMachineSelector.Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
         {
            tbMachineSelector.Dispatcher.BeginInvoke(new SetMachineStateDelegate(SetMachineSelectorState), new object[] {state});
            return;
         }

         Brush brushColor = null;
         switch (state)
         {
            case MachineState.Green:
                  brushColor = (FindResource("MachineGreen") as LinearGradientBrush);
                  break;
            case MachineState.Yellow:
                  brushColor = (FindResource("MachineYellow") as LinearGradientBrush);
                  break;
            case MachineState.Red:
                  brushColor = (FindResource("MachineRed") as LinearGradientBrush);
                  break;
            // Gray and any unlisted state use the same DarkGray as SetMachineSelectorDefaultState.
            case MachineState.Gray:  
            default:
               brushColor = Brushes.DarkGray;
               break;            
         }
         tbMachineSelector.Background = brushColor;         
      }      

      internal void SetMachineSelectorDefaultState()
      {
         if (!tbMachineSelector.Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
         {
            tbMachineSelector.Dispatcher.BeginInvoke(new InvokeMethodDelegate(SetMachineSelectorDefaultState), new object[] { });
            return;
         }

         tbMachineSelector.Background = Brushes.DarkGray;
      }
      #endregion      

      #region INotifyPropertyChanged

      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// Copying to a local is not done here; the handler is checked for null, then invoked with
      /// the property name.
      /// </summary>
      private void FirePropertyChanged(string propName)
      {
         if (PropertyChanged != null)
         {
            PropertyChanged(this, new PropertyChangedEventArgs(propName));
         }
      }

      #endregion
   }  

}
