/*
 * Parser for devices connected over USB; each constructor passes its input straight to ParserBase,
 * and the class overrides only the transport.
 */
using BradeRio;

namespace SymeTro
{
    public class ParserUSB : ParserBase
    {
        public ParserUSB(DeviceInfo deviceInfo) : base(deviceInfo)
        {
            
        }

        public ParserUSB(byte[] deviceRawInfo, ushort devicePID) : base(deviceRawInfo, devicePID)
        {
            
        }

        public ParserUSB(DeviceType currDevType) : base(currDevType)
        {
           
        }
        /// <summary>
        /// Reports USB as the transport; ParserStandardBt overrides this again for classic
        /// Bluetooth.
        /// </summary>
        protected override CommunicationType CommunicationType
        {
            get { return CommunicationType.USB; }
        }

        
    }
}
