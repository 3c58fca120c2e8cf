/*
 * Links a uHID output board with the first attached DirectInput game controller. StartInterface
 * takes a window control and creates the board driver. It reads board 0's identity into the Hid*
 * properties, switches its outputs off, acquires the joystick and starts a 50 ms timer, and only
 * then marks the interface initialized. On each tick three joystick buttons are polled, and
 * Trigger, ButtonOptionA and ButtonOptionB fire only when a button's state changes. A poll failure
 * stops the timer and raises HidDisconnected. The Set* methods change one output and resend the
 * full output array, and StopInterface undoes the startup.
 */
using DirectX = Microsoft.DirectX.DirectInput;
using System.Diagnostics;
using System.Timers;
using System;
using System.Threading;

namespace TeachDriveInterface
{

    public class Drive
    {
        #region Declarations
        /// <summary>
        /// Board index passed to every uHidDrive call, so only the first board found is used.
        /// </summary>
        private const int uHidBoardNumber = 0;
        /// <summary>
        /// Indexes into DigitOutputStates that select which board output each Set* method drives.
        /// </summary>
        private const int RecordingLed = 0;
        private const int ButtonALed = 1;
        private const int ButtonBLed = 2;
        private const int LaserOut = 3;

        /// <summary>
        /// Indexes into the array returned by JoystickState.GetButtons().
        /// </summary>
        private const int TriggerButtonJoyBtn = 0;
        private const int ButtonAJoyBtn = 1;
        private const int ButtonBJoyBtn = 2;

        private DirectX.Device joystickDevice;
        private System.Windows.Forms.Control hwwnd;
        private System.Timers.Timer timer;
        /// <summary>
        /// Held while a tick polls the joystick, so that overlapping Elapsed callbacks on pool
        /// threads cannot poll at the same time.
        /// </summary>
        private readonly object pollLock = new object();
        /// <summary>
        /// Set only after both the board and the joystick are ready; it gates the Set* methods and
        /// StopInterface.
        /// </summary>
        private bool DeviceInitialized;

        /// <summary>
        /// Last seen state of each button, so an event fires once per press and once per release
        /// instead of on every tick.
        /// </summary>
        private bool TriggerButtonMemo;
        private bool ButtonAMemo;
        private bool ButtonBMemo;

        private uHidDrive pacDrive;
        private int PacVendorId;              // vendor ID
        private string PacDevType;
        private int PacProductId;             // uHIDDrive product ID
        private string PacProductName;        // Product name
        private int PacVersionNumber;         // Product version number in BCD format
        private string PacVendorName;         // Vendor name
        private string PacSerialNumber;       // Serial number (16-digit hex #)
        private string PacDevicePath;         // Path to device
        /// <summary>
        /// Whole array is sent to the board on every change; startup clears entries 0 to 15 and
        /// entry 16 keeps its default false.
        /// </summary>
        private bool[] DigitOutputStates = new bool[17];        // [0] -> Digital Output #1

        private Thread myThread;

        /// <summary>
        /// Handlers receive true when the button goes down and false when it comes up; they run on
        /// the timer's thread.
        /// </summary>
        public delegate void TriggerEventHandler(bool onoff);
        public delegate void ButtonOptionAEventHandler(bool onoff);
        public delegate void ButtonOptionBEventHandler(bool onoff);
        public delegate void HidDisconnectedEventHandler();

        public event ButtonOptionAEventHandler ButtonOptionA;
        public event ButtonOptionBEventHandler ButtonOptionB;
        public event TriggerEventHandler Trigger;
        /// <summary>
        /// Raised from the timer thread after a failed poll; polling stays off until the interface
        /// is stopped and started again.
        /// </summary>
        public event HidDisconnectedEventHandler HidDisconnected;
        #endregion

        #region Constructor
        /// <summary>
        /// Identity fields hold empty or zero values until StartInterface succeeds.
        /// </summary>
        public Drive()
        {
            DeviceInitialized = false;
            TriggerButtonMemo = false;
            ButtonAMemo = false;
            ButtonBMemo = false;
            pacDrive = null;
            PacVendorId = 0;
            PacDevType = "";
            PacProductName = "";
            PacVersionNumber = 0;
            PacVendorName = "";
            PacSerialNumber = "";
            PacDevicePath = "";
            DigitOutputStates = new bool[17];
        }
        #endregion
        #region Property
        /// <summary>
        /// The Hid* properties return what InitPacDrive read from board 0; StopInterface does not
        /// clear them, so they keep their last values.
        /// </summary>
        public string HidDevicePath
        {
            get
            {
                return PacDevicePath;
            }
        }       // string: path to uHID device

        public string HidDeviceType
        {
            get
            {
                return PacDevType;
            }
        }       // string: device type

        public int HidProductId
        {
            get
            {
                return PacProductId;
            }
        }       // int: product code

        public string HidProductName
        {
            get
            {
                return PacProductName;
            }
        }     // string: name of product

        public string HidSerialNumber
        {
            get
            {
                return PacSerialNumber;
            }
        }     // string (16-digit hex): serial number

        public int HidVendorId
        {
            get
            {
                return PacVendorId;
            }
        }           // int: vendor ID

        public string HidVendorName
        {
            get
            {
                return PacVendorName;
            }
        }       // string: name of vendor

        public int HidVersionNumber
        {
            get
            {
                return PacVersionNumber;
            }
        }  // int: version as BCD value

        /// <summary>
        /// Fixed version string of this class, not the board's BCD version.
        /// </summary>
        public string VersionNumber
        {
            get { return "1.0.0"; }
        }
        #endregion Property
        #region Method for outside
        /// <summary>
        /// Returns true at once if already started, and false with nothing changed when the control
        /// is null. Otherwise the result comes from InitPacDrive.
        /// </summary>
        public bool StartInterface(System.Windows.Forms.Control parenthwwnd)
        {
            bool isOk = false;
            if (DeviceInitialized)
            {
                isOk = true;
            }
            else
            {
                if (parenthwwnd == null)
                {
                    return isOk;
                }

                // Stored before initialization because both the uHidDrive constructor and the
                // joystick's cooperative level use this control.
                hwwnd = parenthwwnd;
                isOk = InitPacDrive();
                if (isOk)
                {
                    isOk = true;
                    DeviceInitialized = true;

                    myThread = new Thread(new ThreadStart(myStartingMethod));
                    myThread.Start();
                }
            }
            return isOk;
        }
        private void myStartingMethod()
        {
        }
        /// <summary>
        /// Does nothing unless started. The timer is disabled before the board and joystick are
        /// released so new ticks stop polling devices being torn down. Afterwards DeviceInitialized
        /// is false and StartInterface can run again.
        /// </summary>
        public void StopInterface()
        {
            if (!DeviceInitialized)
            {
                return;
            }

            timer.Enabled = false;
            myThread = null;
            pacDrive.Shutdown();
            pacDrive = null;
            StopJoystick();

            timer = null;
            DeviceInitialized = false;
        }

        /// <summary>
        /// Maps true to 1 and false to 0 for SetLed on output LaserOut (index 3).
        /// </summary>
        public void SetLaser(bool onoff)
        {
            if ((DeviceInitialized == false))
            {
                return;
            }
            if (onoff)
                SetLed(LaserOut, 1);
            else
            {
                SetLed(LaserOut, 0);
            }

        }
        /// <summary>
        /// Same pattern as SetLaser, on output RecordingLed (index 0).
        /// </summary>
        public void SetRecordingLed(bool onoff)
        {
            if ((DeviceInitialized == false))
            {
                return;
            }
            if (onoff)
                SetLed(RecordingLed, 1);
            else
            {
                SetLed(RecordingLed, 0);
            }
        }

        /// <summary>
        /// Same pattern, on output ButtonALed (index 1).
        /// </summary>
        public void SetButtonALed(bool onoff)
        {

            if ((DeviceInitialized == false))
            {
                return;
            }
            if (onoff)
                SetLed(ButtonALed, 1);
            else
            {
                SetLed(ButtonALed, 0);
            }

        }
        /// <summary>
        /// Same pattern, on output ButtonBLed (index 2).
        /// </summary>
        public void SetButtonBLed(bool onoff)
        {
            if ((DeviceInitialized == false))
            {
                return;
            }
            if (onoff)
                SetLed(ButtonBLed, 1);
            else
            {
                SetLed(ButtonBLed, 0);
            }
        }
        #endregion
        #region Init / Initer
        /// <summary>
        /// Initialize must report at least one board. If it reports none, false is returned without
        /// a joystick or timer. When the joystick cannot be set up, the board is shut down and
        /// pacDrive nulled, so a false result leaves no board open. The timer is created only after
        /// the joystick is acquired.
        /// </summary>
        private bool InitPacDrive()
        {
            bool isOk = false;
            pacDrive = new uHidDrive(hwwnd);

            int Number = pacDrive.Initialize();
            if (Number > 0)
            {
                PacDevType = pacDrive.GetDeviceType(uHidBoardNumber).ToString();
                PacVendorId = pacDrive.GetVendorId(uHidBoardNumber);
                PacProductId = pacDrive.GetProductId(uHidBoardNumber);
                PacProductName = pacDrive.GetProductName(uHidBoardNumber);
                PacVersionNumber = pacDrive.GetVersionNumber(uHidBoardNumber);
                PacVendorName = pacDrive.GetVendorName(uHidBoardNumber);
                PacSerialNumber = pacDrive.GetSerialNumber(uHidBoardNumber);
                PacDevicePath = pacDrive.GetDevicePath(uHidBoardNumber);

                // Clears indexes 0 through 15, sixteen outputs in all.
                int i = 0;
                do
                {
                    DigitOutputStates[i] = false;
                    i = i + 1;
                } while (i <= 15);
                // Pushes the cleared array so every output starts switched off.
                pacDrive.SetLEDStates(uHidBoardNumber, DigitOutputStates);

                if (SetJoy())
                {
                    timer = new System.Timers.Timer();
                    // 50 ms gives about 20 polls per second.
                    timer.Interval = 50;
                    timer.Elapsed += new ElapsedEventHandler(this.timer_Tick);
                    timer.Enabled = true;
                    isOk = true;
                }
                else
                {
                    pacDrive.Shutdown();
                    pacDrive = null;
                }
            }

            return isOk;
        }

        private void NotificationSub()
        {
        }

        /// <summary>
        /// Any OnOff of 1 or more switches the output on; 0 or negative switches it off. For
        /// example SetLed(3, 1) sets entry 3 to true and sends the whole array, so every other
        /// output is resent with its current state.
        /// </summary>
        private void SetLed(int LedNum, int OnOff)
        {
            if (OnOff >= 1)
                DigitOutputStates[LedNum] = true;
            else
            {
                DigitOutputStates[LedNum] = false;
            }
            pacDrive.SetLEDStates(uHidBoardNumber, DigitOutputStates);
        }
        #endregion
        #region Joystick
        /// <summary>
        /// Returns false without a message when no game controller is attached, and shows a message
        /// box and returns false if any DirectInput call throws.
        /// </summary>
        private bool SetJoy()
        {
            bool retVal;
            try
            {
                retVal = false;

                DirectX.DeviceList allDevice = DirectX.Manager.GetDevices(DirectX.DeviceClass.GameControl, DirectX.EnumDevicesFlags.AttachedOnly);
                if (allDevice.Count > 0)
                {
                    // The device list is an enumerator, so MoveNext must run before Current gives
                    // the first device.
                    allDevice.MoveNext();
                    DirectX.DeviceInstance di = (DirectX.DeviceInstance)allDevice.Current;

                    // create the device.
                    joystickDevice = new DirectX.Device(di.InstanceGuid);
                    // Background and NonExclusive let the device be read while the window lacks
                    // focus and while other programs also use it.
                    joystickDevice.SetCooperativeLevel(hwwnd, DirectX.CooperativeLevelFlags.Background | DirectX.CooperativeLevelFlags.NonExclusive);
                    joystickDevice.SetDataFormat(DirectX.DeviceDataFormat.Joystick);
                    joystickDevice.Acquire();
                    retVal = true;

                }
            }
            catch (Exception ex)
            {
                Microsoft.VisualBasic.Interaction.MsgBox("Error: " + ex.Message, Microsoft.VisualBasic.MsgBoxStyle.OkOnly,
                    "ERROR");
                retVal = false;
            }
            return retVal;


        }

        /// <summary>
        /// Errors while releasing the joystick are only printed to debug output; the field is
        /// nulled either way.
        /// </summary>
        private void StopJoystick()
        {
            try
            {
                joystickDevice.Unacquire();
                joystickDevice.Dispose();

            }
            catch (Exception ex)
            {
                Debug.Print("Error Joystick stop");
            }

            joystickDevice = null;
        }

        /// <summary>
        /// Uses TryEnter instead of lock so a busy poll never queues up waiting ticks.
        /// </summary>
        private void timer_Tick(object sender, System.EventArgs e)
        {
            // A tick that arrives while the previous one is still running is skipped.
            if (!Monitor.TryEnter(pollLock))
            {
                return;
            }
            try
            {
                joystickPolling();
            }
            finally
            {
                Monitor.Exit(pollLock);
            }
        }

        /// <summary>
        /// Each button is compared with its memo flag. For example, tick 1 reads Trigger pressed
        /// with the memo false, raises Trigger(true) and sets the memo. Tick 2, still pressed,
        /// raises nothing. Tick 3, released, raises Trigger(false). Handlers run inside the poll
        /// lock, so a slow handler makes later ticks skip.
        /// </summary>
        private void joystickPolling()
        {
            byte butData = 0;
            try
            {
                joystickDevice.Poll();

                DirectX.JoystickState jsCur = joystickDevice.CurrentJoystickState;

                // A nonzero button byte counts as pressed.
                butData = jsCur.GetButtons()[TriggerButtonJoyBtn];
                if (butData > 0)
                {
                    if (!TriggerButtonMemo)
                    {
                        if (Trigger != null)
                            Trigger(true);
                    }
                    TriggerButtonMemo = true;
                }
                else
                {
                    if (TriggerButtonMemo)
                    {
                        if (Trigger != null)
                            Trigger(false);
                    }
                    TriggerButtonMemo = false;

                }




                butData = jsCur.GetButtons()[ButtonAJoyBtn];
                if (butData > 0)
                {
                    if (!ButtonAMemo)
                    {
                        if (ButtonOptionA != null)
                            ButtonOptionA(true);
                    }
                    ButtonAMemo = true;
                }
                else
                {

                    if (ButtonAMemo)
                    {
                        if (ButtonOptionA != null)
                            ButtonOptionA(false);
                    }
                    ButtonAMemo = false;
                }


                butData = jsCur.GetButtons()[ButtonBJoyBtn];
                if (butData > 0)
                {
                    if (!ButtonBMemo)
                    {
                        if (ButtonOptionB != null)
                            ButtonOptionB(true);
                    }
                    ButtonBMemo = true;
                }
                else
                {

                    if (ButtonBMemo)
                    {
                        if (ButtonOptionB != null)
                            ButtonOptionB(false);
                    }
                    ButtonBMemo = false;
                }




            }
            catch (Exception ex)
            {
                // Any exception during polling is treated as a lost device. The timer is disabled,
                // but DeviceInitialized stays true so StopInterface still releases the board and
                // joystick.
                Debug.Print("Error: " + ex.Message);

                timer.Enabled = false;
                if (HidDisconnected != null)
                    HidDisconnected();

            }
        }
        #endregion

    }

}
