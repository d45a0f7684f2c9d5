/*
 * Bundles a firmware image with the settings an update run needs; the shorter constructors supply
 * an empty password and, when no status is given, NOT_VERIFIED_SERIAL_NUMBER.
 */
using BradeRio;

namespace AlvaRo
{
    public class FirmwareUpdateConfiguration
    {
        public FirmwareUpdateConfiguration(byte[] updateFile, FwUpdateUserStatus userStatus, string password)
        {
            UpdateFile = updateFile;
            UserStatus = userStatus;
            Password = password;
        }

        public FirmwareUpdateConfiguration(byte[] updateFile, FwUpdateUserStatus userStatus) : this(updateFile,
            userStatus, string.Empty)
        {
        }

        public FirmwareUpdateConfiguration(byte[] updateFile) : this(updateFile,
            FwUpdateUserStatus.NOT_VERIFIED_SERIAL_NUMBER, string.Empty)
        {
        }

        public byte[] UpdateFile { get; }

        public FwUpdateUserStatus UserStatus { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// No constructor sets this, so it stays null until a caller assigns it. TypeId likewise
        /// stays at its enum default.
        /// </summary>
        public string SerialNumber { get; set; }

        public DeviceType TypeId { get; set; }

        /// <summary>
        /// This is a public field, not a property, and each configuration gets its own instance,
        /// built with the argument true.
        /// </summary>
        public Stm32UpdateOptions Stm32UpdateOptions = new Stm32UpdateOptions(true);
    }
}
