/*
 * Marks an event as information, a request, or a done or failed outcome.
 */
namespace VisualRadioPlugin.Utils.EventManagers.Events
{
    public enum LocalEventType
    {
        Info,
        Request,
        Done,
        Failed
    }
}
