/*
 * Managed mirror of the Windows device-interface broadcast. Its sequential Unicode layout lets
 * PtrToStructure read it straight from a device-change message's lParam.
 */
using System;
using System.Runtime.InteropServices;

namespace MidaVik.USB
{
    /// <summary>
    /// Struct used to describe device interfaces
    /// To be used inside the DEV_BROADCAST_DEVICEINTERFACE structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DEV_BROADCAST_DEVICEINTERFACE
    {
        /// <summary>
        /// Size in bytes of the whole broadcast as Windows sent it.
        /// </summary>
        public int dbcc_size;
        /// <summary> dbcc_devicetype should be DBT_DEVTYP_DEVICEINTERFACE </summary>
        public int dbcc_devicetype;
        public int dbcc_reserved;
        public Guid dbcc_classguid;
        /// <summary>Null terminated string</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] dbcc_name;
    }
}
