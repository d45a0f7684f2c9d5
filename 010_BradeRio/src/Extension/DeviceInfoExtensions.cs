/*
 * Tells whether a device's type is one of five listed DeviceType values, treating a null device as
 * unable to manage a worklist.
 */
namespace BradeRio.Extension
{
    public static class DeviceInfoExtensions
    {
        public static bool CanManageWorklist(this DeviceInfo deviceInfo)
        {
            if (deviceInfo == null)
            {
                return false;
            }

            // A type outside these five values yields false.
            return deviceInfo.TypeId == DeviceType.SPIROBANK_II_PLUS || deviceInfo.TypeId == DeviceType.SPIROBANK_II_PLUS_USA
            || deviceInfo.TypeId == DeviceType.SPIROLAB_PLUS_ESI || deviceInfo.TypeId == DeviceType.SPIROLAB_PLUS
            || deviceInfo.TypeId == DeviceType.SPIROLAB_PLUS_USA;
        }
    }
}
