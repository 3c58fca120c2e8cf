using System;
using System.Threading;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// VC panel private implementation.
    /// </summary>
    internal class RobVcPanel : IRobVcPanel, IDisposable
    {
        /// <summary>
        /// The connection is borrowed from the caller; Dispose releases only the semaphore and
        /// never touches it.
        /// </summary>
        private RobControllerConnection _conn;
        /// <summary>
        /// Serializes SetOperatingMode so two mode sequences cannot interleave their selector
        /// writes and acknowledges; Dispose sets it to null, so calls after Dispose fail.
        /// </summary>
        private SemaphoreSlim _operatingModeSemaphore = new SemaphoreSlim(1);
        private bool _noPanelBoard;
        private bool _keyLessModeSwitch;

        /// <summary>
        /// Total wait is 100+200+500+1200+2000+2000 = 6000 ms plus polling time, matching the
        /// controller's 6 second acknowledge timeout noted in WaitForModeInternal.
        /// </summary>
        private static readonly int[] _sleepTimes = new int[] { 100, 200, 500, 1200, 2000, 2000 };

        private const string _panelBus = "Local";
        private const string _panelUnit = "PANEL";
        /// <summary>
        /// At most this many input bytes are packed into the 32-bit value returned by GetUnitData.
        /// </summary>
        private const int VCPANELSIZE = 4;

        private RobVcPanel(RobControllerConnection conn)
        {
            _conn = conn;
        }

        public void Dispose()
        {
            _operatingModeSemaphore.Dispose();
            _operatingModeSemaphore = null;
        }

        /// <summary>
        /// Returns if the switch keyless.
        /// </summary>
        public bool KeylessModeSwitch
        {
            get
            {
                return _keyLessModeSwitch;
            }
        }

        /// <summary>
        /// Returns if there is no panel board.
        /// </summary>
        public bool NoPanelBoard
        {
            get
            {
                return _noPanelBoard;
            }
        }

        /// <summary>
        /// Throws ArgumentException for any controller type other than VC; the flags set here stay
        /// fixed for the panel's lifetime.
        /// </summary>
        internal static async Task<RobVcPanel> CreateAsync(RobControllerConnection conn)
        {
            if (conn.ControllerInfo.Type != RobCtrlType.VC)
                throw new ArgumentException("Not a VC connection");

            RobVcPanel panel = new RobVcPanel(conn);

            // From 7.0.0 on, both flags are forced true without querying the controller, so later
            // mode changes always go through the keyless calls.
            if (conn.CheckVersion(7, 0, 0))
            {
                // There is no panel board.
                panel._noPanelBoard = true;
                panel._keyLessModeSwitch = true;
            }
            else
            {
                var state = await conn.Controller.GetControllerState().ConfigureAwait(false);

                // In SystemFailure the panel signals, board detection and keyless option are all
                // skipped, so both flags stay false.
                if (state != RobControllerState.SystemFailure)
                {
                    try
                    {
                        await panel.InitPanelSignals().ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        // Writing to I/O may fail in rare cases, just ignore.
                        RobHostServices.OnInternalException(ex, true);
                    }

                    if (conn.CheckVersion(6, 1, 0))
                    {
                        // Drives with no panel board (sideport) has this data, but
                        // drives with panel board do not. RSC can use this to know if
                        // there is a panel or not.
                        try
                        {
                            // The loop stops at the first robot type with a non-empty
                            // integrated_unit_0, so one such entry is enough to mark the panel
                            // board absent.
                            foreach (string moc in await conn.Configuration
                                               .TryGetInstanceNames("MOC", "ROBOT_TYPE").ConfigureAwait(false))
                            {
                                string mocProp = await conn.Configuration
                                                            .TryGetAttributeValue("MOC", "ROBOT_TYPE",
                                                                                  moc, "integrated_unit_0", true).ConfigureAwait(false);
                                panel._noPanelBoard = !string.IsNullOrEmpty(mocProp);
                                if (panel._noPanelBoard)
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Cfg access may fail in rare cases, just ignore.
                            RobHostServices.OnInternalException(ex, true);
                        }
                    }

                    if (conn.CheckVersion(6, 3, 0))
                    {
                        // Non-short-circuit '|' so both option queries always run; either option
                        // being present enables keyless mode.
                        panel._keyLessModeSwitch =
                            await conn.Controller.IsOptionPresent("KLMODESWITCH").ConfigureAwait(false) |
                            await conn.Controller.IsOptionPresent("KLMODESWITCH2").ConfigureAwait(false);
                    }
                }
            }
            return panel;
        }

        /// <summary>
        /// Writes the idle panel inputs and outputs at once; only bits set in each mask are
        /// changed, and the returned task fails if either write fails.
        /// </summary>
        private Task InitPanelSignals()
        {
            // Init input data.
            uint inputData = 0;
            uint inputMask = 0;

            // Input data determines DI's state we get when we write to Input DO's.
            // These can be used to simulate panel signals via output signals DO31.15 and up (note 31 is Input DO unit).
            inputData = 0x00000001u;
            inputData |= 0x00000002u;
            inputData |= 0x00002000u;
            inputData |= 0x00004000u;
            inputData |= 0x00010000u;
            inputData |= 0x00020000u;
            inputData |= 0x00080000u;
            inputData |= 0x00100000u;
            inputData |= 0x01000000u;
            inputData |= 0x02000000u;
            inputData |= 0x04000000u;
            inputData |= 0x08000000u;
            inputData |= 0x10000000u;
            inputData |= 0x00400000u;
            inputData |= 0x00800000u;

            // The mask lists the same bits as inputData, so every bit written here is set to 1.
            inputMask = 0x00000001u;
            inputMask |= 0x00000002u;
            inputMask |= 0x00002000u;
            inputMask |= 0x00004000u;
            inputMask |= 0x00010000u;
            inputMask |= 0x00020000u;
            inputMask |= 0x00080000u;
            inputMask |= 0x00100000u;
            inputMask |= 0x01000000u;
            inputMask |= 0x02000000u;
            inputMask |= 0x04000000u;
            inputMask |= 0x08000000u;
            inputMask |= 0x10000000u;
            inputMask |= 0x00400000u;
            inputMask |= 0x00800000u;

            Task t1 = _conn.IO.WriteInputData(_panelBus, _panelUnit, 0, inputData, inputMask);

            // Init output data.
            // Output data determines DO's state that is written to outside world when the Controller DO's change state.
            // This can be used to simulate that signals are written to panel via Output signals DO32.0 and up (note 32 is Output DO unit).
            uint outputData = 0x00000020u;
            // Only bit 0x20 of the output data is touched, and it is set to 1.
            uint outputMask = 0x00000020u;

            Task t2 = _conn.IO.WriteOutputData(_panelBus, _panelUnit, 0, outputData, outputMask);

            return Task.WhenAll(t1, t2);
        }

        /// <summary>
        /// Throws for keyless controllers; those must use the controller's keyless call instead of
        /// panel inputs.
        /// </summary>
        public Task SetOperatingModeSelector(RobControllerOperatingMode mode)
        {
            if (_keyLessModeSwitch)
                throw new InvalidOperationException("Use IRobController.SetOperatingModeKeyless()");

            if (_noPanelBoard)
            {
                // Without a panel board the mode key is one digital signal: 1 for Auto, 0 for both
                // manual modes.
                RobIOSignalValue value = new RobIOSignalValue
                {
                    DigitalValue = mode == RobControllerOperatingMode.Auto ? (uint)1 : 0,
                    IsDigital = true
                };
                // Last two parameters are not used with IO Value so leave to default.
                return _conn.IO.TryWriteIOSignal("VP_MODEKEY", RobIOSignalWriteMode.Value, value, new RobIOSignalWriteArguments());
            }

            // Each branch starts from all ones and clears two of the six selector bits, so the
            // mask below writes the other four as 1. For Auto, 0x80 and 0x200 are cleared.
            uint data = 0;
            if (mode == RobControllerOperatingMode.Auto)
            {
                // Deactivate 
                data = ~data;
                data = data ^ 0x00000080u;
                data = data ^ 0x00000200u;
                data = data ^ 0x00000100u;
                data = data ^ 0x00000400u;
            }
            else if (mode == RobControllerOperatingMode.ManualReducedSpeed)
            {
                // Deactivate 
                data = ~data;
                data = data ^ 0x00000020u;
                data = data ^ 0x00000040u;
                data = data ^ 0x00000100u;
                data = data ^ 0x00000400u;
            }
            else if (mode == RobControllerOperatingMode.ManualFullSpeed)
            {
                // Deactivate 
                data = ~data;
                data = data ^ 0x00000020u;
                data = data ^ 0x00000040u;
                data = data ^ 0x00000080u;
                data = data ^ 0x00000200u;
            }
            else
                return TaskUtils.Fail(new ArgumentException("mode"));

            uint mask = 0x00000020u;
            mask |= 0x00000040u;
            mask |= 0x00000080u;
            mask |= 0x00000200u;
            mask |= 0x00000100u;
            mask |= 0x00000400u;

            return _conn.IO.WriteInputData(_panelBus, _panelUnit, 0, data, mask);
        }

        public Task SetMotorsOnButtonState(bool pressed)
        {
            if (_noPanelBoard)
            {
                RobIOSignalValue value = new RobIOSignalValue
                {
                    DigitalValue = pressed ? (uint)1 : 0,
                    IsDigital = true
                };
                // Last two parameters are not used with IO Value so leave to default.
                return _conn.IO.TryWriteIOSignal("VP_MOTOPB", RobIOSignalWriteMode.Value, value, new RobIOSignalWriteArguments());
            }

            // Only bit 0x1000 is written; pressed sets it to 1, released clears it through the
            // all-ones-minus-bit value.
            uint data = 0;
            if (pressed == true)
            {
                data = 0x00001000u;
            }
            else
            {
                data = ~data;
                data = data ^ 0x00001000u;
            }
            return _conn.IO.WriteInputData(_panelBus, _panelUnit, 0, data, 0x00001000u);
        }

        /// <summary>
        /// Without keyless support this simulates a press: button down, 100 ms hold, button up.
        /// </summary>
        public async Task PressMotorsOn()
        {
            if (_keyLessModeSwitch)
            {
                await _conn.Controller.SetControllerStateKeyLess(RobControllerState.MotorsOn).ConfigureAwait(false);
            }
            else
            {
                await SetMotorsOnButtonState(true).ConfigureAwait(false);
                await Task.Delay(100).ConfigureAwait(false);
                await SetMotorsOnButtonState(false).ConfigureAwait(false);
            }
        }

        public async Task<RobEnablingDeviceState> GetEnablingDeviceState()
        {
            RobEnablingDeviceState retState;

            if (_conn.CheckVersion(7, 0, 0))
            {
                // From 7.0.0 the state is read from a safety signal instead of panel data; only
                // the value 1 counts as enabled.
                retState = (await _conn.IO.GetIOSignalProperties("scEnableSwitch")).LogicalValue.DigitalValue == 1 ?
                          RobEnablingDeviceState.Enabled : RobEnablingDeviceState.Disabled;
            }
            else
            {
                uint data = await GetUnitData().ConfigureAwait(false);
                uint threeStateAuto = data & 0x00000008u;
                uint threeStateManual = data & 0x00000010u;
                // Either of the two three-state bits being set counts as enabled.
                retState = (threeStateAuto != 0 || threeStateManual != 0) ?
                           RobEnablingDeviceState.Enabled : RobEnablingDeviceState.Disabled;
            }

            return retState;
        }

        /// <summary>
        /// Gets unit data for panel board.
        /// The up to four unit data bytes are returned in a uint. The lowest bytes the first data element.
        /// </summary>
        /// <remarks>
        /// This function assumes that the panel is connected to unit 0 of the Local bus
        /// and that there is only one panel connected.
        /// </remarks>
        private async Task<uint> GetUnitData()
        {
            if (_conn.CheckVersion(7, 0, 0))
            {
                // There is no panel board.
                throw new InvalidOperationException("No panel board");
            }

            RobIOUnitData[] data = await _conn.IO.ReadInputData(_panelBus, _panelUnit).ConfigureAwait(false);
            uint combinedData = 0;

            // Packs bytes from last to first so data[0] ends in the lowest byte. Example: bytes
            // {0x01, 0x02} give 0x0201. Bytes past the fourth are ignored.
            for (int i = Math.Min(data.Length, VCPANELSIZE); i > 0; i--)
            {
                combinedData = combinedData << 8;
                combinedData |= data[i - 1].Data;
            }
            return combinedData;
        }

        public async Task SetEnablingDeviceState(RobEnablingDeviceState state)
        {
            if (_conn.CheckVersion(7, 0, 0))
            {
                // The same "2.0" POST pattern is used for the emergency stop in SetEmergencyStop.
                String sca = "state=" + ((state == RobEnablingDeviceState.Enabled) ? "on" : "off");
                await _conn.GetRWS().RwsClient.PostAsync("/rw/panel/enable-switch", sca, "2.0");
            }
            else if (_noPanelBoard)
            {
                RobIOSignalValue value = new RobIOSignalValue
                {
                    DigitalValue = state == RobEnablingDeviceState.Enabled ? (uint)1 : 0,
                    IsDigital = true
                };
                // Last two parameters are not used with IO Value so leave to defaut.
                await _conn.IO.TryWriteIOSignal("VP_ENABLE", RobIOSignalWriteMode.Value, value, new RobIOSignalWriteArguments()).ConfigureAwait(false);
            }
            else
            {
                // Enabled sets both bits 0x08 and 0x10; Disabled writes all ones minus those bits,
                // so under the mask both become 0.
                uint data = 0;
                if (state == RobEnablingDeviceState.Enabled)
                {
                    data = 0x00000008u;
                    data |= 0x00000010u;
                }
                else
                {
                    data = ~data;
                    data = data ^ 0x00000008u;
                    data = data ^ 0x00000010u;
                }

                await _conn.IO.WriteInputData(_panelBus, _panelUnit, 0, data, 0x00000008u | 0x00000010u).ConfigureAwait(false);
            }
        }

        public async Task SetMotorState(bool motorsOn)
        {
            // Restarts are blocked while the motor sequence runs and unblocked on exit, even if it
            // throws.
            using (_conn.BlockRestart())
            {
                await ChangeMotorStateInternal(motorsOn).ConfigureAwait(false);
            }
        }

        public Task<bool> WaitForControllerState(RobControllerState newState)
        {
            // Polls with doubling delays (100, 200, 400 ... ms) until the total sleep reaches 6000
            // ms.
            return WaitForStateInternal(newState, 6000);
        }

        public async Task SetOperatingMode(RobControllerOperatingMode requestedMode)
        {
            await _operatingModeSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                // The restart block is held inside the semaphore, so it is released before the
                // semaphore.
                using (_conn.BlockRestart())
                {
                    await SetOperatingModeInternal(requestedMode).ConfigureAwait(false);
                }
            }
            finally
            {
                _operatingModeSemaphore.Release();
            }
        }

        private async Task SetOperatingModeInternal(RobControllerOperatingMode requestedMode)
        {
            RobControllerOperatingMode curMode = await _conn.Controller.GetOperatingMode().ConfigureAwait(false);

            // If the mode is already the correct in one case the mode won't change but the system might 
            // be brought into GuardStop, if someone has manually changed the selector via the panel.
            // In this case we will try to get the system to MotorsOn by doing a selector change.
            if (curMode == requestedMode)
            {
                // A recursive call happens only for Auto in GuardStop. It requests
                // ManualReducedSpeed, which cannot recurse again, then falls through to go back to
                // Auto.
                RobControllerState controllerState = await _conn.Controller.GetControllerState().ConfigureAwait(false);
                if (requestedMode == RobControllerOperatingMode.Auto && controllerState == RobControllerState.GuardStop)
                {
                    await SetOperatingModeInternal(RobControllerOperatingMode.ManualReducedSpeed).ConfigureAwait(false);
                    // For auto, since we just did a mode change to manual we also want it in Auto now since
                    // requestedMode == RobControllerOperatingMode.Auto, so continue.
                }
                else
                {
                    return; // do nothing if mode is same as current.
                }
            }

            // Before 7.0.0, a panel without a board is not switched to ManualFullSpeed at all; the
            // method just returns.
            if (requestedMode == RobControllerOperatingMode.ManualFullSpeed && _noPanelBoard && !_conn.CheckVersion(7, 0, 0))
            {
                // There is no panel to set/do anything for ManualFullSpeed so just return as controller will be in correct state.
                return;
            }

            // Assume input state is in AutoMode.
            RobControllerOperatingMode newSelectorPos = RobControllerOperatingMode.Auto;
            // Undefined means no alternative mode is accepted when waiting.
            RobControllerOperatingMode expectedMode = RobControllerOperatingMode.Undefined;
            RobControllerOperatingMode alternativeMode = RobControllerOperatingMode.Undefined; // Allowed alternative mode to wait for, as mode can switch after some time.

            // CAUTION!
            // No more awaits before doing operating mode change below. 
            // Otherwise you may risk breaking the sequence to trigger correct mode and ack combination.

            if (requestedMode == RobControllerOperatingMode.Auto && curMode != RobControllerOperatingMode.AutoChange)
            {
                // Asking to change to Auto while current mode is not auto.
                if (_noPanelBoard && !_keyLessModeSwitch)
                {
                    // Without a board the selector goes to manual first so that the later switch
                    // to Auto is seen as a change.
                    await SetOperatingModeSelector(RobControllerOperatingMode.ManualReducedSpeed).ConfigureAwait(false);
                }
                else if (_keyLessModeSwitch && _conn.CheckVersion(7, 0, 0))
                {
                    await _conn.Controller.SetOperatingModeKeyLess(RobControllerOperatingMode.ManualReducedSpeed).ConfigureAwait(false);
                }
                // ChangeMotorStateInternal throws InvalidOperationException when the current mode
                // is Auto and motors are turned off. After the selector write above, the mode read
                // there is expected to be manual.
                await ChangeMotorStateInternal(false).ConfigureAwait(false);
                expectedMode = RobControllerOperatingMode.AutoChange; // Assume input state is in AutoMode.
                alternativeMode = RobControllerOperatingMode.Auto;
            }
            else if (requestedMode == RobControllerOperatingMode.ManualFullSpeed && curMode != RobControllerOperatingMode.ManualFullSpeedChange)
            {
                await ChangeMotorStateInternal(false).ConfigureAwait(false);
                expectedMode = RobControllerOperatingMode.ManualFullSpeedChange;
                alternativeMode = RobControllerOperatingMode.ManualFullSpeed;
                newSelectorPos = RobControllerOperatingMode.ManualFullSpeed;
            }
            else if (requestedMode == RobControllerOperatingMode.ManualReducedSpeed)
            {
                // Only full speed to reduced speed needs motors off first; from Auto the selector
                // is moved straight away.
                if (curMode == RobControllerOperatingMode.ManualFullSpeed)
                {
                    // Must first switch motors off if change from full speed to reduced speed.
                    await ChangeMotorStateInternal(false).ConfigureAwait(false);
                }
                expectedMode = RobControllerOperatingMode.ManualReducedSpeed;
                newSelectorPos = RobControllerOperatingMode.ManualReducedSpeed;
            }
            else if (curMode == RobControllerOperatingMode.AutoChange || curMode == RobControllerOperatingMode.ManualFullSpeedChange)
            { // curMode is AutoChange or ManualFullSpeedChange, so acknowledge.
                await AcknowledgeModeInternal().ConfigureAwait(false);
                return;
            }

            if (_keyLessModeSwitch)
                await _conn.Controller.SetOperatingModeKeyLess(newSelectorPos).ConfigureAwait(false);
            else
                await SetOperatingModeSelector(newSelectorPos).ConfigureAwait(false);


            // Throws RobApiException if neither the expected nor the alternative mode appears
            // within about 6 seconds, so the steps below are skipped.
            await WaitForModeInternal(expectedMode, alternativeMode).ConfigureAwait(false);

            // Auto and ManualFullSpeed take effect only after an acknowledge;
            // AcknowledgeModeInternal returns at once if no change is pending.
            if (requestedMode == RobControllerOperatingMode.Auto || requestedMode == RobControllerOperatingMode.ManualFullSpeed)
            {
                await AcknowledgeModeInternal().ConfigureAwait(false);
            }

            if (requestedMode == RobControllerOperatingMode.Auto &&
                await _conn.Controller.GetSpeedRatio().ConfigureAwait(false) != 100)
            {
                // From 7.0.2 the speed ratio write runs while holding RAPID mastership.
                if (_conn.CheckVersion(7, 0, 2))
                    await _conn.MastershipHelper.ExecuteWithResourceAsync(RobMastershipResource.RAPID, async () => await _conn.Controller.SetSpeedRatio(100).ConfigureAwait(false), true).ConfigureAwait(false);
                else
                    await _conn.Controller.SetSpeedRatio(100).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Wait for specific state for a certain time.
        /// Controller should be in state 'requestedState' within time out time.
        /// </summary>
        /// <param name="requestedState"></param>
        /// <returns>True if state is reached, false if we time out.</returns>
        private async Task<bool> WaitForStateInternal(RobControllerState requestedState, int timeOut = 6000)
        {
            // The state is checked once before any delay, so a state that is already reached
            // returns without waiting.
            if (await _conn.Controller.GetControllerState().ConfigureAwait(false) == requestedState)
                return true;

            int time = 0;
            int delta = 100;
            // The check happens before each sleep, so the last sleep can overshoot. With 1800:
            // 100+200+400+800+1600 = 3100 ms in total.
            while (time < timeOut)
            {
                await Task.Delay(delta).ConfigureAwait(false);
                time += delta;

                if (await _conn.Controller.GetControllerState().ConfigureAwait(false) == requestedState)
                    return true;

                delta *= 2;
            }
            return false;
        }

        /// <summary>
        /// Wait for specific operating mode to be active, within appropriate time.
        ///  If appropriate time is exceeded we throw a RobApiException and may leave operating mode in undefined state.
        /// </summary>
        /// <param name="requestedMode"></param>
        /// <param name="alternativeMode">An allowed alternative operating mode that we may wait for</param>
        private async Task WaitForModeInternal(RobControllerOperatingMode requestedMode,
                                               RobControllerOperatingMode alternativeMode = RobControllerOperatingMode.Undefined)
        {
            RobControllerOperatingMode mode = await _conn.Controller.GetOperatingMode().ConfigureAwait(false);
            if (mode == requestedMode)
                return;

            if (alternativeMode != RobControllerOperatingMode.Undefined && mode == alternativeMode)
                return;

            // Keep the time within Acknowledge timeout time on the controller which is 6 seconds.
            foreach (int sleepTime in _sleepTimes)
            {
                await Task.Delay(sleepTime).ConfigureAwait(false);

                mode = await _conn.Controller.GetOperatingMode().ConfigureAwait(false);
                if (mode == requestedMode)
                    return;

                if (alternativeMode != RobControllerOperatingMode.Undefined && mode == alternativeMode)
                    return;
            }
            // The mode can stay partly changed after this throw; callers get no rollback.
            throw new RobApiException(RobHResult.ROBAPI_E_OPERATING_MODE_NOT_CHANGED,
                                      $"The operating mode was not changed to {requestedMode}.");
        }

        /// <summary>
        /// Change motor state.
        /// </summary>
        /// <param name="on">Set motors on/off.</param>
        /// <returns>False if we time out motor is faulty.</returns>
        private async Task<bool> ChangeMotorStateInternal(bool on)
        {
            // The return value reports whether the state was reached; mode changes in
            // SetOperatingModeInternal ignore it.
            RobControllerState newState = on ? RobControllerState.MotorsOn : RobControllerState.MotorsOff;
            RobControllerOperatingMode opmode = await _conn.Controller.GetOperatingMode().ConfigureAwait(false);
            // Turning motors off in Auto is refused with InvalidOperationException.
            if (opmode == RobControllerOperatingMode.Auto && !on)
                throw new InvalidOperationException();

            // See if we need a guardstop instead of motorsoff.
            if (!on)
            {
                // In manual modes, releasing the enabling device gives GuardStop rather than
                // MotorsOff, so GuardStop is the target state.
                if (opmode == RobControllerOperatingMode.ManualReducedSpeed ||
                         opmode == RobControllerOperatingMode.ManualFullSpeed)
                    newState = RobControllerState.GuardStop;
            }

            RobControllerState state = await _conn.Controller.GetControllerState().ConfigureAwait(false);
            // If we are already in requested state.
            if (state == newState)
                return true;
            // If emergency stop controller will not accept motor state changes.
            if (state == RobControllerState.EmergencyStop || state == RobControllerState.SystemFailure)
                return true;

            if (on)
            {
                // If we are in EMERGENCY_STOP_RESET then the enabling device must be released.
                if (state == RobControllerState.EmergencyStopReset)
                {
                    // Motors cannot come on from EmergencyStopReset while the enabling device is
                    // held, so it is released first.
                    if (await GetEnablingDeviceState().ConfigureAwait(false) == RobEnablingDeviceState.Enabled)
                    {
                        // No need to let the customer configure the panel board to set the controller to DISABLE state.
                        await SetEnablingDeviceState(RobEnablingDeviceState.Disabled).ConfigureAwait(false);
                    }
                }
            }

            // Wait for safety unlatched in Safety Controllers.
            if (_conn.CheckVersion(7, 0, 0))
            {
                var retainedConfig = await _conn.GetRetained().IOConfiguration.ConfigureAwait(false);
                if (retainedConfig.GetSignal("scDriveEnableAllowed") != null)
                {
                    // Waits up to 10000 ms for the drive-enable signal, and only when the signal
                    // is configured.
                    await _conn.IO.WaitSignal("scDriveEnableAllowed", 1,
                                              10000).ConfigureAwait(false);
                }
            }

            // Any other cases than change from a state where the motor can't be engaged
            // to a state where it is possible, the motor should engage with panel signals.
            if (state != RobControllerState.EmergencyStopReset &&
                    (opmode == RobControllerOperatingMode.ManualReducedSpeed ||
                     opmode == RobControllerOperatingMode.ManualFullSpeed))
            {
                await SetEnablingDeviceState(on ? RobEnablingDeviceState.Enabled : RobEnablingDeviceState.Disabled).ConfigureAwait(false);
            }
            else
            {
                //In Automatic mode there is no threestate positions avaible on panel so we use MotorsOn button.
                await PressMotorsOn().ConfigureAwait(false);

                // A short 1800 ms first wait; on timeout one more press is made before the full
                // 6000 ms wait below.
                bool ok = await WaitForStateInternal(newState, 1800).ConfigureAwait(false);
                if (ok)
                    return true;

                // if faulty we need to press motors on (button is in GuardStop).
                if (!ok)
                {
                    // could be in guardstop, press motors on again.
                    await PressMotorsOn().ConfigureAwait(false);
                }
            }
            return await WaitForStateInternal(newState, 6000);
        }

        private async Task AcknowledgeModeInternal()
        {
            RobControllerOperatingMode mode = await _conn.Controller.GetOperatingMode().ConfigureAwait(false);
            if (mode != RobControllerOperatingMode.AutoChange &&
                mode != RobControllerOperatingMode.ManualFullSpeedChange)
                return; // Do nothing if we are not in either auto change or manual full change mode.

            // This is fixed from the mode read at entry and picks both the acknowledge type and
            // the final mode to wait for.
            bool ackAuto = mode == RobControllerOperatingMode.AutoChange;

            // Retry acknowledge
            // Controller can time out on Acknowledge after 6 seconds, we will retry and work out
            // if controller timed out or the mode has already been reached in which case we return.
            const int retries = 10;  // Retries will take about 5 seconds.
            // Ten tries with 500 ms pauses is about 5 seconds, within the controller's 6 second
            // acknowledge timeout. A success breaks out before the pause.
            for (int i = 1; i <= retries; i++)
            {
                try
                {
                    await _conn.Controller.Acknowledge((ackAuto) ? RobAcknowledgeType.AutoAck :
                                          RobAcknowledgeType.ManfAck).ConfigureAwait(false);
                    break;

                }
                catch (RobApiException e) when (e.RobHResult == RobHResult.SYS_CTRL_E_REJECT ||
                                       e.RobHResult == RobHResult.SYS_CTRL_E_SYSORCH_ALREADY_ACTIVE)
                {
                    // Special case for drive moved to ManualFullSpeed but really fast (> 1 sec) getting stuck in state mid change.
                    // Some Controllers just return CAN_ERR_TIMEOUT but VirtualController return SYS_CTRL_E_SYSORCH_ALREADY_ACTIVE
                    mode = await _conn.Controller.GetOperatingMode().ConfigureAwait(false);
                    // If we already have the mode we want, just return.
                    if ((ackAuto && mode == RobControllerOperatingMode.Auto) ||
                                (!ackAuto && mode == RobControllerOperatingMode.ManualFullSpeed))
                        return;

                    // The pause runs only after a rejected try; the last reject is rethrown
                    // instead.
                    if (i == retries)
                        throw; //Give up throwing last reject. Sleep for 500 millisec. at end of loop.
                }
                await Task.Delay(500).ConfigureAwait(false);
            }

            // Confirms the acknowledged mode took effect; throws RobApiException after about 6
            // seconds otherwise.
            await WaitForModeInternal(ackAuto ? RobControllerOperatingMode.Auto : RobControllerOperatingMode.ManualFullSpeed).ConfigureAwait(false);
        }

        public async Task SetEmergencyStop(bool set)
        {
            if (_conn.CheckVersion(7, 0, 0))
            {
                // The RWS state is inverted: setting the emergency stop posts "off" and clearing
                // it posts "on".
                String sca = "state=" + (set ? "off" : "on");
                await _conn.GetRWS().RwsClient.PostAsync("/rw/panel/emergency-stop", sca, "2.0");
            }
            else
            {
                // Set writes all ones minus four bits; clear sets those four. Only 0x01 and 0x02
                // are under the mask, so 0x400000 and 0x800000 are never changed here.
                uint data = 0;
                if (set == true)
                {
                    // Deactivate
                    data = ~data;
                    data = data ^ 0x00000001u;
                    data = data ^ 0x00000002u;
                    data = data ^ 0x00400000u;
                    data = data ^ 0x00800000u;
                }
                else
                {
                    data = 0x00000001u;
                    data |= 0x00000002u;
                    data |= 0x00400000u;
                    data |= 0x00800000u;
                }

                await _conn.IO.WriteInputData(_panelBus, _panelUnit, 0, data, 0x00000001u | 0x00000002u);
            }
        }

        public async Task<bool> GetEmergencyStop()
        {
            if (_conn.CheckVersion(7, 0, 0))
            {
                // From 7.0.0 a signal value of 0 means the emergency stop is active.
                return (await _conn.IO.GetIOSignalProperties("scLocalEmergencyStop")).LogicalValue.DigitalValue == 0;
            }
            else
            {
                uint data = await GetUnitData().ConfigureAwait(false);

                bool es = (data & 0x00000001u) != 0;
                bool es2 = (data & 0x00000002u) != 0;

                // Active only when both bits 0x01 and 0x02 are 0; either one set means no
                // emergency stop.
                return !(es || es2);
            }
        }
    }
}
