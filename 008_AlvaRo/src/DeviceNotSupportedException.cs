/*
 * Declares exception classes, each deriving directly from Exception with constructors for no
 * message, a message, and a message plus inner exception, so callers can catch each failure
 * separately. Three of them also carry data about the failure: the recognition error holds a pid
 * and revision, the firmware error holds a failure category, and the turbine error holds a turbine
 * type. Dedicated constructors fill these in, and every other constructor leaves them at their
 * default values.
 */
using System;
using BradeRio;

namespace AlvaRo;

public class DeviceNotSupportedException : Exception
{
    public DeviceNotSupportedException()
    {
    }

    public DeviceNotSupportedException(string message) : base(message)
    {
    }

    public DeviceNotSupportedException(string message, Exception inner) : base(message, inner)
    {
    }
}

public class DeviceNotRecognizedException : Exception
{
    public uint Pid { get; set; }
    
    public int? Revision { get; set; }
    
    /// <summary>
    /// With no arguments this gives Pid 0 and Revision 0, not null. No message is passed, so
    /// Message is the base class default text.
    /// </summary>
    public DeviceNotRecognizedException(uint pid = 0, int? revision = 0)
    {
        Pid = pid;
        Revision = revision;
    }
    
    /// <summary>
    /// This leaves Pid at 0 and Revision at null, because neither value is assigned here.
    /// </summary>
    public DeviceNotRecognizedException(string message) : base(message)
    {
    }
    
    public DeviceNotRecognizedException(string message, Exception inner) : base(message, inner)
    {
    }
}

public class DeviceComunicationTimeOutException : Exception
{
    public DeviceComunicationTimeOutException()
    {
    }

    public DeviceComunicationTimeOutException(string message) : base(message)
    {
    }

    public DeviceComunicationTimeOutException(string message, Exception inner) : base(message, inner)
    {
    }
}

public class DeviceArchiveEmptyException : Exception
{
    public DeviceArchiveEmptyException()
    {
    }

    public DeviceArchiveEmptyException(string message) : base(message)
    {
    }

    public DeviceArchiveEmptyException(string message, Exception inner) : base(message, inner)
    {
    }
}

public class DeviceBusyException : Exception
{
    public DeviceBusyException()
    {
    }

    public DeviceBusyException(string message) : base(message)
    {
    }

    public DeviceBusyException(string message, Exception inner) : base(message, inner)
    {
    }
}

public class DeviceFirmwareUpdateException : Exception
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, so inserting or reordering members
    /// renumbers every later one.
    /// </summary>
    public enum TypeException
    {
        PidDeviceNotDetected,
        TskFileNotCompatible,
        UpdateNotSupported,
        ArchiveNotEmpty,
        TskFileCorrupted,
        NotUpdateFirmware,
        PinProtected,
        ArchiveLengthUnavailable,
        GenericException,
        DeviceNotDetected,
        DeviceNotDetectedAfterCodLoad,
        FW_EraseFlashError,
        FW_GetStatusError,
        FW_WriteError,
        FW_ReadError,
        FW_VerifyError,
        FW_StartAppError,
        SN_Minor,
        SN_Major,
        WarningArchiveBoot,
        NewATS,
        MultipleConnectedDevices,
        Wrong_Password,
        Missing_Configuration,
        Warning_UpdateNS_NoStorage,
        Warning_UpdateBT_NoStorage
    }

    
    /// <summary>
    /// Constructors that take no category leave this at the enum default, which is
    /// PidDeviceNotDetected, the member with value 0.
    /// </summary>
    public TypeException Type;

    public DeviceFirmwareUpdateException()
    {
    }

    public DeviceFirmwareUpdateException(string message) : base(message)
    {
    }

    /// <summary>
    /// This passes an empty string, so Message is empty rather than the default text, and only the
    /// category describes the failure.
    /// </summary>
    public DeviceFirmwareUpdateException(TypeException type) : base("")
    {
        Type = type;
    }

    public DeviceFirmwareUpdateException(TypeException type, string message) : base(message)
    {
        Type = type;
    }
    

    public DeviceFirmwareUpdateException(string message, Exception inner) : base(message, inner)
    {
    }
}

public class DeviceUnsupportedTurbineException : Exception
{
    public TurbineType TurbineType;

    public DeviceUnsupportedTurbineException()
    {
    }

    public DeviceUnsupportedTurbineException(string message) : base(message)
    {
    }

    /// <summary>
    /// This also sets an empty message. Constructors without a turbine type leave TurbineType at
    /// its default value.
    /// </summary>
    public DeviceUnsupportedTurbineException(TurbineType turbineType) : base("")
    {
        TurbineType = turbineType;
    }

    public DeviceUnsupportedTurbineException(TurbineType turbineType, string message) : base(message)
    {
        TurbineType = turbineType;
    }

    public DeviceUnsupportedTurbineException(string message, Exception inner) : base(message, inner)
    {
    }
}
