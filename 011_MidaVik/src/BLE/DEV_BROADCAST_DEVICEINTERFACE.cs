/*
 * Same sequential Unicode layout as the USB copy, kept in this namespace so BLEUtility can read
 * device-change broadcasts.
 */
using System;
using System.Runtime.InteropServices;

namespace MidaVik.BLE 
{
    /// <summary>
    /// Struct used to describe device interfaces
    /// To be used inside the DEV_BROADCAST_DEVICEINTERFACE structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DEV_BROADCAST_DEVICEINTERFACE
    {
        public int dbcc_size;
        /// <summary> dbcc_devicetype should be DBT_DEVTYP_DEVICEINTERFACE </summary>
        public int dbcc_devicetype;
        public int dbcc_reserved;
        /// <summary>
        /// Class guid of the interface. The name array after it is always copied as 256 characters,
        /// so text past the terminator comes along too.
        /// </summary>
        public Guid dbcc_classguid;
        /// <summary>Null terminated string</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] dbcc_name;
    }
}
