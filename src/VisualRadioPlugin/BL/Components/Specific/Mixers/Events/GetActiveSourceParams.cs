/*
 * Event parameters that pass the mixer config to the base class and carry a nullable int Result,
 * which stays writable after construction.
 */
namespace VisualRadioPlugin.BL.Components.Specific.Mixers.Events;

public class GetActiveSourceParams : BaseMixerActionEventParams
{
    public int? Result { get; set; }

    public GetActiveSourceParams(VisualRadioPlugin.BL.Models.Configs.MixerConfig config, int? result) : base(config)
    {
        Result = result;
    }
}
