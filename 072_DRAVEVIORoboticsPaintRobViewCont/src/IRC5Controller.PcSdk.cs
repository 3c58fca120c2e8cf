using System;
using System.Collections.Generic;
using System.Threading;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using ControllerMode = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.ControllerMode;
using ControllerState = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.ControllerState;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5
{
    /// <summary>
    /// The connection to the controller through the controller API (002): finds the controller on
    /// the network by its IP address, connects, logs on, follows its state, mode and connection, and
    /// reconnects when the connection is lost.
    /// </summary>
    public abstract partial class IRC5Controller
    {
        /// <summary>How long to wait between two attempts to reach the controller.</summary>
        private const int RECONNECT_INTERVAL_MS = 10000;

        internal DRAVEVIO.Robotics.Controllers.Controller _capiController;
        private Thread _connectThread;
        private volatile bool _disposing;

        partial void OnConnect()
        {
            _connectThread = new Thread(ConnectLoop) { IsBackground = true, Name = "IRC5 connect " + IPAddress };
            _connectThread.Start();
        }

        private void ConnectLoop()
        {
            while (!_disposing)
            {
                if (_capiController == null)
                {
                    TryConnect();
                }
                Thread.Sleep(RECONNECT_INTERVAL_MS);
            }
        }

        private void TryConnect()
        {
            try
            {
                ControllerInfo info = PcSdkHelper.GetControllerInfoFromIp(IPAddress);
                if (info == null)
                {
                    ConnectionStatus = "Controller not found on the network";
                    return;
                }
                var controller = DRAVEVIO.Robotics.Controllers.Controller.Connect(info, ConnectionType.Standalone);
                bool hasUser = !string.IsNullOrWhiteSpace(UserName);
                controller.Logon(hasUser ? new UserInfo(UserName, Password) : new UserInfo(DEFAULT_USER.Name, DEFAULT_USER.Password));
                controller.StateChanged += CapiController_StateChanged;
                controller.OperatingModeChanged += CapiController_OperatingModeChanged;
                controller.ConnectionChanged += CapiController_ConnectionChanged;
                _capiController = controller;

                SetState(ConvertState(controller.State));
                SetMode(ConvertMode(controller.OperatingMode));
                var options = new List<string>();
                if (controller.IsOptionPresent("PaintWare"))
                {
                    options.Add("PaintWare");
                }
                // The event log subscribes to the controller's messages when it hears of the connection.
                SetConnected(true, controller.RobotWare.Version.ToString(), options.AsReadOnly(),
                    EventLog ?? new Elog.EventLog(this), Mastership ?? new Mastership(this));
            }
            catch (Exception ex)
            {
                ConnectionStatus = "Failed to connect - " + ex.Message;
                Logger.Internal.LogMessage(Severity.Warning, Name, "Failed to connect to controller ({0}) - {1}", IPAddress, ex.Message);
                DropController();
            }
        }

        private void CapiController_StateChanged(object sender, StateChangedEventArgs e)
        {
            SetState(ConvertState(e.NewState));
        }

        private void CapiController_OperatingModeChanged(object sender, OperatingModeChangeEventArgs e)
        {
            SetMode(ConvertMode(e.NewMode));
        }

        private void CapiController_ConnectionChanged(object sender, ConnectionChangedEventArgs e)
        {
            if (!e.Connected)
            {
                // The connect loop connects again.
                DropController();
                SetConnected(false);
            }
        }

        private void DropController()
        {
            var controller = _capiController;
            _capiController = null;
            if (controller != null)
            {
                controller.StateChanged -= CapiController_StateChanged;
                controller.OperatingModeChanged -= CapiController_OperatingModeChanged;
                controller.ConnectionChanged -= CapiController_ConnectionChanged;
                try
                {
                    controller.Logoff();
                    controller.Dispose();
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogExceptionAsDebug(ex);
                }
            }
        }

        partial void OnDisconnect()
        {
            _disposing = true;
            DropController();
        }

        partial void OnLogin(string user, string password)
        {
            var controller = _capiController;
            if (controller != null)
            {
                controller.Logoff();
                controller.Logon(new UserInfo(user, password));
            }
        }

        partial void OnRestart(ref bool restarted)
        {
            var controller = _capiController;
            if (controller != null)
            {
                controller.Restart(ControllerStartMode.Warm);
                restarted = true;
            }
        }

        partial void OnCreateDataServer(ref IDataServer dataServer)
        {
            dataServer = new RABServer(this);
            ((RABServer)dataServer).ParentMachine = ParentMachine;
        }

        partial void OnGetDateTime(ref DateTime value)
        {
            var controller = _capiController;
            if (controller != null)
            {
                value = controller.DateTime;
            }
        }

        partial void OnGetProperty(string name, ref object value)
        {
            var controller = _capiController;
            if (controller != null && name == "RobotSerial")
            {
                value = controller.MotionSystem.ActiveMechanicalUnit.SerialNumber;
            }
        }

        private static ControllerState ConvertState(DRAVEVIO.Robotics.Controllers.ControllerState state)
        {
            switch (state)
            {
                case DRAVEVIO.Robotics.Controllers.ControllerState.Init:
                    return ControllerState.Init;
                case DRAVEVIO.Robotics.Controllers.ControllerState.MotorsOff:
                    return ControllerState.MotorsOff;
                case DRAVEVIO.Robotics.Controllers.ControllerState.MotorsOn:
                    return ControllerState.MotorsOn;
                case DRAVEVIO.Robotics.Controllers.ControllerState.GuardStop:
                    return ControllerState.GuardStop;
                case DRAVEVIO.Robotics.Controllers.ControllerState.EmergencyStop:
                case DRAVEVIO.Robotics.Controllers.ControllerState.EmergencyStopReset:
                    return ControllerState.EmergencyStop;
                case DRAVEVIO.Robotics.Controllers.ControllerState.SystemFailure:
                    return ControllerState.SysFail;
                default:
                    return ControllerState.Unknown;
            }
        }

        private static ControllerMode ConvertMode(ControllerOperatingMode mode)
        {
            switch (mode)
            {
                case ControllerOperatingMode.Auto:
                    return ControllerMode.Auto;
                case ControllerOperatingMode.ManualReducedSpeed:
                    return ControllerMode.Manual;
                case ControllerOperatingMode.ManualFullSpeed:
                    return ControllerMode.ManualFullSpeed;
                default:
                    return ControllerMode.Unknown;
            }
        }
    }
}
