/*
 * Tells whether a value is stepped up or down.
 */
namespace VisualRadioPlugin.Drivers {

    public enum ValueChangeType {
        Increment,
        Decrement
    }
}
