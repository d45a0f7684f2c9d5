/*
 * IOException raised for HL7 parsing failures, each tagged with a read-only HL7ExceptionType set
 * when it is constructed.
 */
using System.IO;

namespace DrataRa.Exceptions
{
    public class HL7ParsingException : IOException
    {
        public HL7ParsingException(string message, HL7ExceptionType exceptionType) : base(message)
        {
            ExceptionType = exceptionType;
        }

        public HL7ExceptionType ExceptionType { get; }
    }
}
