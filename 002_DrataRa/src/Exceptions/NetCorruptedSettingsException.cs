/*
 * Exception that carries only a message and adds no state to its base Exception.
 */
using System;

namespace DrataRa.Exceptions
{
    public class NetCorruptedSettingsException : Exception
    {
        public NetCorruptedSettingsException(string msg) : base(msg)
        { }
    }
}
