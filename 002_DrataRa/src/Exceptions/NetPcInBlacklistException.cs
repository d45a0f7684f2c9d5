/*
 * Exception that carries only a message and adds no state to its base Exception.
 */
using System;

namespace DrataRa.Exceptions
{
    public class NetPcInBlacklistException : Exception
    {
        public NetPcInBlacklistException(string msg) : base(msg)
        { }
    }
}
