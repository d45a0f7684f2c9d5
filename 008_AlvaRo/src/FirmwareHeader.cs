/*
 * Holds the values read out of a firmware image, plus the raw bytes they came from, as a read-only
 * object. Only code inside the assembly can create one, through the internal constructor. Other
 * callers just read the properties, and PidHex formats the product id for display.
 */
namespace AlvaRo
{
    public class FirmwareHeader
    {
        /// <summary>
        /// Stores every argument by reference: the arrays are not copied, so later changes the
        /// caller makes to them show through the properties.
        /// </summary>
        internal FirmwareHeader(byte[] buffer, string name, int releaseHardware, string releaseSoftware,
            int codProt, int pid, int instrumentType, byte turbineType, int[] compatibleTypes, string[] supportedLanguages,
            string graphics)
        {
            Buffer = buffer;
            Name = name;
            ReleaseHardware = releaseHardware;
            ReleaseSoftware = releaseSoftware;
            CodProt = codProt;
            Pid = pid;
            InstrumentType = instrumentType;
            TurbineType = turbineType;
            CompatibleTypes = compatibleTypes;
            SupportedLanguages = supportedLanguages;
            Graphics = graphics;
        }

        public byte[] Buffer { get; }

        public string Name { get; }

        public int ReleaseHardware { get; }

        public string ReleaseSoftware { get; }

        public int CodProt { get; }

        public int Pid { get; }

        /// <summary>
        /// Gives upper-case hex with no prefix or padding. For example, Pid 4660 gives "1234" and
        /// 10 gives "A".
        /// </summary>
        public string PidHex => Pid.ToString("X");

        public int InstrumentType { get; }

        public byte TurbineType { get; }

        public int[] CompatibleTypes { get; }

        public string[] SupportedLanguages { get; }

        public string Graphics { get; }
    }
}
