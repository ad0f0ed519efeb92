/*
 * Carries a mixer config through the local event system, with a writable Result that a handler
 * fills with the mixer state for the sender to read.
 */
using System;
using VisualRadioPlugin.BL.Components.Specific.Mixers.Drivers;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Specific.Scenes.Events
{
    public class GetMixerStateEvent : BaseLocalEvent
    {
        public MixerConfig Config { get; }
        /// <summary>
        /// Settable, unlike Config, and left at its default until a handler assigns it.
        /// </summary>
        public MixerState Result { get; set; }
        
        public GetMixerStateEvent(object sender, LocalEventType type, Guid guid, MixerConfig config)
            : base(sender, type, guid)
        {
            Config = config;
        }
    }
}
