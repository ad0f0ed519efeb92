/*
 * Turns a configured simple action into the local request event that scene, mixer or device
 * components act on. BuildSimpleAction fills the action's parameters on demand, casts them to the
 * type its action type expects, looks up the mixer config by id where one is needed and hands off
 * to one builder per action. Each builder stamps a fresh Guid and passes null as the first event
 * argument. Any failure, including an unknown action type, mismatched parameters or an unknown
 * mixer source name, is logged and yields an empty list rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VisualRadioPlugin.BL.Components.Common.Events;
using VisualRadioPlugin.BL.Components.Specific.Devices.Events;
using VisualRadioPlugin.BL.Components.Specific.Mixers.Events;
using VisualRadioPlugin.BL.Components.Specific.Scenes.Events;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer
{
    public static class SimpleActionEventFactory
    {
        /// <summary>
        /// Returns a list holding at most one event: each case adds exactly one, and an exception
        /// before the Add leaves the list empty. state_params is read only by the two cases that
        /// fill text placeholders, and mixer_configs only by the five mixer cases.
        /// </summary>
        public static List<ILocalEvent> BuildSimpleAction(SimpleActionConfig config,
            ActionStateParams state_params,
            ICollection<MixerConfig> mixer_configs)
        {
            var events = new List<ILocalEvent>();
            try
            {
                // Parameters are deserialized only when not yet present; each cast below throws
                // InvalidCastException if the stored parameters do not fit the action type, which
                // the catch turns into a log entry.
                if (config.ActionParams == null) config.DeserializeActionParams();

                switch (config.Type)
                {
                    case SimpleActionType.SetScene:
                        events.Add(BuildSetSceneEvent((ActivateSceneSimpleActionParams)config.ActionParams));
                        break;
                    case SimpleActionType.SetAutoMode:
                        events.Add(BuildSetAutoModeEvent((SetSceneModeSimpleActionParams)config.ActionParams));
                        break;
                    case SimpleActionType.SetGraphicsMode:
                        events.Add(BuildSetGraphicsModeEvent((SetSceneModeSimpleActionParams)config.ActionParams));
                        break;
                    case SimpleActionType.SetLowerThirdMode:
                        events.Add(BuildSetLowerThirdModeEvent((SetSceneModeSimpleActionParams)config.ActionParams));
                        break;
                    case SimpleActionType.SetStreamMode:
                        var stream_action_params = (SetMixerModeSimpleActionParams)config.ActionParams;
                        // FirstOrDefault yields null when no mixer has the configured id, and that
                        // value is passed on to the builder unchanged.
                        var stream_mixer_config = mixer_configs.FirstOrDefault(x => x.Id == stream_action_params.MixerId);
                        events.Add(BuildSetStreamModeEvent(stream_mixer_config, stream_action_params));
                        break;
                    case SimpleActionType.SetRecordMode:
                        var record_action_params = (SetMixerModeSimpleActionParams)config.ActionParams;
                        var record_mixer_config = mixer_configs.FirstOrDefault(x => x.Id == record_action_params.MixerId);
                        events.Add(BuildSetRecordModeEvent(record_mixer_config, record_action_params));
                        break;
                    case SimpleActionType.PlayMixerSource:
                        var play_action_params = (PlayMixerSourceSimpleActionParams)config.ActionParams;
                        var play_mixer_config = mixer_configs.FirstOrDefault(x => x.Id == play_action_params.MixerId);
                        events.Add(BuildPlayMixerSourceEvent(play_mixer_config, play_action_params));
                        break;
                    case SimpleActionType.PlayMixerSourceWithTexts:
                        var play_source_action_params = (PlayMixerSourceWithTextsSimpleActionParams)config.ActionParams;
                        var play_source_mixer_config = mixer_configs.FirstOrDefault(x => x.Id == play_source_action_params.MixerId);
                        events.Add(BuildPlayMixerSourceWithTextsEvent(play_source_mixer_config,
                            play_source_action_params, state_params));
                        break;
                    case SimpleActionType.ActivateDevicePreset:
                        events.Add(BuildActivateDevicePresetEvent((ActivateDevicePresetSimpleActionParams)config.ActionParams));
                        break;
                    case SimpleActionType.SendCustomVmixCommand:
                        var send_command_action_params = (SendCustomVmixCommandSimpleActionParams)config.ActionParams;
                        var send_command_mixer_config = mixer_configs.FirstOrDefault(x => x.Id == send_command_action_params.MixerId);
                        events.Add(BuildSendCustomVmixCommandEvent(send_command_mixer_config,
                            send_command_action_params, state_params));
                        break;
                    default:
                        // Unlisted action types throw here, and the catch below turns that into a
                        // log entry and an empty result.
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                PluginLog.LogException(ex);
            }
            return events;
        }

        private static ILocalEvent BuildSetSceneEvent(ActivateSceneSimpleActionParams action_params)
        {
            // Unlike the other builders this event takes no LocalEventType; the scene id is
            // forwarded straight from the parameters.
            return new ChangeSceneRequestCommonEvent(null, Guid.NewGuid(), action_params.SceneId, true);
        }

        /// <summary>
        /// The three scene-mode builders differ only in the state key; the mode maps to true only
        /// for ModeAction.On, so any other value switches the state off.
        /// </summary>
        private static ILocalEvent BuildSetAutoModeEvent(SetModeSimpleActionParams action_params)
        {
            const string state_key = "AutoMode";
            var state_value = action_params.Mode == ModeAction.On;
            return new SceneStateChangeEvent(null, LocalEventType.Request, Guid.NewGuid(), state_key, state_value);
        }

        private static ILocalEvent BuildSetGraphicsModeEvent(SetModeSimpleActionParams action_params)
        {
            const string state_key = "ShowGraphicsMode";
            var state_value = action_params.Mode == ModeAction.On;
            return new SceneStateChangeEvent(null, LocalEventType.Request, Guid.NewGuid(), state_key, state_value);
        }

        private static ILocalEvent BuildSetLowerThirdModeEvent(SetModeSimpleActionParams action_params)
        {
            const string state_key = "ShowLowerThirdMode";
            var state_value = action_params.Mode == ModeAction.On;
            return new SceneStateChangeEvent(null, LocalEventType.Request, Guid.NewGuid(), state_key, state_value);
        }

        /// <summary>
        /// The stream and record builders share this shape and differ only in MixerActionType; the
        /// mixer config is whatever the id lookup found, possibly null.
        /// </summary>
        private static ILocalEvent BuildSetStreamModeEvent(MixerConfig mixer_config, SetModeSimpleActionParams action_params)
        {
            var state_value = action_params.Mode == ModeAction.On;
            ILocalEvent act_event = new MixerActionEvent(null, LocalEventType.Request, Guid.NewGuid(), MixerActionType.SetStreamMode,
                new SetModeParams(mixer_config, state_value));
            return act_event;
        }

        private static ILocalEvent BuildSetRecordModeEvent(MixerConfig mixer_config, SetModeSimpleActionParams action_params)
        {
            var state_value = action_params.Mode == ModeAction.On;
            ILocalEvent act_event = new MixerActionEvent(null, LocalEventType.Request, Guid.NewGuid(), MixerActionType.SetRecMode,
                new SetModeParams(mixer_config, state_value));
            return act_event;
        }

        private static ILocalEvent BuildSendCustomVmixCommandEvent(MixerConfig mixer_config,
            SendCustomVmixCommandSimpleActionParams action_params,
            ActionStateParams state_params)
        {
            // The command URI is run through PlaceholderProcessor with the current and next
            // elements before it is wrapped for the mixer.
            var custom_command_uri = PlaceholderProcessor.ProcessRegularAttributeText(action_params.CommandUri,
                state_params.CurrentElem, state_params.NextElem);
            var cmd_params = new SendCustomVmixCommandParams(mixer_config, custom_command_uri);
            return new MixerActionEvent(null, LocalEventType.Request, Guid.NewGuid(), MixerActionType.CustomCommand, cmd_params);
        }

        private static ILocalEvent BuildPlayMixerSourceEvent(MixerConfig mixer_config, PlayMixerSourceSimpleActionParams action_params)
        {
            // Sources are matched by name and the first match wins; the event carries the source's
            // Id rather than its name, and an unknown name throws, so no event is produced.
            var mixer_source_config = mixer_config.Sources.FirstOrDefault(x => x.Name == action_params.MixerSourceName);
            if (mixer_source_config == null) throw new Exception($"Mixer Source with name '{action_params.MixerSourceName}' not found");

            ILocalEvent act_event = new MixerActionEvent(null, LocalEventType.Request, Guid.NewGuid(), MixerActionType.SetActiveSource,
                new SetActiveSourceParams(mixer_config, mixer_source_config.Id, action_params.Overlay, action_params.Transition, action_params.TransitionDuration));
            return act_event;
        }

        private static ILocalEvent BuildActivateDevicePresetEvent(ActivateDevicePresetSimpleActionParams action_params)
        {
            // Device and preset ids are forwarded as configured, with no lookup or check here.
            return new DeviceSetPresetEvent(null, LocalEventType.Request, Guid.NewGuid(), action_params.DeviceId, action_params.PresetId);
        }

        private static ILocalEvent BuildPlayMixerSourceWithTextsEvent(MixerConfig mixer_config, PlayMixerSourceWithTextsSimpleActionParams action_params,
            ActionStateParams state_params)
        {
            var mixer_source_config = mixer_config.Sources.FirstOrDefault(x => x.Name == action_params.MixerSourceName);
            if (mixer_source_config == null) throw new Exception($"Mixer Source with name '{action_params.MixerSourceName}' not found");

            // Each configured text is run through the title and artist placeholder step with the
            // current and next elements, keeping the original order.
            var texts = action_params.Texts.Select((x) => PlaceholderProcessor.ProcessTitleAndArtistText(x, state_params.CurrentElem, state_params.NextElem)).ToList();

            ILocalEvent act_event = new MixerActionEvent(null, LocalEventType.Request, Guid.NewGuid(), MixerActionType.PlayLowerThird,
                new PlayLowerThirdParams(mixer_config, mixer_source_config.Id, action_params.Overlay, texts, true));
            return act_event;
        }

    }
}
