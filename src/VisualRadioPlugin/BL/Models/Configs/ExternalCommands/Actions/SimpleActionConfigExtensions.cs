/*
 * Converts a SimpleActionConfig between its JSON parameter text and its typed parameter object,
 * and copies one config into another. This type switch must stay in step with
 * SimpleActionConfigFactory.BuildParamsByType, which sends the same types to the same classes.
 */
using Newtonsoft.Json;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    public static class SimpleActionConfigExtensions
    {
        public static void DeserializeActionParams(this SimpleActionConfig config)
        {
            // Any failure, such as malformed JSON, lands in the catch, which replaces the stored
            // values with a default params object for the type.
            try
            {
                switch (config.Type)
                {
                    case SimpleActionType.SetScene:
                        config.ActionParams = JsonConvert.DeserializeObject<ActivateSceneSimpleActionParams>(config.ActionParamsJson);
                        break;
                    case SimpleActionType.SetAutoMode:
                    case SimpleActionType.SetGraphicsMode:
                    case SimpleActionType.SetLowerThirdMode:
                        config.ActionParams = JsonConvert.DeserializeObject<SetSceneModeSimpleActionParams>(config.ActionParamsJson);
                        break;
                    case SimpleActionType.SetStreamMode:
                    case SimpleActionType.SetRecordMode:
                        config.ActionParams = JsonConvert.DeserializeObject<SetMixerModeSimpleActionParams>(config.ActionParamsJson);
                        break;
                    case SimpleActionType.PlayMixerSource:
                        config.ActionParams = JsonConvert.DeserializeObject<PlayMixerSourceSimpleActionParams>(config.ActionParamsJson);
                        break;
                    case SimpleActionType.PlayMixerSourceWithTexts:
                        config.ActionParams = JsonConvert.DeserializeObject<PlayMixerSourceWithTextsSimpleActionParams>(config.ActionParamsJson);
                        break;
                    case SimpleActionType.ActivateDevicePreset:
                        config.ActionParams = JsonConvert.DeserializeObject<ActivateDevicePresetSimpleActionParams>(config.ActionParamsJson);
                        break;
                    case SimpleActionType.SendCustomVmixCommand:
                        config.ActionParams = JsonConvert.DeserializeObject<SendCustomVmixCommandSimpleActionParams>(config.ActionParamsJson);
                        break;
                    default:
                        config.ActionParams = SimpleActionConfigFactory.BuildParamsByType(config.Type);
                        break;
                }
            }
            catch
            {
                config.ActionParams = SimpleActionConfigFactory.BuildParamsByType(config.Type);
            }
        }

        public static void SerializeActionParams(this SimpleActionConfig config)
        {
            // With no params object the stored JSON is left as it is. Assigning the JSON goes
            // through its setter, which deserializes again and assigns a new object to
            // ActionParams.
            if (config.ActionParams != null)
            {
                config.ActionParamsJson = JsonConvert.SerializeObject(config.ActionParams);
            }
        }

        public static SimpleActionConfig UpdateFrom(this SimpleActionConfig dst, SimpleActionConfig src)
        {
            // Refreshes the JSON on src first, so that edits made on src.ActionParams are what
            // gets copied.
            src.SerializeActionParams();

            dst.Id = src.Id;
            dst.Name = src.Name;
            dst.Type = src.Type;
            dst.ActionParamsJson = src.ActionParamsJson;

            // Needed because the JSON setter returns early when the text is unchanged. This still
            // rebuilds the params on dst for the newly copied type and gives dst its own object.
            dst.DeserializeActionParams();

            return dst;
        }
    }
}
