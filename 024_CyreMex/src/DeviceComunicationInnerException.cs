namespace CyreMex
{
    /// <summary>
    /// Raised when a transfer to the USB device fails inside the driver call.
    /// </summary>
    public class DeviceComunicationInnerException : Exception
    {
        public DeviceComunicationInnerException() : base("USB communication error") { }
    }
}
