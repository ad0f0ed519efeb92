/*
 * Creates blank action configs and parameter objects by action type. BuildByType fills in the
 * type, a fresh params object and a name taken from the type's description, while
 * BuildParamsByType maps several types onto one shared params class.
 */
using Solrovan.Helpers;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    public static class SimpleActionConfigFactory
    {
        public static SimpleActionConfig BuildByType(SimpleActionType type)
        {
            // ActionParamsJson stays null here; it is filled only once SerializeActionParams runs
            // on the config.
            return new SimpleActionConfig
            {
                Type = type, 
                ActionParams = BuildParamsByType(type),
                Name = EnumDescription.GetDescription(type)
            };
        }

        public static BaseSimpleActionParam BuildParamsByType(SimpleActionType type)
        {
            switch (type)
            {
                case SimpleActionType.SetScene:
                    return new ActivateSceneSimpleActionParams();
                case SimpleActionType.SetAutoMode:
                case SimpleActionType.SetGraphicsMode:
                case SimpleActionType.SetLowerThirdMode:
                    return new SetSceneModeSimpleActionParams();
                case SimpleActionType.SetStreamMode:
                case SimpleActionType.SetRecordMode:
                    return new SetMixerModeSimpleActionParams();
                case SimpleActionType.PlayMixerSource:
                    return new PlayMixerSourceSimpleActionParams();
                case SimpleActionType.PlayMixerSourceWithTexts:
                    return new PlayMixerSourceWithTextsSimpleActionParams();
                case SimpleActionType.ActivateDevicePreset:
                    return new ActivateDevicePresetSimpleActionParams();
                case SimpleActionType.SendCustomVmixCommand:
                    return new SendCustomVmixCommandSimpleActionParams();
                default:
                    // Returning null leaves ActionParams empty, so such a config's ToString shows
                    // only its type. DeserializeActionParams also falls back to this method.
                    return null;
            }
        }
    }
}
