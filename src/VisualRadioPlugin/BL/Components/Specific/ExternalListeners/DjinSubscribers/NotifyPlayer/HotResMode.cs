/*
 * Four HotResMode values, with Undef last at ordinal 3.
 */
namespace VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer
{
    public enum HotResMode
    {
        Off,
        Slave,
        Master,
        Undef
    }
}
