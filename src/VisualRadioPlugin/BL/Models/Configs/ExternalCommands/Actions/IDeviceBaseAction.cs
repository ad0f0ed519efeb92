/*
 * Exposes the device id and preset id that an action targets.
 */
namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    public interface IDeviceBaseAction
    {
        int DeviceId { get; }
        int PresetId { get; }
    }
}
