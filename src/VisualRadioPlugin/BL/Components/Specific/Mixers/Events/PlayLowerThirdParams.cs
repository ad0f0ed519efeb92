/*
 * Parameters for playing a lower third on the mixer source SourceId, with the texts to show and a
 * mode flag passed to the driver.
 */
using System.Collections.Generic;
using VisualRadioPlugin.BL.Models.Configs;

namespace VisualRadioPlugin.BL.Components.Specific.Mixers.Events;

public class PlayLowerThirdParams : BaseMixerActionEventParams
{
    public int SourceId { get; }
    /// <summary>
    /// A null value is sent to the driver as overlay 1.
    /// </summary>
    public int? Overlay { get; }
    public IReadOnlyList<string> Texts { get; }
    public bool Mode { get; }

    public PlayLowerThirdParams(MixerConfig config, int source_id, int? overlay, IReadOnlyList<string> texts, bool mode) : base(config)
    {
        SourceId = source_id;
        Overlay = overlay;
        Texts = texts;
        Mode = mode;
    }
}
