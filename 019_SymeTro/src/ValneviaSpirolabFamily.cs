using BradeRio;

namespace SymeTro
{
    /// <summary>
    /// Spirolab family: archive and real-time buffers read as the Spirodoc family reads them; little endian unless the device says otherwise.
    /// </summary>
    internal class ValneviaSpirolabFamily : ValneviaSpirodocFamily
    {
        public ValneviaSpirolabFamily(DeviceInfo currDevice, CommunicationType communicationType)
            : base(SetDefaultEndianness(currDevice), communicationType)
        {
        }

        private static DeviceInfo SetDefaultEndianness(DeviceInfo currDevice)
        {
            if (currDevice.Endianness == Endianness.Unknown)
                currDevice.Endianness = Endianness.LittleEndian;
            return currDevice;
        }
    }
}
