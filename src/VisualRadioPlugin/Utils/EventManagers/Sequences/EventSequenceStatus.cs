/*
 * Gives the status of an event sequence, from waiting and in progress to its ending.
 */
namespace VisualRadioPlugin.Utils.EventManagers.Sequences {

    public enum EventSequenceStatus {
        Waiting,
        InProgress,
        Done,
        Timeout,
        Failed,
        Canceled,
        Disposed
    }
}
