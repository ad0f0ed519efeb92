/*
 * Selects whether a device connection uses UDP or TCP sockets.
 */
namespace VisualRadioPlugin.Drivers {

    public enum SocketProtocol {
        UDP,
        TCP
    }
}
