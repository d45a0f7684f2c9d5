namespace CyreMex
{
    /// <summary>
    /// USB link to a device in its ATMEL boot loader (in-system programming): flash pages read and written with DFU frames.
    /// </summary>
    public class ValneviaUsbIspCore : ValneviaWdmUsb
    {
        private const byte DFU_DNLOAD = 0x01;
        private const byte DFU_UPLOAD = 0x02;
        private const byte CMD_PROGRAM_START = 0x01;
        private const byte CMD_READ = 0x03;
        private const byte CMD_SELECT_PAGE = 0x06;

        /// <summary>
        /// Writes data[0 .. end-start] into the flash page from address start to end (inclusive).
        /// </summary>
        public bool WriteATMEL(byte page, ushort startAddress, ushort endAddress, ref byte[] data)
        {
            if (!SelectPage(page)) return false;
            int length = endAddress - startAddress + 1;
            var frame = new byte[6 + length];
            FillCommand(frame, CMD_PROGRAM_START, startAddress, endAddress);
            Array.Copy(data, 0, frame, 6, Math.Min(length, data.Length));
            return SendCommand(DFU_DNLOAD) && WriteData(ref frame, (uint)frame.Length);
        }

        /// <summary>
        /// Reads the flash page from address start to end (inclusive) into data.
        /// </summary>
        public bool ReadATMEL(byte page, ushort startAddress, ushort endAddress, ref byte[] data)
        {
            if (!SelectPage(page)) return false;
            var frame = new byte[6];
            FillCommand(frame, CMD_READ, startAddress, endAddress);
            if (!SendCommand(DFU_DNLOAD) || !WriteData(ref frame, (uint)frame.Length)) return false;
            return SendCommand(DFU_UPLOAD) && ReadData(ref data, (uint)(endAddress - startAddress + 1));
        }

        private bool SelectPage(byte page)
        {
            byte[] frame = { CMD_SELECT_PAGE, 0x03, 0x00, page };
            return SendCommand(DFU_DNLOAD) && WriteData(ref frame, (uint)frame.Length);
        }

        private static void FillCommand(byte[] frame, byte command, ushort startAddress, ushort endAddress)
        {
            frame[0] = command;
            frame[1] = 0x00;
            frame[2] = (byte)(startAddress >> 8);
            frame[3] = (byte)startAddress;
            frame[4] = (byte)(endAddress >> 8);
            frame[5] = (byte)endAddress;
        }
    }
}
