/*
 * Parameters for switching the active mixer source, with an optional overlay and a transition that
 * defaults to Cut with duration 0.
 */
using VisualRadioPlugin.BL.Models.Configs;

namespace VisualRadioPlugin.BL.Components.Specific.Mixers.Events;

public class SetActiveSourceParams : BaseMixerActionEventParams
{
    /// <summary>
    /// Must match the Id of an entry in Config.Sources, or the brain reports failure without
    /// contacting the mixer.
    /// </summary>
    public int MixerSourceId { get; }
    public int? Overlay { get; }
    public SourceTransition Transition { get; set; }
    public int TransitionDuration { get; set; }

    public SetActiveSourceParams(MixerConfig config, int mixer_source_id, int? overlay = null, SourceTransition transition = SourceTransition.Cut, int transition_duration = 0) : base(config)
    {
        MixerSourceId = mixer_source_id;
        Overlay = overlay;
        Transition = transition;
        TransitionDuration = transition_duration;
    }
}
