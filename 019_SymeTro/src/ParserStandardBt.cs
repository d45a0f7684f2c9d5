/*
 * Parser for classic Bluetooth devices, which reuses all of ParserUSB's behaviour and changes only
 * the transport it reports.
 */
using BradeRio;


namespace SymeTro
{
    public class ParserStandardBt : ParserUSB
    {
        /// <summary>
        /// Reports classic Bluetooth instead of USB as the transport for this parser.
        /// </summary>
        protected override CommunicationType CommunicationType
        {
            get { return CommunicationType.ClassicBluetooth; }
        }

        public ParserStandardBt(DeviceInfo deviceInfo) : base(deviceInfo)
        { 
        }
        public ParserStandardBt(byte[] deviceRawInfo, ushort devicePID) : base(deviceRawInfo, devicePID)
        {
        }
        public ParserStandardBt(DeviceType currDevType) : base(currDevType)
        {
        }
        

    }
}
