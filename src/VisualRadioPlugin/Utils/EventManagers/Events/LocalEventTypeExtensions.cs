/*
 * Maps a boolean result to an event type: true becomes Done and false becomes Failed.
 */
namespace VisualRadioPlugin.Utils.EventManagers.Events
{
    public static class LocalEventTypeExtensions
    {
        public static LocalEventType ToEventType(this bool result)
        {
            return result ? LocalEventType.Done : LocalEventType.Failed;
        }
    }
}
