/*
 * Tracks a VISCA command as accepted, completed or failed with an error.
 */
namespace VisualRadioPlugin.Drivers.Visca {

    public enum ViscaCommandState {
        Undefined,
        Accepted,
        Completed,
        Error
    }
}
