/*
 * Device error categories with explicit values from 0 to 3.
 */
namespace DrataRa.Enums
{
    public enum DeviceErrorType
    {
        CommunicationError = 0,
        NotRecognized = 1,
        NotPlugged = 2,
        FirmwareNotSupported = 3
    }
}
