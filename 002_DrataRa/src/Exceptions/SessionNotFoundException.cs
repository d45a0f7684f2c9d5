/*
 * Internal IOException subtype with three constructors: one with no arguments, one taking a
 * message, and one taking a message plus an inner exception, each passed to the base.
 */
using System.IO;

namespace DrataRa.Exceptions
{
    class SessionNotFoundException : IOException
    {
        public SessionNotFoundException()
        {
        }

        public SessionNotFoundException(string message)
        : base(message)
        {
        }

        public SessionNotFoundException(string message, System.Exception innerException)
       : base(message, innerException)
        {
        }
    }
}
