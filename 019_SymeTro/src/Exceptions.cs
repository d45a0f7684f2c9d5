/*
 * Exception types raised for unknown devices, missing protocols and bad file names. The two device
 * exceptions copy the inner exception's stack trace into a public StackTrace field that hides the
 * inherited property. That field stays null when the other constructors are used.
 */
namespace SymeTro
{
    public class DeviceUnknownException : Exception
    {
        public string StackTrace;
        public DeviceUnknownException() { }

        public DeviceUnknownException(string message) : base(message) { }

        public DeviceUnknownException(string message, Exception inner) : base(message, inner)
        {
            this.StackTrace = inner.StackTrace;

        }
    }

    public class DeviceProtocolNotFoundException : Exception
    {
        public string StackTrace;
        public DeviceProtocolNotFoundException() { }

        public DeviceProtocolNotFoundException(string message) : base(message) { }

        public DeviceProtocolNotFoundException(string message, Exception inner) : base(message, inner)
        {
            StackTrace = inner.StackTrace;
        }
    }

    public class BadValneviaFileNameException : Exception
    {
        public BadValneviaFileNameException(string message) : base(message) { }
    }
}
