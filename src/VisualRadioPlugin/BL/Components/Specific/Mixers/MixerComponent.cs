/*
 * Creates the brain only when the driver license is present; otherwise Brain stays null and
 * nothing subscribes to mixer events.
 */
using VisualRadioPlugin.BL.Components.Specific.Mixers.Brains;
using VisualRadioPlugin.Utils.EventManagers;

namespace VisualRadioPlugin.BL.Components.Specific.Mixers;

public class MixerComponent
{
    public ILocalEventSubscriber Brain { get; }

    public MixerComponent(ILocalEventManager event_manager)
    {
        if (VisualRadioPluginLicenseChecker.HasVmixDriverLicense)
        {
            Brain = new VmixMixerBrain(event_manager);
        }
    }
}
