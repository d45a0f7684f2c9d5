namespace CyreMex
{
    /// <summary>
    /// WM_DEVICECHANGE codes and the device-interface broadcast type.
    /// </summary>
    public static class UsbConstants
    {
        public const int DEVICE_ARRIVAL = 0x8000;
        public const int DEVICE_REMOVECOMPLETE = 0x8004;
        public const int DBT_DEVTYP_DEVICEINTERFACE = 5;
    }
}
