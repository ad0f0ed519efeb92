/*
 * Gives the auto, graphics and lower-third mode actions their own mode type.
 */
using Newtonsoft.Json;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SetSceneModeSimpleActionParams : SetModeSimpleActionParams { }
}
