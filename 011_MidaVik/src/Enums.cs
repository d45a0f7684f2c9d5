/*
 * Enumerations of connection kinds and of the recorded-file formats that GetFileType returns.
 */
namespace MidaVik
{
    public enum Communication
    {
        UNKNOWN,
        USB,
        Bluetooth,
        BluetoothLowEnergy
    }

    public enum FileType
    {
        Unknown,
        Legacy_Valnevia_file,
        new_ValneviaX_file
    }
}
