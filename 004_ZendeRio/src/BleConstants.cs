/*
 * Keeps the device-name codes in one static string array that other code reads directly.
 */
namespace ZendeRio
{
    public static class BleConstants
    {
        /// <summary>
        /// Each code is stored exactly as written, including the trailing period some entries have.
        /// </summary>
        public static string[] FirmwareByCodOnDevicesNames =
        {
            "LB-013-0J.",
            "BP-014-0U.",
            "BP-015-0U.",
            "LP-016-0U.",
            "BK-O14-0A",
            "LB-014-0A.",
            "LB-014-0B.",
            "BK-014-0A"
        };
    }
}
