/*
 * The Bluetooth device popup (hidden in this version).
 */
public class PopupBluetoothSelect : UIbase
{
}
