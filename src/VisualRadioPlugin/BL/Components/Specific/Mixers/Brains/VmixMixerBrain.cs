/*
 * Answers mixer request events from the local event manager by calling VmixMixerDriver over one
 * shared HttpClient, then fires a Done or Failed reply that carries the request's Guid.
 * OnLocalEvent accepts only Request events. It queues action requests on an ActionBlock, which
 * runs them one at a time in arrival order, and hands state requests to a SingleActionBlock; both
 * blocks run IncomeEventProcessorHandler. That handler dispatches to
 * ProcessMixerActionEventRequest or ProcessGetMixerStateEventRequest. Each of these switches on
 * the config's MixerType and reads the mixer address from the config before calling the driver.
 * Disposing unsubscribes first, then releases the HttpClient.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using CommonUtils.Annotations;
using Newtonsoft.Json;
using VisualRadioPlugin.BL.Components.Specific.Mixers.Drivers;
using VisualRadioPlugin.BL.Components.Specific.Mixers.Events;
using VisualRadioPlugin.BL.Components.Specific.Scenes.Events;
using VisualRadioPlugin.BL.Models.Configs.SpecificMixerConfigs;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.Utils.Concurrent;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Specific.Mixers.Brains;

public class VmixMixerBrain : ILocalEventSubscriber, IDisposable
{
    #region Vars

    /// <summary>
    /// Null is allowed; the brain then neither subscribes nor fires replies, because every use goes
    /// through the null-conditional operator.
    /// </summary>
    [CanBeNull] private readonly ILocalEventManager _eventManager;
    /// <summary>
    /// With default ActionBlock options, action requests are processed one at a time in posting
    /// order, so mixer commands never run concurrently with each other.
    /// </summary>
    private readonly ActionBlock<ILocalEvent> _incomeEventProcessor;
    private readonly SingleActionBlock<ILocalEvent> _getStateSingleActionBlock;
    private readonly HttpClient _httpClient;

    private readonly CancellationTokenSource _cts;

    private bool _disposed;

    #endregion

    #region Props

    public string LocalSubscriberName { get; } = nameof(VmixMixerBrain);

    #endregion

    #region .ctor

    public VmixMixerBrain([CanBeNull] ILocalEventManager event_manager)
    {
        _eventManager = event_manager;

        _cts = new CancellationTokenSource();

        // One client serves every driver call; a call slower than 3 seconds is cancelled by
        // HttpClient and ends up as an exception rather than a result.
        _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };
        // The missing license is only logged here; OnLocalEvent checks the license again for each
        // event and drops events while it is missing.
        if (!VisualRadioPluginLicenseChecker.HasVmixDriverLicense)
        {
            PluginLog.LogError("Vmix Driver: no license found");
        }

        _incomeEventProcessor = new ActionBlock<ILocalEvent>(IncomeEventProcessorHandler);
        // State requests use a separate block from actions, so they are not queued behind pending
        // mixer actions.
        _getStateSingleActionBlock = new SingleActionBlock<ILocalEvent>(IncomeEventProcessorHandler);

        // Subscribing last ensures both blocks exist before any event can arrive.
        _eventManager?.Subscribe(this);
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// Called by the event manager; Post queues an action without waiting for it to run, so HTTP
    /// calls do not happen on the manager's call.
    /// </summary>
    public void OnLocalEvent(ILocalEvent incoming)
    {
        if (!VisualRadioPluginLicenseChecker.HasVmixDriverLicense)
        {
            return;
        }

        // Only Request events match a case; Done and Failed events, including the replies this
        // class fires, fall through and are ignored.
        switch (incoming)
        {
            case MixerActionEvent when incoming.Type == LocalEventType.Request:
                _incomeEventProcessor.Post(incoming);
                break;
            case GetMixerStateEvent when incoming.Type == LocalEventType.Request:
                _getStateSingleActionBlock.TryInvoke(incoming);
                break;
        }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Catches every exception so that no failing request can fault the ActionBlock, since a
    /// faulted ActionBlock stops processing later actions.
    /// </summary>
    private async Task IncomeEventProcessorHandler(ILocalEvent evt)
    {
        try
        {
            switch (evt)
            {
                case MixerActionEvent mixer_action_event:
                    var result = await ProcessMixerActionEventRequest(mixer_action_event);

                    // Example: SetActiveSource with a source id missing from the config returns
                    // false, so the reply is Failed and the request is logged as JSON.
                    var type = result ? LocalEventType.Done : LocalEventType.Failed;
                    // The reply reuses the original EventParams object, so results written into
                    // it, such as GetActiveSourceParams.Result, travel back to the requester.
                    var mixer_action_event_to_return =
                        new MixerActionEvent(this, type, evt.Guid, mixer_action_event.Action, mixer_action_event.EventParams);

                    if (!result)
                    {
                        PluginLog.LogWarning($"Failed to process mixer action: {JsonConvert.SerializeObject(evt)}");
                    }

                    _eventManager?.FireEvent(mixer_action_event_to_return);

                    break;

                case GetMixerStateEvent get_mixer_state_event:
                    // Exceptions from the state lookup, such as an unsupported MixerType, skip the
                    // reply entirely and are only logged in the catch below.
                    var state = await ProcessGetMixerStateEventRequest(get_mixer_state_event);

                    // A null state counts as failure; the reply still carries the request's Guid
                    // and Config, with Result null.
                    var events_type = state != null ? LocalEventType.Done : LocalEventType.Failed;
                    var get_mixer_state_event_to_return =
                        new GetMixerStateEvent(this, events_type, evt.Guid, get_mixer_state_event.Config) { Result = state };

                    _eventManager?.FireEvent(get_mixer_state_event_to_return);

                    break;
            }
        }
        catch (Exception e)
        {
            PluginLog.LogException(e);
        }
    }

    /// <summary>
    /// Casts EventParams to the type each action expects; a mismatched params type or an unknown
    /// action throws, is logged, and yields false, so the caller fires Failed.
    /// </summary>
    public async Task<bool> ProcessMixerActionEventRequest(MixerActionEvent evt)
    {
        try
        {
            switch (evt.Action)
            {
                case MixerActionType.GetActiveSource:
                    // Example: if the driver returns 4, Result becomes 4 and the method returns
                    // true; if it returns null, HasValue is false and the action fails.
                    var event_params = (GetActiveSourceParams)evt.EventParams;
                    event_params.Result = await GetActiveSource(event_params);
                    return event_params.Result.HasValue;
                case MixerActionType.SetActiveSource:
                    return await SetActiveSource((SetActiveSourceParams)evt.EventParams);
                case MixerActionType.PlayLowerThird:
                    return await PlayLowerThird((PlayLowerThirdParams)evt.EventParams);
                case MixerActionType.SetSceneGraphics:
                    return await SetSceneGraphics((SetSceneGraphicsParams)evt.EventParams);
                case MixerActionType.SetStreamMode:
                    return await SetStreamMode((SetModeParams)evt.EventParams);
                case MixerActionType.SetRecMode:
                    return await SetRecMode((SetModeParams)evt.EventParams);
                case MixerActionType.SetEmergencyMode:
                    return await SetEmergencyMode((SetEmergencyModeParams)evt.EventParams);
                case MixerActionType.CustomCommand:
                    return await SendCustomVmixCommand((SendCustomVmixCommandParams)evt.EventParams);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception e)
        {
            PluginLog.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// Builds VmixMixerConfig from the MixerConfig object itself, whereas the other handlers
    /// deserialize ConfigJson.
    /// </summary>
    private async Task<int?> GetActiveSource(GetActiveSourceParams action_params)
    {
        switch (action_params.Config.MixerType)
        {
            case VisualRadioPlugin.BL.Models.Types.MixerType.Vmix:
                var config = new VmixMixerConfig(action_params.Config);
                return await VmixMixerDriver.GetActiveSourceIdAsync(_httpClient, config);
            default:
                // Mixer types other than Vmix throw here, and ProcessMixerActionEventRequest
                // catches the exception and returns false.
                throw new ArgumentOutOfRangeException();
            }
    }

    private async Task<bool> SetActiveSource(SetActiveSourceParams action_params)
    {
        // Fails before any HTTP call when MixerSourceId matches no configured source; a null
        // Sources list throws and is also reported as failure.
        if (action_params.Config.Sources.FirstOrDefault(x => x.Id == action_params.MixerSourceId) == null)
        {
            return false;
        }

        switch (action_params.Config.MixerType)
        {
            case VisualRadioPlugin.BL.Models.Types.MixerType.Vmix:
                // ConfigJson is parsed on each call rather than cached.
                var config = VmixMixerJsonConfig.Deserialize(action_params.Config.ConfigJson);
                return await VmixMixerDriver.SetActiveSourceRequest(_httpClient,
                    config.VmixUri,
                    action_params.Config,
                    action_params.MixerSourceId,
                    action_params.Overlay,
                    action_params.Transition,
                    action_params.TransitionDuration);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private async Task<bool> SetStreamMode(SetModeParams action_params)
    {
        switch (action_params.Config.MixerType)
        {
            case VisualRadioPlugin.BL.Models.Types.MixerType.Vmix:
                var config = VmixMixerJsonConfig.Deserialize(action_params.Config.ConfigJson);

                return await VmixMixerDriver.SetStreamModeAsync(_httpClient,
                    config.VmixUri,
                    action_params.Mode);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private async Task<bool> SetRecMode(SetModeParams action_params)
    {
        switch (action_params.Config.MixerType)
        {
            case VisualRadioPlugin.BL.Models.Types.MixerType.Vmix:
                var config = VmixMixerJsonConfig.Deserialize(action_params.Config.ConfigJson);
                return await VmixMixerDriver.SetRecModeAsync(_httpClient,
                    config.VmixUri,
                    action_params.Mode);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private async Task<bool> SetSceneGraphics(SetSceneGraphicsParams action_params)
    {
        switch (action_params.Config.MixerType)
        {
            case VisualRadioPlugin.BL.Models.Types.MixerType.Vmix:
                var config = VmixMixerJsonConfig.Deserialize(action_params.Config.ConfigJson);
                return await VmixMixerDriver.SetSceneGraphicsAsync(_httpClient,
                    config.VmixUri,
                    action_params.Config,
                    action_params.InputShowConfigs,
                    action_params.Mode);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private async Task<bool> PlayLowerThird(PlayLowerThirdParams action_params)
    {
        switch (action_params.Config.MixerType)
        {
            case VisualRadioPlugin.BL.Models.Types.MixerType.Vmix:
                var config = VmixMixerJsonConfig.Deserialize(action_params.Config.ConfigJson);
                return await VmixMixerDriver.SetLowerThirdAsync(_httpClient,
                    config.VmixUri,
                    action_params.Config,
                    action_params.SourceId,
                    action_params.Overlay ?? 1,
                    action_params.Texts,
                    action_params.Mode);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private async Task<bool> SetEmergencyMode(SetEmergencyModeParams action_params)
    {
        switch (action_params.Config.MixerType)
        {
            case VisualRadioPlugin.BL.Models.Types.MixerType.Vmix:
                var config = VmixMixerJsonConfig.Deserialize(action_params.Config.ConfigJson);
                return await VmixMixerDriver.SetEmergencyModeAsync(_httpClient,
                    config.VmixUri,
                    action_params.Config,
                    action_params.EmergencyConfig);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// CommandUri is forwarded unchanged, with no check of its content here.
    /// </summary>
    private async Task<bool> SendCustomVmixCommand(SendCustomVmixCommandParams action_params)
    {
        switch (action_params.Config.MixerType)
        {
            case VisualRadioPlugin.BL.Models.Types.MixerType.Vmix:
                var config = VmixMixerJsonConfig.Deserialize(action_params.Config.ConfigJson);
                return await VmixMixerDriver.SendFunctionAsync(_httpClient,
                    config.VmixUri,
                    action_params.CommandUri);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Returns the driver's state or null, which the handler reports as Failed; throws for mixer
    /// types other than Vmix.
    /// </summary>
    private async Task<MixerState> ProcessGetMixerStateEventRequest(GetMixerStateEvent evt)
    {
        switch (evt.Config.MixerType)
        {
            case VisualRadioPlugin.BL.Models.Types.MixerType.Vmix:
                var config = VmixMixerJsonConfig.Deserialize(evt.Config.ConfigJson);
                return await VmixMixerDriver.GetApiState(_httpClient, config.VmixUri);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    #endregion

    #region IDisposable Support

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// _disposed turns second and later calls into no-ops.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }

        if (disposing)
        {
            // Unsubscribing first means the manager stops delivering events before the HttpClient
            // they would use is released.
            _eventManager?.Unsubscribe(this);

            try
            {
                _cts.Cancel();
            }
            catch (TaskCanceledException)
            {
            }

            _httpClient.Dispose();
            _cts.Dispose();
        }

        _disposed = true;
    }

    #endregion
}
