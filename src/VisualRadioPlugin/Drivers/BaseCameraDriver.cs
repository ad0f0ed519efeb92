/*
 * Drives a remote camera through one serial command queue: the public setters wrap each request in
 * a CameraCommand and post it to an ActionBlock, and Process runs the queued commands one at a
 * time. Process first raises StateChanged with a predicted copy of the state where a pre-action
 * exists, then calls the matching abstract Execute method under a per-request timeout, and finally
 * raises StateChanged with the live State. Subclasses supply the device protocol through the
 * abstract Execute methods and the value-to-text converters, and they share the protected State
 * with this class. StartAsync starts one background loop, either periodic UpdateState or periodic
 * CheckConnection polling, and StopAsync or Dispose cancels it through the shared stop token. The
 * connection flag in State is set from the outcome of each command.
 */
using CommonUtils.Log.Helpers;
using Solrovan.Sys;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;

namespace VisualRadioPlugin.Drivers
{
    public abstract class BaseCameraDriver : IDisposable
    {
        /// <summary>
        /// Raised with the predicted state from a pre-action before a command runs, with the live
        /// State after every processed command, and synchronously from SetSpeed.
        /// </summary>
        public event EventHandler<ICameraState>? StateChanged;
        /// <summary>
        /// Raised with the rejected command when Post fails, which happens when the queue is full
        /// or the block has been completed by Dispose.
        /// </summary>
        public event EventHandler<CameraCommand>? CameraCommandQueueOverflow;

        /// <summary>
        /// Milliseconds each device request may take before its token is cancelled; ApplyPreset
        /// gets five times this value.
        /// </summary>
        private readonly int _requestTimeoutMs;
        private readonly string _className;
        private readonly TimeSpan _keepAliveTimeout;
        private readonly TimeSpan _updateStateTimeout;
        private readonly IDebugLog _logger;
        private readonly bool _errorLog;
        private readonly ActionBlock<CameraCommand> _actionBlock;
        private readonly IReadOnlyDictionary<DeviceCommand, Func<CameraCommand, CancellationToken, Task>> _actionDictionary;
        private readonly IReadOnlyDictionary<DeviceCommand, Func<CameraCommand, ICameraState>> _preActionDictionary;
        private readonly IReadOnlyDictionary<CameraEngineType, EngineValue> _engineValues;
        /// <summary>
        /// Cancelled by StopAsync and Dispose. It ends the polling loop's delay and also cancels
        /// the command in flight through the linked source in Process.
        /// </summary>
        private readonly CancellationTokenSource _stopTokenSource;
        private readonly CancellationToken _stopToken;
        /// <summary>
        /// The single polling loop started by StartAsync, or null when neither interval is positive
        /// or StartAsync was never called.
        /// </summary>
        private Task? _backgroundTask;
        private bool _disposed;

        /// <summary>
        /// Live state shared with subclasses. Pre-actions work on a clone of it, while SetSpeed and
        /// the connection tracking write to it directly.
        /// </summary>
        protected readonly CameraState State;

        private readonly string _ipAddress;
        private readonly string _port;

        public abstract string ProtocolInfo { get; }

        protected BaseCameraDriver(DeviceConfig config, IDebugLog logger, int request_timeout_ms, TimeSpan update_state_timeout, TimeSpan keep_alive_timeout, IReadOnlyDictionary<CameraEngineType, EngineValue>? engine_values)
        {
            State = new CameraState();
            _className = GetType().Name ?? "";
            _ipAddress = config.IpAddress;
            _port = config.Port;
            _logger = logger;
            _errorLog = config.ErrorLog;
            _updateStateTimeout = update_state_timeout;
            _keepAliveTimeout = keep_alive_timeout;
            _requestTimeoutMs = request_timeout_ms;

            // Each command type is routed to its abstract Execute method by casting to the
            // concrete command class, so a command's Type must match its class. A mismatch throws
            // InvalidCastException, which Process's general catch handles by marking the camera
            // disconnected.
            _actionDictionary = new Dictionary<DeviceCommand, Func<CameraCommand, CancellationToken, Task>>()
            {
                [DeviceCommand.CheckConnection] = (command, token) => ExecuteCheckConnectionAsync(token),
                [DeviceCommand.Move] = (command, token) => ExecutePanTiltAsync(((PanTiltCommand)command).MoveType, token),
                [DeviceCommand.Zoom] = (command, token) => ExecuteZoomAsync(((ZoomCommand)command).ZoomType, token),
                [DeviceCommand.Focus] = (command, token) => ExecuteFocusAsync(((FocusCommand)command).FocusType, token),
                [DeviceCommand.ExposureMode] = (command, token) => ExecuteExposureModeAsync(((ExposureModeCommand)command).ExposureMode, token),
                [DeviceCommand.Iris] = (command, token) => ExecuteIrisAsync(((IrisCommand)command).IrisType, token),
                [DeviceCommand.Shutter] = (command, token) => ExecuteShutterAsync(((ShutterCommand)command).ShutterType, token),
                [DeviceCommand.Gain] = (command, token) => ExecuteGainAsync(((GainCommand)command).GainType, token),
                [DeviceCommand.WhiteBalance] = (command, token) => ExecuteWhiteBalanceAsync(((WhiteBalanceCommand)command).WbType, token),
                [DeviceCommand.RedGain] = (command, token) => ExecuteRedGainAsync(((RedGainCommand)command).RedGainValue, token),
                [DeviceCommand.BlueGain] = (command, token) => ExecuteBlueGainAsync(((BlueGainCommand)command).BlueGainValue, token),
                [DeviceCommand.ApplyPreset] = (command, token) => ExecuteApplyPresetAsync(((ApplyPresetCommand)command).Preset, token),
                [DeviceCommand.SavePreset] = (command, token) => ExecuteSavePresetAsync(((SavePresetCommand)command).Preset, token),
                [DeviceCommand.UpdateState] = (command, token) => ExecuteUpdateStateAsync(token),
            };

            // Pre-actions build a predicted state on a clone so listeners see the expected change
            // before the device answers. Move, Zoom, SavePreset, CheckConnection and UpdateState
            // have no entry and go straight to execution.
            _preActionDictionary = new Dictionary<DeviceCommand, Func<CameraCommand, ICameraState>>()
            {
                [DeviceCommand.Focus] = (command) =>
                {
                    var state = State.Clone();
                    PreFocus(state, ((FocusCommand)command).FocusType);
                    return state;
                },
                [DeviceCommand.ExposureMode] = (command) =>
                {
                    var state = State.Clone();
                    PreExposureMode(state, ((ExposureModeCommand)command).ExposureMode);
                    return state;
                },
                [DeviceCommand.Iris] = (command) =>
                {
                    var state = State.Clone();
                    PreIris(state, ((IrisCommand)command).IrisType);
                    return state;
                },
                [DeviceCommand.Shutter] = (command) =>
                {
                    var state = State.Clone();
                    PreShutter(state, ((ShutterCommand)command).ShutterType);
                    return state;
                },
                [DeviceCommand.Gain] = (command) =>
                {
                    var state = State.Clone();
                    PreGain(state, ((GainCommand)command).GainType);
                    return state;
                },
                [DeviceCommand.WhiteBalance] = (command) =>
                {
                    var state = State.Clone();
                    PreWhiteBalance(state, ((WhiteBalanceCommand)command).WbType);
                    return state;
                },
                [DeviceCommand.RedGain] = (command) =>
                {
                    var state = State.Clone();
                    PreRedGain(state, ((RedGainCommand) command).RedGainValue);
                    return state;
                },
                [DeviceCommand.BlueGain] = (command) =>
                {
                    var state = State.Clone();
                    PreBlueGain(state, ((BlueGainCommand)command).BlueGainValue);
                    return state;
                },
                [DeviceCommand.ApplyPreset] = (command) =>
                {
                    var state = State.Clone();
                    PreApplyPreset(state, ((ApplyPresetCommand)command).Preset);
                    return state;
                },
            };

            // When no engine values are supplied, the fallback holds only the five speed entries,
            // each built from EngineValue(1, 1, 1, 1). Position keys such as PanValue are then
            // absent, so those State fields keep CameraState's own initial values.
            _engineValues = engine_values ?? new Dictionary<CameraEngineType, EngineValue>()
            {
                [CameraEngineType.PanSpeed] = new EngineValue(1, 1, 1, 1),
                [CameraEngineType.TiltSpeed] = new EngineValue(1, 1, 1, 1),
                [CameraEngineType.ZoomSpeed] = new EngineValue(1, 1, 1, 1),
                [CameraEngineType.FocusSpeed] = new EngineValue(1, 1, 1, 1),
                [CameraEngineType.PresetSpeed] = new EngineValue(1, 1, 1, 1),
            };

            // Each configured entry seeds the matching State field with its Value. A key missing
            // from the map leaves that field untouched.
            if (_engineValues.TryGetValue(CameraEngineType.PanSpeed, out var PanSpeedValue)) { State.PanSpeed = PanSpeedValue.Value; }
            if (_engineValues.TryGetValue(CameraEngineType.TiltSpeed, out var TiltSpeedValue)) { State.TiltSpeed = TiltSpeedValue.Value; }
            if (_engineValues.TryGetValue(CameraEngineType.ZoomSpeed, out var ZoomSpeedValue)) { State.ZoomSpeed = ZoomSpeedValue.Value; }
            if (_engineValues.TryGetValue(CameraEngineType.FocusSpeed, out var FocusSpeedValue)) { State.FocusSpeed = FocusSpeedValue.Value; }
            if (_engineValues.TryGetValue(CameraEngineType.PresetSpeed, out var PresetSpeedValue)) { State.PresetSpeed = PresetSpeedValue.Value; }

            if (_engineValues.TryGetValue(CameraEngineType.PanValue, out var PanValue)) { State.PanValue = PanValue.Value; }
            if (_engineValues.TryGetValue(CameraEngineType.TiltValue, out var TiltValue)) { State.TiltValue = TiltValue.Value; }
            if (_engineValues.TryGetValue(CameraEngineType.ZoomValue, out var ZoomValue)) { State.ZoomValue = ZoomValue.Value; }
            if (_engineValues.TryGetValue(CameraEngineType.FocusValue, out var FocusValue)) { State.FocusValue = FocusValue.Value; }
            if (_engineValues.TryGetValue(CameraEngineType.IrisValue, out var IrisValue)) { State.IrisValue = IrisValue.Value; }
            if (_engineValues.TryGetValue(CameraEngineType.ShutterValue, out var ShutterValue)) { State.ShutterValue = ShutterValue.Value; }
            if (_engineValues.TryGetValue(CameraEngineType.GainValue, out var GainValue)) { State.GainValue = GainValue.Value; }
            if (_engineValues.TryGetValue(CameraEngineType.ColorTempValue, out var ColorTempValue)) { State.ColorTempValue = ColorTempValue.Value; }
            if (_engineValues.TryGetValue(CameraEngineType.RedGainValue, out var RedGainValue)) { State.RedGainValue = RedGainValue.Value; }
            if (_engineValues.TryGetValue(CameraEngineType.BlueGainValue, out var BlueGainValue)) { State.BlueGainValue = BlueGainValue.Value; }

            // With default dataflow options the block runs Process for one command at a time, in
            // posting order. BoundedCapacity makes Post fail once 20 commands are held, instead of
            // letting the backlog grow.
            _actionBlock = new ActionBlock<CameraCommand>(Process, new ExecutionDataflowBlockOptions() { BoundedCapacity = 20 });
            _stopTokenSource = new CancellationTokenSource();
            _stopToken = _stopTokenSource.Token;
        }

        #region StateManaging

        protected abstract Task ExecuteCheckConnectionAsync(CancellationToken token);

        /// <summary>
        /// Update-state polling takes precedence over keep-alive, so at most one loop runs. The
        /// loop runs synchronously up to its first delay; if it has already finished by then, for
        /// example by faulting, that task is returned so the caller sees the failure. Otherwise the
        /// caller gets a completed task while the loop keeps running.
        /// </summary>
        public Task StartAsync()
        {
            if (_updateStateTimeout > TimeSpan.Zero)
            {
                _backgroundTask = ExecuteUpdateStateAsync();

                if (_backgroundTask.IsCompleted)
                {
                    return _backgroundTask;
                }
            }
            else if (_keepAliveTimeout > TimeSpan.Zero)
            {
                _backgroundTask = ExecuteKeepAliveAsync();

                if (_backgroundTask.IsCompleted)
                {
                    return _backgroundTask;
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Cancels the stop token, then waits until the polling loop ends or the caller's token
        /// fires, whichever comes first. Task.WhenAny never throws, so a cancelled caller token
        /// ends the wait quietly. Without a started loop the method returns at once and does not
        /// cancel anything.
        /// </summary>
        public async Task StopAsync(CancellationToken token)
        {
            if (_backgroundTask == null) { return; }

            try
            {
                _stopTokenSource.Cancel();
            }
            finally
            {
                // The loop ends as a cancelled task because Task.Delay throws when the stop token
                // fires; WhenAny completes on it without rethrowing.
                await Task.WhenAny(_backgroundTask, Task.Delay(Timeout.Infinite, token));
            }
        }

        /// <summary>
        /// Enqueues a check at once and then once per interval. Checks are dropped while other
        /// commands are waiting, so a busy queue does not collect redundant probes.
        /// </summary>
        private async Task ExecuteKeepAliveAsync()
        {
            while (!_stopToken.IsCancellationRequested)
            {
                EnqueueCommand(new CheckConnectionCommand());
                await Task.Delay(_keepAliveTimeout, _stopToken);
            }
        }
        #endregion StateManaging

        #region Commands

        /// <summary>
        /// Changes State immediately without going through the queue, so no device command is sent
        /// here. The speed must lie within the configured Min and Max for that engine type; with
        /// Min 1 and Max 24, a speed of 30 is rejected and only logged.
        /// </summary>
        public void SetSpeed(CameraEngineType engine_type, int speed)
        {
            if (_engineValues.TryGetValue(engine_type, out var engine_value))
            {
                if (engine_value.Min <= speed && speed <= engine_value.Max)
                {
                    // An engine type that is present and in range but not listed here, such as
                    // PanValue, changes nothing yet still raises StateChanged.
                    switch (engine_type)
                    {
                        case CameraEngineType.PanSpeed:
                            State.PanSpeed = speed;
                            break;
                        case CameraEngineType.TiltSpeed:
                            State.TiltSpeed = speed;
                            break;
                        case CameraEngineType.ZoomSpeed:
                            State.ZoomSpeed = speed;
                            break;
                        case CameraEngineType.FocusSpeed:
                            State.FocusSpeed = speed;
                            break;
                        case CameraEngineType.PresetSpeed:
                            State.PresetSpeed = speed;
                            break;
                    }
                    StateChanged?.Invoke(this, State);
                    return;
                }
            }

            // Rejections are logged only when error logging is enabled in the device config.
            if (!_errorLog) { return; }

            _logger.DoDbgLog(_className, _className, $"CameraCommand speed engine Type: {engine_type} is out of range.", EVT_LOG_TYPE.EVT_LOG_TYPE_WARNING);
        }

        public void Move(CameraMoveType move_type) { EnqueueCommand(new PanTiltCommand(move_type)); }
        public void Zoom(CameraZoomType zoom_type) { EnqueueCommand(new ZoomCommand(zoom_type)); }
        public void SetFocus(CameraFocusType focus_type) { EnqueueCommand(new FocusCommand(focus_type)); }
        public void SetExposureMode(CameraExposureMode exposure_mode) { EnqueueCommand(new ExposureModeCommand(exposure_mode)); }
        public void SetIris(CameraIrisType iris_type) { EnqueueCommand(new IrisCommand(iris_type)); }
        public void SetShutter(CameraShutterType shutter_type) { EnqueueCommand(new ShutterCommand(shutter_type)); }
        public void SetGain(CameraGainType gain_type) { EnqueueCommand(new GainCommand(gain_type)); }
        public void SetWhiteBalance(CameraWhiteBalanceType wb_type) { EnqueueCommand(new WhiteBalanceCommand(wb_type)); }
        public void SetRedGain(int red_gain_value) { EnqueueCommand(new RedGainCommand(red_gain_value)); }
        public void SetBlueGain(int blue_gain_value) { EnqueueCommand(new BlueGainCommand(blue_gain_value)); }


        /// <summary>
        /// Returns EngineValue.Default for engine types without a configured entry.
        /// </summary>
        public EngineValue GetEngineValue(CameraEngineType engine_type)
        {
            if (_engineValues.TryGetValue(engine_type, out var values)) { return values; }
            return EngineValue.Default;
        }

        /// <summary>
        /// Iris, shutter, gain and colour temperature are formatted by the subclass; every other
        /// engine type falls back to the plain decimal text of the number.
        /// </summary>
        public string GetCustomValue(CameraEngineType engine_type, int value)
        {
            switch (engine_type)
            {
                case CameraEngineType.IrisValue: return IrisValueToString(value);
                case CameraEngineType.ShutterValue: return ShutterValueToString(value);
                case CameraEngineType.GainValue: return GainValueToString(value);
                case CameraEngineType.ColorTempValue: return ColorTempValueToString(value);
                default: return value.ToString();
            }
        }

        protected abstract Task ExecutePanTiltAsync(CameraMoveType move_type, CancellationToken token);
        protected abstract Task ExecuteZoomAsync(CameraZoomType zoom_type, CancellationToken token);
        protected abstract Task ExecuteFocusAsync(CameraFocusType focus_type, CancellationToken token);
        protected abstract Task ExecuteExposureModeAsync(CameraExposureMode exposure_mode, CancellationToken token);
        protected abstract Task ExecuteIrisAsync(CameraIrisType iris_type, CancellationToken token);
        protected abstract Task ExecuteShutterAsync(CameraShutterType shutter_type, CancellationToken token);
        protected abstract Task ExecuteGainAsync(CameraGainType gain_type, CancellationToken token);
        protected abstract Task ExecuteWhiteBalanceAsync(CameraWhiteBalanceType wb_type, CancellationToken token);
        protected abstract Task ExecuteRedGainAsync(int red_gain_value, CancellationToken token);
        protected abstract Task ExecuteBlueGainAsync(int blue_gain_value, CancellationToken token);

        private static void PreFocus(CameraState state, CameraFocusType focus_type)
        {
            // Other focus types leave the focus mode unchanged in the prediction.
            if (focus_type == CameraFocusType.Auto || focus_type == CameraFocusType.Manual)
            {
                state.FocusMode = focus_type;
            }
        }

        private static void PreExposureMode(CameraState state, CameraExposureMode exposure_mode)
        {
            state.ExposureMode = exposure_mode;
            // FullAuto also predicts auto iris, shutter and gain, matching what listeners should
            // show once the mode applies.
            if (exposure_mode == CameraExposureMode.FullAuto)
            {
                state.PanasonicIrisMode = CameraIrisType.Auto;
                state.PanasonicShutterMode = CameraShutterType.Auto;
                state.PanasonicGainMode = CameraGainType.Auto;
            }
        }

        private static void PreIris(CameraState state, CameraIrisType iris_type)
        {
            switch (iris_type)
            {
                // Auto iris also predicts auto shutter, while manual iris leaves the shutter mode
                // as it was.
                case CameraIrisType.Auto:
                    state.PanasonicIrisMode = iris_type;
                    state.PanasonicShutterMode = CameraShutterType.Auto;
                    break;
                case CameraIrisType.Manual:
                    state.PanasonicIrisMode = iris_type;
                    break;
            }
        }

        private static void PreShutter(CameraState state, CameraShutterType shutter_type)
        {
            switch (shutter_type)
            {
                case CameraShutterType.Auto:
                case CameraShutterType.Manual:
                    state.PanasonicShutterMode = shutter_type;
                    break;
            }
        }

        private static void PreGain(CameraState state, CameraGainType gain_type)
        {
            switch (gain_type)
            {
                case CameraGainType.Auto:
                case CameraGainType.Manual:
                    state.PanasonicGainMode = gain_type;
                    break;
            }
        }

        private static void PreWhiteBalance(CameraState state, CameraWhiteBalanceType wb_type) 
        {
            // The preset range check relies on the enum declaration order placing every accepted
            // preset between Preset3200 and Preset6300. Values outside that span, other than Auto,
            // leave the mode unchanged.
            if (wb_type == CameraWhiteBalanceType.Auto || (CameraWhiteBalanceType.Preset3200 <= wb_type && wb_type <= CameraWhiteBalanceType.Preset6300))
            {
                state.WhiteBalanceMode = wb_type;
            }
        }

        private static void PreRedGain(CameraState state, int value)
        {
            state.RedGainValue = value;
        }

        private static void PreBlueGain(CameraState state, int value)
        {
            state.BlueGainValue = value;
        }

        #endregion Commands

        #region Presets

        protected abstract string IrisValueToString(int value);
        protected abstract string ShutterValueToString(int value);
        protected abstract string GainValueToString(int value);
        protected abstract string ColorTempValueToString(int value);
        /// <summary>
        /// The preset's speeds are copied into the predicted state according to its concrete type.
        /// Only the Panasonic preset also carries a preset speed, taken from PlaybackSpeed, and
        /// presets of any other type change nothing.
        /// </summary>
        private static void PreApplyPreset(CameraState state, BaseCameraPreset preset)
        {
            if (preset is VisualRadioPlugin.Drivers.Visca.ViscaCameraPreset visca)
            {
                state.PanSpeed = visca.PanSpeed;
                state.TiltSpeed = visca.TiltSpeed;
                state.ZoomSpeed = visca.ZoomSpeed;
                state.FocusSpeed = visca.FocusSpeed;
            }
            if (preset is VisualRadioPlugin.Drivers.Panasonic.PanasonicCameraPreset panasonic)
            {
                state.PanSpeed = panasonic.PanSpeed;
                state.TiltSpeed = panasonic.TiltSpeed;
                state.ZoomSpeed = panasonic.ZoomSpeed;
                state.FocusSpeed = panasonic.FocusSpeed;
                state.PresetSpeed = panasonic.PlaybackSpeed;
            }
        }

        public void ApplyPreset(BaseCameraPreset preset) { EnqueueCommand(new ApplyPresetCommand(preset)); }
        public void SavePreset(BaseCameraPreset preset) { EnqueueCommand(new SavePresetCommand(preset)); }

        protected abstract Task ExecuteApplyPresetAsync(BaseCameraPreset base_preset, CancellationToken token);
        protected abstract Task ExecuteSavePresetAsync(BaseCameraPreset base_preset, CancellationToken token);

        #endregion Presets

        #region StateManagement

        /// <summary>
        /// Performs one device state refresh under the given token. The parameterless overload
        /// below is the polling loop that queues these refreshes.
        /// </summary>
        protected abstract Task ExecuteUpdateStateAsync(CancellationToken token);

        /// <summary>
        /// Queues a refresh immediately and then once per interval, until the stop token cancels
        /// the delay and the task ends as cancelled.
        /// </summary>
        private async Task ExecuteUpdateStateAsync()
        {
            while (!_stopToken.IsCancellationRequested)
            {
                EnqueueCommand(new UpdateStateCommand());
                await Task.Delay(_updateStateTimeout, _stopToken);
            }
        }
        #endregion StateManagement

        #region QueueSupport

        /// <summary>
        /// InputCount counts commands still waiting, not the one being processed. A periodic probe
        /// is therefore skipped only when another command is already queued behind the current one.
        /// </summary>
        private void EnqueueCommand(CameraCommand command)
        {
            if (_actionBlock.InputCount > 0)
            {
                if (command.Type == DeviceCommand.CheckConnection || command.Type == DeviceCommand.UpdateState)
                {
                    return;
                }
            }

            // Post does not wait for room: it returns false at once when the bounded queue is full
            // or the block has been completed.
            if (_actionBlock.Post(command))
            {
                return;
            }

            // This warning is written regardless of the error-log setting, before the overflow
            // event hands the rejected command to listeners.
            _logger.DoDbgLog(_className, _className, "CameraCommand queue overflow.", EVT_LOG_TYPE.EVT_LOG_TYPE_WARNING);
            CameraCommandQueueOverflow?.Invoke(this, command);
        }

        /// <summary>
        /// Connection state is judged against the value captured before the command runs, so
        /// SwitchConnectionStateWithLog logs only real transitions. A command that completes
        /// without an exception counts as proof of connection. A timeout or business error on a
        /// probe counts as a disconnection, while on other commands it is only logged.
        /// </summary>
        private async Task Process(CameraCommand command)
        {
            var cached_is_connected = State.IsConnected;

            try
            {
                if (_preActionDictionary.TryGetValue(command.Type, out var preAction))
                {
                    // Listeners receive the predicted clone here, and the live State afterwards in
                    // the finally block.
                    StateChanged?.Invoke(this, preAction(command));
                }

                if (_actionDictionary.TryGetValue(command.Type, out var asyncAction))
                {
                    // For example, with a request timeout of 1000 ms an ApplyPreset gets 5000 ms,
                    // presumably to leave time for camera movement, while every other command gets
                    // 1000 ms.
                    var request_timeout = command.Type == DeviceCommand.ApplyPreset ? _requestTimeoutMs * 5 : _requestTimeoutMs;
                    
                    // The timeout runs from the moment the source is created and covers the whole
                    // action. The linked stop source lets StopAsync or Dispose abandon the wait
                    // early.
                    using (var cts = new CancellationTokenSource(request_timeout))
                    using (var stop_cts = CancellationTokenSource.CreateLinkedTokenSource(_stopToken))   // released with the command
                    {
                        var action_task = asyncAction(command, cts.Token);
                        var token_task = Task.Delay(Timeout.Infinite, stop_cts.Token);
                        // The inner await picks whichever task finishes first, and the outer await
                        // rethrows its outcome. The delay can only end by cancellation, so a stop
                        // surfaces as an OperationCanceledException, while a finished action
                        // passes its own result or exception through.
                        await await Task.WhenAny(action_task, token_task);

                        SwitchConnectionStateWithLog(cached_is_connected, true);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // For probes, a timeout is taken to mean the camera is unreachable, so nothing is
                // logged beyond the connection transition.
                if (command.Type == DeviceCommand.CheckConnection || command.Type == DeviceCommand.UpdateState)
                {
                    SwitchConnectionStateWithLog(cached_is_connected, false);
                    return;
                }
                // Other commands keep the current connection state on a timeout; only the warning
                // is written.
                LogIfLogEnabled($"CameraCommand:{command.Type} canceled by timeout", EVT_LOG_TYPE.EVT_LOG_TYPE_WARNING);
            }
            catch (CommonUtils.Exceptions.BusinessException ex)
            {
                if (command.Type == DeviceCommand.CheckConnection || command.Type == DeviceCommand.UpdateState)
                {
                    SwitchConnectionStateWithLog(cached_is_connected, false);
                    return;
                }
                LogIfLogEnabled(command.Type, ex);
            }
            catch (Exception ex)
            {
                // Any unexpected exception, including a command whose class does not match its
                // Type, marks the camera disconnected and is logged.
                SwitchConnectionStateWithLog(cached_is_connected, false);
                LogIfLogEnabled(command.Type, ex);
            }
            finally
            {
                // Runs on success and on every handled failure, so listeners always see the final
                // live State, including a changed connection flag.
                StateChanged?.Invoke(this, State);
            }
        }

        /// <summary>
        /// Writes the short message as a warning only when error logging is enabled, and always
        /// writes a driver-level entry with the expanded exception details.
        /// </summary>
        private void LogIfLogEnabled(DeviceCommand command_type, Exception exception)
        {
            if (_errorLog)
            {
                _logger.DoDbgLog("VisualRadioWpfPlugin", _className, $"Camera with address:{_ipAddress}, port:{_port}. CameraCommand:{command_type} received error: {exception.Message}", EVT_LOG_TYPE.EVT_LOG_TYPE_WARNING);
            }
            //Debug log always applied.
            _logger.DoDbgLog("VisualRadioWpfPlugin", _className, $"Camera with address:{_ipAddress}, port:{_port}. CameraCommand:{command_type} received error: {ExceptionExpander.Expand(exception)}", EVT_LOG_TYPE.EVT_LOG_TYPE_DRIVER);
        }

        /// <summary>
        /// When error logging is disabled the requested level is replaced by the driver level, so
        /// the message is still written but not as a warning or info entry.
        /// </summary>
        private void LogIfLogEnabled(string message, EVT_LOG_TYPE evt_log_type)
        {
            _logger.DoDbgLog("VisualRadioWpfPlugin", _className, $"Camera with address:" + _ipAddress + $", port:" + _port + ". " + message, _errorLog ? evt_log_type : EVT_LOG_TYPE.EVT_LOG_TYPE_DRIVER);
        }

        /// <summary>
        /// Writes the new flag even when it is unchanged, and logs only when it differs from the
        /// value captured before the command ran.
        /// </summary>
        private void SwitchConnectionStateWithLog(bool old_state, bool new_state)
        {
            State.IsConnected = new_state;
            if (old_state == new_state) { return; }

            if (State.IsConnected)
            {
                LogIfLogEnabled("Camera connected.", EVT_LOG_TYPE.EVT_LOG_TYPE_INFO);
            }
            else
            {
                LogIfLogEnabled("Camera disconnected.", EVT_LOG_TYPE.EVT_LOG_TYPE_WARNING);
            }
        }

        #endregion

        /// <summary>
        /// Cancels polling and any command in flight, then completes the block so later Post calls
        /// fail and raise the overflow event. Exceptions during this teardown are swallowed, and a
        /// second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) { return; }

            if (disposing)
            {
                try
                {
                    _stopTokenSource.Cancel();
                    _actionBlock.Complete();
                    _stopTokenSource.Dispose();
                }
                catch
                {
                    // ignored.
                }
            }

            _disposed = true;
        }

        /// <summary>
        /// Runs the full teardown and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
