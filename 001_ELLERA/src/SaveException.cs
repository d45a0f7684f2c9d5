/*
 * Exception type that carries only a message, with no inner exception.
 */
namespace ELLERA
{
    using System;

    public class SaveException : Exception
    {
        public SaveException(string message) : base(message)
        {
        }
    }
}
