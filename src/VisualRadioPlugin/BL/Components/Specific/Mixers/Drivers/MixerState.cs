/*
 * Holds the mixer state that GetApiState produces for a GetMixerStateEvent's Result.
 */
namespace VisualRadioPlugin.BL.Components.Specific.Mixers.Drivers;

public class MixerState
{
    public string ActiveInputNumber { get; set; }
    public string ActiveInputName { get; set; }
    public bool? IsRecording { get; set; }
    public bool? IsStreaming { get; set; }
}
