/*
 * Exception type with message-only and message-plus-inner-exception constructors; it adds no data
 * of its own.
 */
namespace DrataRa.Exceptions
{
    public class ApplicationArgsParsingException : Exception
    {
        public ApplicationArgsParsingException(string message)
        : base(message)
        {
        }

        public ApplicationArgsParsingException(string message, Exception innerException)
       : base(message, innerException)
        {
        }
    }
}
