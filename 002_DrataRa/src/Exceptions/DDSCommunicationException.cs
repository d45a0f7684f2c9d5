/*
 * Exception with an optional DDSCommunicationError code, which stays null when the parameterless
 * constructor is used.
 */
using System;

namespace DrataRa.Exceptions
{
    public class DDSCommunicationException : Exception
    {
        public DDSCommunicationError? ErrorCode { get; set; }

        public DDSCommunicationException()
        {
        }

        public DDSCommunicationException(DDSCommunicationError errorCode)
        {
            ErrorCode = errorCode;
        }
    }
}
