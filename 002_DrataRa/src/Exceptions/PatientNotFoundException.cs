/*
 * Exception type with message and message-plus-inner constructors, adding nothing beyond
 * Exception.
 */
namespace DrataRa.Exceptions
{
    public class PatientNotFoundException : Exception
    {
        public PatientNotFoundException(string message)
        : base(message)
        {
        }

        public PatientNotFoundException(string message, Exception innerException)
       : base(message, innerException)
        {
        }
    }
}
