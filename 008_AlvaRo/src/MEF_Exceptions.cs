/*
 * Holds raw device info together with its product id and protocol version, plus an archive
 * progress value. It also defines the exceptions for a missing device, a failed communication and
 * unsatisfied firmware, the last carrying the reported version.
 */
using System;

namespace AlvaRo
{
    public class DeviceRawInfoWithPid
    {
        public DeviceRawInfoWithPid(byte[] deviceRawInfo, ushort pid, byte protocolVersion)
        {
            DeviceRawInfo = deviceRawInfo;
            Pid = pid;
            Protocol = protocolVersion;
        }

        public byte[] DeviceRawInfo { get; }

        public ushort Pid { get; }

        public byte Protocol { get; }
    }

    public class ProgressArchiveArgs : EventArgs
    {
        public ProgressArchiveArgs(int value)
        {
            Value = value;
        }

        public int Value { get; }
    }

    public class DeviceNotFoundException : Exception
    {
        /// <summary>
        /// This public field hides the inherited StackTrace property. Only the constructor that
        /// takes an inner exception fills it, and code holding the object as Exception still reads
        /// the base property.
        /// </summary>
        public string StackTrace;

        public DeviceNotFoundException()
        {
        }

        public DeviceNotFoundException(string message) : base(message)
        {
        }

        public DeviceNotFoundException(string message, Exception inner) : base(message, inner)
        {
            StackTrace = inner.StackTrace;
        }
    }

    public class DeviceComunicationException : Exception
    {
        private string _StackTrace;

        /// <summary>
        /// The base trace stays null until the exception is thrown, so until then the inner
        /// exception's trace, captured in the constructor, is reported instead.
        /// </summary>
        public override string StackTrace => base.StackTrace ?? _StackTrace;

        public DeviceComunicationException()
        {
        }

        public DeviceComunicationException(string message) : base(message)
        {
        }

        public DeviceComunicationException(string message, Exception inner) : base(message, inner)
        {
            _StackTrace = inner.StackTrace;
        }
    }

    public class DeviceFirmwareVersionNotSatisfiedException : Exception
    {
        public string Version;

        /// <summary>
        /// Only the version is stored, and the message is the default Exception message.
        /// </summary>
        public DeviceFirmwareVersionNotSatisfiedException(string version)
        {
            Version = version;
        }
    }
}
