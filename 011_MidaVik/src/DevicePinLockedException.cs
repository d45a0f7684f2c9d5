/*
 * A plain exception type that carries only the message given by the thrower.
 */
using BradeRio;
using System;

namespace MidaVik
{
    public class DevicePinLockedException : Exception
    {
        public DevicePinLockedException(string message) : base(message)
        {
        }
    }
}
